/*
 * Wraps a WinForms control, found by name through AppFrameWorkHelper.GetFWControl, in a small
 * snapshot object that can change the control's enabled state, visibility and tooltip from another
 * thread by posting each change to the control's UI thread. SendCommand lets a TCP/IP command call
 * methods by name. It picks the target and method from the command list, converts the remaining
 * elements to the parameter types, invokes the method by reflection and returns the result
 * serialized as a new command. A static field remembers the last control reported as changed.
 */
using AppFrameWork;
using AppFramworkComponents.TCPIPServer;
using AppFrameWork.TCPIPServer;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace AppFramworkComponents
{
    public class FWAppControl
    {
        public string ControlName;
        public string ControlDescription;

        /// <summary>
        /// Shared by all instances and threads; holds the snapshot from the last SetChangedControl
        /// call, or null if that name was not found.
        /// </summary>
        private static FWAppControl CurrentChangedControl=null; //Last changed control

        public static FWAppControl GetChangedControl()
        {
            return CurrentChangedControl;
        }

        public static void SetChangedControl(string strControlName)
        {
            CurrentChangedControl=GetControl(strControlName);
        }


        /// <summary>
        /// Builds a fresh snapshot on every call, copying the control's Name and Text at that
        /// moment; later edits to the control are not reflected, and null is returned when no
        /// control has the name.
        /// </summary>
        public static FWAppControl GetControl(string strControlName)
        {
            Control cControl = AppFrameWorkHelper.GetFWControl(strControlName);
            if (cControl == null)
                return null;

            FWAppControl cFWControl=new FWAppControl();
            cFWControl.ControlName = cControl.Name;
            cFWControl.ControlDescription = cControl.Text;

            return cFWControl;
        }


        /// <summary>
        /// The control is looked up again by ControlName on each call, and BeginInvoke queues the
        /// change on its UI thread, so this returns before the change is applied; an unknown name
        /// is silently ignored.
        /// </summary>
        public void SetEnabled(bool bEnable)
        {
            Control cControl=AppFrameWorkHelper.GetFWControl(ControlName);
            if (cControl != null)
                cControl.BeginInvoke(new MethodInvoker(()=> { cControl.Enabled = bEnable;}));
        }

        public void SetVisible(bool bVisible)
        {
            Control cControl = AppFrameWorkHelper.GetFWControl(ControlName);
            if (cControl != null)
                cControl.BeginInvoke(new MethodInvoker(() => { cControl.Visible = bVisible; }));
        }

        /// <summary>
        /// Sets up this instance's own ToolTip as an info balloon that shows even when the form is
        /// inactive, then attaches the hint, all inside the delegate posted to the UI thread.
        /// </summary>
        public void SetToolTip(string strHint)
        {
            Control cControl = AppFrameWorkHelper.GetFWControl(ControlName);
            if (cControl != null)
                cControl.BeginInvoke(new MethodInvoker(() =>
                {
                    ToolTip.UseAnimation = false;
                    ToolTip.UseFading = false;
                    ToolTip.ShowAlways = true;
                    ToolTip.ToolTipIcon= ToolTipIcon.Info;
                    ToolTip.IsBalloon = true;
                    ToolTip.ShowAlways = true;
                    ToolTip.SetToolTip(cControl, strHint); 
                }));
        }

        /// <summary>
        /// One ToolTip per snapshot, so two GetControl results for the same control carry separate
        /// ToolTip components.
        /// </summary>
        private System.Windows.Forms.ToolTip ToolTip = new System.Windows.Forms.ToolTip();

        /// <summary>
        /// If element 1 is "STATIC", element 2 is the method name and arguments start at 3;
        /// otherwise element 2 names the control, element 3 is the method and arguments start at 4.
        /// Element 0 is not read here. Example: [x, "Ctrl", "btnStart", "SetEnabled", "false"]
        /// gives pointer 4, method SetEnabled with one argument, parsed to false. Errors come back
        /// as strings starting with "Exception:" instead of being thrown.
        /// </summary>
        public static string SendCommand(TCPIPCommand oCommand)
        {
            try
            {
                int iCommandPtr = 3; //Start pointer of parameter in command

                if (oCommand.Command.Count == 1)
                    return null; //No further checking

                object oControl = null;

                //Find Method with name and parameter count
                MethodInfo[] cMethods = typeof(FWAppControl).GetMethods();
                MethodInfo[] cBaseMethods = typeof(Control).GetMethods();
                List<MethodInfo> cSumMethod = new List<MethodInfo>();
                cSumMethod.AddRange(cMethods);
                cSumMethod.AddRange(cBaseMethods);
                cMethods = cSumMethod.ToArray();

                if (oCommand.Command[1].ToString().ToUpper() != "STATIC")
                {
                    oControl = FWAppControl.GetControl(oCommand.Command[2].ToString());
                    // For a named control only the snapshot type's methods are searched, and the
                    // pointer moves one step past the control name.
                    cMethods = oControl.GetType().GetMethods();
                    iCommandPtr++;
                }

                MethodInfo oMethod = null;

                // The first method with a matching name and argument count wins; overloads that
                // differ only in parameter types are not told apart.
                foreach (MethodInfo mInfo in cMethods)
                {
                    if (mInfo.Name == oCommand.Command[iCommandPtr - 1].ToString())
                    {
                        if (mInfo.GetParameters().Length== (oCommand.Command.Count-iCommandPtr))
                        {
                            oMethod = mInfo;
                            break;
                        }
                    }
                }

                if (oMethod == null)
                    return "Exception: Method " + oCommand.Command[iCommandPtr - 1] + " with " + (oCommand.Command.Count - iCommandPtr) + " parameters are not found!";

                ParameterInfo[] cParameters = oMethod.GetParameters();
                var oTemplate = oMethod.GetType();
                int iPar = iCommandPtr;

                object[] oPars = new object[oCommand.Command.Count - iCommandPtr];

                //Check if parameters matched
                if (cParameters.Length!= (oCommand.Command.Count - iCommandPtr))
                    return "Exception: invalid call of "+ oCommand.Command[iCommandPtr-1] + ". Parameters unmatched.";

                //Create parameters object
                foreach (ParameterInfo cParameter in cParameters)
                {
                    Type pInfoType = cParameter.ParameterType;

                    // Strings pass through unchanged; primitives and decimal go through their
                    // static Parse(string), e.g. "12" to int 12; any other type is read from JSON
                    // via JSONSerializer.
                    if (pInfoType == typeof(string))
                    {
                        oPars[iPar - iCommandPtr] = oCommand.Command[iPar];
                    }
                    else if (pInfoType.IsPrimitive || pInfoType == typeof(decimal) || pInfoType == typeof(string))
                    {
                        oPars[iPar - iCommandPtr] = pInfoType.GetMethod("Parse", new[] { typeof(string) }).Invoke(null, new object[] { oCommand.Command[iPar].ToString() });
                    }
                    else
                        oPars[iPar - iCommandPtr] = JSONSerializer.Deserialize(pInfoType, oCommand.Command[iPar].ToString());

                    iPar++;
                }


                if (oMethod.DeclaringType == typeof(void)) //No return object
                    return ""; //Return empty string

                //Invoke method
                object oRet = oMethod.Invoke(oControl, oPars);

                if (oRet == null)
                    return ""; // Empty JSON string

                // Strings and primitives are sent as ToString text, other objects as JSON, each as
                // the only element of a new TCPIPCommand.
                if (oRet.GetType() == typeof(string) || oRet.GetType().IsPrimitive)
                {
                    TCPIPCommand cRetCommand = new TCPIPCommand();
                    cRetCommand.Command = new List<object>();
                    cRetCommand.Command.Add(oRet.ToString());

                    return TCPIPCommand.SerializeCommand(cRetCommand);
                }
                else
                {
                    TCPIPCommand cRetCommand = new TCPIPCommand();
                    cRetCommand.Command = new List<object>();
                    cRetCommand.Command.Add(JSONSerializer.Serialize(oRet));

                    return TCPIPCommand.SerializeCommand(cRetCommand);
                }
            }
            catch (Exception ex)
            {
                return "Exception:" + ex.Message;
            }


        }
    }


}
