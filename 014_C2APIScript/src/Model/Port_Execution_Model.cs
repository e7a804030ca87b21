using SelvaDex;
using System;

namespace C2APIScript.Model
{
    /// <summary>
    /// Port will be used for port selection i.e 1A,1B etc.., TesterIndex is where port associated with USB Controller No.
    /// </summary>
    public class Port_Execution_Model
    {
        public bool IsMainPort; // Optional parameter set only to SRC port to denote the port is primery or secondary
        public bool IsCCLineFlip; // If a tester still supports to toggle the CC lines

        //Common Attribute
        public int TesterIndex;
        public ControllerPort Port;
        public int PdoIndex;

        // Attributes for SRC
        public double Applied_VCONN_Pwr; // C2 VCONN will operate either on Current or Power
        public double Applied_VBUS_Voltage; // OPR-Voltage
        public double Applied_VBUS_Cur; // OPR-Current

        // Attributes for SNK
        public double Applied_VCONN_Voltage; // SNK use the VCONN values to measure the power by it's own due to fact C2 per port VCONN address doesnot exist
        public double Applied_VCONN_Cur;

        // Attributes Need to backup Actual measure values to be cross verified with applied values
        public double Measured_VBUS_Volt; // Use for SRC or SNK to measure the power 
        public double Measured_VCONN_Volt;
        public double Measured_VBUS_Cur;
        public double Measured_VCONN_Cur;

        /// <summary>
        /// Created Defalut - Instance
        /// </summary>
        public Port_Execution_Model()
        {
            // Both other constructors run this one first. Any field they leave unset keeps these
            // values, and TesterIndex, VBUS voltage and all measured values stay 0.
            Port = ControllerPort.Port_A;
            PdoIndex = 0; // Either 0 or 1
            IsMainPort = false;
            Applied_VBUS_Cur = 0.0F;
            // Matches the default VCONN voltage times current: 5.0 x 0.3 = 1.5.
            Applied_VCONN_Pwr = 1.5;
            Applied_VCONN_Cur = 0.3;
            Applied_VCONN_Voltage = 5.0;
            IsCCLineFlip = false;
        }

        /// <summary>
        /// SRC form: VCONN is given as power, so the VCONN voltage and current keep their defaults
        /// of 5.0 and 0.3.
        /// </summary>
        public Port_Execution_Model(int testerIndex, ControllerPort port, int pdoIndex, double vbusVoltage, double vbusCur, double vconnPwr, bool isMainPort = false, bool isCClineFlip = false) : this()
        {
            this.TesterIndex = testerIndex;
            this.Port = port;
            this.PdoIndex = pdoIndex;
            this.Applied_VBUS_Voltage = vbusVoltage;
            this.Applied_VBUS_Cur = vbusCur;
            this.Applied_VCONN_Pwr = vconnPwr;
            this.IsMainPort = isMainPort;
            this.IsCCLineFlip = isCClineFlip;
        }

        /// <summary>
        /// SNK form: VCONN is given as voltage and current, and its power is worked out from them
        /// once the defaults are set.
        /// </summary>
        public Port_Execution_Model(int testerIndex, ControllerPort port, int pdoIndex, double vbusVoltage, double vbusCur, double vconnVolt, double vconnCur):this()
        {
            this.TesterIndex = testerIndex;
            this.Port = port;
            this.PdoIndex = pdoIndex;
            this.Applied_VBUS_Voltage = vbusVoltage;
            this.Applied_VBUS_Cur = vbusCur;
            this.Applied_VCONN_Voltage = vconnVolt;
            this.Applied_VCONN_Cur = vconnCur;
            // Replaces the default power. For example, 5.0 V x 0.3 A gives 1.5, which is the same
            // as the default.
            this.Applied_VCONN_Pwr = this.Applied_VCONN_Voltage * this.Applied_VCONN_Cur;
        }
    }
}
