/*
 * Keeps a test variable's Selected flag in step with this check box, and undoes an uncheck that
 * would leave every condition under the same parent unselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AppFramworkComponents.TestConditionsObj
{
    public class CustConditionCheckBox : ControlObjects.CustFWCheckBox
    {
        public TestVar TestVariable;

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (this.TestVariable != null)
            {
                TestVariable.Selected = this.Checked;
            }
            if (!this.Checked && this.TestVariable != null)
            {
                List<TestVar> condition = AppFrameWorkHelper.TestConditionContainer.GetConditionsByParent(TestVariable.ParentVar);
                if (condition != null)
                {
                    int iCount = 0;
                    for (int i = 0; i < condition.Count; i++)
                    {
                        if (!condition[i].Selected)
                        {
                            iCount++;
                        }
                    }
                    // An empty sibling list also passes this test. Setting Checked again re-enters
                    // this method, which marks the variable selected and raises the event once.
                    // Returning here keeps the base event from firing for the undone uncheck.
                    if (iCount == condition.Count)
                    {
                        this.Checked = true;
                        return;                        
                    }
                }
            }

            base.OnCheckedChanged(e);

        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
    }
}
