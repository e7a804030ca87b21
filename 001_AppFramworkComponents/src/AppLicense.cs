using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;


namespace AppFramworkComponents
{
    // a simple class to encapsulate the license information of the current User
    public class AppLicense
    {
        #region constants
        const int DEMO_DAYS = 2;
        const int DEMO_TRIALS = 12;
        string m_AppLicenseName;
        bool m_USBDongleLicense = false;
        string m_AppDisplayName;
        
        // all constants
        const string INSTALLED_APP_KEY = @"Software\Northwind Test Systems";
        const string APP_LICENSE_KEY = @"SOFTWARE\CLASSES\.gazw1\OpenWithProgids";
        const string APP_SECURITY_KEY = @"SOFTWARE\CLASSES\.lak9\OpenWithProgids";
        const string REGISTRY_ENCRIPTION = "REGISTRY_ENCRYPTION_KEY_PLACEHOLDER";
        const string LICENSE_UP_ENCRIPTION = "LICENSE_UP_ENCRYPTION_KEY_PLACEHOLDER";
        const string LICENSE_DN_ENCRIPTION = "LICENSE_DN_ENCRYPTION_KEY_PLACEHOLDER";
        string m_RegistryInstallKey;

        const string DISPLAY_NAME_KEY = "DisplayName";
        const string VERSION_NUMBER = "Version";
        #endregion constants

        DateTime m_StartDate;
        int m_NumberOfDaysAllowed;
        int m_NumberOfRunsAllowed;
        string m_LicVersion;
        bool m_IsInstalled;
        DateTime m_LastUpdatedDate;
        int m_SerialNumber;
        string m_BoardID;
        LicenseLock m_LicenseLock;
        LicenseType m_License;
        DateTime m_EndDate;
        int m_NumberOfDaysCompleted;
        int m_NumberOfRunsCompleted;

        public string AppLicenseName
        {
            get { return m_AppLicenseName; }
            set { m_AppLicenseName = value; }
        }
        public string AppDisplayName
        {
            get
            {
                if (m_AppDisplayName == "")
                    return m_AppLicenseName;
                else
                    return m_AppDisplayName;
            }
            set { m_IsInstalled = true; m_AppDisplayName = value; }
        }
        public bool IsInstalled
        {
            get { return m_IsInstalled; }
            set { m_IsInstalled = value; }
        }
        public string LicVersion
        {
            get { return m_LicVersion; }
            set { m_LicVersion = value; }
        }

        public int SerialNumber
        {
            get { return m_SerialNumber; }
            set { m_SerialNumber = value; }
        }

