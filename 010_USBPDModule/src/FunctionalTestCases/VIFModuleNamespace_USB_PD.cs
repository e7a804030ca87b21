namespace VIFModuleNamespace_USB_PD_C2
{
    /// <summary>
    /// Names shared by the functional test cases of the C2 tester.
    /// </summary>
    public static class VIFModuleNamespace_USB_PD
    {
        /// <summary>
        /// Step index handed to ValidationParameters: the index of the validation step a
        /// result belongs to.
        /// </summary>
        public static class TestValIndex
        {
            public const int id_1 = 1;
            public const int id_3 = 3;
            public const int id_4 = 4;
            public const int id_5 = 5;
            public const int id_6 = 6;
            public const int id_7 = 7;
        }
    }
}
