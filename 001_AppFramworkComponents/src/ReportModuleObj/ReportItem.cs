using System.Drawing;
#if OSTFCTM
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
#elif OSTFCML
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
#endif
using PdfSharpCore.Drawing;
using PdfSharpCore.Drawing.Layout;

namespace AppFramworkComponents.ReportModuleObj
{
    public enum ResultValue
    {
        Pass = 0,
        Fail = 1,
        InfoOnly = 2,
        Untested = 3
    }

    public enum ReportItemType
    {
        Image,
        Table,
        Value,
        Text,
        Data,
        HiddenVar,
    }
}
