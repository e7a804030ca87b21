using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using AppFramworkComponents;

namespace RunScript
{
    /// <summary>Scrolling canvas of the script window; its scroll position is read and set as two numbers.</summary>
    public class ScriptPanel : Panel
    {
        public int AutoScrollHPos
        {
            get { return -AutoScrollPosition.X; }
            set { AutoScrollPosition = new Point(value, AutoScrollVPos); }
        }

        public int AutoScrollVPos
        {
            get { return -AutoScrollPosition.Y; }
            set { AutoScrollPosition = new Point(AutoScrollHPos, value); }
        }
    }

    /// <summary>
    /// The visual script window: a canvas of steps (start, operation, condition, subroutine, stop) joined
    /// by linkages, loaded from and saved to a script file, and run from its start step.
    /// Script file: &lt;SCRIPT&gt;&lt;ROUTINE Name=".."&gt; with &lt;VAR Name Type Value/&gt; and
    /// &lt;STEP No Type X Y OUT TRUE FALSE Condition Command&gt;&lt;OP&gt;..&lt;/OP&gt;&lt;/STEP&gt; elements.
    /// </summary>
    public class Main : Form
    {
        public const string MainRoutineName = "&_Main_&";

        public StateOperation StateOperation = new StateOperation();
        public string CurrentStepsName = MainRoutineName;
        public SubroutineAction mSubroutineAction = SubroutineAction.NONE;
        public ScriptPanel StatePanel;
        public Panel pnlProcess;
        public usrIndice Indice_1, Indice_2, Indice_3, Indice_4;
        public string ScriptFile = string.Empty;
        ToolStrip toolStrip;

        public Main(string strFile, string strCommand) : this(strFile, strCommand, SubroutineAction.NONE)
        {
        }

        /// <summary>
        /// Opens the script file, or when no file is given the subroutine script named by strCommand
        /// (visualscripts\&lt;name&gt;.xml under the application folder). A file that does not exist yet
        /// gives an empty script that is saved under that name.
        /// </summary>
        public Main(string strFile, string strCommand, SubroutineAction action)
        {
            mSubroutineAction = action;
            InitializeComponent();
            StateOperation.AddRoutine(MainRoutineName);
            if (string.IsNullOrEmpty(strFile) && !string.IsNullOrEmpty(strCommand))
                strFile = AppFrameWorkHelper.GetAppPath() + "\\visualscripts\\" + strCommand + ".xml";
            ScriptFile = strFile ?? string.Empty;
            if (ScriptFile != string.Empty && File.Exists(ScriptFile))
                LoadScript(ScriptFile);
            StateOperation.SingleStep = (action == SubroutineAction.RUN_SINGESTEP);
            Text = "Visual Script - " + (ScriptFile == string.Empty ? "(new)" : Path.GetFileNameWithoutExtension(ScriptFile));
        }

        void InitializeComponent()
        {
            ClientSize = new Size(800, 600);
            StatePanel = new ScriptPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.White };
            pnlProcess = StatePanel;
            toolStrip = new ToolStrip();
            bool canEdit = mSubroutineAction == SubroutineAction.NEW || mSubroutineAction == SubroutineAction.EDIT || mSubroutineAction == SubroutineAction.NONE;
            if (canEdit)
            {
                toolStrip.Items.Add("Start", null, (s, e) => AddStep(new usrStepStart(this)));
                toolStrip.Items.Add("Operation", null, (s, e) => AddStep(new usrStepOperation(this)));
                toolStrip.Items.Add("Condition", null, (s, e) => AddStep(new usrStepCondition(this)));
                toolStrip.Items.Add("Subroutine", null, (s, e) => AddStep(new usrStepSubroutine(this)));
                toolStrip.Items.Add("Stop", null, (s, e) => AddStep(new usrStepStop(this)));
                toolStrip.Items.Add("Link", null, (s, e) => { StateOperation.DrawLine = true; StateOperation.objDrawLineStart = null; });
                toolStrip.Items.Add("Save", null, (s, e) => SaveScript(ScriptFile));
            }
            toolStrip.Items.Add("Run", null, (s, e) => { StateOperation.SingleStep = false; Run(); });
            toolStrip.Items.Add("Step", null, (s, e) =>
            {
                if (StateOperation.NextToExecute == null) { StateOperation.SingleStep = true; Run(); }
                else StateOperation.RunNextStep();
            });
            if (mSubroutineAction == SubroutineAction.RUN_SINGESTEP || mSubroutineAction == SubroutineAction.VIEW)
                toolStrip.Items.Add("Close", null, (s, e) => { DialogResult = DialogResult.OK; Close(); });
            Controls.Add(StatePanel);
            Controls.Add(toolStrip);
            Indice_1 = NewIndice();
            Indice_2 = NewIndice();
            Indice_3 = NewIndice();
            Indice_4 = NewIndice();
        }

