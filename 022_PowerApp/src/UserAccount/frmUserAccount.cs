using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using AppFrameWork;

namespace PowerApp.UserAccount
{
    /// <summary>
    /// User account window: hosts the login, sign-up, sign-up-success and account screens (Switch)
    /// and keeps the account and licence details those screens read and fill.
    /// </summary>
    public class frmUserAccount : Window
    {
        /// <summary>What is remembered of a login (PowerAppUserAccount.xml next to the program).</summary>
        [Serializable]
        public class RememberUser
        {
            public string accesstoken { get; set; }
        }

        private readonly MainWindow main;

        public string accesstoken;
        public string displayName;
        public string userID;
        public string licensekey;
        public int activationRequest;
        public int requestStatus;
        public int activationStatus;
        public string productID;
        public string hostID;
        public string systemID;
        public string systemName;
        public string strMyPCSerialNum;
        /// <summary>Licence type as the main window names it: PERM, DEMO, ... or EXPIRED.</summary>
        public string licenseType;
        /// <summary>Licence line shown to the user.</summary>
        public string licenseStatus;
        public int daysLeft;
        /// <summary>Set for engineer and admin roles.</summary>
        public bool IsUploadEnabled { get; private set; }

        public frmUserAccount(MainWindow mainWindow)
        {
            main = mainWindow;
            Title = "User Account"; Width = 480; Height = 560; WindowStartupLocation = WindowStartupLocation.CenterOwner;
            UpdateLicenseInfo();
        }

        /// <summary>
        /// Reads this system's ids and the application's licence state from the licence manager.
        /// </summary>
        public void UpdateLicenseInfo()
        {
            productID = main.PowerAppLicenseName;
            hostID = main.GetLicenseHostID();
            systemID = main.GetSystemID();
            systemName = Environment.MachineName;
            strMyPCSerialNum = systemID;
            licenseType = "EXPIRED";
            daysLeft = 0;
            foreach (AppFrameWork.AppLicense item in AppFramworkComponents.AppFrameWorkHelper.LicenseManager.AppLicenseList)
            {
                if (item.AppLicenseName.ToLower() == productID.ToLower())
                {
                    licenseType = item.License.DeclaredName().ToUpper();
                    daysLeft = item.NumberOfDaysLeft;
                }
            }
            licenseStatus = licenseType == "EXPIRED" ? "License expired" : licenseType == "PERM" ? "Permanent license" : "License expires in " + daysLeft + " days";
        }

        public string ActivateProductLicense(string key)
        {
            return main.ActivateProductLicense(key);
        }

        public void EnableUploadButton() { IsUploadEnabled = true; }

        public void DisableUploadButton() { IsUploadEnabled = false; }

        /// <summary>Shows the named screen: Login, Signup, SignupSuccess or Main.</summary>
        public void Switch(string screen)
        {
            switch (screen)
            {
                case "Signup": Content = new usrSignup(this); break;
                case "SignupSuccess": Content = new usrSignupSuccess(this); break;
                case "Main": Content = new usrUserAccountMain(this); break;
                default: Content = new usrLogin(this); break;
            }
        }

        /// <summary>
        /// Opens the window: with a remembered login it signs in silently and shows the account
        /// screen, otherwise (or when that fails) the login screen.
        /// </summary>
        public async void ShowAccountFormAsync()
        {
            string file = System.Windows.Forms.Application.StartupPath + "\\PowerAppUserAccount.xml";
            usrLogin login = new usrLogin(this);
            Content = login;
            if (File.Exists(file))
            {
                try
                {
                    RememberUser user;
                    using (StreamReader reader = new StreamReader(file))
                        user = (RememberUser)new XmlSerializer(typeof(RememberUser)).Deserialize(reader);
                    accesstoken = user.accesstoken;
                    if (await login.logOnAccesstoken(user.accesstoken))
                        Switch("Main");
                }
                catch (Exception ex)
                {
                    Logger.WriteLog("frmUserAccount", "ShowAccountFormAsync()", ex.Message);
                }
            }
            ShowDialog();
        }
    }
}
