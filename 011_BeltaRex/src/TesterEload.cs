/*
 * Holds VBUS voltage and current, CC2 voltage and current, and VCONN-related readings for port A
 * and port B as public double fields that start at zero. The constructor sets nothing else.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace BeltaRex.SysData.C2SysData.E_Load{
    public class TesterEload
    {
        public TesterEload()
        {
        }

        public double PortBVconn = 0;
        public double PortBVconnCC1 =0;
        public double VbusVolt_PortA = 0;
        public double VbusCrnt_PortA = 0;
        
        public double VbusVolt_PortB = 0;
        public double VbusCrnt_PortB = 0;
        
        public double CC2Volt_PortA = 0;
        public double CC2Crnt_PortA = 0;  
      
        public double CC2Volt_PortB = 0;
        public double CC2Crnt_PortB = 0;

        public double PortAVconn = 0;     
        public double PortAVconnCC1 = 0;

    }
}
