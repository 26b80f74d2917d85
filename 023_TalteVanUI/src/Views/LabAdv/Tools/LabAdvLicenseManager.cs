/*
 * Stores and verifies per-probe license files under the application data folder. A license is a
 * property bag holding a serial number and a Base64 RSA signature, checked with SHA1 over the
 * trimmed upper-case serial against an embedded public key. Loading a LabAdvLicense verifies it at
 * once, so AddLicense saves only valid licenses. CheckLicense reports false for missing,
 * mismatched or invalid ones when the failure counts as common.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;

namespace TalteVan.UI.Views.LabAdv.Tools
{
    public static class LabAdvLicenseManager
    {
        public const string LicenseFileExtension = ".labadv_license";

        private static readonly string LicensesFolder =
            Path.Combine(GlobalConstants.ApplicationDataFolder, "LabADV", "Licenses");

        public static bool HasLicenses()
        {
            GlobalUtilities.CreateFolderIfMissing(LicensesFolder);
            return Directory.GetFiles(LicensesFolder, "*" + LicenseFileExtension).Any();
        }

        private static string GetLicensePath(string serialNumber)
        {
            // Trimming and upper-casing make " ab12 " and "AB12" map to the same file,
            // AB12.labadv_license.
            return Path.Combine(LicensesFolder, serialNumber.Trim().ToUpperInvariant() + LicenseFileExtension);
        }

        public static string AddLicense(string licensePath)
        {
            GlobalUtilities.CreateFolderIfMissing(LicensesFolder);
            var license = new LabAdvLicense(licensePath);
            // The file is rebuilt from the parsed values and named after the normalized serial,
            // not the source path.
            license.Serialize().Save(GetLicensePath(license.SerialNumber));
            return license.SerialNumber;
        }

        public static bool CheckLicense(string serialNumber)
        {
            try
            {
                GlobalUtilities.CreateFolderIfMissing(LicensesFolder);
                var license = new LabAdvLicense(GetLicensePath(serialNumber));
                // The comparison is exact, so a serial that differs from the stored one only in
                // case or spacing still fails. The mismatch is sent through the catch block as an
                // IOException.
                if (serialNumber != license.SerialNumber) throw new IOException();
                return CheckLicense(license);
            }
            catch (Exception ex)
            {
                // Only exceptions GlobalUtilities treats as common become false; all others
                // propagate.
                if (!GlobalUtilities.IsCommonException(ex)) throw;
                return false;
            }
        }

        private static bool CheckLicense(LabAdvLicense license)
        {
            try
            {
                var rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(Encoding.UTF8.GetString(Convert.FromBase64String(
                    @"")));

                // Normalized the same way as the file name, so signing and lookup agree.
                var bytes = Encoding.UTF8.GetBytes(license.SerialNumber.Trim().ToUpperInvariant());
                // VerifyData hashes the bytes with SHA1 and checks LicenseData as the signature,
                // returning false on a mismatch.
                return rsa.VerifyData(bytes, CryptoConfig.MapNameToOID("SHA1"), license.LicenseData);
            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.IsCommonException(ex)) throw;
                return false;
            }
        }

        private class LabAdvLicense : IPropertyBagSerializable
        {
            public LabAdvLicense(string path)
            {
                var bag = new PropertyBag(path);
                SerialNumber = bag.GetString("SerialNumber");
                LicenseData = Convert.FromBase64String(bag.GetString("LicenseData"));
                // Constructing a LabAdvLicense fails unless its signature verifies.
                if (!CheckLicense(this)) throw new IOException(Lang.PC_LabAdv_InvalidLicense);
            }

            public string SerialNumber { get; private set; }
            public byte[] LicenseData { get; private set; }

            public PropertyBag Serialize()
            {
                var bag = new PropertyBag();
                bag.SetString("SerialNumber", SerialNumber);
                bag.SetString("LicenseData", Convert.ToBase64String(LicenseData));
                return bag;
            }
        }
    }
}
