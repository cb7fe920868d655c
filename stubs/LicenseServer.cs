/*
 * Stand-in for the licence server, which can't be had here. It refuses every request: no licence
 * is ever granted, so the operations that AWCore guards stay refused.
 */
using System;

namespace AutoweightClassLib
{
    public static class LicenseServer
    {
        /// <summary>
        /// Asks for a licence and returns its expiry date, or null when the request is refused,
        /// which is always.
        /// </summary>
        public static DateTime? RequestLicense()
        {
            return null;
        }
    }
}
