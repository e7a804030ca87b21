/*
 * Decides at launch whether the local web host may start, and then runs it. Main first reads the
 * registry to find the installed framework release. It then scans running processes for a
 * conflicting desktop program and for other copies of this one. CheckActiveProcess may move
 * portNumber to 5002 for an offline launch. CreateWebHostBuilder and the CORS setup in Startup
 * read portNumber later, so that check must finish before the host is built. Any refusal is
 * reported in a message box, and Main returns without starting the host.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;

namespace C2BrowserApp
{
    /// <summary>
    /// Application Main Class
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Port the host binds to, which the browser URL and the CORS origin also use; it stays
        /// 5001 unless an offline launch changes it to 5002 before the host is built.
        /// </summary>
        static public int portNumber = 5001;
        /// <summary>
        /// Number of processes with this program's name found by the last check, this process
        /// included.
        /// </summary>
        static public int TotalActInstance = 0;
        /// <summary>
        /// Creates the Host with the startup class
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IWebHostBuilder CreateWebHostBuilder(string[] args) =>
                    WebHost.CreateDefaultBuilder(args)
                    .UseLibuv()
                    .UseStartup<Startup>()
                    .UseUrls($"http://localhost:{portNumber}");

        /// <summary>
        /// Entry point for the application
        /// </summary>
        /// <param name="args"></param>
        public static void Main(string[] args)
        {
            bool isDotnetReq = Get472PlusFromRegistry();
            if (isDotnetReq)
            {
                bool isProceed = CheckActiveProcess(args);
                if (isProceed)
                {
                    // Run blocks until the web host shuts down, so Main ends only when the server
                    // stops.
                    CreateWebHostBuilder(args).Build().Run();
                }
            }
            else
            {
                MessageBox.Show("Please install dotnet version 4.7.2 or above.\nDownload link: https://dotnet.microsoft.com/download/dotnet-framework/thank-you/net472-web-installer");
            }
        }

        /// <summary>
        /// Returns false when the host must not start. Any exception inside is swallowed and the
        /// value reached so far is returned, so a failure before any refusal leaves the result
        /// true.
        /// </summary>
        public static bool CheckActiveProcess(string[] cmdArg)
        {
            bool isProceed = true;
            try
            {
                bool isOffline = false;
                if (cmdArg.Length != 0)
                {
                    // Only the first argument is checked, and it is lowercased first, so both
                    // "offline" and "--Offline" select offline mode.
                    if (cmdArg[0].ToLower().Contains("offline")) isOffline = true;
                }
                Process[] localAll = Process.GetProcesses();
                string target_1 = "c2hostapplication";
                string target_2 = "c2browserapp";
                // The conflicting program is checked first; if it is running, this one is refused
                // whatever the argument.
                List<Process> activeInstance = GetActiveDesktopCnt(localAll, target_1);
                if (activeInstance == null) activeInstance = new List<Process>();
                if (activeInstance.Count > 0)
                {
                    MessageBox.Show("EXV-USB-PD-C2 software is active. Please close it to use EXV-USB-PD C2 Browser Application", $"EXV-USB-PD C2 Browser Application");
                    isProceed = false;
                }
                else
                {
                    if (localAll.Length > 0)
                    {
                        List<Process> activeInstance1 = GetActiveDesktopCnt(localAll, target_2);
                        if (activeInstance1 == null) activeInstance1 = new List<Process>();
                        // GetProcesses includes this process, so the count is at least one when
                        // the name matches: 1 means no other copy is running, 2 means one other
                        // copy is running.
                        TotalActInstance = activeInstance1.Count;
                        // Worked cases: a count of 3 is refused in both modes; a count of 2 is
                        // allowed only with the offline argument, on port 5002; a count of 1 is
                        // allowed either way.
                        if (TotalActInstance > 2)
                        {
                            MessageBox.Show("EXV-USB-PD C2 Browser Application is already running, close the active instance and retry", $"EXV-USB-PD C2 Browser Application");
                            isProceed = false;
                        }
                        else
                        {
                            // An offline launch switches the port even when no other copy runs, so
                            // Startup then uses offline storage.
                            if (isOffline) portNumber = 5002;
                            else if (TotalActInstance > 1)
                            {
                                isProceed = false;
                                MessageBox.Show("EXV-USB-PD C2 Browser Application is already running, close the active instance and retry.", "EXV-USB-PD C2 Browser Application");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return isProceed;
        }

        /// <summary>
        /// Matches process names exactly after lowercasing them. If an exception occurs, it returns
        /// the empty list created first rather than null.
        /// </summary>
        private static List<Process> GetActiveDesktopCnt(Process[] allProcesses, string strCurrentAppName)
        {
            List<Process> AllProcesses = new List<Process>();
            try
            {
                AllProcesses = allProcesses.ToList().FindAll(x => x.ProcessName.ToLower().Equals(strCurrentAppName));
            }
            catch (Exception)
            {
            }
            return AllProcesses;
        }

        /// <summary>
        /// Reads the Release value from the 32-bit registry view of the framework setup key; a
        /// missing key or value counts as not installed.
        /// </summary>
        static bool Get472PlusFromRegistry()
        {
            using (Microsoft.Win32.RegistryKey ndpKey =
            Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
            Microsoft.Win32.RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    // The cast expects the value to be stored as a DWORD; any other type would
                    // throw out of this method to Main.
                    return Check472Plus((int)ndpKey.GetValue("Release"));
                }
                else
                {
                    return false;
                }
            }
        }

        //Checking the version using >= will enable forward compatibility, 
        //however you should always compile your code on newer versions of
        //the framework to ensure your app works the same.
        internal static bool Check472Plus(int releaseKey)
        {
            // A release of 461808 or higher passes: 461808 returns true and 461807 returns false.
            if (releaseKey >= 461808)
                return true;
            else
                return false;
        }

    }
}
