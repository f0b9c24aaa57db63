// Stand-in for the Veridis biometric SDK: templates are the touch's bytes, and two
// templates match when they differ on average by no more than Tolerance per byte.
using System;
using System.Collections.Generic;

namespace Veridis.Biometric
{
    public enum BiometricModality
    {
        Fingerprint
    }

    public enum BiometricTemplateFormat
    {
        Standard
    }

    public enum SecurityLevel
    {
        FalseMatch
    }

    public class BiometricException : Exception
    {
        public BiometricException(string message) : base(message)
        {
        }
    }

    public static class VeridisLicense
    {
        public static bool InstallLicense(string key, string password)
        {
            return false;
        }
    }

    public class BiometricSample
    {
        internal readonly byte[] Data;

        internal BiometricSample(byte[] data)
        {
            Data = data;
        }
    }

    public class BiometricTemplate
    {
        internal readonly byte[] Data;

        internal BiometricTemplate(byte[] data)
        {
            Data = data;
        }

        public BiometricTemplate(BiometricSample sample, BiometricTemplateFormat format) : this(sample.Data)
        {
        }

        public string Base64TemplateEncode()
        {
            return Convert.ToBase64String(Data);
        }

        public static BiometricTemplate Base64TemplateDecode(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new BiometricException("Empty template.");
            }
            try
            {
                return new BiometricTemplate(Convert.FromBase64String(text));
            }
            catch (FormatException)
            {
                throw new BiometricException("Template is not Base64.");
            }
        }
    }

    public class BiometricSampleMerge
    {
        private readonly List<byte[]> _samples = new List<byte[]>();

        public BiometricSampleMerge(BiometricModality modality)
        {
        }

        public void Add(BiometricSample sample)
        {
            _samples.Add(sample.Data);
        }

        public BiometricTemplate GetTemplate(BiometricTemplateFormat format)
        {
            byte[] average = new byte[_samples[0].Length];
            for (int i = 0; i < average.Length; i++)
            {
                int sum = 0;
                foreach (byte[] sample in _samples)
                {
                    sum += sample[i];
                }
                average[i] = (byte)(sum / _samples.Count);
            }
            return new BiometricTemplate(average);
        }
    }

    public class BiometricComparison
    {
        public bool Match;
    }

    public class BiometricIdentification
    {
        private const int Tolerance = 8;
        private readonly byte[] _reference;

        public BiometricIdentification(BiometricTemplate template, SecurityLevel level)
        {
            _reference = template.Data;
        }

        public BiometricComparison CompareTo(BiometricTemplate candidate)
        {
            BiometricComparison comparison = new BiometricComparison();
            if (candidate.Data.Length == _reference.Length)
            {
                int difference = 0;
                for (int i = 0; i < _reference.Length; i++)
                {
                    difference += Math.Abs(_reference[i] - candidate.Data[i]);
                }
                comparison.Match = difference <= Tolerance * _reference.Length;
            }
            return comparison;
        }
    }
}
