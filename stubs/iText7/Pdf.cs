// Stand-in for iText 7's iText.Kernel.Pdf (not served here): only the members the report signing calls,
// reading and writing the PDF for real through PdfSharpCore.
using System;
using System.IO;
using PdfSharpCore.Pdf.IO;
using SharpDoc = PdfSharpCore.Pdf.PdfDocument;

namespace iText.Kernel.Pdf
{
    public class PdfReader : IDisposable
    {
        internal readonly string Path;
        public PdfReader(string path) { Path = path; }
        public void Dispose() { }
    }

    public class PdfWriter : IDisposable
    {
        internal readonly string Path;
        public PdfWriter(string path) { Path = path; }
        public void Dispose() { }
    }

    public class StampingProperties { }

    public class PdfDocument : IDisposable
    {
        private readonly SharpDoc doc;
        private readonly PdfWriter writer;

        public PdfDocument(PdfReader reader) : this(reader, null, null) { }

        public PdfDocument(PdfReader reader, PdfWriter writer, StampingProperties properties)
        {
            this.writer = writer;
            doc = PdfSharpCore.Pdf.IO.PdfReader.Open(reader.Path, writer == null ? PdfDocumentOpenMode.Import : PdfDocumentOpenMode.Modify);
        }

        public PdfDocumentInfo GetDocumentInfo() => new PdfDocumentInfo(doc.Info);

        public int GetNumberOfPages() => doc.PageCount;

        /// <summary>Pages are numbered from 1.</summary>
        public PdfPage GetPage(int pageNumber) => new PdfPage(doc.Pages[pageNumber - 1]);

        public byte[] GetXmpMetadata()
        {
            return doc.Internals.Catalog.Elements.GetDictionary("/Metadata")?.Stream?.UnfilteredValue;
        }

        public void Dispose()
        {
            if (writer != null) doc.Save(writer.Path);
            doc.Dispose();
        }
    }

    public class PdfDocumentInfo
    {
        private readonly PdfSharpCore.Pdf.PdfDocumentInformation info;
        internal PdfDocumentInfo(PdfSharpCore.Pdf.PdfDocumentInformation info) { this.info = info; }

        public PdfDocumentInfo SetMoreInfo(string key, string value)
        {
            info.Elements.SetString("/" + key, value);
            return this;
        }

        public string GetMoreInfo(string key)
        {
            string value = info.Elements.GetString("/" + key);
            return value.Length == 0 ? null : value;
        }
    }

    public class PdfPage
    {
        private readonly PdfSharpCore.Pdf.PdfPage page;
        internal PdfPage(PdfSharpCore.Pdf.PdfPage page) { this.page = page; }

        public byte[] GetContentBytes()
        {
            using (var all = new MemoryStream())
            {
                for (int i = 0; i < page.Contents.Elements.Count; i++)
                {
                    byte[] bytes = page.Contents.Elements.GetDictionary(i)?.Stream?.UnfilteredValue;
                    if (bytes != null) all.Write(bytes, 0, bytes.Length);
                }
                return all.ToArray();
            }
        }
    }
}
