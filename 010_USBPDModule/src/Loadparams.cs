/*
 * Holds the mutable public state for one test pass: three lists that start empty, an index and
 * four doubles that start at zero, and a PDTestResult built from the given test name and index.
 */
using SelvaDex;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule
{
    public class Loadparams
    {
        public List<double> CurrentIncLst = null;
        public List<PDMessage> Reqmsgs = null;
        public List<PDMessage> incLoadmsgs = null;
        public int PDOInd = 0;
        public double dVoltage = 0, dCurrent = 0, dMinvoltVS = 0, dMaxvoltVS = 0;
        public PDTestResult PDOTestresult = null;

        public Loadparams(string testname, int testind)
        {
            this.CurrentIncLst = new List<double>();
            this.Reqmsgs = new List<PDMessage>();
            this.incLoadmsgs = new List<PDMessage>();

            // The result object is created only here and is not replaced anywhere in this class.
            this.PDOTestresult = new PDTestResult(testname, testind);
            this.PDOInd = 0;
            this.dVoltage = 0;
            this.dCurrent = 0;
            this.dMinvoltVS = 0;
            this.dMaxvoltVS = 0;
        }
    }
}
