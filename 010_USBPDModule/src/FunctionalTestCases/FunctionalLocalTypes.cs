using AppFrameWork;
using SelvaDex;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Channel numbers the real-time data manager reads for the functional tests (LSADC channel numbers of port A).
    /// </summary>
    enum ChannelInteger
    {
        CHL_VBUS = LSADC_Channel.PORTA_VBUS_VOLTAGE,
        CHL_ACTIVE_CC = LSADC_Channel.PORTA_CC1_VOLTAGE,
    }

    /// <summary>
    /// VIF fields the functional tests read through GetStaticPortElement, grouped by VIF section.
    /// Fields the VIF model does not carry have numbers of their own, so the lookup gives null and the step reports the VIF error.
    /// </summary>
    enum Misc
    {
        IsCCInterfaceEnabled = 5001,
    }

    enum Generic
    {
        HRPresence = 5002,
    }

    enum Header
    {
        FRPresence = 5003,
    }

    enum USB_Speed
    {
        CurrentNegotiatedLinkSpeed = USB_PD_Module_C2_Enums.Host_Speed,
    }

    /// <summary>
    /// Secondary types of the tester's functional test assertion packets: the test conditions 1..9 are consecutive.
    /// </summary>
    enum TestStatus
    {
        TestCondition_ID_1 = 1101,
        TestCondition_ID_2,
        TestCondition_ID_3,
        TestCondition_ID_4,
        TestCondition_ID_5,
        TestCondition_ID_6,
        TestCondition_ID_7,
        TestCondition_ID_8,
        TestCondition_ID_9,
    }

    enum MsgSec
    {
        EnableDataValidation = 1110,
    }

    /// <summary>
    /// Test case specific input byte of the test init request (byte 8).
    /// </summary>
    enum Global_TestCaseSpecificIp
    {
        Data_Comm_Start = 1,
    }

    /// <summary>
    /// Longest waits, in seconds, for the tester's assertion packets.
    /// </summary>
    enum TargetCommands
    {
        Test_Case_AutomationMode = 120,
    }

    static class TestAssemblyModule
    {
        internal static class ControllerLSADCChannel
        {
            internal const LSADC_Channel CHNL_0_VBUS = LSADC_Channel.PORTA_VBUS_VOLTAGE;
        }
    }
}
