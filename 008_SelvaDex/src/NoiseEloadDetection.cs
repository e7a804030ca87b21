namespace SelvaDex
{
	/// <summary>
	/// Model to hold flags detected if Noise and EloadBoard is present
	/// </summary>
	public class NoiseEloadDetection
    {
        /// <summary>
        /// If set to true.Noise Module is Present 
        /// </summary>
        public bool NoiseBoard = false;
        /// <summary>
        /// If set to True Port-0 Eload is present
        /// </summary>
        public bool Port_0_Elaod = false;
        /// <summary>
        /// If set to True Port-1 Eload is present
        /// </summary>
        public bool Port_1_Eload = false;

        /// <summary>
        /// Constructor taking Presence of Noise and Eload's as parameters
        /// </summary>
        /// <param name="noiseBoard">Value to be set for NoiseBoard</param>
        /// <param name="port0Eload">Value to be set for Port_0_Eload</param>
        /// <param name="port1Eload">Value to be set for Port_1_Eload</param>
        public NoiseEloadDetection(bool noiseBoard = false,bool port0Eload = false,bool port1Eload = false)
        {
            // Every flag defaults to false, so a board is reported present only when a caller
            // passes true for it.
            NoiseBoard = noiseBoard;
            Port_0_Elaod = port0Eload;
            // The field is spelled Port_0_Elaod while the parameter docs say Port_0_Eload, so code
            // that reads it by name must use the field's own spelling.
            Port_1_Eload = port1Eload;
        }
    }
}
