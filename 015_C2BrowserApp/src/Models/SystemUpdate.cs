namespace C2BrowserApp.Models
{
    /// <summary>
    /// SystemUpdate
    /// </summary>
    public class SystemUpdate
    {
        /// <summary>
        /// update BB FW
        /// </summary>
        public bool updateBBFW;

        /// <summary>
        /// update PPS FW
        /// </summary>
        public bool updatePPSFW;

        /// <summary>
        /// Update Eload FW
        /// </summary>
        public bool updateELoadFW;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemUpdate"/> class.
        /// </summary>
        /// <param name="UpdateBBFW">UpdateBBFW</param>
        /// <param name="UpdatePPSFW">UpdatePPSFW</param>
        /// <param name="UpdateELoadFW">UpdateELoadFW</param>
        public SystemUpdate(bool UpdateBBFW, bool UpdatePPSFW, bool UpdateELoadFW)
        {
            // Each flag is copied from its parameter. There is no parameterless constructor.
            this.updateBBFW = UpdateBBFW;
            this.updatePPSFW = UpdatePPSFW;
            this.updateELoadFW = UpdateELoadFW;
        }
    }
}
