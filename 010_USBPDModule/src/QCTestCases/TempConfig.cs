/*
 * Holds temperature readings and per-PDO voltage, current and load-sequence settings as plain data
 * objects.
 */
using System.Collections.Generic;
using System.Linq;

namespace USB_PDModule.QCTestCases
{
    public class TempConfig
    {
        public List<double> ChargerCaseTemp;
        public List<double> ConnectorTemp;

        public TempConfig(List<double> ChargerCase_Temp, List<double> Connecor_Temp)
        {
            ChargerCaseTemp = ChargerCase_Temp;
            ConnectorTemp = Connecor_Temp;
        }

        /// <summary>
        /// Fills max, min and average through LINQ and always returns 1; an empty list throws
        /// InvalidOperationException and a null list throws ArgumentNullException.
        /// </summary>
        public int GetDataFromLIST(List<double> ObjList, out double MAX, out double MIN, out double Average)
        {
            MAX = (double)ObjList.Max();
            MIN = (double)ObjList.Min();
            Average = (double)ObjList.Average();
            return 1;
        }
    }

    public class VoltageAndCurrentConfig
    {
        public List<int> EloadOnOffSeqIndex;
        public List<int> EloadOffOnSeqIndex;
        public int EloadOnIndex;
        public int PDOIndex = 0;
        public double RequestedVoltage;
        public double RequestedCurrent;

        /// <summary>
        /// Only the field chosen by IsOnOffSeq gets the list; the other list stays null and
        /// EloadOnIndex stays 0.
        /// </summary>
        public VoltageAndCurrentConfig(int pdoIndex, double requestedVoltage, double requestedCurrent, List<int> eloadSeqIndex, bool IsOnOffSeq)
        {
            this.PDOIndex = pdoIndex;
            this.RequestedVoltage = requestedVoltage;
            this.RequestedCurrent = requestedCurrent;
            if (IsOnOffSeq)
                this.EloadOnOffSeqIndex = eloadSeqIndex;
            else
                this.EloadOffOnSeqIndex = eloadSeqIndex;
        }

        /// <summary>
        /// Both sequence lists stay null here, and eloadOnIndex defaults to 0.
        /// </summary>
        public VoltageAndCurrentConfig(int pdoIndex, double requestedVoltage, double requestedCurrent, int eloadOnIndex = 0)
        {
            this.PDOIndex = pdoIndex;
            this.RequestedVoltage = requestedVoltage;
            this.RequestedCurrent = requestedCurrent;
            this.EloadOnIndex = eloadOnIndex;
        }
    }
}
