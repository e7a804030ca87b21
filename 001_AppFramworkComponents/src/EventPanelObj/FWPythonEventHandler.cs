using AppFrameWork;
using AppFramworkComponents.ControlObjects;
using AppFramworkComponents.DebugConsole;
using AppFramworkComponents.EventPanelObj;
using DevComponents.DotNetBar;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace AppFramworkComponents.EventPanelObj
{
    /// <summary>
    /// Maps framework lifecycle events to user scripts listed in PythonEventMap. Every matching
    /// entry for an event runs in list order, and each run blocks the calling thread until it
    /// finishes.
    /// </summary>
    public class FWPythonEventHandler : FWEventHandler
    {
        private RunTestObj.RunTestPanel oRunPanel = null;
        /// <summary>
        /// Attach a Run Test Panel if exists
        /// </summary>
        /// <param name="oPanel"></param>
        public void AttachRunPanel(RunTestObj.RunTestPanel oPanel)
        {
            oRunPanel = oPanel;
        }
        /// <summary>
        /// Python Event Map
        /// </summary>
        public static EventList PythonEventMap;
        /// <summary>
        /// Shared by all instances: the interpreter process of the last script started by
        /// LaunchPythonProcess.
        /// </summary>
        private static System.Diagnostics.Process PythonProcess;
        private String ThreadEventName = "";
        /// <summary>
        /// Call back function when thread is to an Script Event
        /// </summary>
        private void DoWork()
        {
            ExecutScriptEvent(ThreadEventName);
        }
        /// <summary>
        /// This method controls the Python Event that's run in a thread
        /// </summary>
        /// <param name="EventName"></param>
        public void ExecutScriptEventThread(string EventName)
        {
            // This value is stored in an instance field, so two overlapping calls on the same
            // handler can overwrite each other's event name before DoWork reads it.
            ThreadEventName = EventName;
            // Create the thread object
            Thread ActionEvent = new Thread(new ThreadStart(DoWork));

            // Start the thread
            ActionEvent.Start();

            // The spin and the short sleep only wait for the worker to start. Join then blocks
            // until it ends, so the caller never returns early.
            Console.WriteLine("main thread: Starting worker thread...");

            // Loop until worker thread activates
            while (!ActionEvent.IsAlive) ;

            // Use the Join method to block the current thread  
            // until the object's thread terminates.
            Thread.Sleep(10);
            ActionEvent.Join();
        }

        public void LaunchPythonProcess(string strPythonScript,string Arguments)
        {
            try
            {
                // A bare name gets ".py" appended: "Calib" becomes "Calib.py", while "Calib.pyw"
                // is left as it is.
                if(!(strPythonScript.ToUpper().EndsWith(".PY")|| strPythonScript.ToUpper().EndsWith(".PYW")))
                {
                    strPythonScript += ".py";
                    
                }
                // Quotes are stripped because the path is re-wrapped in one pair of quotes below;
                // nested quotes would split the argument.
                strPythonScript = strPythonScript.Replace("\"", "");
                // Each script runs in its own interpreter process, started here without waiting
                // for the script or looking at its exit code.
                //setup the startup info
                System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo();
                pi.FileName = AppFrameWorkHelper.PythonPath;
                pi.Arguments = "\"" + Path.GetFullPath(AppFrameWorkHelper.GetAppScriptPath() + "\\" + strPythonScript) + "\" " + Arguments;
                pi.WorkingDirectory = AppFrameWorkHelper.GetAppScriptPath();
                pi.UseShellExecute = false;
                pi.RedirectStandardOutput = true;
                pi.RedirectStandardError = true;
                pi.RedirectStandardInput = true;
                pi.CreateNoWindow = true;
                // With UseShellExecute false, the runas verb does not take effect, so the
                // script runs with the host's rights.
                pi.Verb = "runas";
                //start the process
                PythonProcess = System.Diagnostics.Process.Start(pi);
                PythonProcess.OutputDataReceived += PythonProcess_OutputDataReceived;
                PythonProcess.ErrorDataReceived += PythonProcess_ErrorDataReceived;
                // Both async readers must start, or the redirected pipes can fill and stall
                // the script. Each line goes to the debug console.
                PythonProcess.BeginErrorReadLine();
                PythonProcess.BeginOutputReadLine();
            }
            catch (Exception ex)
            {
               // On any failure the shared process is closed if still running, and the exception is
               // swallowed, so callers see no error.
               if(PythonProcess != null)
                {
                    if(!PythonProcess.HasExited)
                    {
                        PythonProcess.Kill();
                    }
                    PythonProcess.Close();
                    PythonProcess = null;
                }

            }

            
        }

        private void PythonProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                string strOutPut = e.Data.ToString() + "\r\n";

                AppFramworkComponents.DebugConsole.FWDebug.PrintErr(strOutPut);

            }
        }

        private void PythonProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                string strOutPut = e.Data.ToString() + "\r\n";

                AppFramworkComponents.DebugConsole.FWDebug.Print(strOutPut);

            }
        }
        /// <summary>
        /// This method controls the Python Event 
        /// </summary>
        /// <param name="EventName"></param>
        /// 
        public void ExecutScriptEvent(string EventName)
        {
            try
            {
                if (PythonEventMap != null)
                {
                    if (PythonEventMap.EventMap != null)
                    {
                        foreach (EventObj oEvObj in PythonEventMap.EventMap)
                        {
                            // The entry name is trimmed and both sides upper-cased, so "
                            // onteststarted" in the map matches "OnTestStarted".
                            if (oEvObj.strEventName.Trim().ToUpper() == EventName.ToUpper())
                            {
                                if (oEvObj.ScriptType == "Python")
                                {
                                    if (EventName == "OnControlChanged")
                                    {
                                        // OnControlChanged goes to the persistent shell without
                                        // waiting, but only outside UI mode and when UserRunMode
                                        // is not "TRUE". Otherwise it falls through to the
                                        // blocking path below.
                                        if (!((AppFrameWork.FWAppObj.AppMode == FWAppObj.APPMODE_UI) 
                                            || (AppFrameWorkHelper.GetProperty("UserRunMode").ToUpper() == "TRUE")))  
                                            //User only turns the flag on in RunTest panel
                                        {
                                            //Lauch the OnControlChanged python script here
                                            //It works in the same way as Run Panel
                                            if (!string.IsNullOrEmpty(oEvObj.strScriptName))
                                            {
                                                LaunchPythonProcess(oEvObj.strScriptName, "");
                                                return; // we are done
                                            }
                                        }
                                    }
                                    // An empty script name ends the whole event, not just this
                                    // entry, so later map entries for the same event are skipped.
                                    if (oEvObj.strScriptName == "")
                                        return; // No Script Name - ignore
                                    AppFramworkComponents.TestImplementation.RunPythonCode oPy = new TestImplementation.RunPythonCode();

                                    oPy.Command = oEvObj.strScriptName;

                                    //setup the statup info
                                    System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo();
                                    string sPythonPath = AppFrameWorkHelper.PythonPath;


                                    pi.FileName = sPythonPath;
                                    // The default target is the scripts folder plus the command
                                    // plus ".py". It is replaced below when the command already
                                    // holds a path.
                                    pi.Arguments = "\"" + AppFrameWorkHelper.GetAppScriptPath() + "\\" + oPy.Command + ".py\"";

                                    //check if script file exists
                                    bool bScriptFile = false;
                                    bool bExeFile = false;

                                    // A command containing "\\" or "//" is treated as a full path.
                                    // It is used as given only when it ends in ".PY"; otherwise
                                    // the default built above is kept and neither file flag is
                                    // set.
                                    if ((oPy.Command.Contains(@"\")) || (oPy.Command.Contains("//")))
                                    {
                                        if (oPy.Command.ToUpper().EndsWith(".PY"))
                                        {
                                            pi.Arguments = "\"" + oPy.Command + "\"";
                                            bScriptFile = true;
                                        }
                                    }
                                    else
                                    {
                                        if (File.Exists(AppFrameWorkHelper.GetAppScriptPath() + "\\" + oPy.Command + ".py"))
                                            bScriptFile = true;

                                        //check if module file exists.  
                                        if (File.Exists(AppFrameWorkHelper.GetAppPath() + @"\bin\" + oPy.Command + ".exe"))
                                            bExeFile = true;
                                    }

                                    bool bUseExe = true;
                                    // Only in UI mode with both files present is the user asked.
                                    // Choosing OK selects the script (bUseExe true).
                                    if ((AppFrameWork.FWAppObj.AppMode == FWAppObj.APPMODE_UI) && (bScriptFile && bExeFile))
                                    {
                                        bUseExe = false;
                                        //if both there, ask the user which one to run
                                        WebUIMessageReply oRes = AppFrameWork.FWAppObj.FWHost.ShowMessage("Both exe and Python script file with same name exist. Would you like to run tests with python script file?",
                                            "File Conflict", "YesNo", System.Windows.Forms.MessageBoxButtons.OKCancel,
                                            System.Windows.Forms.MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                            false, ResponseButton.Close, 400, 0, "", false, null, false, null);
                                        if (oRes.ResponseButton == ResponseButton.OK)
                                        {
                                            bUseExe = true;
                                        }
                                    }
                                    else if ( (AppFrameWork.FWAppObj.AppMode == FWAppObj.APPMODE_UI) && (bScriptFile && !bExeFile))
                                    {
                                        bUseExe = true;

                                    }
                                    else
                                    {
                                        bUseExe = false;
                                    }
                                    // Note the inverted flag: the exe branch runs when bUseExe is
                                    // false and the mode is UI or UserRunMode is "TRUE". In UI
                                    // mode that means the user picked the exe, or the earlier
                                    // else-branch fired.
                                    if (!bUseExe &&((AppFrameWork.FWAppObj.AppMode == FWAppObj.APPMODE_UI) || (AppFrameWorkHelper.GetProperty("UserRunMode").ToUpper() == "TRUE"))) //User only turns the flag on in RunTest panel
                                    {
                                        //Use the compiled exe if exist
                                        sPythonPath = AppFrameWorkHelper.GetAppPath() + @"\bin\" + oPy.Command + ".exe";
                                        pi.FileName = sPythonPath;
                                        pi.Arguments = "";
                                        // When the target is missing, a message is shown and the
                                        // event stops with no exception, so the caller cannot tell
                                        // this apart from success.
                                        if (!File.Exists(sPythonPath))
                                        {
                                            //include path for error reporting
                                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Error: " + sPythonPath + " file not found!", "File not found",
                                                "OK", System.Windows.Forms.MessageBoxButtons.OK,
                                                System.Windows.Forms.MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                false, ResponseButton.Abort, 400, 0, "", false, null, false, null);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // The script path check strips the quotes that were added
                                        // around the argument.
                                        if (!File.Exists(pi.Arguments.Replace("\"", "")))
                                        {
                                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Error: " + pi.Arguments + " file not found!", "File not found",
                                                "OK", System.Windows.Forms.MessageBoxButtons.OK,
                                                System.Windows.Forms.MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                false, ResponseButton.Abort, 400, 0, "", false, null, false, null);
                                            return;
                                        }
                                    }
                                    pi.UseShellExecute = false;
                                    pi.RedirectStandardOutput = true;
                                    pi.RedirectStandardError = true;
                                    pi.CreateNoWindow = true;
                                    pi.Verb = "runas";
                                    // The interpreter reads the script path in the system's own form.
                                    pi.Arguments = pi.Arguments.Replace('\\', Path.DirectorySeparatorChar);

                                    System.Diagnostics.Process activeProcess = System.Diagnostics.Process.Start(pi);
                                    activeProcess.OutputDataReceived += PythonProcess_OutputDataReceived;
                                    activeProcess.ErrorDataReceived += PythonProcess_ErrorDataReceived;
                                    activeProcess.BeginErrorReadLine();
                                    activeProcess.BeginOutputReadLine();
                                    // This polls every 500 ms with no timeout, so a script that
                                    // never exits blocks this thread, and the UI thread too when
                                    // called through Invoke.
                                    System.Threading.Thread.Sleep(100);
                                    //Wait for process to exit while checking the test break condition
                                    while (true)
                                    {
                                        if (activeProcess.HasExited)
                                            break;
                                        Thread.Sleep(500);
                                    }
                                    System.Threading.Thread.Sleep(10);
                                    // Exit code -1 is reported as a module failure and 2 as a user
                                    // cancel. Any other code counts as success and continues to
                                    // RunTest.
                                    if (activeProcess.ExitCode == -1)
                                    {
                                        throw new AppFrameworkException("Error excuting Module: " + sPythonPath);
                                    }
                                    if (activeProcess.ExitCode == 2)
                                    {
                                        throw new AppFrameworkUserStopException("User has cancelled the test.");
                                    }
                                    Thread.Sleep(10);
                                    oPy.RunTest();
                                }
                                else
                                {
                                    // it is visual script, run it
                                    string strScriptFile = AppFrameWorkHelper.GetAppPath() + "\\visualscripts\\" + oEvObj.strEventName + ".xml";
                                    RunScript.Main oRunScript = new RunScript.Main(strScriptFile, "");
                                    //look for the _main_
                                    foreach (KeyValuePair<string, System.Object> startblock in oRunScript.StateOperation.dictOverallRoutine["&_Main_&"])
                                    {
                                        if (startblock.Value.GetType() == typeof(RunScript.usrStepStart))
                                        {
                                            ((RunScript.usrStepStart)startblock.Value).Run();
                                            break;
                                        }
                                    }
                                    oRunScript.Dispose();
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
               // Rethrowing with "throw ex" resets the stack trace to this method.
               throw ex;
            }
        }
        /// <summary>
        ///    Fired after the host application Started.
        /// </summary>
        public override void OnAppStarted()
        {
            ExecutScriptEvent("OnAppStarted");
        }
        /// <summary>
        /// Fired after the host application exited.
        /// </summary>
        public override void OnAppEnded()
        {
            ExecutScriptEvent("OnAppEnded");
        }
        /// <summary>
        /// Fired when a run is started.
        /// </summary>
        public override void OnRunStarted()
        {
            ExecutScriptEvent("OnRunStarted");
        }
        /// <summary>
        /// Fired before a test is started.
        /// </summary>
        public override void OnTestStarted(string strTestTage)
        {
            ExecutScriptEvent("OnTestStarted");
        }
        /// <summary>
        ///   Fired then the user has stopped the run before test completion.
        /// </summary>
        public override void OnUserStopped()
        {
            ExecutScriptEvent("OnUserStopped");
        }

        /// <summary>
        /// Fired then the user change a test condition.
        /// </summary>
        public override void OnTestConditionChanged()
        {
            ExecutScriptEvent("OnTestConditionChanged");
        }
        /// <summary>
        /// Fired after a run has been  completed.
        /// </summary>
        public override void OnRunEnded()
        {
            ExecutScriptEvent("OnRunEnded");
        }
        /// <summary>
        /// Fired after a test Has ended.
        /// </summary>
        public override void OnTestEnded(string strTestTag)
        {
            ExecutScriptEvent("OnTestEnded");
        }

        public override void OnTestGroupChanged(string strTestGroup)
        {
            // The property is set before the script runs so the script can read which group is
            // current.
            AppFrameWorkHelper.SetProperty("CurrentTestGroup", strTestGroup);
            ExecutScriptEvent("OnTestGroupChanged");
        }

        public override void OnControlChanged(string strControlName)
        {
            try
            {
                AppFramworkComponents.ControlObjects.IFWControls ctrl = AppFrameWorkHelper.GetFWControl(strControlName) as IFWControls;
                if (ctrl != null)
                {
                    if (ctrl.RaiseControlChangedEvent)
                    {
                        AppFrameWorkHelper.SetProperty("CurrentControl", strControlName);
                            ((Control)ctrl).Invoke(new MethodInvoker(delegate
                        {
                            ExecutScriptEvent("OnControlChanged");

                        }));
                        

                    }
                }
            }
            catch (Exception ex)
            { 
               
            }
        }

    }
}
