using System;
using System.Collections.Generic;
using AppFramworkComponents.TestConditionsObj;

namespace AppFramworkComponents.ComplianceLimitsPanelObj
{
    /// <summary>
    /// The condition iterations of a conditional test that carry their own compliance limit.
    /// </summary>
    [Serializable]
    public class ConditionalComplianceLimitsContainer
    {
        public List<ConditionIteration> lConditionalItems = new List<ConditionIteration>();
    }
}
