// Stand-in for the Veridis biometric SDK and its fingerprint reader: the reader takes
// each file of the folder that VERIDIS_READER names, in name order, as one finger touch;
// an empty file is a finger lifted before a sample was acquired.
using System;
using System.IO;

namespace Veridis.Biometric
{
    public interface ICaptureListener
    {
        void OnPlug(IBiometricCaptureDevice device);
        void OnAllDevicesEnumerated();
        void OnUnplug(IBiometricCaptureDevice device);
        void OnBiometricFeatureDetected(IBiometricCaptureDevice device);
        void OnSampleAcquired(IBiometricCaptureDevice device, BiometricSample sample);
        void OnBiometricFeatureLost(IBiometricCaptureDevice device);
    }

    public interface IBiometricCaptureDevice
    {
        void StartReader(ICaptureListener listener);
        void StopReader(ICaptureListener listener);
    }

    public static class BiometricCapture
    {
        private static FolderReader _reader = null;

        public static void StartSDK(ICaptureListener listener)
        {
            string folder = Environment.GetEnvironmentVariable("VERIDIS_READER");
            if (folder != null && Directory.Exists(folder))
            {
                _reader = new FolderReader(folder);
                listener.OnPlug(_reader);
            }
            listener.OnAllDevicesEnumerated();
        }

        public static void StopSDK(ICaptureListener listener)
        {
            if (_reader != null)
            {
                FolderReader reader = _reader;
                _reader = null;
                listener.OnUnplug(reader);
            }
        }
    }

    internal class FolderReader : IBiometricCaptureDevice
    {
        private readonly string _folder;
        private bool _reading;

        public FolderReader(string folder)
        {
            _folder = folder;
        }

        public void StartReader(ICaptureListener listener)
        {
            string[] touches = Directory.GetFiles(_folder);
            Array.Sort(touches, StringComparer.Ordinal);
            _reading = true;
            for (int i = 0; i < touches.Length && _reading; i++)
            {
                byte[] touch = File.ReadAllBytes(touches[i]);
                listener.OnBiometricFeatureDetected(this);
                if (touch.Length > 0)
                {
                    listener.OnSampleAcquired(this, new BiometricSample(touch));
                }
                listener.OnBiometricFeatureLost(this);
            }
        }

        public void StopReader(ICaptureListener listener)
        {
            _reading = false;
        }
    }
}
