/*
 * Base class for a custom test step. Subclasses override the empty virtual hooks to show a GUI,
 * load, save, create and run the step, and override LicenseName or GetOtherLicenseNames to tie the
 * step to licenses. ValidateLicense allows the step in two cases: a key decoded from a per-user
 * registry value equals a fixed ID, or the framework's license list holds a developer license
 * under one of the step's license names.
 */
using AppFramworkComponents.TestListObj;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace AppFramworkComponents.TestImplementation
{
    public class CustomTestStepModule
    {
        public string ScriptName = "";

        public string ModuleName = "CustomTestStepModule";

        public TestNode oTestNode = null;

        public object CustomTestStep = null;

        public string TestTag = "";

        /// <summary>
        /// Reads the Pid value and parses its dash-separated hex bytes. Each pair of bytes is
        /// combined into a 16-bit value, high byte first, and the code of the matching KeyID
        /// character is subtracted, cycling through KeyID. For example, "01-2C" gives 1*256+44 =
        /// 300, less the first key character's code. A missing key or value yields an empty string.
        /// </summary>
        private string GetDeveloperHashKey()
        {

            try
            {
                RegistryKey oKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CLASSES\.GspdmL");
                if ((oKey) == null) { return ""; }
                string sDvlr = (string)oKey.GetValue("Pid");
                if ((sDvlr) == (null)) { return ""; }
                if ((sDvlr) == ("")) { return ""; }

                string[] lSplit = sDvlr.Split('-');
                if ((lSplit) == (null)) { return ""; }
                if (lSplit.Length == 0) { return ""; }

                List<byte> lDVlrInfo = new List<byte>();

                for (int i = 0; i < lSplit.Length; i++)
                {
                    // Convert.ToByte throws on a token that is not hex or is above FF, and the
                    // catch then returns an empty string for the whole key.
                    lDVlrInfo.Add(Convert.ToByte(lSplit[i], 16));
                }

                string strRet = "";
                for (int i = 0; i < lDVlrInfo.Count; i += 2)
                {
                    // Bytes are read two at a time, so an odd byte count makes lDVlrInfo[i + 1]
                    // throw, and the method returns an empty string.
                    short iTemp = (short)( (lDVlrInfo[i] << 8) + (lDVlrInfo[i + 1]));

                    strRet += ((char)(iTemp - KeyID[((i / 2) % KeyID.Length)])).ToString();
                }
                return strRet;
            }
            catch (Exception)
            {
                return "";
            }

        }

        private string SuperDeveloperID = "<SUPER_DEVELOPER_ID>";


        private string KeyID = "<DEVELOPER_KEY_ID>";

        /// <summary>
        /// Whatever name it has to tested, it should return same String
        /// on all instances of the application.
        /// Here can one or more string.
        /// </summary>
        /// <returns></returns>
        protected virtual String LicenseName()
        {
            return "Framework Test Solution";
        }

        protected virtual List<string> GetOtherLicenseNames()
        {
          return  new List<string>();
        }

        public virtual bool ValidateLicense()
        {
            try
            {
                // The decoded key is checked first, and a match skips the license list entirely.
                if (GetDeveloperHashKey() == SuperDeveloperID)
                {
                    return true;
                }
                for (int i = 0; i < AppFrameWorkHelper.LicenseManager.AppLicenseList.Count; i++)
                {
                    // Names are compared after trimming both sides, exactly and case-sensitively.
                    // Only DEMO_DEVELOPER and PERM_DEVELOPER pass; other license types under the
                    // same name let the search continue.
                    if (AppFrameWorkHelper.LicenseManager.AppLicenseList[i].AppLicenseName.Trim() == LicenseName().Trim())
                    {
                        if(AppFrameWorkHelper.LicenseManager.AppLicenseList[i].License == LicenseType.DEMO_DEVELOPER  ||
                            AppFrameWorkHelper.LicenseManager.AppLicenseList[i].License == LicenseType.PERM_DEVELOPER)
                        {
                            return true;
                        }
                    }
                }

                // A null list from an override is skipped; each extra name is checked against the
                // whole license list with the same developer-type rule.
                var l = GetOtherLicenseNames();
                if (l != null)
                {
                    for (int j = 0; j < l.Count; j++)
                    {
                        for (int i = 0; i < AppFrameWorkHelper.LicenseManager.AppLicenseList.Count; i++)
                        {
                            if (AppFrameWorkHelper.LicenseManager.AppLicenseList[i].AppLicenseName.Trim() == l[j].Trim())
                            {
                                if (AppFrameWorkHelper.LicenseManager.AppLicenseList[i].License == LicenseType.DEMO_DEVELOPER ||
                                    AppFrameWorkHelper.LicenseManager.AppLicenseList[i].License == LicenseType.PERM_DEVELOPER)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }



            // Reached when nothing matched or when any exception was swallowed above, so errors
            // result in a refusal.
            return false;
        }


        /// <summary>
        /// Default returns OK without showing any window.
        /// </summary>
        public virtual System.Windows.Forms.DialogResult LoadGUI()
        {
            return System.Windows.Forms.DialogResult.OK;
        }

        public virtual void SaveStep()
        {
            
        }

        public virtual void LoadStep()
        {
            
        }

        /// <summary>
        /// The user defined test method prefix path
        /// </summary>
        /// <returns></returns>
        public virtual String GetPrefixPath()
        {
            return "CustomStep";
        }

        
        public virtual void RunStep()
        {
            
        }

        public virtual void CreateObject()
        {
            
        }

    }
}
