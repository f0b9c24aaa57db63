/*
 * Declares two interfaces: a contract whose members compare strings, add string and number pairs
 * for comparison, and start or stop an operation, plus the standard COM IObjectSafety interface.
 */
using System;
using System.Runtime.InteropServices;

namespace EvroTia
{
    [Guid("CA13222F-3915-4a98-975A-303341A753F8")]
    public interface IBiometria
    {
        int Comparar(string digital);
        void AddToCompare(int registro, string digital);
        void Start(int operacao);
        void Stop();

        string Digital { get; set; }
        int Registro { get; set; }
        bool Lido { get; set; }
    }

    /// <summary>
    /// ComImport with this IID and IUnknown layout matches the existing COM definition.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("F727A9BB-B9A4-44e9-904A-AA7BDAE28DA3")]
    public interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig makes the methods return the HRESULT as an int rather than throwing.
        /// </summary>
        [PreserveSig]
        int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions);

        [PreserveSig]
        int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions);
    }
}
