/*
 * Lists two payload field kinds, with implicit values Copy_of_PDO as 0 and NumberOfDataObjects as
 * 1.
 */
namespace C2BrowserApp.Helpers
{
    public enum PayloadFieldType
    {
        Copy_of_PDO,
        NumberOfDataObjects,
    }
}
