using System.Drawing;
#if OSTFCTM
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing.Layout;
#elif OSTFCML
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using MigraDocCore.Rendering.Printing;
using PdfSharpCore.Drawing.Layout;
#endif
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using System.Security.Cryptography;
using System.IO;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using Path = System.IO.Path;

namespace AppFramworkComponents.TestImplementation
{
    public interface IReportImpl
    {
        void GenerateReport();
    }
}
