using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AppFramworkComponents.TestListObj;

namespace AppFramworkComponents.TestConditionsObj
{
    /// <summary>
    /// Picks the condition iterations a test runs under, from all combinations of the defined test
    /// conditions.
    /// </summary>
    public class TestConditionComputationDlg : Form
    {
        readonly CheckedListBox listIterations;
        List<ConditionIteration> m_AllIterations = new List<ConditionIteration>();

        public TestConditionComputationDlg()
        {
            Text = "Test Conditions";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 360);
            listIterations = new CheckedListBox { Location = new Point(10, 10), Size = new Size(400, 300), CheckOnClick = true };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(250, 325) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(335, 325) };
            Controls.AddRange(new Control[] { listIterations, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>Lists every combination of the defined conditions.</summary>
        public void InitializeControls()
        {
            m_AllIterations = AppFrameWorkHelper.TestConditionContainer.GetAllPossibleConditions() ?? new List<ConditionIteration>();
            listIterations.Items.Clear();
            foreach (ConditionIteration iteration in m_AllIterations)
                listIterations.Items.Add(iteration);
        }

        /// <summary>Checks the iterations the test already runs under.</summary>
        public void UpdateConditionIteration(TestNode oNode)
        {
            if (oNode == null || oNode.TestConditions == null)
                return;
            for (int i = 0; i < m_AllIterations.Count; i++)
                foreach (ConditionIteration selected in oNode.TestConditions)
                    if (m_AllIterations[i].ToString() == selected.ToString())
                        listIterations.SetItemChecked(i, true);
        }

        public List<ConditionIteration> GetConditionIterationList()
        {
            List<ConditionIteration> list = new List<ConditionIteration>();
            foreach (object item in listIterations.CheckedItems)
                list.Add((ConditionIteration)item);
            return list;
        }
    }
}
