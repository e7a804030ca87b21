using System.Drawing;
#if OSTFCTM
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
#elif OSTFCML
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
#endif
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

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
