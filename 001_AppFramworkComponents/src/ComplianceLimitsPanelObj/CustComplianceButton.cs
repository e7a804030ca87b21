/*
 * Opens DlgComplianceLimit loaded with oConditionIter's limit when clicked. On OK it replaces that
 * limit with a new one filled from the dialog; on Cancel it leaves the limit unchanged.
 */
using System;
using System.Windows.Forms;


namespace AppFramworkComponents.ComplianceLimitsPanelObj
{
    class CustComplianceButton : Button
    {
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            DlgComplianceLimit oDlg = new DlgComplianceLimit();
            oDlg.UploadInfoFromLimitContainter(oConditionIter.ComplianceLimit);
            if (oDlg.ShowDialog() == DialogResult.OK)
            {
                oConditionIter.ComplianceLimit = new TestListObj.ComplianceLimit();
                oDlg.DownloadInfoToLimitContainter(ref oConditionIter.ComplianceLimit);
            }
        }

        /// <summary>
        /// Must be assigned before the button is clicked, because OnClick reads it.
        /// </summary>
        public TestConditionsObj.ConditionIteration oConditionIter = null;
    }
}
