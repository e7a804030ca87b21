using System.Drawing;
using Gdi = System.Drawing.Graphics;
#if OSTFCTM
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using PdfSharp.Drawing.Layout;
#elif OSTFCML
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using MigraDoc.Rendering.Printing;
using PdfSharp.Drawing.Layout;
#endif
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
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
