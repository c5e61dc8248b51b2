/*
 * Reads product entries from the local-machine registry. Each subkey under the vendor key becomes
 * a Product named after that subkey, filled from its InstallDir, Version, RegisteredEmail,
 * LicenseCode and LicenseCount values. Installed scans the registry again on every access and
 * returns a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Ixnovel.Base
{
    public static class Products
    {
        public static List<Product> Installed => GetInstalledProducts();

        private static List<Product> GetInstalledProducts()
        {
            // On a 64-bit OS the Wow6432Node view is read, where 32-bit installs write.
            var searchKey = Cobol.X64BitOS
                                ? @"SOFTWARE\Wow6432Node\Ixnovel Pty Ltd\"
                                : @"SOFTWARE\Ixnovel Pty Ltd\";

            var productsList = new List<Product>();

            using (RegistryKey sKey = Registry.LocalMachine.OpenSubKey(searchKey))
            {
                // A missing vendor key gives an empty list.
                if (sKey != null)
                {
                    string[] keyNames = sKey.GetSubKeyNames();

                    // Missing strings become empty, and an empty Version turns into "1.0" in the
                    // constructor. A missing count becomes 0, but a count stored as anything other
                    // than a DWORD makes the int? cast throw. AddRange enumerates while sKey is
                    // still open, and each subkey is disposed once its Product is built.
                    productsList.AddRange(keyNames
                        .Select(name => new { Name = name, nKey = sKey.OpenSubKey(name)})
                        .Where(c => c.nKey != null)
                        .Select(c => new { c.Name, c.nKey, Installed = (string)c.nKey.GetValue("InstallDir") ?? string.Empty })
                        .Select(c => new {c.Name, c.nKey, c.Installed, Version = (string)c.nKey.GetValue("Version") ?? string.Empty })
                        .Select(c => new {c.Name, c.nKey, c.Installed, c.Version, Email = (string)c.nKey.GetValue("RegisteredEmail") ?? string.Empty })
                        .Select(c => new { c.Name, c.nKey, c.Installed, c.Version, c.Email, License = (string)c.nKey.GetValue("LicenseCode") ?? string.Empty })
                        .Select(c => new { c.Name, c.nKey, c.Installed, c.Version, c.Email, c.License, Count = (int?)c.nKey.GetValue("LicenseCount") ?? 0 })
                        .Select(c => { using (c.nKey) return new Product(c.Name, c.Installed, c.Version, c.License, c.Email, c.Count); }));
                }
            }

            return productsList;
        }
    }

}
