/*
 * Lists the application's two run modes, each tagged with a Description attribute text.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;

namespace AppFrameWork
{
    public enum ApplicationMode
    {
        [Description("")]
        App,
        [Description("ENGINEER BUILD")]
        Debug
    }
}
