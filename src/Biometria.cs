/*
 * Exposes a COM object that captures fingerprints from a reader and matches a scanned template
 * against an in-memory set of Base64 templates. Start sets the operation and resets the merge
 * state, then starts the SDK with this object as listener. The SDK then drives the capture
 * callbacks. OnPlug starts a reader only for Gravar or Coletar. Samples arrive through
 * OnSampleAcquired, and the result is written to Digital when OnBiometricFeatureLost fires.
 * Comparar works only on templates loaded through AddToCompare, and Stop ends the SDK session
 * through Dispose.
 */
using Veridis.Biometric;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace EvroTia
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IBiometria))]
    [ProgId("EvroTia.Biometria")]
    [Guid("DD0E51B8-E850-4991-899F-70A62560B9EF")]
    public class Biometria : IBiometria, ICaptureListener, IObjectSafety, IDisposable
    {
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
        /// <summary>
        /// Holds an enumOperacao value as a plain int, since Start and COM callers pass integers;
        /// no check limits it to the four defined values.
        /// </summary>
        private int _operacao;
        #region public

        /// <summary>
        /// Reports both the untrusted-caller and untrusted-data flags as supported and enabled for
        /// every interface id.
        /// </summary>
        int IObjectSafety.GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            return S_OK;
        }
        /// <summary>
        /// Accepts any requested options and returns S_OK without storing them.
        /// </summary>
        int IObjectSafety.SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            return S_OK;
        }
        

        /// <summary>
        /// Values start at 0, so a caller passing 3 to Start selects Gravar.
        /// </summary>
        public enum enumOperacao : int
        {
            Comparar,
            Buscar,
            Coletar,
            Gravar
        }

        public int Operacao
        {
            get
            {
                return _operacao;
            }
            set
            {
                _operacao = value;
            }
        }

        private string _digital;
        [ComVisible(true)]
        public string Digital
        {
            get
            {
                return _digital;
            }
            set
            {
                _digital = value;
            }
        }

        private int _registro;
        [ComVisible(true)]
        public int Registro
        {
            get
            {
                return _registro;
            }
            set
            {
                _registro = value;
            }
        }

        /// <summary>
        /// Set to true on each sample merged in Gravar mode and never reset by this class.
        /// </summary>
        private bool _lido;
        [ComVisible(true)]
        public bool Lido
        {
            get
            {
                return _lido;
            }
            set
            {
                _lido = value;
            }
        }

        public Biometria()
        {
            VeridisLicense.InstallLicense("YOUR-LICENSE-KEY", "");
            
            // The field initializer runs before this body and leaves BaseDigitais null, so a new
            // dictionary is always created here.
            if (BaseDigitais is Dictionary<int, string> == false)
            {
                BaseDigitais = new Dictionary<int, string>();
            }
        }

        private IDictionary<int, string> BaseDigitais = null;

        public int Comparar(string digital)
        {
            int registro = -1;
            try
            {
                BiometricTemplate _scan = BiometricTemplate.Base64TemplateDecode(digital);
                BiometricIdentification identification = new BiometricIdentification(_scan, SecurityLevel.FalseMatch);
                
                // Every stored template is decoded again on each call. The first match in
                // dictionary enumeration order wins, so with duplicate fingerprints under keys 5
                // and 9, either may be returned.
                foreach (KeyValuePair<int, string> _itemdigital in BaseDigitais)
                {
                    BiometricTemplate _templatedigital = BiometricTemplate.Base64TemplateDecode(_itemdigital.Value);

                    if (identification.CompareTo(_templatedigital).Match == true)
                    {
                        registro = _itemdigital.Key;
                        break;
                    }
                }
            }
            catch (BiometricException ex)
            {
                throw ex;
            }

            // Returns -1 when the set is empty or nothing matches.
            return registro;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the registro key is already present.
        /// </summary>
        public void AddToCompare(int registro, string digital)
        {
            BaseDigitais.Add(registro, digital);
        }

        /// <summary>
        /// _template is not cleared here, so a value from an earlier session remains until a new
        /// sample replaces it.
        /// </summary>
        public void Start(int operacao)
        {
            Operacao = operacao;
            _merge = null;
            _coletado = 0;
            BiometricCapture.StartSDK(this);
        }

        public void Stop()
        {
            this.Dispose();
        }

        #endregion

        #region ICaptureListener Members

        public void OnAllDevicesEnumerated()
        {
        }

        public void OnBiometricFeatureDetected(IBiometricCaptureDevice device)
        {
        }

        public void OnBiometricFeatureLost(IBiometricCaptureDevice device)
        {
            // In Gravar mode the template is produced only when the finger lifts after exactly
            // three merged samples. For other modes the most recent single-sample template is
            // encoded.
            if (Operacao == (int)enumOperacao.Gravar)
            {
                if (_coletado == 3)
                {
                    device.StopReader(this);
                    Digital = _merge.GetTemplate(BiometricTemplateFormat.Standard).Base64TemplateEncode();
                }
            }
            else if (_template != null)
            {
                Digital = _template.Base64TemplateEncode();
                device.StopReader(this);
            }
        }

        public void OnImageFrame(IBiometricCaptureDevice device, BiometricSample sample)
        {
        }

        public void OnPlug(IBiometricCaptureDevice device)
        {
            // For Comparar and Buscar no reader is started, so no samples arrive in those modes.
            if (Operacao == (int)enumOperacao.Gravar || Operacao == (int)enumOperacao.Coletar)
            {
                device.StartReader(this);
            }
        }

        public void OnRequestUserRemoval(IBiometricCaptureDevice device)
        {
        }

        private BiometricSampleMerge _merge = null;
        private BiometricTemplate _template = null;
        private int _coletado = 0;

        public void OnSampleAcquired(IBiometricCaptureDevice device, BiometricSample sample)
        {
            // Each sample is added to one merge, and _coletado counts them toward the three-sample
            // threshold checked when the finger lifts.
            if (Operacao == (int)enumOperacao.Gravar)
            {
                if (_merge == null)
                {
                    _merge = new BiometricSampleMerge(BiometricModality.Fingerprint);
                }
                _merge.Add(sample);
                _coletado++;
                Lido = true;
            }
            else
            {
                // Each new sample overwrites the previous template, so only the latest one is
                // kept.
                _template = new BiometricTemplate(sample, BiometricTemplateFormat.Standard);
            }
        }

        public void OnUnplug(IBiometricCaptureDevice device)
        {
            device.StopReader(this);
        }

        #endregion




        /// <summary>
        /// Stops the SDK session opened by Start. Stop routes here as well.
        /// </summary>
        public void Dispose()
        {
            BiometricCapture.StopSDK(this);
        }
    }
}
