/*
 * Serializable node of a test tree. One class serves as both group and test: IsGroup tells them
 * apart, ListTreeNode holds the children, and Tag with GroupTag links a node to its group. A node
 * also carries compliance limits, a run command and test conditions. GetTestConditions expands an
 * empty condition list into every condition the framework's container can produce.
 */
using AppFramworkComponents.ComplianceLimitsPanelObj;
using AppFramworkComponents.TestConditionsObj;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AppFramworkComponents.TestListObj
{
    [Serializable]
    public class TestNode
    {
        public ConditionalComplianceLimitsContainer ConditionalLimits;

        private string strCommand;

        /// <summary>
        /// Child nodes of this node
        /// </summary>
        public List<TestNode> ListTreeNode;

        public ComplianceLimit ComplianceLimit;

        public string TestEntity { get; set; }

        public string TestNodeName { get; set; }

        public string GroupName { get; set; }

        public string GroupTag { get; set; }

        public string TestParam { get; set; }

        public string ConnectionTag { get; set; }

        public bool IsGroup { get; set; }

        public TestType TestType { get; set; }

        /// <summary>
        /// Never returns null: an unset command reads as an empty string, though the backing field
        /// itself can stay null.
        /// </summary>
        public string RunCommad
        {
            get
            {
                if ((strCommand) == (null))
                {
                    return "";
                }
                return strCommand;
            }
            set
            {
                strCommand = value;
            }
        }

        public string Tag { get; set; }

        /// <summary>
        /// Excluded from XML serialization, so the selection reads as false after a node is loaded
        /// from XML.
        /// </summary>
        [XmlIgnore]
        public bool TestSelected { get; set; }

        /// <summary>
        /// A null or empty Tag shows just the name; otherwise name "Gain" with tag "TestTag3" shows
        /// as "Gain(TestTag3)".
        /// </summary>
        public override string ToString()
        {
            if (Tag == "" || Tag == null)
            {
                return TestNodeName;
            }
            return TestNodeName + "(" + Tag + ")";
        }

        /// <summary>
        /// Get the conditions of the test. If none are set, all possible conditions are returned
        /// </summary>
        /// <returns></returns>
        public List<ConditionIteration> GetTestConditions()
        {
            // Non-conditional tests get null rather than an empty list, so callers must check for
            // null.
            if (IsConditional == false)
            {
                return null;
            }

            if ((TestConditions) == (null) || TestConditions.Count == 0)
            {
                // Each possible condition is copied into a new ConditionIteration that shares the
                // same TestVar objects. The result is rebuilt on every call and never stored in
                // TestConditions.
                var lAllConditions = AppFrameWorkHelper.TestConditionContainer.GetAllPossibleConditions();
                var lConditions = new List<ConditionIteration>();
                foreach (var EachCondition in lAllConditions)
                {
                    var oIteration = new ConditionIteration();
                    foreach (var EachVar in EachCondition.lTestVars)
                    {
                        if ((oIteration.lTestVars) == (null))
                        {
                            oIteration.lTestVars = new List<TestVar>();
                        }
                        oIteration.lTestVars.Add(EachVar);
                    }
                    lConditions.Add(oIteration);
                }
                return lConditions;
            }
            return TestConditions;
        }

        public bool IsStressTestItem = false;

        public bool IsInformative = false;

        public LockState LockState = LockState.Developer;

        public bool Hide = false;

        public int GroupPrecedance = 0;

        /// <summary>
        /// Defaults to true, so new nodes use condition expansion in GetTestConditions unless this
        /// is cleared.
        /// </summary>
        public bool IsConditional = true;

        public bool IsPreConditionalTest = true;

        public List<ConditionIteration> TestConditions = new List<ConditionIteration>();

        public List<TestCondition> SupportedCondition = new List<TestCondition>();

        public string CustomModuleName = "";
    }
}
