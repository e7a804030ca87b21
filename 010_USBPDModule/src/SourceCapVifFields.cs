using SelvaDex;

namespace USB_PDModule
{
    /// <summary>
    /// The VIF fields the source capability consistency check (SourceTestsRev3) reads, under the
    /// names that check uses: the port's spec revision, unchunked and PD power fields, and the
    /// fields of one source PDO entry, looked up in each entry's own complex type.
    /// </summary>
    public static class SourceCapVifFields
    {
        public static class EnumPort
        {
            public const USB_PD_Module_C2_Enums USB_C2_Spec_Revision = USB_PD_Module_C2_Enums.PD_Specification_Revision;
            public const USB_PD_Module_C2_Enums USB_C2_Unchunked_Ext_Msgs = USB_PD_Module_C2_Enums.Unchunked_Extended_Messages_Supported;
            public const USB_PD_Module_C2_Enums USB_C2_PD_Power_As_Source = USB_PD_Module_C2_Enums.PD_Power_As_Source;
            public const USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Supply_Type = USB_PD_Module_C2_Enums.Src_PDO_Supply_Type;
            public const USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Voltage = USB_PD_Module_C2_Enums.Src_PDO_Voltage;
            public const USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Max_Current = USB_PD_Module_C2_Enums.Src_PDO_Max_Current;
            public const USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Peak_Current_Capability = USB_PD_Module_C2_Enums.Src_PDO_Peak_Current;
            public const USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Min_Voltage = USB_PD_Module_C2_Enums.Src_PDO_Min_Voltage;
            public const USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Max_Voltage = USB_PD_Module_C2_Enums.Src_PDO_Max_Voltage;
            public const USB_PD_Module_C2_Enums USB_C2_SourcePDO1_Max_Power = USB_PD_Module_C2_Enums.Src_PDO_Max_Power;
        }
    }
}
