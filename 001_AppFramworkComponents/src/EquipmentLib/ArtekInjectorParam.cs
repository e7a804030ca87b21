/*
 * Holds the device settings as raw strings, one field per three-letter mnemonic, in the form
 * XmlSerializer writes to and reads from preset files. The field initializers are the values that
 * DefaultSetup writes out and then sends to the device.
 */
using AppFramworkComponents.TestEquipmentObj;
using System.IO.Ports;
using System.Xml.Serialization;

namespace AppFramworkComponents.EquipmentLib
{
    public class ArtekInjectorParam
    {
        
        public string SA1 = "0";
        public string SA2 = "0";
        public string RA0 = "5";
        public string RA1 = "5";
        public string RAG = "5";

        public string OLV = "1000";
        public string PRS = "0";
        public string DEH = "0";
        public string SKW = "0";
        public string SC1 = "10";
        public string SC2 = "10";
        public string SO1 = "OFF";
        public string SO2 = "OFF";
        public string PAS = "ON";
        public string BTR = "5";
        public string RBW = "100";
        public string RON = "OFF";
        public string DCD = "0";
       
    }
}
