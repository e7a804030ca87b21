/*
 * Holds one iteration's per-port execution records and an optional assertion message, and finds
 * the main port's record.
 */
using C2APIScript.Model;
using SelvaDex;
using System.Collections.Generic;

namespace C2APIScript.ViewModel
{
    public class Iteration_Data
    {
        public PDMessage TS_Assertion_Msg;
        public List<Port_Execution_Model> PortExecutionDatas;

        public Iteration_Data()
        {
            TS_Assertion_Msg = null;
            PortExecutionDatas = new List<Port_Execution_Model>();
        }

        /// <summary>
        /// Returns the first record with IsMainPort true, or null if the list is empty or no record
        /// is marked.
        /// </summary>
        public Port_Execution_Model GetMainPortExeData()
        {
            Port_Execution_Model output = PortExecutionDatas.Find(x => x.IsMainPort == true);
            
            return output;

        }
           
    }

}