        usrIndice NewIndice()
        {
            usrIndice indice = new usrIndice(this);
            indice.Visible = false;
            pnlProcess.Controls.Add(indice);
            return indice;
        }

        void AddStep(Control step)
        {
            pnlProcess.Controls.Add(step);
            step.BringToFront();
        }

        /// <summary>Ends drawing a linkage: the next click selects again.</summary>
        public void ClearFollwer()
        {
            StateOperation.DrawLine = false;
            pnlProcess.Invalidate();
        }

        /// <summary>Runs the main routine from its start step.</summary>
        public void Run()
        {
            foreach (KeyValuePair<string, object> kp in StateOperation.dictOverallRoutine[MainRoutineName])
            {
                if (kp.Value is usrStepStart)
                {
                    ((usrStepStart)kp.Value).Run();
                    break;
                }
            }
        }

        /// <summary>Builds the routines, their variables, steps and links from a script file.</summary>
        public void LoadScript(string strFile)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(strFile);
            foreach (XmlElement routine in doc.DocumentElement.SelectNodes("ROUTINE"))
            {
                CurrentStepsName = routine.GetAttribute("Name");
                StateOperation.AddRoutine(CurrentStepsName);
                foreach (XmlElement var in routine.SelectNodes("VAR"))
                {
                    ScriptVariable v = new ScriptVariable { VarName = var.GetAttribute("Name"), VarType = var.GetAttribute("Type").ToUpper(), VarValue = var.GetAttribute("Value") };
                    StateOperation.dictOverallVars[CurrentStepsName][v.VarName] = v;
                }
                Dictionary<int, CStepControl> steps = new Dictionary<int, CStepControl>();
                int maxNo = -1;
                foreach (XmlElement el in routine.SelectNodes("STEP"))
                {
                    int no = int.Parse(el.GetAttribute("No"), CultureInfo.InvariantCulture);
                    Point pt = new Point(ReadInt(el, "X", 30), ReadInt(el, "Y", 30 + no * 60));
                    CStepControl step;
                    switch (el.GetAttribute("Type").ToUpper())
                    {
                        case "START": step = new usrStepStart(this, no, pt); break;
                        case "STOP": step = new usrStepStop(this, no, pt); break;
                        case "CONDITION":
                            usrStepCondition cond = new usrStepCondition(this, no, pt);
                            cond.Condition = el.GetAttribute("Condition");
                            step = cond;
                            break;
                        case "SUBROUTINE":
                            usrStepSubroutine sub = new usrStepSubroutine(this, no, pt);
                            sub.Command = el.GetAttribute("Command");
                            step = sub;
                            break;
                        default:
                            usrStepOperation op = new usrStepOperation(this, no, pt);
                            foreach (XmlElement o in el.SelectNodes("OP"))
                                op.contextMenuStrip1.Items.Add(new ToolStripMenuItem(o.InnerText));
                            op.Operation = "";
                            step = op;
                            break;
                    }
                    steps[no] = step;
                    maxNo = Math.Max(maxNo, no);
                    AddStep(step);
                }
                StateOperation.dictStepCount[CurrentStepsName] = maxNo + 1;
                foreach (XmlElement el in routine.SelectNodes("STEP"))
                {
                    CStepControl step = steps[int.Parse(el.GetAttribute("No"), CultureInfo.InvariantCulture)];
                    Link(step, steps, el, "OUT", usrLinkage.enumLinkageType.EITHER);
                    Link(step, steps, el, "TRUE", usrLinkage.enumLinkageType.TRUE);
                    Link(step, steps, el, "FALSE", usrLinkage.enumLinkageType.FALSE);
                }
            }
            CurrentStepsName = MainRoutineName;
        }

        static int ReadInt(XmlElement el, string name, int defaultValue)
        {
            int value;
            return int.TryParse(el.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        void Link(CStepControl step, Dictionary<int, CStepControl> steps, XmlElement el, string attribute, usrLinkage.enumLinkageType type)
        {
            int target;
            if (int.TryParse(el.GetAttribute(attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out target) && steps.ContainsKey(target))
                StateOperation.SelectedSetOUT(step, steps[target], type);
        }

        /// <summary>Writes the routines of this window to a script file in the form LoadScript reads.</summary>
        public void SaveScript(string strFile)
        {
            if (string.IsNullOrEmpty(strFile))
            {
                SaveFileDialog dlg = new SaveFileDialog { Filter = "Visual script (*.xml)|*.xml" };
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                strFile = ScriptFile = dlg.FileName;
            }
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            XmlElement root = doc.CreateElement("SCRIPT");
            doc.AppendChild(root);
            foreach (KeyValuePair<string, Dictionary<string, object>> routine in StateOperation.dictOverallRoutine)
            {
                XmlElement r = doc.CreateElement("ROUTINE");
                r.SetAttribute("Name", routine.Key);
                root.AppendChild(r);
                foreach (ScriptVariable v in StateOperation.dictOverallVars[routine.Key].Values)
                {
                    XmlElement var = doc.CreateElement("VAR");
                    var.SetAttribute("Name", v.VarName);
                    var.SetAttribute("Type", v.VarType);
                    var.SetAttribute("Value", v.VarValue);
                    r.AppendChild(var);
                }
                foreach (object o in routine.Value.Values)
                {
                    CStepControl step = (CStepControl)o;
                    XmlElement s = doc.CreateElement("STEP");
                    s.SetAttribute("No", step.State.ToString(CultureInfo.InvariantCulture));
                    s.SetAttribute("X", step.Location.X.ToString(CultureInfo.InvariantCulture));
                    s.SetAttribute("Y", step.Location.Y.ToString(CultureInfo.InvariantCulture));
                    if (step is usrStepStart) s.SetAttribute("Type", "START");
                    else if (step is usrStepStop) s.SetAttribute("Type", "STOP");
                    else if (step is usrStepCondition)
                    {
                        s.SetAttribute("Type", "CONDITION");
                        s.SetAttribute("Condition", ((usrStepCondition)step).Condition);
                    }
                    else if (step is usrStepSubroutine)
                    {
                        s.SetAttribute("Type", "SUBROUTINE");
                        s.SetAttribute("Command", ((usrStepSubroutine)step).Command);
                    }
                    else
                    {
                        s.SetAttribute("Type", "OPERATION");
                        foreach (string op in ((usrStepOperation)step).Operation.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            XmlElement e = doc.CreateElement("OP");
                            e.InnerText = op;
                            s.AppendChild(e);
                        }
                    }
                    if (step.ObjectOUT != null) s.SetAttribute("OUT", ((CStepControl)step.ObjectOUT).State.ToString(CultureInfo.InvariantCulture));
                    if (step.ObjectOUT_TRUE != null) s.SetAttribute("TRUE", ((CStepControl)step.ObjectOUT_TRUE).State.ToString(CultureInfo.InvariantCulture));
                    if (step.ObjectOUT_FALSE != null) s.SetAttribute("FALSE", ((CStepControl)step.ObjectOUT_FALSE).State.ToString(CultureInfo.InvariantCulture));
                    r.AppendChild(s);
                }
            }
            doc.Save(strFile);
        }
    }
}
