using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace AppFramworkComponents.TestConditionsObj
{
    [Serializable()]
    public class TestVar
    {
        public string Description;
        public string Variable;
        public string ParentVar;
        /// <summary>
        /// The copy always has Selected set to true, whatever the source holds. MappedValue is not
        /// copied and keeps its default "".
        /// </summary>
        public TestVar Clone()
        {
            TestVar newTestVar = new TestVar();
            newTestVar.Description = this.Description;
            newTestVar.Variable = this.Variable;
            newTestVar.ParentVar = this.ParentVar;
            newTestVar.Selected = true;
            newTestVar.ReportField = this.ReportField;

            return newTestVar;
        }
        public override string ToString()
        {
            // Only the Variable is shown, so two vars from different conditions that share a value
            // name display the same.
            return Variable;

        }       
        public string MappedValue = "";
        public string ReportField = "";
        public bool Selected = true;
    }
    /// <summary>
    /// Each test can be run multiple
    /// times based on the values of the conditions.
    /// This is the list of conditions for 1
    /// iteration of the testl.
    /// It basically has a TestVar object for each
    /// condition that is defined for a test.
    /// To represent the multiple instances of 
    /// this test it's necessary to have a collection of 
    /// object e.g.(List<ConditionIteration>)
    /// </summary>
    [Serializable()]
    public class ConditionIteration
    {
        
        /// <summary>
        /// A condtion iteration has a list of TestVar objects.
        /// It will have exactly the same number TestVar objects 
        /// as there are conditions defined for a test(test node).
        /// For example if for a test there are three 
        /// conditions defined as 
        /// 
        ///C1=[MALE,FEMALE], 
        ///C2=[SMOKER,NON-SMOKER]
        ///C3=[< 5YRS, > 5 YRS, 
        ///    5-10 YRS ANY, 
        ///    5-10 YRS UNDER HOODS]

        /// This test won't be run three times to 
        /// cover all the combinations of C1,C2 and C3.
        /// It will be run six times and each time 
        /// a subset (there will be three instances of 
        /// TestVar object)of all the 
        /// condition variables will be used
        /// </summary>

        public List<TestVar> lTestVars = new List<TestVar>();

        public AppFramworkComponents.TestListObj.ComplianceLimit ComplianceLimit;

        /// <summary>
        /// Returns true in two cases. The first is when oIter has fewer vars than this one and
        /// either every one of its Variables matches a Variable here or none of its ParentVars
        /// match. The second is when both have the same count and the number of matching ParentVar
        /// pairs equals this count minus one.
        /// </summary>
        public bool IsParentSet(ConditionIteration oIter)
        {
            bool bRes = false;
            
            //Small Fig: 3 conditions have been defined
            //first iteration of this condition object  [<5YRS,M,S]
            //second condition object you are looking for [5YRS ANY,M,S]
            //or
            ///second condition objet you are looking for [5YRS ANY,MALE,SMOKER]
            if (oIter.lTestVars.Count < lTestVars.Count)
            {
                // These counts go up once for each matching pair across the nested loops. A name
                // that appears twice on either side is counted more than once.
                int iVarsMatch = 0;
                int iParentVarMatched = 0;
                foreach (TestVar oTestVar in oIter.lTestVars)
                {
                    foreach (TestVar oTestVar1 in lTestVars)
                    {
                        if (oTestVar.Variable == oTestVar1.Variable)
                        {
                            iVarsMatch++;                            
                        }
                        if (oTestVar.ParentVar == oTestVar1.ParentVar)
                        {
                            iParentVarMatched++;
                        }
                    }
                }
                if (iVarsMatch == oIter.lTestVars.Count)
                {
                    return true;
                }
                else if (iParentVarMatched == 0)
                {
                    return true;
                }
            }
            if (oIter.lTestVars.Count == lTestVars.Count)
            {
                // this to cover one case eg.
                //  //first condition  [5YRS ANY,SMOKER]
                //second condition you are looking for [<5YRS,SMOKER]
                // only time C1 can be used along with[<5YRS     ,SMOKER] 
                // is when [5YRS ANY,SMOKER] hasn't been run before
                // 

                int iParentVarMatched = 0;
                int iVarsMatch = 0;
                foreach (TestVar oTestVar in oIter.lTestVars)
                {
                    foreach (TestVar oTestVar1 in lTestVars)
                    {
                        if (oTestVar.ParentVar == oTestVar1.ParentVar)
                        {
                            iParentVarMatched++;
                        }
                        if (oTestVar.Variable == oTestVar1.Variable)
                        {
                            iVarsMatch++;
                        }
                    }
                }
                // Only the ParentVar count is used in this case. iVarsMatch is counted but never
                // read.
                if (iParentVarMatched == lTestVars.Count-1)
                {
                    return true;
                }

            }
            


            return bRes;
        }
        /// <summary>
        /// Mirror of the first case in IsParentSet. oIter must have more vars than this one, and
        /// either all of this one's Variables are found in it or none of the ParentVars match.
        /// </summary>
        public bool IsChildSet(ConditionIteration oIter)
        {
            bool bRes = false;
            if (oIter.lTestVars.Count > lTestVars.Count)
            {
                int iVarsMatch = 0;
                int iParentVarMatched = 0;
                foreach (TestVar oTestVar in oIter.lTestVars)
                {
                    foreach (TestVar oTestVar1 in lTestVars)
                    {
                        if (oTestVar.Variable == oTestVar1.Variable)
                        {
                            iVarsMatch++;
                        }
                        if (oTestVar.ParentVar == oTestVar1.ParentVar)
                        {
                            iParentVarMatched++;
                        }
                    }
                }
                if (iVarsMatch == lTestVars.Count)
                {
                    return true;
                }
                else if (iParentVarMatched == 0)
                {
                    return true;
                }
            }
            return bRes;
        }
        /// <summary>
        /// Order-independent equality. The counts must match, and for every var here some var in
        /// obj must have the same ParentVar and Variable.
        /// </summary>
        public bool Compare(ConditionIteration obj)
        {
            if (obj == null) return false;
            ConditionIteration oCondIter = obj;

            if (oCondIter.lTestVars.Count != this.lTestVars.Count)
            {
                return false;
            }
            int iMatchCount = 0;

            foreach (TestVar oVar1 in this.lTestVars)
            {
                foreach (TestVar oVar2 in oCondIter.lTestVars)
                {
                    if (oVar1.ParentVar == oVar2.ParentVar)
                    {
                        if (oVar1.Variable == oVar2.Variable)
                        {
                            iMatchCount++;
                            // The break stops at the first match, so each var here adds at most
                            // one to iMatchCount.
                            break;

                        }
                    
                    }
                  
                }
                    
            }
            if (iMatchCount == this.lTestVars.Count)
            {
                return true;

            }
            return false;
        }
        public override string ToString()
        {
            if (lTestVars == null)
            {
                return "";

            }
            string strCond = "";
            foreach (TestVar oTestVar in this.lTestVars)
            {
                // Produces the Variable values joined by commas, in list order, for example
                // "MALE,SMOKER". This is the form CompareCondition splits on.
                strCond = strCond + oTestVar.Variable + ",";

            }
            if (strCond != "")
            {
                // Drops the trailing comma. An empty list gives "".
                strCond = strCond.Remove(strCond.Length - 1);
            }

            return strCond;
        }
        public string ToDescriptiveString()
        {

            if (lTestVars == null)
            {
                return "";

            }
            string strCond = "";
            foreach (TestVar oTestVar in this.lTestVars)
            {
                // Same as ToString but each value is prefixed with its condition, for example
                // "C1=MALE,C2=SMOKER".
                strCond = strCond + oTestVar.ParentVar + "="  + oTestVar.Variable + ",";

            }
            if (strCond != "")
            {
                strCond = strCond.Remove(strCond.Length - 1);
            }

            return strCond;
        }
        /// <summary>
        /// Deep copy: each TestVar and the ComplianceLimit are cloned, and null entries in
        /// lTestVars are dropped.
        /// </summary>
        public ConditionIteration Clone()
        {
            ConditionIteration newCondIter = new ConditionIteration();
            newCondIter.lTestVars = new List<TestVar>();
            foreach (TestVar oTestVar in this.lTestVars)
            {
                if (oTestVar != null)
                {
                    newCondIter.lTestVars.Add(oTestVar.Clone());

                }
            }
            if (this.ComplianceLimit != null)
            {
                newCondIter.ComplianceLimit = this.ComplianceLimit.Clone();

            }
            return newCondIter;

        }

    }
    /// <summary>
    /// This is the single object that constitutes the
    /// container of the Test Condition Configuration
    /// An object of this type is intialized when the
    /// class loads from (TestConditionConfig.XML file under each project directory)
    /// </summary>

    [Serializable()]
    public class TestConditionContainer
    {
        /// <summary>
        /// example of Encode Key
        /// 123456789012345678901234567890
        /// 111111111222222222333333333
        /// "MMMSSSPPPQQQRRRXXXYYYZZZAAA"
        ///  MMM=551311
        ///  SSS=5513SS
        ///  PPP=55133P
        /// </summary>
        public string EncodeKey = "";
        public List<TestCondition> lTestConditon = new List<TestCondition>();
        /// <summary>
        /// A single static value shared by every container in the process.
        /// </summary>
        public static ConditionIteration CurrentConditionInteration = null;

        /// <summary>
        /// Makes a deep copy by writing the object to a memory stream with DataContractSerializer
        /// and reading it back, so the copy shares no lists or TestVar objects with the source. The
        /// type parameter hides the class of the same name, so the IsSerializable check applies to
        /// whatever type the caller supplies.
        /// </summary>
        public static TestConditionContainer Clone<TestConditionContainer>(TestConditionContainer source)
        {
            if (!typeof(TestConditionContainer).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }
            // Don't serialize a null object, simply return the default for that object
            if (System.Object.ReferenceEquals(source, null))
            {
                return default(TestConditionContainer);
            }

            System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(source.GetType());
            using (Stream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, source);
                // The stream must be rewound to the start before reading, or ReadObject would
                // begin at the end of what was just written.
                stream.Seek(0L, SeekOrigin.Begin);

                return (TestConditionContainer)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// True when every comma-separated token of the first string also appears in the second, so
        /// the order of tokens does not matter. The test is one-way: "M,S" against "S,M,X" is true,
        /// but "S,M,X" against "M,S" is false.
        /// </summary>
        public static bool CompareCondition(string strCond1, string strCond2)
        {
            if (strCond1 == strCond2) return true;
            string[] sTokens = strCond1.Split(new[] { ',' });
            string[] sTokens1 = strCond2.Split(new[] { ',' });
            int iMatchCount = 0;
            foreach (string s in sTokens)
            {
                foreach (string s1 in sTokens1)
                {
                    if (s == s1)
                    {
                        iMatchCount++;
                        break;
                    }
                }
            }
            if (iMatchCount == sTokens.Length)
            {
                return true;

            }
            return false;
        }
        public List<TestVar> GetConditionsByParent(string strParent)
        {
            foreach (TestCondition oCondition in this.lTestConditon)
            {
                if (oCondition.ConditionTag == strParent)
                {
                    return oCondition.lTestVars;
                }
            }
            return null;
        }
        /// <summary>
        /// Maps one iteration onto the current configuration. Each TestVar is matched to its
        /// condition through ParentVar == ConditionTag. A concrete value is kept only when its
        /// property reads "TRUE". A wildcard is replaced by a real value of that condition. Returns
        /// null unless every configured condition ends up with exactly one value.
        /// </summary>
        public ConditionIteration GetPermutationVar(ConditionIteration oConditionIter)
        {
            ConditionIteration tempIter = new ConditionIteration();
            tempIter.lTestVars = new List<TestVar>();
            int iTempCount = 0;
            foreach (TestCondition oCondition in this.lTestConditon)
            {
                foreach (TestVar strVar in oConditionIter.lTestVars)

                {
                    if (strVar.ParentVar == oCondition.ConditionTag)
                    {
                        // The wildcard names are compared upper-cased, so "any", "Any" and "ANY"
                        // all count as wildcards.
                        if (strVar.Variable.ToUpper() == "ANY" || strVar.Variable.ToUpper() == "LOWEST" || strVar.Variable.ToUpper() == "HIGHEST")
                        {
                            iTempCount++;
                            if (strVar.Variable.ToUpper() == "LOWEST" || strVar.Variable.ToUpper() == "ANY")
                            {
                                //<TestVar>List of variables in XML should be the same as the
                                //list of conditions as they would be in the EXCEL TEST TABULAR
                                //if condition is set to ANY then pick the first qualifier for the condition that is set to 
                                //true.
                                TestVar strTVar = null;
                                // The loop runs backwards and overwrites on each match, so it ends
                                // holding the lowest-index value whose property is "TRUE". With
                                // values [A,B,C] where only B and C are "TRUE", B is chosen.
                                for (int i = oCondition.lTestVars.Count - 1; i >= 0; i--)
                                {

                                    if (AppFrameWorkHelper.GetProperty(oCondition.lTestVars[i].Variable).ToUpper() == "TRUE")
                                    {
                                        strTVar = oCondition.lTestVars[i];
                                    }
                                }
                                // When no value of the condition is enabled nothing is added, so
                                // the final count check below makes the whole method return null.
                                if (strTVar != null)
                                {
                                    tempIter.lTestVars.Add(strTVar);
                                }
                           
                            }
                            else if (strVar.Variable.ToUpper() == "HIGHEST")
                            {
                                //<TestVar>List of variables in XML should be the same as the
                                //list of conditions as they would be in the EXCEL TEST TABULAR
                                //if condition is set to HIGHEST then pick the last qualifier for the condition that is set to 
                                //true.
                                TestVar strTVar = null;
                                // The loop runs forwards and overwrites on each match, so it ends
                                // holding the highest-index enabled value. With [A,B,C] where A
                                // and B are "TRUE", B is chosen.
                                for (int i = 0 ; i < oCondition.lTestVars.Count; i ++)
                                {

                                    if (AppFrameWorkHelper.GetProperty(oCondition.lTestVars[i].Variable).ToUpper() == "TRUE")
                                    {
                                        strTVar = oCondition.lTestVars[i];
                                    }
                                }
                                if (strTVar != null)
                                {
                                    tempIter.lTestVars.Add(strTVar);
                                }
                            }
                        }
                        else if (AppFrameWorkHelper.GetProperty(strVar.Variable).ToUpper() == "TRUE")
                        {
                            iTempCount++;
                            tempIter.lTestVars.Add(strVar);
                        }
                    }
                }
            }

            // Returning null when counts differ lets callers skip iterations that use a disabled
            // value or a wildcard that cannot be resolved.
            if (tempIter.lTestVars.Count == this.lTestConditon.Count)
            {
                return tempIter;
            }

            return null;
            
        }
        /// <summary>
        /// A lighter check than GetPermutationVar. Wildcards, including ALL, count as supported
        /// without being resolved. Only concrete values are looked up in the configuration.
        /// </summary>
        public bool IsConditionIterWithinConfiguration(List<TestVar> lTestVar)
        {
            int iTempCount = 0;
            foreach (TestCondition oCondition in this.lTestConditon)
            {
                foreach (TestVar strVar in lTestVar)

                {
                    if (strVar.ParentVar == oCondition.ConditionTag)
                    {
                        if (strVar.Variable.ToUpper() == "ALL" || strVar.Variable.ToUpper() == "ANY" || strVar.Variable.ToUpper() == "LOWEST" || strVar.Variable.ToUpper() == "HIGHEST")
                        {
                            iTempCount++;
                        }
                        else if (AppFrameWorkHelper.GetProperty(strVar.Variable).ToUpper() == "TRUE")
                        {
                            iTempCount++;
                        }
                        
                    }
                }
            }

            // The iteration counts as within the configuration only when the number of accepted
            // values equals the number of configured conditions.
            if (iTempCount == this.lTestConditon.Count)
            {
                return true;
            }

            return false;

        }
        public void PermuteSupportedConditions(List<ConditionIteration> lConditionIteration)
        {                               
            
        }

        /// <summary>
        /// This method will 
        /// go through all the test nodes conditions
        /// For every test node condition it will look at the current configuration
        /// and keep the iterations that the configuration supports.
        /// </summary>
        /// <returns></returns>
        /// 

        public List<ConditionIteration>  GetSupportedIterationsbyTestNode(AppFramworkComponents.TestListObj.TestNode oNode)
        {
            // Builds the list of a test node's iterations that the current configuration can run,
            // each with its wildcards replaced by concrete values. Iterations that cannot be
            // resolved are left out.
            List<ConditionIteration> lSupportedIter = new List<ConditionIteration>();
            List<ConditionIteration> lTestConditions = oNode.TestConditions;
            foreach(ConditionIteration oIter in lTestConditions)
            {
                ConditionIteration oTempIter = this.GetPermutationVar(oIter);
                if (oTempIter == null)
                {
                    continue;

                }
                // GetPermutationVar is called a second time here, so the configuration is read
                // twice for each iteration. This result, not oTempIter, is the one stored.
                List<TestVar> lVar = this.GetPermutationVar(oIter).lTestVars;
                if (lVar != null)
                {
                    ConditionIteration oTestIter = new ConditionIteration();
                    oTestIter.lTestVars = lVar;
                    lSupportedIter.Add(oTestIter);
                }

            }
            return lSupportedIter;


        }
        /// <summary>
        /// Returns the first condition that lists the given value, or null if none does. When
        /// several conditions share a value name, the first in list order wins.
        /// </summary>
        public TestCondition GetConditionParentVar(string strVar)
        {
            foreach (TestCondition oCondition in this.lTestConditon)
            {
                foreach (TestVar strTVar in oCondition.lTestVars)
                {
                    if (strTVar.Variable == strVar)
                    {
                        return oCondition;
                    }
                }

            }
            return null;
        }
        public TestCondition GetCondition(string strDescription)
        {
            foreach (TestCondition oCondition in this.lTestConditon)
            {
                if (strDescription == oCondition.Description)
                {
                    return oCondition;
                }

            }

            return null;
        }
        /// <summary>
        /// Returns every combination of values across all conditions. With conditions of 2, 2 and 4
        /// values this gives 2*2*4 = 16 iterations, in the order the conditions and their values
        /// are listed.
        /// </summary>
        public List<ConditionIteration> GetAllPossibleConditions()
        {
            List<ConditionIteration> lTestConditions = new List<ConditionIteration>();
            GenerateConditionList(lTestConditions, 0, null);
            return lTestConditions;
        }
        /// <summary>
        /// Recursive depth-first builder. It returns 0 when iIndex is past the last condition and 1
        /// otherwise, so the caller can tell it has reached a leaf. It reads the conditions from
        /// the shared AppFrameWorkHelper.TestConditionContainer rather than from this instance.
        /// </summary>
        public int GenerateConditionList(List<ConditionIteration> AllCombinations, int iIndex, List<TestVar> listVar)
        {
            if (AppFrameWorkHelper.TestConditionContainer.lTestConditon == null )
            {
                return 0;
            }
            if (!(AppFrameWorkHelper.TestConditionContainer.lTestConditon.Count > iIndex))
            {
                return 0;
            }
            foreach (TestVar s in AppFrameWorkHelper.TestConditionContainer.lTestConditon[iIndex].lTestVars)
            {
                if (iIndex == 0)
                {
                    // Only the top level starts a fresh list. Deeper levels add to and remove from
                    // the same list shared by all levels.
                    listVar = new List<TestVar>();
                }
                listVar.Add(s);
                int iTemp = GenerateConditionList(AllCombinations, iIndex + 1, listVar);
                //if condition index greater than the count of condition then iTemp will return a zero
                //which means its the end of the road.
                if (iTemp == 0)
                {
                    ConditionIteration oIter = new ConditionIteration();
                    // The values are copied into a new list, because listVar keeps changing as the
                    // search moves back up.
                    oIter.lTestVars.AddRange(listVar);                   
                    AllCombinations.Add(oIter);
                }
                // Backtracking step: removing this level's value before the next sibling is added
                // keeps listVar at exactly one value per condition already visited.
                listVar.Remove(s);
            }
            return 1;
        }




    }
}
