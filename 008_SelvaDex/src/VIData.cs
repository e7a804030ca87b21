namespace SelvaDex
{
	/// <summary>
	/// Model to hold VI payload received from Noise board
	/// </summary>
    public class VIData
    {
		/// <summary>
		/// Payload length
		/// </summary>
        public byte PayloadLen { get; set; }
        /// <summary>
		/// Node Value for VBUS voltage
		/// </summary>
        public ushort VbusVoltage { get; set; }
		///<summary>
		/// Node Value for VBUS Current
		///</summary>
        public ushort VbusCurrent { get; set; }
		/// <summary>
		/// Node Value for VConn voltage
		/// </summary>
        public ushort VconnVoltage { get; set; }
		/// <summary>
		/// Node Value for VConn Current
		/// </summary>
        public ushort VconnCurrent { get; set; }
		/// <summary>
		/// Node Value for VBUS Voltage
		/// </summary>
        public ushort VbusVoltageExt { get; set; }
    }
}
