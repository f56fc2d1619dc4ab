/*
 * Keeps the program's license level in one shared instance that is created on first use. Init
 * stores a system-info source and a software code, resets the level to 0, then calls
 * ChangeLicense. ChangeLicense treats the license string as a base64 RSA SHA-256 signature over
 * AppCode. It tries Loader.pubDist first, which gives level 1, then Loader.pubMan, which gives
 * level 2, and stores a matching communication string. AppCode hashes the system id, the
 * manufacturer string and the software code together, so a license only verifies for the same
 * three values. RevokeLicense returns to level 0.
 */
using System;
using System.Security.Cryptography;
using System.Text;


namespace MITEVEX.ACL
{
    public class LicenseLevelManager
    {
        public static readonly string MAN = "PMTZKdSE";
        /// <summary>
        /// Created on the first read of Instance and returned by every later read.
        /// </summary>
        private static LicenseLevelManager instance = null;

        private string manufacturerString;
        private string _SwCode;
        private string communicationCRC;

        private byte level;
        private readonly byte RETAILER = 1;
        private readonly byte MANUFACTURER = 2;
        /// <summary>
        /// Has no initializer, so it holds the byte default 0, the level that Init and
        /// RevokeLicense reset to.
        /// </summary>
        private readonly byte OPERATOR;

        private ISystemInfo _SysInfo;


        private LicenseLevelManager()
        {
            this.manufacturerString = LicenseLevelManager.MAN;
            this.communicationCRC = "";
            this._SwCode = "";
            level = 0;
            this.ERP = true;
        }

        private string calculateAppCode()
        {
            string temp = "";
            // If _SysInfo is null the null-conditional gives null, which concatenation treats as
            // empty. The code then holds only the manufacturer string and the software code.
            temp += _SysInfo?.GetSystemId() + this.manufacturerString + _SwCode;
            return temp;
        }


        private string hash(string message)
        {
            SHA256 sha256 = SHA256.Create();
            byte[] hashValue = sha256.ComputeHash(Encoding.ASCII.GetBytes(message));
            // BitConverter writes pairs such as "AB-01". Removing the dashes leaves 64 uppercase
            // hex characters for the 32-byte digest.
            string s = System.BitConverter.ToString(hashValue);
            return s.Replace("-", "");
        }

        private bool VerifyData(string publicKeyXML, string toVerify)
        {
            bool success = false;
            using (var rsa = new RSACryptoServiceProvider())
            {
                // Invalid base64 in toVerify or malformed key XML throws here, and the empty catch
                // turns that into a false result.
                try
                {
                    UTF8Encoding byteConverter = new UTF8Encoding();
                    // The signed message is the current AppCode and not toVerify, which holds only
                    // the signature bytes.
                    byte[] original = byteConverter.GetBytes(this.AppCode);
                    byte[] signedBytes = Convert.FromBase64String(toVerify);
                    rsa.FromXmlString(publicKeyXML);
                    SHA256Managed Hash = new SHA256Managed();
                    byte[] hashedData = Hash.ComputeHash(signedBytes);
                    // Hashes original with SHA-256 and checks the PKCS#1 v1.5 signature against
                    // the imported public key.
                    success = rsa.VerifyData(original, CryptoConfig.MapNameToOID("SHA256"), signedBytes);
                }
                catch
                {
                }
                finally
                {
                    rsa.PersistKeyInCsp = false;
                }
            }

            return success;
        }

        public static LicenseLevelManager Instance
        {
            get
            {
                if (LicenseLevelManager.instance == null)
                {
                    LicenseLevelManager.instance = new LicenseLevelManager();
                }

                return LicenseLevelManager.instance;
            }
        }

        #region properties
        public bool IsRetailerOrMore
        {
            get
            {
                // Casts the level to an int, so level 1 (retailer) and level 2 (manufacturer) both
                // pass.
                return (int)License >= 1;
            }
        }
        public string AppCode
        {
            get
            {
                // Recomputed on every read, so it always reflects the current _SysInfo and
                // _SwCode.
                return this.hash(this.calculateAppCode());
            }
        }

        public LicenseType License
        {
            get
            {
                return (LicenseType)this.level;
            }
        }

        public string CommunicationCRC
        {
            get
            {
                return this.communicationCRC;
            }
        }

        public byte Level
        {
            get
            {
                return this.level;
            }
        }

        public string Dumb
        {
            get
            {
                return this.manufacturerString;
            }
        }

        public bool ERP { get; set; }

        public string K0FW { get; set; }
        public string K2FW { get; set; }
        public string K6FW { get; set; }
        #endregion

        public bool Init(ISystemInfo info, string license, string swcode)
        {
            this._SysInfo = info; 
            this._SwCode = swcode;
            this.communicationCRC = "";
            // Resets the level before ChangeLicense runs, so a rejected license leaves level 0
            // rather than an earlier level.
            this.level = OPERATOR;
            return this.ChangeLicense(license);
        }

        public void RevokeLicense()
        {
            this.communicationCRC = "";
            this.level = OPERATOR;
        }

        /// <summary>
        /// Initializes a new license from a license string (an RSA signature of the app code) 
        /// </summary>
        /// <param name="newLicense">the license in encoded form</param>
        /// <returns>True if the license was successfully changed, false if not</returns>
        public bool ChangeLicense(string newLicense)
        {

            try
            {

                if (!string.IsNullOrEmpty(newLicense))
                {
                    // The distributor key is tried first, so a signature that verified under both
                    // keys would give level 1.
                    if (this.VerifyData(Loader.pubDist, newLicense))
                    {
                        communicationCRC = "s24omngdci";
                        this.level = RETAILER;
                        return true;
                    }

                    if (this.VerifyData(Loader.pubMan, newLicense))
                    {
                        communicationCRC = "b3olz35acx";
                        this.level = this.MANUFACTURER;
                        return true;
                    }

                }
            }
            catch
            {
            }

            // Reached for null, empty or unverified input. ChangeLicense itself then leaves level
            // and communicationCRC unchanged.
            return false;
        }
    }
}
