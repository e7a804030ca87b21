namespace USB_PDModule
{
    public partial class SourceTestsRev3
    {
        Rev3Helper objHelper = null;

        public SourceTestsRev3()
        {
            objHelper = new Rev3Helper();
        }
    }
}
