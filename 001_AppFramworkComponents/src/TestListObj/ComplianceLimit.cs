using System;

namespace AppFramworkComponents.TestListObj
{
    /// <summary>
    /// Pass/fail limit of a test (or of one condition iteration of it): the kind of check, its bounds as
    /// entered (text) and the unit. An Equal limit keeps its value in EqualLimit.
    /// </summary>
    [Serializable]
    public class ComplianceLimit
    {
        public LimitType LimitType = LimitType.Range;
        public string UpperLimit = "";
        public string LowerLimit = "";
        public string EqualLimit = "";
        public string Unit = "";

        public ComplianceLimit Clone()
        {
            return (ComplianceLimit)MemberwiseClone();
        }
    }
}
