/*
 * Carries streamer setup options as plain settable properties, together with an LSADC
 * configuration object.
 */
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2
{/// <summary>
    /// Class to configure the parameter required for Streamer
    /// </summary>
    public class StreamerRequisites
    {
        public string TestName
        {
            get;
            set;
        }
        public bool EnableQD
        {
            get;
            set;
        }
        public bool EnablePortB
        {
            get;
            set;
        }
        public bool EnableHSADC
        {
            get;
            set;
        }
        public bool EnableTesterCableIRDropCompenstation
        {
            get;
            set;
        }
        public int SubSamplingRatio
        {
            get;
            set;
        }
        /// <summary>
        /// Created in the constructor, so a new instance never starts with a null configuration;
        /// the other options default to false, 0 or null until they are set.
        /// </summary>
        public LSADC_Configuration m_LsadcCfg = null;

        public StreamerRequisites()
        { // Initialize LSADC Configurations to default values
            m_LsadcCfg = new LSADC_Configuration();
        }
    }
}
