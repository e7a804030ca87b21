using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AppFramworkComponents.TestConditionsObj;
using AppFramworkComponents.TestEquipmentObj;

namespace AppFramworkComponents
{
    /// <summary>
    /// Shared state of the running application that the components reach from anywhere: its folders,
    /// named properties, test conditions and licences. Further pieces of this class add the parts that
    /// need the module manager, test tree, docking and remote clients.
    /// </summary>
    public static partial class AppFrameWorkHelper
    {
        static readonly Dictionary<string, string> s_Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Name of the running application; its folders are named after it.</summary>
        public static string AppName = "BRIVATRA";

        /// <summary>Root folder of all BRIVATRA applications.</summary>
        public static string FrameworkPath = Environment.GetEnvironmentVariable("HOMEDRIVE") + @"\BRIVATRA";

        /// <summary>Python interpreter the event and test scripts run with: appSetting "PythonPath", default "python3".</summary>
        public static string PythonPath = System.Configuration.ConfigurationManager.AppSettings["PythonPath"] ?? "python3";

        public static AppFrameWork.BRIVATRALicenseManager LicenseManager = new AppFrameWork.BRIVATRALicenseManager();

        public static TestConditionContainer TestConditionContainer = new TestConditionContainer();

        /// <summary>The instruments set up for the application.</summary>
        public static EquimentTable EquipmentTable = new EquimentTable();

        /// <summary>The applications remote commands are handed on to.</summary>
        public static RemoteClients.Setup.RemoteClients RemoteClients = new RemoteClients.Setup.RemoteClients();

        /// <summary>Types of the custom test step modules the loaded modules offer.</summary>
        public static List<Type> lCustomStepModule = new List<Type>();

        public static string GetAppName() { return AppName; }
        public static string GetBRIVATRAFrameworkPath() { return FrameworkPath; }
        public static string GetAppPath() { return FrameworkPath + "\\" + AppName; }
        public static string GetAppConfigPath() { return GetAppPath() + "\\Config"; }
        public static string GetAppScriptPath() { return GetAppPath() + "\\Scripts"; }
        public static string GetAppReportPath() { return GetAppPath() + "\\Report"; }
        public static string GetAppAppDataPath() { return GetAppPath() + "\\AppData"; }

        /// <summary>Value of a named property; empty when it was never set.</summary>
        public static string GetProperty(string name)
        {
            string value;
            lock (s_Properties)
                return s_Properties.TryGetValue(name ?? "", out value) ? value : "";
        }

        public static void SetProperty(string name, string value)
        {
            lock (s_Properties)
                s_Properties[name] = value ?? "";
        }

        /// <summary>Writes all properties to a file, one "name=value" a line.</summary>
        public static void SaveProperty(string filePath)
        {
            List<string> lines = new List<string>();
            lock (s_Properties)
                foreach (KeyValuePair<string, string> kv in s_Properties)
                    lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(filePath, lines);
        }

        /// <summary>Reads back properties written by SaveProperty.</summary>
        public static void RecallProperty(string filePath)
        {
            if (!File.Exists(filePath))
                return;
            foreach (string line in File.ReadAllLines(filePath))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                    SetProperty(line.Substring(0, i), line.Substring(i + 1));
            }
        }

        /// <summary>Value of a script variable (the named property).</summary>
        public static string GetVar(string name)
        {
            return GetProperty(name);
        }

        /// <summary>The framework control of that name on any open window; null when there is none.</summary>
        public static Control GetFWControl(string strControlName)
        {
            foreach (Form form in Application.OpenForms)
            {
                Control[] found = form.Controls.Find(strControlName, true);
                if (found.Length > 0)
                    return found[0];
            }
            return null;
        }

        public static void Sleep(int milliSeconds)
        {
            Thread.Sleep(milliSeconds);
        }
    }
}
