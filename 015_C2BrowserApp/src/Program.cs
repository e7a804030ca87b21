/*
 * Starts the local web server after checking that .NET Framework meets the minimum release and
 * that no conflicting instance is running. CheckActiveProcess reads the app metadata and picks the
 * port and the process name to count, and it may move to port 5002 for offline mode. It must
 * finish before CreateWebHostBuilder, because the port is read into the listen URL and later by
 * Startup. The host listens only on localhost, with a raised limit on request body size.
 */
namespace C2BrowserApp
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Microsoft.AspNetCore;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Server.Kestrel.Core;

    using AppFrameWork;

#pragma warning disable CS1591

    /// <summary>
    /// Program
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Port number of the web host
        /// </summary>
        public static int portNumber = 5001;

        /// <summary>
        /// Total Active Instance
        /// </summary>
        public static int TotalActInstance = 0;

        /// <summary>
        /// Create Web HostBuilder
        /// </summary>
        /// <param name="args">commandline array</param>
        /// <returns>IWebHostBuilder instance</returns>
        public static IWebHostBuilder CreateWebHostBuilder(string[] args) =>
            WebHost.CreateDefaultBuilder(args)
                .UseKestrel((serverOptions) =>
                {
                    // Kestrel rejects request bodies larger than this many bytes, so larger
                    // uploads fail before they reach a controller.
                    serverOptions.Limits.MaxRequestBodySize = 209715200;
                })
                .UseLibuv()
                .UseUrls($"http://localhost:{portNumber}")
                .UseStartup<Startup>();

        /// <summary>
        /// Main function
        /// </summary>
        /// <param name="args">commandline argument</param>
        public static void Main(string[] args)
        {
            // The registry check runs first; if it fails, only a message box is shown and the
            // process ends without hosting.
            bool netFxValid = Get472PlusFromRegistry();

            if (netFxValid)
            {
                // Must run before CreateWebHostBuilder: it sets portNumber, which the builder puts
                // into its URL and Startup reads for CORS and the browser launch.
                if (CheckActiveProcess(args))
                {
                    var instance=CreateWebHostBuilder(args).Build();
                    instance.Run();
                }
            }
            else
                MessageBox.Show("Please install dotnet version 4.7.2 or above.\nDownload link: https://dotnet.microsoft.com/download/dotnet-framework/thank-you/net472-web-installer");


        }

        /// <summary>
        /// Checks Active desktop process working 
        /// </summary>
        public static bool CheckActiveProcess(string[] cmdArg)
        {
            // Starts true, so the check passes unless a branch below clears it; any exception
            // other than AppConfigurationException leaves the value it had.
            bool isChecked = true;
            try
            {
                AppMetadata appMetadata = StaticJsonHelper.ReadBinaryFile();

                // An ApplicationMode with no entry in ApplicationData is logged and reported as an
                // installation error, and the start is refused.
                if (appMetadata.ApplicationData.TryGetValue(appMetadata.ApplicationMode, out var appDeatil))
                {
                    bool isOfflineMode = false;

                    if (cmdArg.Length != 0)
                    {
                        // Only the first argument is checked, ignoring case and matching any
                        // substring, so any first argument containing "offline" turns on offline
                        // mode.
                        if (cmdArg[0].ToLower().Contains("offline"))
                            isOfflineMode = true;
                    }

                    Process[] currentActiveProcess = Process.GetProcesses();
                    string proScenName = "BRIVATRA-USB-PD-C2-EPR";
                    portNumber = appDeatil.AppPortNumber;

                    // Loopback mode counts processes under a different name; the port is the same
                    // metadata value set above.
                    if (appMetadata.ApplicationMode == AppType.BRIVATRA_USB_PD_LOOPBACK)
                    {
                        proScenName = "vdpwrbrowserapp";
                        portNumber = appDeatil.AppPortNumber;
                    }

                    if (currentActiveProcess.Length != 0)
                    {
                        var instances = GetActiveDesktopCnt(currentActiveProcess, proScenName);
                        instances = instances ?? new List<Process>();
                        TotalActInstance = instances.Count;

                        // Three or more matching processes always refuse the start. With two or
                        // fewer, offline mode moves to port 5002 and proceeds; otherwise two
                        // processes refuse and one proceeds. For example, two processes and an
                        // "offline" argument start on 5002, while two without it show the message
                        // and return false.
                        if (TotalActInstance > 2)
                        {
                            MessageBox.Show($"{appDeatil.AppDisplayName} Browser Application is already running, close the active instance and retry",
                            $"{appDeatil.AppDisplayName} Browser Application");

                            isChecked = false;
                        }
                        else
                        {
                            // Startup's LaunchBrowser treats port 5002 as the offline signal and
                            // switches the data folder and log path.
                            if (isOfflineMode)
                                portNumber = 5002;

                            else if (TotalActInstance > 1)
                            {
                                isChecked = false;

                                MessageBox.Show($"{appDeatil.AppDisplayName} Browser Application is already running, close the active instance and retry.",
                                $"{appDeatil.AppDisplayName} Browser Application");
                            }
                        }

                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GlobalLog, "Host --> ApplicationMode in appconfiguration.json is incorrect");
                    MessageBox.Show("Installer is having a problem. Please reinstall the application.",
                                $"Installation Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);

                    isChecked = false;
                }
            }
            catch (AppFrameWork.AppConfigurationException appConEx)
            {
                MessageBox.Show(appConEx.Message,
                                    $"Installation Error",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                // Ends the process at once with exit code 1, so the return below is not reached.
                Environment.Exit(1);
            }
            catch (Exception)
            {
            }

            return isChecked;
        }

        /// <summary>
        /// Get Active Desktop Count
        /// </summary>
        /// <param name="allProcesses">Process list</param>
        /// <param name="strCurrentAppName">Current App Name</param>
        /// <returns>Process List</returns>
        static List<Process> GetActiveDesktopCnt(Process[] allProcesses, string strCurrentAppName)
        {
            // Matches by exact process name, ignoring case; if enumeration throws, the empty list
            // is returned instead.
            List<Process> lstActiveProcess = new List<Process>();
            try
            {
                //Searches the matching process by application name
                lstActiveProcess = allProcesses.Where(x => x.ProcessName.Equals(strCurrentAppName, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            catch (Exception)
            {
            }

            return lstActiveProcess;
        }

#pragma warning restore CS1591

        private static bool Get472PlusFromRegistry()
        {
            const string subkey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";

            // Reads the 32-bit registry view of the local machine hive; a missing key or a missing
            // Release value yields false.
            using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    return Is472PlusVersion((int)ndpKey.GetValue("Release"));
                }
                else
                {
                    return false;
                }
            }
        }

        internal static bool Is472PlusVersion(int releaseKey)
        {
            // Any Release value at or above 461808 passes; lower values fail.
            return releaseKey >= 461808;
        }
    }
}
