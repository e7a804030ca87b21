/*
 * Holds a named entry with its raw and decoded values as strings, all reset to empty on
 * construction.
 */
namespace USB_PDModule
{
    public class XMLVIFRead
    {
        public string StrName = string.Empty;
        public string Rawvalue = string.Empty;
        public string Decodedval = string.Empty;

        public XMLVIFRead()
        {
            StrName = string.Empty;
            Rawvalue = string.Empty;
            Decodedval = string.Empty;
        }
    }
}
