/*
 * Declares three enums of numbered field names. PDOEnumNew gives its core fields hexadecimal codes
 * with no gaps and continues with aliases and extra members in decimal. The other two are a small
 * hex-numbered set and a positional list of test-result fields.
 */
using System;

namespace SelvaDex
{
    /// <summary>
    /// Core members are numbered 0x00 to 0x33 (0 to 51) with no gaps, so the extra members starting
    /// at 52 (0x34) continue the sequence without clashing. Each alias takes its target's value;
    /// for example MaximumCurrent is Maximum_Current, 0x0B (11).
    /// </summary>
    [Serializable]
    public enum PDOEnumNew
    {
        Supply_Type = 0x00,
        Dual_Role_Power = 0x01,
        USB_Suspend_Supported = 0x02,
        Unconstrained_Power = 0x03,
        USB_Communications_Capable =0x04,	
        Dual_Role_Data = 0x05,
	    Unchunked_Extended_Messages_Supported =0x06,	
	    EPR_Mode_Capable =0x07,	
	    Reserved = 0x08,	
	    Peak_Current =0x09,
	    Voltage = 0x0A,	
	    Maximum_Current = 0x0B,
	    Maximum_Voltage = 0x0C,
	    Minimum_Voltage = 0x0D,
	    Maximum_Allowable_Power = 0x0E,
	    Programmable_Power_Supply = 0x0F,
    	PPS_Power_Limited = 0x10,

	    Higher_Capability = 0x11,
	    Fast_Role_Swap = 0x12,
	    Operational_Current = 0x13,

        Data_Message_Types=0x14,

        Operational_Power = 0x15,
        Port_Data_Role = 0x16,
        PDP=0x17,
	
	    Adjustable_Voltage_Supply = 0x18,
        Message_Header = 0x19,
        Objectposition = 0x1A,
	
	    GiveBackflag =0x1B,
	    CapabilityMismatch = 0x1C,
	    NoUSBSuspend=0x1D,
	    Maximum_Operating_Current = 0x1E,
	    Maximum_Operating_Power = 0x1F,
	
	    Output_Voltage = 0x20,
	    Operating_Current = 0x21,  
	    Operating_Power = 0x22,
	    Minimum_Operating_Current = 0x23,
	    Minimum_Operating_Power = 0x24,
	
	    Request_Message_Type = 0x25,
	   
	    EPR_Request = 0x26,
	    Chunked = 0x27,
	    ChunkNumber = 0x28,
	    RequestChunk = 0x29,
	    DataSize = 0x2A,
	    Extended = 0x2B,
	    NumberOfDataObjects = 0x2C,
        MessageID = 0x2D,
        PortPowerRole = 0x2E,
        CablePlug = 0x2F,
        SpecificationRevision = 0x30,
        PortDataRole = 0x31,
        MessageType = 0x32,
        EPR_ModeMessage = 0x33,
        // Names the callers use: aliases of the members above, and new members.
        DualRole_Data = Dual_Role_Data,
        DualRole_Power = Dual_Role_Power,
        Epr_Capable = 52,
        Externally_Powered = 53,
        Fast_Role_Swap_Required_C_Type_Current = 54,
        /// <summary>
        /// Max_Voltage (55) and Min_Voltage (57) are separate values from Maximum_Voltage (0x0C)
        /// and Minimum_Voltage (0x0D), so they do not compare equal.
        /// </summary>
        Max_Voltage = 55,
        MaximumCurrent = Maximum_Current,
        MaximumPower = 56,
        Min_Voltage = 57,
        OperationalPower = Operational_Power,
        PDO_Type = 58,
        PPS_PowerLimited = PPS_Power_Limited,
        USB_Suspend = 59,
        Unused = 60,
        rRequest_PDO_type = 61,
        r_Capability_Mismatch = 62,
        r_Give_Back_Flag = 63,
        r_Minimum_Operating_Current = 64,
        r_Minimum_Operating_Power = 65,
        r_No_USB_Suspend = 66,
        r_Object_Position = 67,
        r_OperatingPower = 68,
        r_Operating_Current = 69,
        r_Output_Voltage = 70,
    }

    /// <summary>
    /// The values start at 0x31 and overlap PDOEnumNew numbers; for example 0x31 is PortDataRole
    /// there. Casting through int between the two types keeps the number but changes the member.
    /// </summary>
    [Serializable]
    public enum powerDataobject
    {
        Supplytype = 0x31,
        peakcurrent = 0x32,
        maxCurrent15V = 0x33,
        maxCurrent20V = 0x34,
        mincurrentadjvoltage = 0x35,
        minVoltage = 0x36,
        maxVoltage = 0x37,
    }

    /// <summary>
    /// The members take 0 to 8 by position with None last, so the default is Testresult (0), not
    /// None.
    /// </summary>
    public enum PDTestResFields
    {
        Testresult,
        SecTestResult,
        Description,
        Title,
        Result,
        MessageInd,
        StartCapture,
        StopCapture,
        None,
    }
}
