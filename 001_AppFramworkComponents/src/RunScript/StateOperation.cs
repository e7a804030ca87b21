using System;
using System.Collections.Generic;
using System.Drawing;

namespace RunScript
{
    /// <summary>One script variable: its type ("DOUBLE" or "STRING") and its current value as text.</summary>
    public class ScriptVariable
    {
        public string VarName = "";
        public string VarType = "DOUBLE";
        public string VarValue = "";
    }

    /// <summary>
    /// Editing and run state of one script window: the steps and variables of each routine, the step
    /// selected or being linked, and the stepping through a run.
    /// </summary>
    public class StateOperation
    {
        /// <summary>Steps of each routine by name ("STEP" + number); the main routine is "&amp;_Main_&amp;".</summary>
        public Dictionary<string, Dictionary<string, object>> dictOverallRoutine = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>Number the next new step of each routine gets.</summary>
        public Dictionary<string, int> dictStepCount = new Dictionary<string, int>();
        /// <summary>Variables of each routine by name.</summary>
        public Dictionary<string, Dictionary<string, ScriptVariable>> dictOverallVars = new Dictionary<string, Dictionary<string, ScriptVariable>>();

        public object objSelected = null;
        /// <summary>Step a move or link starts from, and the step it goes to.</summary>
        public object IN = null;
        public object OUT = null;
        public object objDrawLineStart = null;
        public object objDrawLineEnd = null;
        public bool DrawLine = false;
        public usrLinkage.enumLinkageType enumDrawLineType = usrLinkage.enumLinkageType.EITHER;
        public usrLinkage Linkage = null;
        public string LinkageType = "";
        public bool WaitLinkage = false;
        public bool ControlMove = false;
        public object CurrentMove = null;

        /// <summary>In single-step mode a step only marks the next one; RunNextStep runs it.</summary>
        public bool SingleStep = false;
        public object NextToExecute = null;
        /// <summary>Set when a run reaches a stop step.</summary>
        public bool RunEnded = false;
        object m_Highlighted = null;

        public void AddRoutine(string name)
        {
            if (!dictOverallRoutine.ContainsKey(name))
            {
                dictOverallRoutine[name] = new Dictionary<string, object>();
                dictStepCount[name] = 0;
                dictOverallVars[name] = new Dictionary<string, ScriptVariable>();
            }
        }

        public void SetDeselect()
        {
            CStepControl step = objSelected as CStepControl;
            if (step != null)
                step.DeSelect();
        }

        public void SetDeselectStart()
        {
            CStepControl step = objDrawLineStart as CStepControl;
            if (step != null)
                step.DeSelect();
        }

        /// <summary>Links a step to the step after it (on the given branch of a condition); null removes the link.</summary>
        public void SelectedSetOUT(object objFrom, object objTo)
        {
            SelectedSetOUT(objFrom, objTo, usrLinkage.enumLinkageType.EITHER);
        }

        public void SelectedSetOUT(object objFrom, object objTo, usrLinkage.enumLinkageType type)
        {
            CStepControl from = objFrom as CStepControl;
            if (from == null)
                return;
            ClearOutLinkage(from, type);
            if (objTo == null)
                return;
            if (type == usrLinkage.enumLinkageType.TRUE)
                from.ObjectOUT_TRUE = objTo;
            else if (type == usrLinkage.enumLinkageType.FALSE)
                from.ObjectOUT_FALSE = objTo;
            else
                from.ObjectOUT = objTo;
        }

        public void ClearOutLinkage(object stepControl)
        {
            ClearOutLinkage(stepControl, usrLinkage.enumLinkageType.EITHER);
        }

        public void ClearOutLinkage(object stepControl, usrLinkage.enumLinkageType type)
        {
            CStepControl step = stepControl as CStepControl;
            if (step == null)
                return;
            if (type == usrLinkage.enumLinkageType.TRUE)
            {
                if (step.ObjectOUT_TRUE != null) step.ObjectOUT_TRUE = null;
            }
            else if (type == usrLinkage.enumLinkageType.FALSE)
            {
                if (step.ObjectOUT_FALSE != null) step.ObjectOUT_FALSE = null;
            }
            else if (step.ObjectOUT != null)
            {
                step.ObjectOUT = null;
            }
        }

        /// <summary>Removes a linkage from the incoming linkages of the step it points to.</summary>
        public void ClearINLinkage(object stepControl, object linkage)
        {
            CStepControl step = stepControl as CStepControl;
            if (step != null && linkage != null)
                step.arrLinkageIn.Remove(linkage);
        }

        public void SetIN(object stepControl, usrLinkage linkage)
        {
            CStepControl step = stepControl as CStepControl;
            if (step != null)
                step.LinkageIN = linkage;
        }

        public string GetControlName(object stepControl)
        {
            CStepControl step = stepControl as CStepControl;
            return step == null ? string.Empty : "STEP" + step.State.ToString();
        }

        /// <summary>
        /// Where the selected step goes on: its next step, or for a condition null while one of its
        /// branches is still open.
        /// </summary>
        public object GetSelectedOut()
        {
            CStepControl step = objSelected as CStepControl;
            if (step == null)
                return null;
            if (step is usrStepCondition)
                return (step.ObjectOUT_TRUE == null || step.ObjectOUT_FALSE == null) ? null : step.ObjectOUT_TRUE;
            return step.ObjectOUT;
        }

        /// <summary>Runs the given step (which hands on to the steps after it).</summary>
        public void RunNext(object stepControl)
        {
            CStepControl step = stepControl as CStepControl;
            if (step == null)
                return;
            NextToExecute = null;
            Set_StepIn_Color(step);
            step.Run();
        }

        /// <summary>Runs the step that single stepping or a breakpoint stopped at.</summary>
        public void RunNextStep()
        {
            object next = NextToExecute;
            NextToExecute = null;
            CStepControl step = next as CStepControl;
            if (step != null)
                step.Run();
        }

        /// <summary>Marks the step that runs (or runs next) on the canvas.</summary>
        public void Set_StepIn_Color(object stepControl)
        {
            CStepControl old = m_Highlighted as CStepControl;
            if (old != null && old.PnlMain != null)
                old.PnlMain.BackColor = Color.White;
            CStepControl step = stepControl as CStepControl;
            if (step != null && step.PnlMain != null)
                step.PnlMain.BackColor = Color.LightGreen;
            m_Highlighted = stepControl;
        }
    }
}
