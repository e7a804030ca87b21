namespace SelvaDex
{
    /// <summary>
    /// Some test cases name a VIF field through a group member, as in
    /// USB_PD_Module_C2_Enums.EnumPort.USB_C2_Spec_Revision or
    /// USB_PD_Module_C2_Enums.VIF_Field_Names.P1_FR_SWAP_SINK. Each name gives the VIF field it stands
    /// for (port 1, first source PDO); the group member itself does not change the field.
    /// </summary>
    public static class USB_PD_Module_C2_EnumGroups
    {
        extension(USB_PD_Module_C2_Enums group)
        {
            public USB_PD_Module_C2_Enums USB_C2_Spec_Revision => USB_PD_Module_C2_Enums.PD_Specification_Revision;
            public USB_PD_Module_C2_Enums USB_C2_Unchunked_Ext_Msgs => USB_PD_Module_C2_Enums.Unchunked_Extended_Messages_Supported;
            public USB_PD_Module_C2_Enums USB_C2_PD_Power_As_Source => USB_PD_Module_C2_Enums.PD_Power_As_Source;
            public USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Supply_Type => USB_PD_Module_C2_Enums.Src_PDO_Supply_Type;
            public USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Voltage => USB_PD_Module_C2_Enums.Src_PDO_Voltage;
            public USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Min_Voltage => USB_PD_Module_C2_Enums.Src_PDO_Min_Voltage;
            public USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Max_Voltage => USB_PD_Module_C2_Enums.Src_PDO_Max_Voltage;
            public USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Max_Current => USB_PD_Module_C2_Enums.Src_PDO_Max_Current;
            public USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Max_Power => USB_PD_Module_C2_Enums.Src_PDO_Max_Power;
            public USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Peak_Current_Capability => USB_PD_Module_C2_Enums.Src_PDO_Peak_Current;
            public USB_PD_Module_C2_Enums P1_FR_SWAP_SINK => USB_PD_Module_C2_Enums.FR_Swap_Type_C_Current_Capability_As_Initial_Sink;
        }
    }
}
