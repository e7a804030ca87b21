/*
 * Carries a controller port, object position and reserved byte, defaulting to port ONE and zeros.
 */
namespace SelvaDex
{
    public class TS_DataModel
    {
        public TS_DataModel()
        {
            Port = ControllerPort.ONE;
            ObjectPosition = 0x00;
            Reserved = 0x00;
        }
        public ControllerPort Port;
        public byte ObjectPosition;
        public byte Reserved;
    }
}