        //===== Constructors ==========
        public AppLicense(string boardID, string appLicenseName)
        {
            m_USBDongleLicense = false;

            m_LicenseLock = LicenseLock.SYSTEM;
            m_License = LicenseType.EXPIRED;
            m_EndDate = System.DateTime.Now;
            m_NumberOfDaysCompleted = DEMO_DAYS + 1; // 0 based
            m_NumberOfRunsCompleted = DEMO_TRIALS + 1; // 0 based
            m_NumberOfDaysAllowed = DEMO_DAYS; // 0 based
            m_NumberOfRunsAllowed = DEMO_TRIALS; // 0 based
            m_SerialNumber = 0;
            m_AppLicenseName = appLicenseName.Trim();
            m_IsInstalled = false;
            m_StartDate = System.DateTime.Today;
            m_LicVersion = "1";
            m_RegistryInstallKey = @"Software\Northwind Test Systems\" + appLicenseName;
            m_BoardID = boardID;

            ReadAndValidateLicense(appLicenseName);

        }
        public AppLicense(string boardID, string appLicenseName, LicenseLock lLockType, LicenseType lType, DateTime EndDate, int NumberOfDaysAllowed )
        {
            m_USBDongleLicense = false;

            m_LicenseLock = lLockType;
            m_License = lType;
            m_EndDate = System.DateTime.Now;
            m_NumberOfDaysCompleted = 0;
            m_NumberOfRunsCompleted = DEMO_TRIALS + 1; // 0 based
            m_NumberOfDaysAllowed = NumberOfDaysAllowed; // 0 based
            m_NumberOfRunsAllowed = DEMO_TRIALS; // 0 based
            m_SerialNumber = 0;
            m_AppLicenseName = appLicenseName.Trim();
            m_IsInstalled = false;
            m_StartDate = System.DateTime.Today;
            m_LicVersion = "1";
            m_RegistryInstallKey = @"Software\Northwind Test Systems\" + appLicenseName;
            m_BoardID = boardID;
        }
        public AppLicense(bool usbLicense, string appLicenseName)
        {
            m_USBDongleLicense = usbLicense;

            m_LicenseLock = LicenseLock.USB;
            m_License = LicenseType.PERM;

            m_AppLicenseName = appLicenseName.Trim();
            m_IsInstalled = false;
            m_BoardID = "";

            ReadAndValidateLicense(appLicenseName);

        }        
        // consume a trial and check whether license is still valid
        public bool ConsumeTrialAndCheckLicense ()
        {
            if (m_License == LicenseType.PERM)
                return true;
            if (m_License == LicenseType.PERM_DEVELOPER)
                return true;

            m_NumberOfRunsCompleted++;
            UpdateSecurityKey();

            if ( (m_License == LicenseType.DEMO) ||
                (m_License == LicenseType.EVAL) )
            {
                if (m_NumberOfRunsAllowed != -1)
                    if ( m_NumberOfRunsAllowed <= m_NumberOfRunsCompleted )
                    {
                        // expired
                        m_License = LicenseType.EXPIRED;
                        this.UpdateAllRegistry();
                        return false;
                    }
            }
            return true;
        }
        bool UpdateAllRegistry()
        {
            if (!this.UpdateLicenseKey())
            {
                throw new Exception("In sufficient permission to run the application");
            }
            if (!this.UpdateSecurityKey())
            {
                throw new Exception("In sufficient permission to run the application");
            }
            return true;
        }
        bool UpdateSecurityKey()
        {
            TimeSpan tsElapsedTime = System.DateTime.Today - m_StartDate;
            m_NumberOfDaysCompleted = tsElapsedTime.Days;

            string sCurrentTime = DateTime.Now.ToShortDateString();
            System.DateTime dt = DateTime.ParseExact(DateTime.Now.Month.ToString("D2") + "/" + DateTime.Now.Day.ToString("D2") + "/" + DateTime.Now.Year.ToString(), "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            sCurrentTime = dt.ToString("MM/dd/yyyy");

            // encrypt the key
            string sAppLicence = "AN:" + m_AppLicenseName + ",NDC:" + m_NumberOfDaysCompleted.ToString() + ",NRC:" + m_NumberOfRunsCompleted.ToString() + ",SN:" + m_SerialNumber.ToString() + ",LUP:" + sCurrentTime;
            RegistryUpdateHelper(APP_SECURITY_KEY, sAppLicence); // encrypted string

            return true;
        }
        bool UpdateLicenseKey()
        {
            string sStartDate = m_StartDate.ToShortDateString();
            DateTime dt = DateTime.ParseExact(m_StartDate.Month.ToString("D2") + "/" + m_StartDate.Day.ToString("D2") + "/" + m_StartDate.Year.ToString(), "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            sStartDate = dt.ToString("MM/dd/yyyy");            

            string sEndDate = m_EndDate.ToShortDateString(); 
            dt = DateTime.ParseExact(m_EndDate.Month.ToString("D2") + "/" + m_EndDate.Day.ToString("D2") + "/" + m_EndDate.Year.ToString(), "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            sEndDate = dt.ToString("MM/dd/yyyy");            

            string sAppLicence = "AN:" + m_AppLicenseName.Trim() + ",LKT:" + ((int)m_LicenseLock).ToString() + ",LCT:" + ((int)m_License).ToString() + ",SD:" + sStartDate +
                ",LD:" + m_NumberOfDaysAllowed.ToString() + ",LR:" + m_NumberOfRunsAllowed.ToString() + ",ED:" + sEndDate + ",LV:" + m_LicVersion + ",SN:" + m_SerialNumber.ToString(); ;
            RegistryUpdateHelper(APP_LICENSE_KEY, sAppLicence); // encrypted string            
            return true;
        }

        bool RegistryUpdateHelper(string location, string value)
        {
            if (m_USBDongleLicense)
                return true; // do not update

            // get all values and check whether the
            // software exists already
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(location);
            String[] aVals = registryKey.GetValueNames();
            registryKey.Close();
            string encyptyString = Encrypt(value, true, REGISTRY_ENCRIPTION);
            string newKeyName = "AppX" + encyptyString;
            // if the key name exists already, then return
            for (int i = 0; i < aVals.Length; i++)
            {
                string val = aVals[i].Trim();
                if (newKeyName == val)
                    return true;
                if (val.StartsWith("AppX"))
                {
                    // app x in key
                    string encrypted = val.Remove(0, 4);
                    string kmpDecrypted = Decrypt(encrypted, true, REGISTRY_ENCRIPTION);
                    if (kmpDecrypted.StartsWith("AN:" + m_AppLicenseName.Trim() + ","))
                    {
                        // delete old that is expired and 
                        // add new key
                        registryKey = Registry.CurrentUser.OpenSubKey(location, true);
                        registryKey.DeleteValue(val, false);
                        registryKey.SetValue(newKeyName, 0);
                        registryKey.Close();
                        return true;
                    }
                }
            }
            // it was not found in list
            // create subkey instead
            registryKey = Registry.CurrentUser.OpenSubKey(location, true);
            registryKey.SetValue(newKeyName, 0);
            registryKey.Close();

            return true;
        }

        bool RegistryReadHelper(string location, ref string value)
        {
            value = "";
            if (m_USBDongleLicense)
                return true;

            // get all values and check whether the
            // software exists already
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(location);
            String[] aVals = registryKey.GetValueNames();
            registryKey.Close();
            for (int i = 0; i < aVals.Length; i++)
            {
                string val = aVals[i].Trim();
                if (val.StartsWith("AppX"))
                {
                    // app x in key
                    string encrypted = val.Remove(0, 4);
                    string kmpDecrypted = Decrypt(encrypted, true, REGISTRY_ENCRIPTION);
                    string[] aDecrypted;
                    aDecrypted = kmpDecrypted.Split(',');
                    if (aDecrypted.Length != 0)
                    {
                        if (aDecrypted[0].Trim() == ("AN:"+ m_AppLicenseName).Trim().ToString())
                        {
                            value = kmpDecrypted;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        bool SetRegistryValue(string Key, string name, string Value)
        {
            try
            {
                RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(Key);
                registryKey.SetValue(name, Value, RegistryValueKind.String);
            }
            catch (Exception)
            {
                return false;
            }
            return true;

        }
        // read the app information
        bool ReadAndValidateLicense(string appName)
        {
            if (m_USBDongleLicense)
                return true; // license verification done
            bool bLicenseKey = false;
            bool bSecurityKey = false;
            bLicenseKey = ReadLicenseKey(); // for fist time it does not exist at all. ON the first call it also creates it

            bSecurityKey = ReadSecurityKey();
            if (!bLicenseKey || !bSecurityKey)
            {
                // its either tampered with 
                if (!bLicenseKey && !bSecurityKey)
                {
                    // set to demo k
                    m_License = LicenseType.DEMO;
                    m_LicenseLock = LicenseLock.SYSTEM;
                    m_NumberOfDaysCompleted = 0;
                    m_NumberOfRunsCompleted = 0;

                    m_StartDate = System.DateTime.Today;
                    m_EndDate = m_StartDate.AddDays(DEMO_DAYS + 2);
                    m_NumberOfDaysAllowed = DEMO_DAYS;
                    m_NumberOfDaysAllowed = DEMO_TRIALS;
                }
                else
                {
                    // set to Expired
                    m_License = LicenseType.EXPIRED;
                    m_LicenseLock = LicenseLock.SYSTEM;
                    m_NumberOfDaysCompleted = DEMO_DAYS;
                    m_NumberOfRunsCompleted = DEMO_TRIALS;

                    m_StartDate = System.DateTime.Today;
                    m_EndDate = System.DateTime.Today;
                    m_NumberOfDaysAllowed = DEMO_DAYS;
                    m_NumberOfDaysAllowed = DEMO_TRIALS;
                }
                if (!UpdateAllRegistry())
                    // no way to update
                    throw new Exception("In sufficient permission to run the application");
                // read license again for integrity check
                ReadAndValidateLicense(appName);
            }
            
            return true;
       }
        bool ReadLicenseKey()
        {
            if (m_USBDongleLicense)
                return true;

            // read license key
            string sValue = "";
            // if the app does not exist, the registry goes out and add demo values
            if (!RegistryReadHelper(APP_LICENSE_KEY, ref sValue))
                return false;

            string[] aKMP;
            aKMP = sValue.Split(',');
            int nKeyFilled = 0;
            for (int i = 0; i < aKMP.Length; i++)
            {
                string[] aItem;
                aItem = aKMP[i].Split(':');
                if (aItem.Length < 2)
                    continue;
                if (aItem[0].StartsWith("AN"))
                {
                    if (aItem[1] == this.m_AppLicenseName)
                        nKeyFilled++;
                }
                else if (aItem[0].StartsWith("LKT"))
                {
                    int n = 0;
                    if (int.TryParse(aItem[1], out n))
                        this.m_LicenseLock = (LicenseLock)n;
                    nKeyFilled++;
                }
                else if (aItem[0].StartsWith("LCT"))
                {
                    int n = 0;
                    if (int.TryParse(aItem[1], out n))
                        this.m_License = (LicenseType)n;
                    nKeyFilled++;
                }
                else if (aItem[0].StartsWith("SD"))
                {
                    IFormatProvider culture = new System.Globalization.CultureInfo("en-US", true);
                    try
                    {
                        m_StartDate = Convert.ToDateTime(aItem[1], culture);
                    }
                    catch(Exception )
                    {
                        // try european
                        System.Globalization.CultureInfo ukCulture = System.Globalization.CultureInfo.InvariantCulture;
                        try
                        {
                            m_StartDate = DateTime.ParseExact(aItem[1], "d/M/yyyy", ukCulture);
                        }
                        catch (Exception )
                        {
                            // just set to something
                            m_StartDate = System.DateTime.Now;
                        }

                    }
                    nKeyFilled++;
                }
                else if (aItem[0].StartsWith("LD"))
                {
                    // read string directly :: number of days allowed between start date and end date for trial
                    if (!int.TryParse( aItem[1], out m_NumberOfDaysAllowed)) m_NumberOfDaysAllowed = 0;
                    nKeyFilled++;

                }
                else if (aItem[0].StartsWith("LR"))
                {
                    if (!int.TryParse(aItem[1], out m_NumberOfRunsAllowed)) m_NumberOfRunsAllowed = 0;
                    nKeyFilled++;
                }
                else if (aItem[0].StartsWith("ED"))
                {
                    IFormatProvider culture = new System.Globalization.CultureInfo("en-US", true);
                    try
                    {
                        m_EndDate = Convert.ToDateTime(aItem[1], culture);
                    }
                    catch (Exception )
                    {
                        // try european
                        System.Globalization.CultureInfo ukCulture = System.Globalization.CultureInfo.InvariantCulture;
                        try
                        {
                            m_EndDate = DateTime.ParseExact(aItem[1], "d/M/yyyy", ukCulture);

                        }
                        catch (Exception )
                        {
                            // just set to something
                            m_EndDate = System.DateTime.Now;
                        }

                    }
                    nKeyFilled++;
                }
                else if (aItem[0].StartsWith("LV"))
                {
                    // read license version
                    m_LicVersion = aItem[1];
                }
                else if (aItem[0].StartsWith("SN"))
                {
                    if (!int.TryParse( aItem[1], out m_SerialNumber)) m_SerialNumber = 0;
                    nKeyFilled++;
                }
            }

            if (8 > nKeyFilled)
            {
                // data tampering oe invalid licese
                return false;
            }
            return true;
        }

        bool ReadSecurityKey()
        {
            if (m_USBDongleLicense)
                return true;

            // read license key
            string sValue = "";
            if (!RegistryReadHelper(APP_SECURITY_KEY, ref sValue))
                return false;

            string[] aKMP;
            aKMP = sValue.Split(',');
            int nKeyFilled = 0;
            for (int i = 0; i < aKMP.Length; i++)
            {
                string[] aItem;
                aItem = aKMP[i].Split(':');
                if (aItem.Length < 2)
                    continue;
                if (aItem[0].StartsWith("AN"))
                {
                    if (aItem[1].Contains(m_AppLicenseName))
                        nKeyFilled++;
                }
                else if (aItem[0].StartsWith("NDC"))
                {
                    if (!int.TryParse(aItem[1], out m_NumberOfDaysCompleted)) m_NumberOfDaysCompleted = m_NumberOfDaysAllowed;
                    nKeyFilled++;
                }
                else if (aItem[0].StartsWith("NRC"))
                {
                    if (!int.TryParse(aItem[1], out m_NumberOfRunsCompleted)) m_NumberOfRunsCompleted = m_NumberOfRunsAllowed;
                    nKeyFilled++;
                }
                else if (aItem[0].StartsWith("SN"))
                {
                    if (!int.TryParse(aItem[1], out m_SerialNumber)) m_SerialNumber = 0;
                    nKeyFilled++;
                }
                else if (aItem[0].StartsWith("LUP"))
                {
                    IFormatProvider culture = new System.Globalization.CultureInfo("en-US", true);
                    try
                    {
                        m_LastUpdatedDate = Convert.ToDateTime(aItem[1], culture);
                    }
                    catch (Exception )
                    {
                        // try european
                        System.Globalization.CultureInfo ukCulture = System.Globalization.CultureInfo.InvariantCulture;
                        try
                        {
                            m_LastUpdatedDate = DateTime.ParseExact(aItem[1], "d/M/yyyy", ukCulture);

                        }
                        catch (Exception )
                        {
                            // just set to something
                            m_LastUpdatedDate = System.DateTime.Now;
                        }
                    }
                    nKeyFilled++;
                }
                else
                {
                    m_LastUpdatedDate = System.DateTime.Now;
                }
            }

            if (5 > nKeyFilled)
            {
                // data tampering oe invalid
                return false;
            }
            return true;
        }

        // validate the license
        public bool ValidateLicense()
        {
            if (m_USBDongleLicense)
            {
                // its one time license
                m_License = LicenseType.PERM;
                return true;
            }

            LicenseType lSaveLType = m_License;

            if (m_License == LicenseType.PERM)
            {
                return UpdateAllRegistry();
            }
            if (m_License == LicenseType.PERM_DEVELOPER)
            {
                return UpdateAllRegistry();
            }
            // if the license type has PERM in it, its perm license
            if (m_License.ToString().Contains("PERM"))
            {
                return UpdateAllRegistry();
            }


            // validate system clock change
            // check the clock
            if (m_LastUpdatedDate > DateTime.Now)
            {
                m_License = LicenseType.EXPIRED;
            }
            if ((m_License == LicenseType.DEMO) ||
                (m_License == LicenseType.EVAL))
            {
                // first check end date
                if (System.DateTime.Today > m_EndDate)
                {
                    // expired
                    m_License = LicenseType.EXPIRED;
                }
                if ((System.DateTime.Today - m_StartDate).Days > m_NumberOfDaysAllowed)
                {
                    m_License = LicenseType.EXPIRED;
                }
                if (m_NumberOfDaysAllowed <= m_NumberOfRunsCompleted)
                {
                    m_License = LicenseType.EXPIRED;
                }
            }
           
            return UpdateAllRegistry();
        }

        #region Public properties
        public LicenseLock LicenseLockType
        {
            get { return m_LicenseLock; }
            set { m_LicenseLock = value; if (m_LicenseLock == LicenseLock.USB) m_USBDongleLicense = true; }
        }
        public LicenseType License
        {
            get { return m_License; }
            set { m_License = value; }
        }
        public DateTime EndDate
        {
            get { return m_EndDate; }
            set { m_EndDate = value; }
        }

        public int NumberOfDaysLeft
        {
            get { return (m_NumberOfDaysAllowed - m_NumberOfDaysCompleted); }
        }
        public int NumberOfTrialsLeft
        {
            get { return (m_NumberOfRunsAllowed - m_NumberOfRunsCompleted); }
        }

        #endregion Public properties

        #region encripting license key

        string Encrypt(string ToEncrypt, bool useHasing, string Key)
        {
            byte[] keyArray;
            byte[] encryptArray = UTF8Encoding.UTF8.GetBytes(ToEncrypt);

            if (useHasing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(Key));
                hashmd5.Clear();
            }
            else
            {
                keyArray = UTF8Encoding.UTF8.GetBytes(Key);
            }

            TripleDESCryptoServiceProvider masterKey = new TripleDESCryptoServiceProvider();
            masterKey.Key = keyArray;
            masterKey.Mode = System.Security.Cryptography.CipherMode.ECB;
            masterKey.Padding = PaddingMode.PKCS7;
            ICryptoTransform crypter = masterKey.CreateEncryptor();
            byte[] resultArray =
              crypter.TransformFinalBlock(encryptArray, 0, encryptArray.Length);
            masterKey.Clear();

            return Convert.ToBase64String(
                resultArray, 0, resultArray.Length);
        }
        string Decrypt(string cypherString, bool useHasing, string key)
        {

            byte[] keyArray;
            byte[] decryptArray =
            Convert.FromBase64String(cypherString);

            if (useHasing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
            {
                keyArray = UTF8Encoding.UTF8.GetBytes(key);
            }

            TripleDESCryptoServiceProvider masterKey = new TripleDESCryptoServiceProvider();
            masterKey.Key = keyArray;
            masterKey.Mode = System.Security.Cryptography.CipherMode.ECB;
            masterKey.Padding = PaddingMode.PKCS7;
            ICryptoTransform crypter = masterKey.CreateDecryptor();
            try
            {
                byte[] resultArray =
              crypter.TransformFinalBlock(decryptArray, 0, decryptArray.Length);
                masterKey.Clear();
                return UTF8Encoding.UTF8.GetString(
                    resultArray, 0, resultArray.Length);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion encripting licence key

        public string ActivateLicense(string activationKey)
        {
            // dont do this if USB license running
            if (m_USBDongleLicense)  return(m_AppDisplayName + ": USB Dongle License");

            string returnStr = "Invalid License Key";
            string eVal = Decrypt(activationKey, true, LICENSE_DN_ENCRIPTION);

            string[] aDecrypted;
            aDecrypted = eVal.Split(',');

            // decrypt and check the software name
            string sAppName = "";
            int nSerialNumber = 0;
            LicenseLock lLockType = LicenseLock.SYSTEM;
            LicenseType lType = LicenseType.EXPIRED;
            int nLDays = 0;
            int nLRuns = 0;
            DateTime dtEndDate = System.DateTime.Now; 

            for (int i = 0; i < aDecrypted.Length; i++)
            {
                string[] aItem;
                aItem = aDecrypted[i].Split(':');
                if (aItem.Length < 2)
                    continue;
                
                else if (aItem[0].Contains("AN"))
                    sAppName = aItem[1];
                else if (aItem[0].Contains("SN"))
                    int.TryParse(aItem[1], out nSerialNumber);

                else if (aItem[0].Contains("LKT"))
                {
                    int n = 0;
                    // locktype
                    if (aItem[1].Contains(LicenseLock.SYSTEM.ToString()))
                        lLockType = LicenseLock.SYSTEM;
                    else if (aItem[1].Contains(LicenseLock.INST.ToString()))
                        lLockType = LicenseLock.INST;
                    else if (aItem[1].Contains(LicenseLock.USB.ToString()))
                        lLockType = LicenseLock.USB;
                    else if (aItem[1].Contains(LicenseLock.VOLATILE.ToString()))
                        lLockType = LicenseLock.VOLATILE;
                    else
                         lLockType = LicenseLock.SYSTEM;
                }
                else if (aItem[0].Contains("LCT"))
                {
                    // license type
                    int n = 0;
                    if (aItem[1] == LicenseType.DEMO.ToString() )                        
                        lType = LicenseType.DEMO;
                    else if (aItem[1].Contains(LicenseType.EVAL.ToString()))
                        lType = LicenseType.EVAL;
                    else if(aItem[1].Contains(LicenseType.EXPIRED.ToString()))
                        lType = LicenseType.EXPIRED;
                    else if (aItem[1] == LicenseType.PERM.ToString())
                        lType = LicenseType.PERM;
                    else if (aItem[1] == LicenseType.PERM_DEVELOPER.ToString())
                        lType = LicenseType.PERM_DEVELOPER;
                    else if (aItem[1].Contains(LicenseType.DEMO_DEVELOPER.ToString()))
                        lType = LicenseType.DEMO_DEVELOPER;
                    else
                        lType = LicenseType.EXPIRED;
                }
                else if (aItem[0].Contains("LD"))
                    int.TryParse(aItem[1], out nLDays);
                else if (aItem[0].Contains("LR"))
                    int.TryParse(aItem[1], out nLRuns);
                else if (aItem[0].Contains("ED"))
                {
                    // enddate
                    IFormatProvider culture = new System.Globalization.CultureInfo("en-US", true);
                    if( ! DateTime.TryParse(aItem[1], culture, System.Globalization.DateTimeStyles.None, out dtEndDate))
                    {
                        // viceversa
                        culture = new System.Globalization.CultureInfo("en-IN", true);
                        if( ! DateTime.TryParse(aItem[1], culture, System.Globalization.DateTimeStyles.None, out dtEndDate))
                        {
                            throw new Exception("Invalid DateTime format passed in Activation key");
                        }
                    }
                }
            }


            // now upgrade the license
            if( nSerialNumber > this.m_SerialNumber)
            {
                // update all
                m_AppLicenseName = sAppName.Trim();
                m_NumberOfDaysAllowed = nLDays;
                m_NumberOfRunsAllowed = nLRuns;
                m_NumberOfDaysCompleted = 0;
                m_NumberOfRunsCompleted = 0;
                m_EndDate = dtEndDate;
                m_StartDate = System.DateTime.Now;
                m_LicenseLock = lLockType;
                m_License = lType;
                m_SerialNumber = nSerialNumber;
                m_LastUpdatedDate = DateTime.Now;
                if( ValidateLicense())
                    return m_AppDisplayName + ": Updated to " + BRIVATRALicenseManager.GetLicenseTypeString(m_License);
                else
                    return m_AppDisplayName + " : Not updated";
            }
            else
            {
                return m_AppDisplayName + " : Invalid License";
            }
        }


        public string GetKey()
        {
            string key = "AN:" + m_AppLicenseName;
            key += ",LIC:" + m_License.ToString();
            key += ",SN:" + m_SerialNumber.ToString();
            return key;
        }
    }



}
