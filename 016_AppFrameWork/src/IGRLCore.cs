using Brivatra.Core.Connections;
using System;
using System.ComponentModel;
using System.Linq;
using static AppFrameWork.GenericHelper;




namespace AppFrameWork
{   /// <summary>
    ///  Specifies the Singleton data to be sent to the host to idebntify if the call is from Actual USB library or a Manager library
    /// </summary>
    public enum AppExecutionMode
    {
        /// <summary>
        /// The members carry implicit values 0 and 1; reordering them changes those values.
        /// </summary>
        ComplianceMode, InformationalMode
    }
    /// <summary>
    /// Specifies the mode in which the app is running
    /// </summary>
    public enum BuildMode
    {
        [DescriptionAttribute("APP")]
        App,
        [DescriptionAttribute("ENGINEER BUILD")]
        Debug
    }
    /// <summary>
    /// Define the Mode in which LSADC is being Captured
    /// </summary>
    public enum AccessMode
    {
        /// No Sync, Starts DMA on Start. No EOF interrupt
        NO_LOCK = 0
    };
    public enum AppState
    {
        Admin, EndUser
    }

    public enum AppMode
    {
        /// <summary>
        /// Explicit values are kept so a stored mode still maps to the same member; the values
        /// themselves carry no order.
        /// </summary>
        Developer =10106501, User = 30401030
    }
    /// <summary>
    /// Specifies what kind of register read has to be performed
    /// </summary>
    public enum AppRegReadMode
    {
        C2Gen2, VDPWR
    }
    public enum AppType
    {
        C2, C2Gen2, VDPWR
    }



    public enum C2HWConnStatus
    {
        Connected, Not_Connected
    }
    /// <summary>
    /// enum class to hold all the possible types of TAG for the application.
    /// </summary>
    public enum C2Tags
    {
        [DescriptionAttribute("Demo")]
        Demo,
        [DescriptionAttribute("Informational Only")]
        Informational
    }
    /// <summary>
    /// Available port_id list for C2Twon port DUT
    /// </summary>
    public enum C2_PortID
    {
        /// <summary>
        /// used when we can determine actually which port is connected, but some port is expect to connected
        /// </summary>
        NONE = 0,
        /// <summary>
        /// port_id will be 1(PORTA)
        /// </summary>
        Port1,
        /// <summary>
        /// port_id will be 2(PORTB)
        /// </summary>
        Port2
    };
    /// <summary>
    /// Indicates that BC 1.2 DEtection has secondary Detection which has to be perfomed in additoin to Primary Detection
    /// </summary>
    public enum BC_1_2_SecondaryDetectionEnum
    {
        /// <summary>
        /// Explicit values are used, so None is 2 and not the default 0; an uninitialised field
        /// reads as Implemented.
        /// </summary>
        Implemented=0,
        Not_Implemented = 1,
        None = 2
    }

    /// <summary>
    /// This enum will hold the different ADC channels that are available in the HW side
    /// </summary>
    /// 
    [Serializable]
    public enum C2Gen2_LSADC_Channel
    {
        /// <summary>
        /// Members take implicit values in this order, 0 for the first one; inserting or reordering
        /// members changes every later value, including ones already serialized.
        /// </summary>
        PortB_VBUS_CURRENT,
        PortB_CC2_CURRENT,
        PortB_CC1_CURRENT,
        PORTA_VBUS_VOLTAGE,
        PORTA_CC2_VOLTAGE,
        PORTA_CC1_VOLTAGE,
        PORTA_EXT_VBUS_SENSE_VOLTAGE,
        FREE_CHANNEL_1,
        PORTA_VBUS_CURRENT,
        PORTA_CC2_CURRENT,
        PORTA_CC1_CURRENT,
        PortB_VBUS_VOLTAGE,
        PortB_CC2_VOLTAGE,
        PortB_CC1_VOLTAGE,
        PORTB_EXT_VBUS_SENSE_VOLTAGE,
        PORTA_FUNC_OUT,
        PORTA_D_PLUS,
        PORTA_D_MINUS,
        PORTA_D_PLUS_CURRENT,
        EXT_CONNECTOR,
        PORTB_MA_ADC,
        FREE_ADC_1,
        FREE_ADC_2,
        FREE_ADC_3
    }
}
