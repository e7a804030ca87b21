/*
 * Keeps one application's license state (type, lock, day and run limits, serial number, dates) and
 * stores it as two encrypted records under the current user's registry hive. A license record
 * holds the grant and a security record holds usage counters. The constructor loads both through
 * ReadAndValidateLicense; if neither exists a fresh demo is written, if only one exists the
 * license is written as expired, and the records are then read again. ActivateLicense decrypts a
 * comma-separated name:value activation string and applies it only when its serial number is
 * higher than the stored one, after which ValidateLicense rechecks dates and limits and rewrites
 * both records. ConsumeTrialAndCheckLicense is meant to be called once per run to count a use and
 * expire a demo or evaluation license at its run limit.
 */
namespace AppFrameWork
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Security.Cryptography;
    using System.Management;
    using Microsoft.Win32;
    using System.Globalization;

    /// <summary>
    /// <para> 
    /// This class does the job of protecting the application against unauthorized usage.For using this class
    /// don't use any further references.
    /// </para> 
    /// </summary>
    /// 
    public class AppLicense
    {

        // Private registry Key for the application used to store license related information// 
        private const string APP_LICENSE_KEY = "SOFTWARE\\CLASSES\\.gazw1\\OpenWithProgids";
        // Private registry Key for the application// 
        private const string APP_SECURITY_KEY = "SOFTWARE\\CLASSES\\.lak9\\OpenWithProgids";
        // Number of days for application will be allowed for DEMO licensing//
        private const int DEMO_DAYS = 2;
        // Number of runs for application will be allowed for DEMO licensing//
        private const int DEMO_TRIALS = 12;
        // Registry Key for to find the value for DisplayName for the application from 
        // registery which is installed and uninstall from the control panel//
        private const string DISPLAY_NAME_KEY = "DisplayName";

        /// 
        /// othet public Key for the application field where to look for the installation  path and display path//
        /// 
        private const string INSTALLED_APP_KEY = "Software\\JalviRia";
        /// 
        /// An encription key used for encription and decription while working with the License Key.
        /// 
        private const string LICENSE_DN_ENCRIPTION = "<LICENSE_DN_KEY>";
        /// 
        /// An encription key used for encription and decription while working with the License Key. 
        /// 
        private const string LICENSE_UP_ENCRIPTION = "<LICENSE_UP_KEY>";
        /// 
        /// An encription key used for encription and decription while working with the Security Key.
        /// 
        private const string REGISTRY_ENCRIPTION = "<REGISTRY_KEY>";
        /// 
        /// An constant key used while working with License Key and Security Key and refers to the version 
        /// number.
        /// 
        private const string VERSION_NUMBER = "Version";

        // Display name for the applicatio,name with which application is installed and uninstalled from the 
        // control Panel//
        private string m_AppDisplayName;
        // Given name for application licensing, used for all functionality ex//
        // AppFrameWork application will use AppFrmWrk  as the application licensible name 
        // where as it's display can be any further name based on application.//
        private string m_AppLicenseName;
        // Unique board id used for license, if available//
        // This will work for system locked license only//
        private string m_BoardID;
        // date upto the application to validate the usage//
        private DateTime m_EndDate;
        // Weather application is already activated/installed//
        private bool m_IsInstalled;
        // Last valid Date and Time tryed for the application//
        private DateTime m_LastUpdatedDate;
        // Current applied license type for the license//
        private LicenseType m_License;
        // Current applied lock type for the licensing//
        private LicenseLock m_LicenseLock;
        // License version string is required for the purpose that it is defined 
        // right from the first release and reserved for upcoming versions 
        // as well as it will be used for crypto changes.//
        private string m_LicVersion;
        // Number of days for which application will be valid from the start date//
        private int m_NumberOfDaysAllowed;
        // Number of days the application has been used//
        private int m_NumberOfDaysCompleted;
        // Number of Run allowed May be null in some cases//
        private int m_NumberOfRunsAllowed;
        // Number of Runs Comepleted//
        private int m_NumberOfRunsCompleted;
        // sub key for the License product//
        private string m_RegistryInstallKey;
        // Key reference to activate the new license//
        private int m_SerialNumber;
        // Starting Date for the Applied license//
        private DateTime m_StartDate;
        // BOOL indicator for USB License//
        private bool m_USBDongleLicense;


        /// <summary>
        /// Constructor sets default license name with system lock and expired lic type//
        /// </summary>
        /// <param name="boardID"> Unique board id used for the license.</param>
        /// <param name="appLicenseName"> Application Licensable Name.</param>
        public AppLicense(string boardID, string appLicenseName)
        {
            // The system-lock constructor starts from an expired state with the completed counters
            // one past the demo limits, so if nothing usable is read the instance reports no time
            // left (NumberOfDaysLeft = 2 - 3 = -1).
            m_USBDongleLicense = false;
            m_LicenseLock = LicenseLock.SYSTEM;
            m_License = LicenseType.EXPIRED;
            m_EndDate = DateTime.Now;
            m_NumberOfDaysCompleted = DEMO_DAYS + 1;
            m_NumberOfRunsCompleted = DEMO_TRIALS + 1;
            m_NumberOfDaysAllowed = DEMO_DAYS;
            m_NumberOfRunsAllowed = DEMO_TRIALS;
            m_SerialNumber = 0;
            m_AppLicenseName = appLicenseName.Trim();
            m_IsInstalled = false;
            m_StartDate = DateTime.Today;
            m_LicVersion = "1";
            m_RegistryInstallKey = INSTALLED_APP_KEY + "\\" + appLicenseName;
            m_BoardID = boardID;
            // Must run after the defaults above, because reading the stored records overwrites
            // them field by field.
            ReadAndValidateLicense(appLicenseName);
        }
        public AppLicense(bool usbLicense, string appLicenseName)
        {
            // When usbLicense is true, every registry read, write and validation returns success
            // at once, so the PERM type set here is kept and dates and counters stay at their
            // default values.
            m_USBDongleLicense = usbLicense;
            m_LicenseLock = LicenseLock.USB;
            m_License = LicenseType.PERM;
            m_AppLicenseName = appLicenseName.Trim();
            m_IsInstalled = false;
            m_BoardID = "";
            // For a dongle license this returns at once; with usbLicense false it reads the
            // registry records as the other constructor does, starting from the USB lock and PERM
            // type set above.
            ReadAndValidateLicense(appLicenseName);
        }

        // Get set for the display name like which applicaion is displayed like CalibApp or SerialATAG//
        // This will not applicable in case of USB based licensing.//
        public string AppDisplayName
        {
            get
            {
                // Falls back to the license name only when the display name is the empty string; a
                // display name that was never assigned is null, and null is returned.
                if (m_AppDisplayName == "")
                {
                    return m_AppLicenseName;
                }
                else
                    return m_AppDisplayName;
            }
            set
            {
                // Assigning any display name also marks the instance as installed.
                m_IsInstalled = true;
                m_AppDisplayName = value;
            }
        }
        /// <summary>
        /// Gets or sets the name of the app license.
        /// </summary>
        /// <value>The name of the app license.</value>
        public string AppLicenseName
        {
            get { return m_AppLicenseName; }
            set { m_AppLicenseName = value; }
        }
        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public DateTime EndDate
        {
            get { return m_EndDate; }
            set { m_EndDate = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is installed.
        /// </summary>
        /// <value><c>true</c> if this instance is installed; otherwise, <c>false</c>.</value>
        public bool IsInstalled
        {
            get { return m_IsInstalled; }
            set { m_IsInstalled = value; }
        }
        /// <summary>
        /// Gets or sets the license.
        /// </summary>
        /// <value>The license.</value>
        public LicenseType License
        {
            get { return m_License; }
            set { m_License = value; }
        }
        /// <summary>
        /// Gets or sets the type of the license lock.
        /// </summary>
        /// <value>The type of the license lock.</value>
        public LicenseLock LicenseLockType
        {
            get { return m_LicenseLock; }
            set
            {
                m_LicenseLock = value;
                // Choosing the USB lock turns on the dongle flag, after which registry reads and
                // writes are skipped; choosing another lock later does not turn the flag off.
                if (m_LicenseLock == LicenseLock.USB)
                {
                    m_USBDongleLicense = true;
                }
            }
        }
        /// <summary>
        /// Gets or sets the license version.
        /// </summary>
        /// <value>The license version.</value>
        public string LicVersion
        {
            get { return m_LicVersion; }
            set { m_LicVersion = value; }
        }
        /// <summary>
        /// Gets the number of days left.
        /// </summary>
        /// <value>The number of days left.</value>
        public int NumberOfDaysLeft
        {
            // Can be negative, for example 2 allowed minus the constructor's default of 3
            // completed gives -1.
            get { return m_NumberOfDaysAllowed - m_NumberOfDaysCompleted; }
        }
        /// <summary>
        /// Gets the number of trials left.
        /// </summary>
        /// <value>The number of trials left.</value>
        public int NumberOfTrialsLeft
        {
            // ConsumeTrialAndCheckLicense treats -1 runs allowed as having no run limit; in that
            // case this result is negative and is not a real count.
            get { return m_NumberOfRunsAllowed - m_NumberOfRunsCompleted; }
        }
        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public int SerialNumber
        {
            get { return m_SerialNumber; }
            set { m_SerialNumber = value; }
        }
        /// <summary>
        /// Activates the license.
        /// </summary>
        /// <param name="activationKey">The activation key.</param>
        /// <returns></returns>
        public string ActivateLicense(string activationKey)
        {
            // Dongle licenses ignore activation keys and leave the state unchanged.
            if (m_USBDongleLicense)
                return (m_AppDisplayName + ": USB Dongle License");
            // The key is Base64 Triple DES text under the MD5 hash of the license key string; a
            // malformed or wrongly keyed string makes Decrypt throw. The plain text is
            // comma-separated pairs such as
            // "AN:name,SN:5,LKT:INST,LCT:EVAL,LD:30,LR:100,ED:<date>".
            var plainTextKey = Decrypt(activationKey, true, LICENSE_DN_ENCRIPTION);
            var token = plainTextKey.Split(new char[] { ',' });
            // These are the values used for any field that the key leaves out: empty name, serial
            // 0 (which then fails the serial check below), system lock, expired type, zero limits
            // and an end date of now.
            var licAppName = "";
            var licSerialNum = 0;
            LicenseLock licLockType = LicenseLock.SYSTEM;
            LicenseType licType = LicenseType.EXPIRED;
            int licDay = 0;
            int licRun = 0;
            DateTime licEnddate = DateTime.Now;
            for (int i = 0; i < token.Length; i++)
            {
                var pair = token[i].Split(new char[] { ':' });
                // Pairs without a colon are skipped, and a value is cut at its next colon, so an
                // ED value that includes a time of day keeps only the part before the first colon
                // in that time.
                if (pair.Length < 2)
                    continue;
                // Field names are tested with Contains in this order, so the first branch whose
                // code appears anywhere in the name wins.
                if (pair[0].Contains("AN"))
                {
                    licAppName = pair[1];
                }
                else if (pair[0].Contains("SN"))
                {
                    int.TryParse(pair[1], out licSerialNum);
                }
                else if (pair[0].Contains("LKT"))
                {
                    // Lock names are matched by substring against the enum names; an unrecognised
                    // value falls back to SYSTEM.
                    if (pair[1].Contains(LicenseLock.SYSTEM.ToString()))
                        licLockType = LicenseLock.SYSTEM;
                    else if (pair[1].Contains(LicenseLock.INST.ToString()))
                        licLockType = LicenseLock.INST;
                    else if (pair[1].Contains(LicenseLock.USB.ToString()))
                        licLockType = LicenseLock.USB;
                    else if (pair[1].Contains(LicenseLock.VOLATILE.ToString()))
                        licLockType = LicenseLock.VOLATILE;
                    else
                        licLockType = LicenseLock.SYSTEM;
                }
                else if (pair[0].Contains("LCT"))
                {
                    // DEMO, PERM and PERM_DEVELOPER need an exact match with the declared name,
                    // while the others match by substring; the first branch that matches wins, and
                    // anything unrecognised ends as EXPIRED.
                    if (pair[1] == LicenseType.DEMO.DeclaredName())
                        licType = LicenseType.DEMO;
                    else if (pair[1].Contains(LicenseType.EVAL.DeclaredName()))
                        licType = LicenseType.EVAL;
                    else if (pair[1].Contains(LicenseType.EXPIRED.DeclaredName()))
                        licType = LicenseType.EXPIRED;
                    else if (pair[1] == LicenseType.PERM.DeclaredName())
                        licType = LicenseType.PERM;
                    else if (pair[1] == LicenseType.PERM_DEVELOPER.DeclaredName())
                        licType = LicenseType.PERM_DEVELOPER;
                    else if (pair[1].Contains(LicenseType.DEMO_DEVELOPER.DeclaredName()))
                        licType = LicenseType.DEMO_DEVELOPER;
                    else
                        licType = LicenseType.EXPIRED;
                }
                else if (pair[0].Contains("LD"))
                {
                    int.TryParse(pair[1], out licDay);
                }
                else if (pair[0].Contains("LR"))
                {
                    int.TryParse(pair[1], out licRun);
                }
                else if (pair[0].Contains("ED"))
                {
                    // The end date is parsed first as US month-first and then as Indian English
                    // day-first, so a day-first date whose day is above 12 fails the first parse
                    // and succeeds on the second; if both fail, activation throws before any field
                    // has changed.
                    IFormatProvider format = new System.Globalization.CultureInfo("en-US", true);

                    if (!DateTime.TryParse(pair[1], format, DateTimeStyles.None, out licEnddate))
                    {
                        format = new System.Globalization.CultureInfo("en-IN", true);
                        if (!DateTime.TryParse(pair[1], format, DateTimeStyles.None, out licEnddate))
                            throw new Exception("Invalid DateTime format passed in Activation key");
                    }
                }
            }
            // Only a higher serial than the stored one is applied, so replaying the current key or
            // an older one returns the invalid message. A key without an SN field keeps serial 0
            // and is therefore rejected while the stored serial is 0 or more.
            if (licSerialNum > m_SerialNumber)
            {
                m_AppLicenseName = licAppName.Trim();
                m_NumberOfDaysAllowed = licDay;
                m_NumberOfRunsAllowed = licRun;
                // The counters are reset and the start date set to now, so the new day and run
                // limits are counted from the moment of activation.
                m_NumberOfDaysCompleted = 0;
                m_NumberOfRunsCompleted = 0;
                m_EndDate = licEnddate;
                m_StartDate = DateTime.Now;
                m_LicenseLock = licLockType;
                m_License = licType;
                m_SerialNumber = licSerialNum;
                m_LastUpdatedDate = DateTime.Now;
                // ValidateLicense can still downgrade the new license to expired and then writes
                // both records, so the returned text names the type as it stands after that check.
                if (ValidateLicense())
                    return (m_AppDisplayName + ": Updated to " + BRIVATRALicenseManager.GetLicenseTypeString(this.m_License));
                else
                    return (m_AppDisplayName + " : Not updated");
            }
            else
            {
                return (m_AppDisplayName + " : Invalid License");
            }
        }

        /// <summary>
        /// Consumes the trial and check license.
        /// </summary>
        /// <returns></returns>
        public bool ConsumeTrialAndCheckLicense()
        {
            // Permanent licenses are not counted and nothing is written to the registry for them
            // here.
            if (m_License == LicenseType.PERM)
            {
                return true;
            }
            else if (m_License == LicenseType.PERM_DEVELOPER)
            {
                return true;
            }
            else
            {
                // The run is counted and the security record written before the limit is checked.
                // For example, with 12 runs allowed and 11 completed, the count becomes 12, 12 <=
                // 12 expires the license and false is returned, so only 11 calls succeed.
                m_NumberOfRunsCompleted++;
                UpdateSecurityKey();
                if ((m_License == LicenseType.DEMO) || (m_License == LicenseType.EVAL))
                {
                    // A run limit of -1 means that runs are not limited.
                    if (m_NumberOfRunsAllowed != -1
                        && (m_NumberOfRunsAllowed <= m_NumberOfRunsCompleted))
                    {
                        m_License = LicenseType.EXPIRED;
                        UpdateAllRegistry();
                        return false;
                    }
                }
                // Any type other than demo or evaluation, including one already expired, also
                // returns true, so this result reports only the run-limit check and callers read
                // License for the overall state.
                return true;
            }
        }
        /// <summary>
        /// Gets the key.
        /// </summary>
        public string GetKey()
        {
            // Builds plain, unencrypted text such as "AN:AppFrmWrk,LIC:<declared type name>,SN:3";
            // it uses the field name LIC, which none of this class's parsers read.
            var keyName = "AN:" + m_AppLicenseName;
            keyName += ",LIC:" + m_License.DeclaredName();
            keyName += ",SN:" + m_SerialNumber.ToString();
            return keyName;
        }

        /// <summary>
        /// Validates the license.
        /// </summary>
        public bool ValidateLicense()
        {
            // A dongle license is forced to PERM without any registry access.
            if (m_USBDongleLicense)
            {
                m_License = LicenseType.PERM;
                return true;
            }
            if (m_License == LicenseType.PERM
                || m_License == LicenseType.PERM_DEVELOPER)
            {
                return UpdateAllRegistry();
                // Nothing to verify. it's Full license
            }
            else if (m_License.DeclaredName().Contains("PERM"))
            {
                return UpdateAllRegistry();
            }
            else
            {
                // A stored last-update day later than the current clock expires the license
                // whatever its type.
                if (m_LastUpdatedDate > DateTime.Now)
                {
                    m_License = LicenseType.EXPIRED;
                }

                // A demo or evaluation expires once today is past the end date, or once more whole
                // days have passed since the start than are allowed. For example, with a start on
                // day 0 and 2 days allowed, day 2 is still valid (2 > 2 is false) and day 3
                // expires (3 > 2).
                if ((m_License == LicenseType.DEMO) || (m_License == LicenseType.EVAL))
                {
                    if (DateTime.Today > m_EndDate)
                    {
                        m_License = LicenseType.EXPIRED;
                    }

                    if ((DateTime.Today - m_StartDate).Days > m_NumberOfDaysAllowed)
                    {
                        m_License = LicenseType.EXPIRED;
                    }

                    if (m_NumberOfDaysAllowed <= m_NumberOfRunsCompleted)
                    {
                        m_License = LicenseType.EXPIRED;
                    }
                }
                // Every path ends by writing both records, so an expiry found here is stored, and
                // later reads load the EXPIRED type.
                return UpdateAllRegistry();
            }
        }

        /// <summary>
        /// Decrypts the specified cypher string.
        /// </summary>
        /// <param name="cypherString">The cypher string.</param>
        /// <param name="useHasing">if set to <c>true</c> [use hasing].</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        private string Decrypt(string cypherString, bool useHasing, string key)
        {
            // Reverses Encrypt: the Base64 text is decoded and then decrypted with Triple DES in
            // ECB mode with PKCS7 padding. With hashing the key is the 16-byte MD5 of the key
            // string; without it the raw UTF-8 bytes must already be a valid Triple DES key
            // length.
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cypherString);

            if (useHasing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(key);

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            try
            {
                // A wrong key or damaged text usually fails the padding check and throws a
                // CryptographicException, which reaches the caller.
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();

                return UTF8Encoding.UTF8.GetString(resultArray, 0, resultArray.Length);

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Encrypts the specified to encrypt.
        /// </summary>
        /// <param name="ToEncrypt">To encrypt.</param>
        /// <param name="useHasing">if set to <c>true</c> [use hasing].</param>
        /// <param name="Key">The key.</param>
        /// <returns></returns>
        private string Encrypt(string ToEncrypt, bool useHasing, string Key)
        {
            byte[] keyArray;
            // ECB mode with a fixed key means equal plain text always gives equal cipher text,
            // which lets RegistryUpdateHelper spot an unchanged record just by comparing value
            // names.
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(ToEncrypt);
            if (useHasing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(Key));
                hashmd5.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(Key);

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            tdes.Clear();
            // The Base64 result can contain '+', '/' and '=' and is used directly as part of a
            // registry value name.
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Reads and validate license.
        /// </summary>
        /// <param name="appName">Name of the app.</param>
        private bool ReadAndValidateLicense(string appName)
        {
            // The stored state is used only when both records are found and have enough fields.
            if (m_USBDongleLicense)
                return true;
            var result1 = false;
            bool result2 = false;
            // Both reads run even if the first fails, since the branch below depends on the pair
            // of results; a failed read may already have set some fields.
            result1 = ReadLicenseKey();
            result2 = ReadSecurityKey();

            if (!result1 || !result2)
            {
                // When neither record exists a fresh demo starts today, with an end date DEMO_DAYS
                // + 2 = 4 days later.
                if ((!result1 && !result2))
                {
                    m_License = LicenseType.DEMO;
                    m_LicenseLock = LicenseLock.SYSTEM;
                    m_NumberOfDaysCompleted = 0;
                    m_NumberOfRunsCompleted = 0;
                    m_StartDate = DateTime.Today;
                    m_EndDate = m_StartDate.AddDays(DEMO_DAYS + 2);
                    m_NumberOfDaysAllowed = DEMO_DAYS;
                    m_NumberOfDaysAllowed = DEMO_TRIALS;

                }
                else
                {
                    // When exactly one record exists, the state is written as expired, with the
                    // completed counters at the demo limits.
                    m_License = LicenseType.EXPIRED;
                    m_LicenseLock = LicenseLock.SYSTEM;
                    m_NumberOfDaysCompleted = DEMO_DAYS;
                    m_NumberOfRunsCompleted = DEMO_TRIALS;
                    m_StartDate = DateTime.Today;
                    m_EndDate = DateTime.Today;
                    m_NumberOfDaysAllowed = DEMO_DAYS;
                    m_NumberOfDaysAllowed = DEMO_TRIALS;

                }
                // After both records are written, the method reads them back. The written records
                // contain exactly the counted fields that the readers require (8 and 5), so the
                // second pass takes the success path.
                if (!UpdateAllRegistry())
                {
                    throw new Exception("In sufficient permission to run the application");
                }
                ReadAndValidateLicense(appName);
            }
            return true;

        }
        /// <summary>
        /// Reads the license key.
        /// </summary>
        /// <returns></returns>
        private bool ReadLicenseKey()
        {
            if (m_USBDongleLicense)
                return true;
            string value = "";
            // No record for this application name means there is no license record.
            if (!RegistryReadHelper(APP_LICENSE_KEY, ref value))
            {
                return false;
            }
            // Fields are matched with StartsWith, and the lock and type here are enum integers
            // written by UpdateLicenseKey, not the names used in activation keys.
            var subKeys = value.Split(new char[] { ',' });
            int count = 0;
            for (int i = 0; i < subKeys.Length; i++)
            {
                var pair = subKeys[i].Split(new char[] { ':' });
                if (pair.Length < 2)
                    continue;
                if (pair[0].StartsWith("AN"))
                {
                    // The name counts only on an exact match with the current license name.
                    if (pair[1] == m_AppLicenseName)
                    {
                        count += 1;
                    }
                }
                else if (pair[0].StartsWith("LKT"))
                {
                    var locType = 0;
                    if (int.TryParse(pair[1], out locType))
                        m_LicenseLock = (LicenseLock)locType;
                    count += 1;
                }
                else if (pair[0].StartsWith("LCT"))
                {
                    var licType = 0;
                    if (int.TryParse(pair[1], out licType))
                        m_License = (LicenseType)licType;
                    count += 1;
                }
                else if (pair[0].StartsWith("SD"))
                {
                    // Convert.ToDateTime uses the current culture and throws on text it cannot
                    // parse; the value was written with ToShortDateString, so it reads back under
                    // the same culture settings.
                    m_StartDate = Convert.ToDateTime(pair[1]);
                    count += 1;
                }
                else if (pair[0].StartsWith("LD"))
                {
                    //TryParse conversion because sometimes it was not converting into int
                    if (!int.TryParse(pair[1], out m_NumberOfDaysAllowed))
                        m_NumberOfDaysAllowed = 0;
                    count += 1;

                }
                else if (pair[0].StartsWith("LR"))
                {
                    if (!int.TryParse(pair[1], out m_NumberOfRunsAllowed))
                        m_NumberOfRunsAllowed = 0;
                    count += 1;
                }
                else if (pair[0].StartsWith("ED"))
                {
                    m_EndDate = Convert.ToDateTime(pair[1]);
                    count += 1;
                }
                else if (pair[0].StartsWith("LV"))
                {
                    // The version is read but not counted, so the eight counted fields are AN,
                    // LKT, LCT, SD, LD, LR, ED and SN.
                    m_LicVersion = pair[1];

                }
                else if (pair[0].StartsWith("SN"))
                {
                    if (!int.TryParse(pair[1], out m_SerialNumber))
                        m_SerialNumber = 0;
                    count += 1;
                }
            }
            // A record with fewer than eight counted fields is treated as missing.
            if (count < 8)
                return false;
            return true;
        }
        /// <summary>
        /// Reads the security key.
        /// </summary>
        /// <returns></returns>
        private bool ReadSecurityKey()
        {
            if (m_USBDongleLicense)
                return true;
            string value = "";

            // No record for this application name means there is no security record.
            if (!RegistryReadHelper(APP_SECURITY_KEY, ref value))
            {
                return false;
            }
            var subKeys = value.Split(new char[] { ',' });
            int count = 0;
            for (int i = 0; i < subKeys.Length; i++)
            {
                var pair = subKeys[i].Split(new char[] { ':' });
                if (pair.Length < 2)
                    continue;
                if (pair[0].StartsWith("AN"))
                {
                    // Unlike the license record, the name here counts by substring, so a longer
                    // stored name that contains the license name also matches.
                    if (pair[1].Contains(m_AppLicenseName))
                        count += 1;
                }
                else if (pair[0].StartsWith("NDC"))
                {
                    // A completed count that cannot be parsed falls back to the allowed count,
                    // which treats the limit as used up.
                    if (!int.TryParse(pair[1], out m_NumberOfDaysCompleted))
                        m_NumberOfDaysCompleted = m_NumberOfDaysAllowed;

                    count += 1;
                }
                else if (pair[0].StartsWith("NRC"))
                {
                    if (!int.TryParse(pair[1], out m_NumberOfRunsCompleted))
                        m_NumberOfRunsCompleted = m_NumberOfRunsAllowed;
                    count += 1;
                }
                else if (pair[0].StartsWith("SN"))
                {
                    if (!int.TryParse(pair[1], out m_SerialNumber))
                        m_SerialNumber = 0;
                    count += 1;
                }
                else if (pair[0].StartsWith("LUP"))
                {
                    m_LastUpdatedDate = Convert.ToDateTime(pair[1]);
                    count += 1;
                }
                else
                {
                    // Any unknown field name sets the last-update date to now; because LUP is the
                    // last field written, a later LUP value still replaces it.
                    m_LastUpdatedDate = DateTime.Now;

                }
            }
            // Five counted fields are needed, namely AN, NDC, NRC, SN and LUP, which is exactly
            // what UpdateSecurityKey writes.
            if (count < 5)
                return false;
            return true;
        }

        /// <summary>
        /// Registries the read helper.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="value">The value.</param>
        private bool RegistryReadHelper(string location, ref string value)
        {
            // The data lives in the value names themselves, not in the values. CreateSubKey opens
            // the key or creates it empty, so a missing key lists no names and the method returns
            // false.
            value = "";
            if (m_USBDongleLicense)
                return true;
            RegistryKey subKey = Registry.CurrentUser.CreateSubKey(location);
            string[] subKeys = subKey.GetValueNames();
            subKey.Close();
            for (int i = 0; i < subKeys.Length; i++)
            {
                string rKeyName = subKeys[i].Trim();
                // Only names with the four-character AppX prefix are decrypted; the rest of the
                // name is the Base64 cipher text.
                if (rKeyName.StartsWith("AppX"))
                {
                    string rcKey = rKeyName.Remove(0, 4);
                    string rpKey = Decrypt(rcKey, true, REGISTRY_ENCRIPTION);
                    var rRecords = rpKey.Split(new char[] { ',' });
                    if (rRecords.Length > 0)
                    {
                        // A record belongs to this application when its first field equals "AN:"
                        // plus the license name, and the first match found is returned; a prefixed
                        // name that fails to decrypt throws.
                        if (rRecords[0].Trim() == ("AN:" + m_AppLicenseName).Trim().ToString())
                        {
                            value = rpKey;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Registeries the update helper.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="value">The value.</param>
        private bool RegistryUpdateHelper(string location, string value)
        {
            if (m_USBDongleLicense)
                return true;
            // Several applications can share the same registry key, each with its own encrypted
            // value name, so updating one record must leave the others in place.
            RegistryKey subKey = Registry.CurrentUser.CreateSubKey(location);
            string[] subKeys = subKey.GetValueNames();
            subKey.Close();
            string rpValue = Encrypt(value, true, REGISTRY_ENCRIPTION);
            var newKeyName = "AppX" + rpValue;
            for (int i = 0; i < subKeys.Length; i++)
            {
                string rKeyName = subKeys[i].Trim();
                // An identical encrypted name means identical content, so nothing is written.
                if (newKeyName == rKeyName)
                    return true;// All registry value are same.// negligible change, so no need to update
                if (rKeyName.StartsWith("AppX"))
                {
                    string rcKey = rKeyName.Remove(0, 4);
                    string rpKey = Decrypt(rcKey, true, REGISTRY_ENCRIPTION);
                    // The first record of this application is replaced by deleting its old value
                    // name and adding the new one, with 0 as its data.
                    if (rpKey.StartsWith("AN:" + m_AppLicenseName.Trim() + ","))
                    {
                        subKey = Registry.CurrentUser.OpenSubKey(location, true);
                        subKey.DeleteValue(rKeyName, false);
                        subKey.SetValue(newKeyName, 0);
                        subKey.Close();
                        return true;
                    }
                }
            }
            // No record for this application was found, so a new value name is added next to any
            // records of other applications.
            subKey = Registry.CurrentUser.OpenSubKey(location, true);
            subKey.SetValue(newKeyName, 0);
            subKey.Close();
            return true;

        }
        /// <summary>
        /// Sets the registry value.
        /// </summary>
        /// <param name="Key">The key.</param>
        /// <param name="name">The name.</param>
        /// <param name="Value">The value.</param>
        /// <returns></returns>
        private bool SetRegistryValue(string Key, string name, string Value)
        {
            try
            {
                // Writes a named string value and creates the key path if needed; any exception is
                // reported as false instead of being thrown.
                RegistryKey rKey = Registry.CurrentUser.CreateSubKey(Key);
                rKey.SetValue(name, Value, RegistryValueKind.String);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Updates all registry.
        /// </summary>
        /// <returns></returns>
        private bool UpdateAllRegistry()
        {
            // The license record is written before the security record; a false result from either
            // raises an exception instead of returning.
            if (!UpdateLicenseKey())
            {
                throw new Exception("In sufficient permission to run the application");
            }
            if (!UpdateSecurityKey())
            {
                throw new Exception("In sufficient permission to run the application");
            }
            return true;
        }
        /// <summary>
        /// Updates the license key.
        /// </summary>
        private bool UpdateLicenseKey()
        {

            // The field names and order must match ReadLicenseKey, and AN must come first because
            // both registry helpers identify the record by its leading field. Dates are written as
            // short date strings in the current culture.
            var kValue = "AN:" + m_AppLicenseName.Trim()
                      + ",LKT:" + ((int)m_LicenseLock).ToString()
                      + ",LCT:" + ((int)m_License).ToString()
                      + ",SD:" + m_StartDate.ToShortDateString()
                      + ",LD:" + m_NumberOfDaysAllowed.ToString()
                      + ",LR:" + m_NumberOfRunsAllowed.ToString()
                      + ",ED:" + m_EndDate.ToShortDateString()
                      + ",LV:" + m_LicVersion
                      + ",SN:" + m_SerialNumber.ToString()
                      ;
            RegistryUpdateHelper(APP_LICENSE_KEY, kValue);
            return true;
        }

        /// <summary>
        /// Updates the security key.
        /// </summary>
        private bool UpdateSecurityKey()
        {
            // Days completed are recomputed from the start date on every write, not accumulated;
            // for example, a start date three days ago stores NDC:3.
            TimeSpan daysCompletedSpan = DateTime.Today - m_StartDate;
            m_NumberOfDaysCompleted = daysCompletedSpan.Days;
            var vValue = "AN:" + m_AppLicenseName
                       + ",NDC:" + m_NumberOfDaysCompleted.ToString()
                       + ",NRC:" + m_NumberOfRunsCompleted.ToString()
                       + ",SN:" + m_SerialNumber.ToString()
                       + ",LUP:" + DateTime.Now.ToShortDateString()
                       ;
            RegistryUpdateHelper(APP_SECURITY_KEY, vValue);
            return true;
        }
    }
}
