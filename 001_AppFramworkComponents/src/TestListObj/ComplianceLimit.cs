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

        /// <summary>The limit as the report prints it, e.g. "1 &lt;= x &lt;= 5 V".</summary>
        public override string ToString()
        {
            switch (LimitType)
            {
                case LimitType.Range: return LowerLimit + " < x < " + UpperLimit + " " + Unit;
                case LimitType.RangeEqual: return LowerLimit + " <= x <= " + UpperLimit + " " + Unit;
                case LimitType.LessThan: return "x < " + UpperLimit + " " + Unit;
                case LimitType.LessThanEqual: return "x <= " + UpperLimit + " " + Unit;
                case LimitType.GreaterThan: return "x > " + LowerLimit + " " + Unit;
                case LimitType.GreaterThanEqual: return "x >= " + LowerLimit + " " + Unit;
                case LimitType.Equal: return "x = " + EqualLimit + " " + Unit;
                case LimitType.TrueFalse: return "True/False";
                default: return "Dynamic";
            }
        }

        public ComplianceLimit Clone()
        {
            return (ComplianceLimit)MemberwiseClone();
        }
    }
}
