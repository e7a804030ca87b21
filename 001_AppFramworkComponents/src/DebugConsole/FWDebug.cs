/*
 * Static front end for debug output shared by the whole application. One console form and one
 * screenshot form exist from type initialization and become MDI children of the host in
 * InitializeDebugConsole. Text reaches the log view only after InitDebugView has created it, and
 * only while the TCP/IP server reports started. Writes are marshalled to a UI thread and any
 * exception is swallowed, so logging never throws to the caller. The "Debug Log" window is shown
 * and hidden through the dock manager by name.
 */
using System;
using System.Windows.Forms;

namespace AppFramworkComponents.DebugConsole
{
    public class FWDebug
    {
        public static DebugConsoleForm DebugConsole = new DebugConsoleForm();
        public static ScreenshotsViewForm ScreenshotView = new ScreenshotsViewForm();
        /// <summary>
        /// Stays null until InitDebugView runs; the print and save methods do nothing while it is
        /// null.
        /// </summary>
        public static DebugLogView DebugView = null;

        public static void InitDebugView()
        {
            DebugView = new DebugLogView();
        }

        /// <summary>
        /// initialize debug console and screenshot view inside the host application
        /// </summary>
        /// <param name="HostApplication"></param>
        public static void InitializeDebugConsole(Form HostApplication)
        {
            // Assigning MdiParent requires the host form to be an MDI container, otherwise
            // WinForms throws.
            DebugConsole.MdiParent = HostApplication;
            DebugConsole.HostApplication = HostApplication;
            DebugConsole.Initialize();

            HostApplication.AutoScroll = false;
            HostApplication.VerticalScroll.Enabled = false;
            HostApplication.VerticalScroll.Visible = false;
            HostApplication.HorizontalScroll.Enabled = false;
            HostApplication.HorizontalScroll.Visible = false;

            ScreenshotView.MdiParent = HostApplication;
            ScreenshotView.HostApplication = HostApplication;
            ScreenshotView.Initialize();
        }

        public static void ShowScreenshotView()
        {
            if (!ScreenshotView.Visible)
            {
                ScreenshotView.Show();
                // Placed after Show, offset from the movable bound's corner; a bound starting at
                // (10, 40) puts the window at (310, 60).
                ScreenshotView.Location = new System.Drawing.Point(ScreenshotView.GetMovableBound().X + 300, ScreenshotView.GetMovableBound().Y + 20);
            }
        }

        public static void ShowDebugConsole()
        {
            int iWinCnt = 0;
            // Only the first bar named "Debug Log" is used, and it is unhidden only if hidden;
            // with no such bar nothing happens.
            for (int i = 0; i < AppFrameWorkHelper.DockManager.BarList.Count; i++)
            {
                if (AppFrameWorkHelper.DockManager.BarList[i].WindowHandel.Name == "Debug Log")
                {
                    if (!AppFrameWorkHelper.DockManager.BarList[i].WindowHandel.Visible)
                    {
                        AppFrameWorkHelper.DockManager.unhide("Debug Log");
                    }
                    iWinCnt = i;
                    break;
                }
            }
        }

        public static void HideScreenShotView()
        {
            ScreenshotView.Hide();
        }

        public static void UpdateScreenshot(String strFile)
        {
            if (ScreenshotView.Visible)
            {
                // Invoke runs the update on the console's UI thread and blocks the caller until it
                // finishes; nothing happens while the screenshot view is hidden.
                DebugConsole.Invoke((MethodInvoker)(() =>
                {
                    ScreenshotView.UpdateScreenshots(strFile);
                }));
            }
        }

        public static void HideDebugConsole()
        {
            AppFrameWorkHelper.DockManager.hideform("Debug Log");
        }

        public static void PrintLine(String strText)
        {
            Print(strText + "\n");
        }

        public static void Print(String strText)
        {
            try
            {
                // While the server is not started the text is dropped without notice.
                if (AppFramworkComponents.TCPIPServer.FWTCPIPServer.ServerStarted)
                {
                    if (DebugView != null)
                    {
                        // Invoke is used even on the UI thread, where it simply runs the delegate
                        // directly.
                        DebugView.Invoke((MethodInvoker)(() =>
                        {
                            DebugView.AppendOutputText(strText);
                        }));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void PrintErrLine(String strText)
        {
            PrintErr(strText + "\n");
        }

        public static void PrintErr(String strText)
        {
            try
            {
                if (AppFramworkComponents.TCPIPServer.FWTCPIPServer.ServerStarted)
                {
                    if (DebugView != null)
                    {
                        // Calls directly when already on the view's thread, otherwise marshals the
                        // call and waits for it.
                        if (DebugView.InvokeRequired)
                        {
                            DebugView.Invoke((MethodInvoker)(() =>
                            {
                                DebugView.AppendErrorText(strText);
                            }));
                        }
                        else
                        {
                            DebugView.AppendErrorText(strText);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public static void SaveToLog()
        {
            if (DebugView != null)
            {
                // Marshals through the console form rather than the view, with no server check, so
                // saving runs whenever the view exists.
                DebugConsole.Invoke((MethodInvoker)(() =>
                {
                    DebugView.SaveToLog();
                }));
            }
        }
    }
}
