/*
 * Runs one reading from the command line: args[0] is the operation number for Start, and every
 * later argument, written as number=Base64 template, goes to AddToCompare before the read Digital
 * is compared against them.
 */
using System;

namespace EvroTia.Example
{
    public class Pagina
    {
        public static void Main(string[] args)
        {
            IBiometria biometria = new Biometria();
            for (int i = 1; i < args.Length; i++)
            {
                // An argument without '=' gives -1 here, so Substring below throws.
                int igual = args[i].IndexOf('=');
                biometria.AddToCompare(int.Parse(args[i].Substring(0, igual)), args[i].Substring(igual + 1));
            }

            biometria.Start(int.Parse(args[0]));
            Console.WriteLine("Lido: " + biometria.Lido);
            Console.WriteLine("Digital: " + biometria.Digital);
            if (args.Length > 1)
            {
                Console.WriteLine(biometria.Comparar(biometria.Digital));
            }
            biometria.Stop();
        }
    }
}
