using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using AppFramworkComponents.DebugConsole;
using AppFramworkComponents.EventPanelObj;
using AppFramworkComponents.ReportModuleObj;
using AppFramworkComponents.RemoteClients.Setup;
using AppFramworkComponents.TCPIPServer;
using AppFrameWork.TCPIPServer;
using AppFramworkComponents.TestListObj;

namespace AppFramworkComponents
{
    /// <summary>The parts of the shared application state that go through the host, the modules and the test tree.</summary>
    public static partial class AppFrameWorkHelper
    {
        public static ModuleManager moduleManager = new ModuleManager(FWAppObj.FWHost);

        /// <summary>The test tree of the application.</summary>
        public static TestTree TestTree = new TestTree();

        /// <summary>Images, foot note and column sizes of the PDF report; none by default.</summary>
        public static ReportConfig ReportConfig = null;

        /// <summary>Handlers told of the framework events (control changes, runs, tests).</summary>
        public static List<FWEventHandler> listEvenHandler = new List<FWEventHandler>();

        /// <summary>The handler that runs the event scripts.</summary>
        public static FWPythonEventHandler PythonEventHandler = null;

        /// <summary>The module the application runs.</summary>
        public static ICompModule FWCurrentAppModule
        {
            get { return moduleManager.ActiveModule; }
        }

        public static string GetAppLicenseName()
        {
            return moduleManager.ActiveModule.AppLicenseName;
        }

        /// <summary>Ends the running test here when the user has stopped the run.</summary>
        public static void SetCheckCancelPoint()
        {
            if (FWAppObj.FWHost.StopRunSequence)
                throw new AppFrameworkUserStopException("User has cancelled the test.");
        }

        public static void WriteErrorMessage(string strMessage)
        {
            FWDebug.PrintErrLine(strMessage);
        }

        /// <summary>Shows a new instrument screen shot in the screen shot view.</summary>
        public static void LiveUpdateImage(string strTitle, string strFile)
        {
            FWDebug.UpdateScreenshot(strFile);
        }

        /// <summary>
        /// Remote call of one of these methods (the "FWAppObj" commands of the TCP server): Command[1] is the
        /// method name, the rest its arguments as text; the answer is the return value as text.
        /// </summary>
        public static string SendCommand(TCPIPCommand oCommand)
        {
            return RemoteCall.Invoke(typeof(AppFrameWorkHelper), oCommand);
        }

        /// <summary>Hands a command on to every remote client and returns their answers.</summary>
        public static List<string> DetegateRemoteCommand(TCPIPCommand oCommand)
        {
            List<string> answers = new List<string>();
            if (RemoteClients == null || RemoteClients.Clients == null)
                return answers;
            string text = TCPIPCommand.SerializeCommand(oCommand);
            foreach (Client client in RemoteClients.Clients)
            {
                try
                {
                    answers.Add(client.Send(text));
                }
                catch (Exception ex)
                {
                    answers.Add("Exception: " + client.Name + ": " + ex.Message);
                }
            }
            return answers;
        }
    }
}
