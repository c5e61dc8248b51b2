/*
 * Describes one installed product with its licence details. It checks a licence code against a
 * value computed from the product name, the registered e-mail and the licence count. Binary
 * serialization stores only Name, RegisteredEmail, LicenseCount and LicenseCode. XML serialization
 * skips InstallationDirectory and Version, so both come back unset after a round trip.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace Ixnovel.Base
{
    [Serializable]
    public class Product : ISerializable
    {
        public string Name { get; set; }
        [XmlIgnore]
        public string InstallationDirectory { get; set; }
        [XmlIgnore]
        public string Version { get; set; }
        public string LicenseCode { get; set; }
        public string RegisteredEmail { get; set; }
        public int LicenseCount { get; set; }
        public bool IsLicensed
        {
            get
            {
                // Name is the Product name and NOT the Company name
                var cname = Name.Trim(' ').ToLower(CultureInfo.InvariantCulture);
                var email = RegisteredEmail.Trim(' ').ToLower(CultureInfo.InvariantCulture);

                // Name and e-mail are trimmed of spaces and lowercased, then the count is added as
                // three digits. Each character code plus 17 becomes three digits, and the result
                // must equal LicenseCode exactly. For name "A", e-mail "b" and count 1, "ab001"
                // gives "114115065065066". A null Name or RegisteredEmail throws.
                var combined = cname + email + LicenseCount.ToString("000");

                var array = combined.ToCharArray();
                
                var qstr = array
                    .Select(c => c + 17)
                    .Select(i => i.ToString("000"))
                    .Aggregate(string.Empty, string.Concat);
               

                return qstr == LicenseCode;
            }
        }

        public Product(string name, string directory, string version = "1.0", string licenseCode = "", string registeredEmail = "", int licenseCount = 0)
        {
            Name = name;
            InstallationDirectory = directory;
            Version = string.IsNullOrEmpty(version) ? "1.0" : version;
            LicenseCode = licenseCode;
            RegisteredEmail = registeredEmail;
            LicenseCount = licenseCount;
        }

        private Product()
        {
            
        }

        /// <summary>
        /// Version and InstallationDirectory stay null after binary deserialization.
        /// </summary>
        protected Product(SerializationInfo info, StreamingContext context)
        {
            Name = info.GetString("Name");
            RegisteredEmail = info.GetString("RegisteredEmail");
            LicenseCount = info.GetInt32("LicenseCount");
            LicenseCode = info.GetString("LicenseCode");
        }

        /// <summary>
        /// Keeps the new code only if it passes IsLicensed; otherwise the previous code is restored
        /// and false is returned.
        /// </summary>
        public bool SetLicenseCode(string licenseCode)
        {
            var temp = LicenseCode;

            LicenseCode = licenseCode;

            if (IsLicensed)
                return true;

            LicenseCode = temp;

            return false;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("RegisteredEmail", RegisteredEmail);
            info.AddValue("LicenseCount", LicenseCount);
            info.AddValue("LicenseCode", LicenseCode);
        }

        public string GetXmlDescription()
        {
            // Uses the runtime type, so derived classes serialize their own members too.
            var serializer = new XmlSerializer(GetType());

            using (var sw = new StringWriter())
            {
                serializer.Serialize(sw, this);

                return sw.ToString();
            }
        }
    }
}
