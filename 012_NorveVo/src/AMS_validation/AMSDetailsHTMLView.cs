/*
 * Plain data holder for one AMS row: the constructor copies its six arguments into public fields,
 * so the field initializers (zero, NONE, UNKNOWN) last only until construction, and callers may
 * reassign the fields afterward.
 */
namespace NorveVo.AMS_validation
{
    public class AMSDetailsHTMLView
    {

        public int AMSIndex = 0;
        public NorveVo.AMS_validation.AMSName AMSName = AMSName.NONE;
        public int AMSStartIndex = 0;
        public int AMSStopIndex = 0;
        public NorveVo.AMS_validation.AMSStatus AMSStatus = AMSStatus.UNKNOWN;
        public int ChildAMSCout = 0;
        public AMSDetailsHTMLView(int amsIndex, AMSName amsName, int amsStartIndex, int amsStopIndex,
            AMSStatus amsStatus, int childAMSCount)
        {
            this.AMSIndex = amsIndex;
            this.AMSName = amsName;
            this.AMSStartIndex = amsStartIndex;
            this.AMSStopIndex = amsStopIndex;
            this.AMSStatus = amsStatus;
            this.ChildAMSCout = childAMSCount;
        }
    }
}
