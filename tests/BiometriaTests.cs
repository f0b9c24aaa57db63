/*
 * Drives Biometria through the stub reader: Ler writes each touch as a file in a fresh temp
 * folder, points VERIDIS_READER at it and runs Start then Stop, and the facts check the Base64
 * Digital, matching by registro and the IObjectSafety answers.
 */
using Veridis.Biometric;
using System;
using System.IO;
using Xunit;

namespace EvroTia.Tests
{
    public class BiometriaTests
    {
        private static readonly byte[] Dedo = { 100, 150, 200, 50 };
        private static readonly byte[] OutroDedo = { 10, 60, 240, 130 };

        /// <summary>
        /// Moves the first byte up and the last down by diferenca, so Toque(d) differs from Dedo by
        /// 2|d| in all; Toque(4) is {104, 150, 200, 46}.
        /// </summary>
        private static byte[] Toque(int diferenca)
        {
            byte[] toque = (byte[])Dedo.Clone();
            toque[0] = (byte)(toque[0] + diferenca);
            toque[3] = (byte)(toque[3] - diferenca);
            return toque;
        }

        private static Biometria Ler(Biometria biometria, int operacao, params byte[][] toques)
        {
            string leitor = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(leitor);
            for (int i = 0; i < toques.Length; i++)
            {
                // Names toque0, toque1 and so on sort ordinally in argument order while there are
                // at most ten touches.
                File.WriteAllBytes(Path.Combine(leitor, "toque" + i), toques[i]);
            }
            Environment.SetEnvironmentVariable("VERIDIS_READER", leitor);
            biometria.Start(operacao);
            biometria.Stop();
            Directory.Delete(leitor, true);
            return biometria;
        }

        [Fact]
        public void ColetarGivesTheTemplateOfOneTouch()
        {
            // The empty first file is a touch lifted with no sample, so the template comes from
            // Dedo alone.
            Biometria biometria = Ler(new Biometria(), (int)Biometria.enumOperacao.Coletar, new byte[0], Dedo);

            Assert.Equal(Convert.ToBase64String(Dedo), biometria.Digital);
            Assert.False(biometria.Lido);
        }

        [Fact]
        public void GravarEnrolsAFingerFromThreeTouches()
        {
            // Merged bytes are per-byte averages, (100+104+96)/3 = 100 and (50+46+54)/3 = 50, so
            // the enrolled template equals Dedo; Toque(2) then differs by 4, within 8 per byte
            // times 4 bytes = 32.
            Biometria gravada = Ler(new Biometria(), (int)Biometria.enumOperacao.Gravar, Toque(0), Toque(4), Toque(-4));
            Assert.True(gravada.Lido);
            Assert.NotNull(gravada.Digital);

            Biometria biometria = new Biometria();
            biometria.AddToCompare(7, gravada.Digital);
            Assert.Equal(7, biometria.Comparar(Convert.ToBase64String(Toque(2))));
            Assert.Equal(Convert.ToBase64String(OutroDedo), Ler(gravada, (int)Biometria.enumOperacao.Gravar, OutroDedo, OutroDedo, OutroDedo).Digital);

            Assert.Null(Ler(new Biometria(), (int)Biometria.enumOperacao.Gravar, Toque(0), Toque(4)).Digital);
        }

        [Fact]
        public void CompararFindsTheRegistroOfAKnownDigital()
        {
            Biometria biometria = new Biometria();
            biometria.AddToCompare(5, Convert.ToBase64String(OutroDedo));
            biometria.AddToCompare(7, Convert.ToBase64String(Dedo));

            // Toque(3) differs from Dedo by 6 but from OutroDedo by 306, so only registro 7
            // matches; all zeros differ by 500 and 440, matching neither.
            Assert.Equal(7, biometria.Comparar(Convert.ToBase64String(Toque(3))));
            Assert.Equal(-1, biometria.Comparar(Convert.ToBase64String(new byte[] { 0, 0, 0, 0 })));
            Assert.Throws<BiometricException>(() => biometria.Comparar("not-base64"));
        }

        [Fact]
        public void IsSafeForScripting()
        {
            IObjectSafety seguranca = new Biometria();
            Guid riid = typeof(IBiometria).GUID;
            int suportadas;
            int ativas;

            // 0 is S_OK, and 3 combines the flags for untrusted callers (1) and untrusted data
            // (2).
            Assert.Equal(0, seguranca.GetInterfaceSafetyOptions(ref riid, out suportadas, out ativas));
            Assert.Equal(3, suportadas);
            Assert.Equal(3, ativas);
            Assert.Equal(0, seguranca.SetInterfaceSafetyOptions(ref riid, 3, 3));
        }
    }
}
