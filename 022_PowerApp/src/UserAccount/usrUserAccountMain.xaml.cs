/*
 * Shows the signed-in user's account and license state and handles the account buttons. The
 * constructor copies display values from the owning frmUserAccount and uses licenseType,
 * activationRequest, requestStatus and daysLeft to decide which buttons appear. After that,
 * btnActivate's label is the state that BtnActivate_Click branches on. Update checks and
 * activation requests are form-encoded POSTs whose JSON replies are parsed into
 * PostbackMessageUpdate, with a splash screen shown until the reply arrives or the request fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO.Ports;
using Newtonsoft.Json;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Forms.Application;
using Brushes = System.Windows.Media.Brushes; 

namespace PowerApp.UserAccount
{
    /// <summary>
    /// Interaction logic for usrUserAccountMain.xaml
    /// </summary>
    public partial class usrUserAccountMain : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Owning account window: the source of every displayed value and the target of Switch,
        /// Close and the license calls.
        /// </summary>
        private frmUserAccount mParent;
        public usrUserAccountMain(frmUserAccount p)
        {
            InitializeComponent();
            mParent = p;

            displayName.Content = "Welcome, " + mParent.displayName;
            pcSerial.Content = mParent.strMyPCSerialNum;
            licenseType.Content = mParent.licenseStatus;
            hostID.Text = mParent.hostID;

            // Expired license: the update check is hidden. With no request yet, the button offers
            // to request activation; with a request pending (activationRequest > 0, requestStatus
            // 0), it is greyed out and disabled. Any other combination keeps the XAML label, which
            // BtnActivate_Click treats as a switch to the Activate view.
            if (mParent.licenseType == "EXPIRED")
            {
                btnCheck.Visibility = Visibility.Hidden;

                if (mParent.activationRequest == 0)
                {
                    btnActivate.Content = "Request for Activation";
                }
                else if(mParent.activationRequest > 0 && mParent.requestStatus == 0)
                {
                    btnActivate.Content = "Processing your request...";
                    btnActivate.Foreground = Brushes.DarkGray;
                    btnActivate.IsEnabled = false;
                }

            }
            else
            {
                // Active license: Buy stays visible only with 30 days or fewer left, so 45 days
                // hides it and 30 keeps it. Activation is not offered.
                if (mParent.daysLeft > 30)
                {
                    btnBuy.Visibility = Visibility.Hidden;
                }

                btnActivate.Visibility = Visibility.Hidden;
                
            }

        }

        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            // Opens the purchase page in the default browser.
            Process.Start("https://payments.licensing.example/");
        }

        private void BtnLogOut_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you want to log out?", "System Message",
                System.Windows.MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // The saved account file sits beside the executable. Only if it exists is it
                // deleted and the window closed; if it is missing, confirming does nothing.
                string target_dir = Application.StartupPath;
                string fullPath = target_dir + "\\PowerAppUserAccount.xml";
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                    mParent.DisableUploadButton();
                    mParent.Close();
                }
            }
        }

        private async void BtnCheck_ClickAsync(object sender, RoutedEventArgs e)
        {
            SplashScreen splash = new SplashScreen();
            splash.splashScreenLabel.Content = "Checking for updates...Please wait...";
            splash.Show();
            try
            {
                // Each click creates a new HttpClient, and every request carries the API access
                // header.
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("grlapiaccesstoken", "YOUR_API_ACCESS_TOKEN");

                // Reports product 1 at version 1 to the server; a positive data field in the reply
                // means an update is available.
                var postValues = new Dictionary<string, string>
                {
                    {"objective", "checkforupdates" },
                    {"productid", "1"},
                    {"currentversion", "1" }
                };

                var postContent = new FormUrlEncodedContent(postValues);
                HttpResponseMessage postResponse = await client.PostAsync("https://licensing.example/api/endpoint/", postContent);
                string postResponseString = await postResponse.Content.ReadAsStringAsync();

                PostbackMessageUpdate postbackMessageUpdate = JsonConvert.DeserializeObject<PostbackMessageUpdate>(postResponseString);
                if (postbackMessageUpdate.data > 0)
                {
                    splash.Close();
                    MessageBoxResult result = System.Windows.MessageBox.Show("An update package is available, do you want to download it?", "System Message",
                System.Windows.MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        Process.Start("https://licensing.example/file_sharing/demo.zip");
                    }        
                }
                else
                {
                    splash.Close();
                    MessageBoxResult result = System.Windows.MessageBox.Show("Software version is up-to-date.", "System Message",
                    System.Windows.MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                splash.Close();
                System.Windows.MessageBox.Show("Connection failed. Please check your internet connection and try it again.", "System Message");
            }

        }


        private async void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            // The button's label holds the state set by the constructor or by a successful
            // request, so the click is routed by comparing text.
            string btnAction = btnActivate.Content.ToString();

            if (btnAction == "Request for Activation")
            {
                if (mParent.licenseType == "EXPIRED")
                {
                    // Called on the parent before the request fields are read from it.
                    mParent.UpdateLicenseInfo();
                    SplashScreen splash = new SplashScreen();
                    splash.splashScreenLabel.Content = "Submitting your request...Please wait...";
                    splash.Show();
                    try
                    {
                        HttpClient client = new HttpClient();
                        client.DefaultRequestHeaders.Add("grlapiaccesstoken", "YOUR_API_ACCESS_TOKEN");

                        // Concatenating with an empty string turns each value into text for the
                        // form body.
                        var postValues = new Dictionary<string, string>
                {
                    {"objective", "requestactivation" },
                    {"userid", ""+mParent.userID},
                    {"pcserial", ""+mParent.strMyPCSerialNum},
                    {"hostid", ""+mParent.hostID},
                    {"status", ""+mParent.licenseType}
                };

                        var postContent = new FormUrlEncodedContent(postValues);
                        HttpResponseMessage postResponse = await client.PostAsync("https://licensing.example/api/endpoint/", postContent);
                        string postResponseString = await postResponse.Content.ReadAsStringAsync();

                        PostbackMessageUpdate postbackMessageUpdate = JsonConvert.DeserializeObject<PostbackMessageUpdate>(postResponseString);

                        // A status of true means the request was accepted. The button then shows
                        // the same pending state the constructor uses when requestStatus is 0.
                        if (postbackMessageUpdate.status)
                        {
                            splash.Close();
                            System.Windows.MessageBox.Show("Request has been submitted successfully.", "System Message",
                            System.Windows.MessageBoxButton.OK);

                            btnActivate.Content = "Processing your request...";
                            btnActivate.Foreground = Brushes.DarkGray;
                            btnActivate.IsEnabled = false;

                        }
                        else
                        {
                            splash.Close();
                            System.Windows.MessageBox.Show("Something's wrong, please contact system administrator.", "System Message");
                        }

                    }
                    catch (Exception ex)
                    {
                        splash.Close();
                        System.Windows.MessageBox.Show("Connection Failed. Please check your internet connection and try it again.", "System Message");
                    }
                }
                else
                {
                    // Not expired: the request is refused locally and the button is hidden.
                    MessageBoxResult result = System.Windows.MessageBox.Show("Invalid request. License already activated.", "System Message",
                    System.Windows.MessageBoxButton.OK);
                    btnActivate.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // Any other label switches the parent to its Activate view.
                mParent.Switch("Activate");
            }


        }

    }

    /// <summary>
    /// Shape of the server's JSON reply, filled by property name. status is read after an
    /// activation request and data after an update check.
    /// </summary>
    public class PostbackMessageUpdate
    {
        public bool status { get; set; }
        public string error { get; set; }
        public int data { get; set; }
    }
}
