/*
 * Checks the licence that AWCore's operations are guarded by: the machine's network, whether the
 * licence server has granted a licence, and whether that licence has expired.
 */
using System;
using System.Net.NetworkInformation;

namespace AutoweightClassLib
{
    public static class LicenseGuard
    {
        /// <summary>
        /// Expiry date of the licence the server granted; null while none is granted.
        /// </summary>
        private static DateTime? expiry;

        public static bool IsNetworkEnabled()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public static bool IsLicensed()
        {
            return expiry != null;
        }

        public static bool IsExpired()
        {
            return expiry == null || expiry.Value < DateTime.Now;
        }

        public static void RefreshLicense()
        {
            expiry = LicenseServer.RequestLicense();
        }
    }
}
