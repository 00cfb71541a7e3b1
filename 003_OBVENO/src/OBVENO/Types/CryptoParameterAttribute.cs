/*
 * Marker attribute that also carries a static IsCryptoVersion flag, shared process-wide and
 * settable by any code.
 */
using System;

namespace OBVENO.Types
{
    public class CryptoParameterAttribute : Attribute
    {
        private static bool _isCryptoVersion;
        public static bool IsCryptoVersion
        {
            get => _isCryptoVersion;
            set => _isCryptoVersion = value;
        }
    }
}
