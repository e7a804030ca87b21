/*
 * Serializable record pairing a condition's description and tag with its variable values.
 */
using System;
using System.Collections.Generic;
namespace AppFramworkComponents.TestConditionsObj
{    [Serializable()]
    public class TestCondition
    {
        public string Description { get; set; }
        public string ConditionTag { get; set;}
        /// <summary>
        /// Unlike the other fields, this list starts null until assigned.
        /// </summary>
        public List<TestVar> lTestVars;

    }
}
