// Stand-in for iText 7's iText.Kernel.XMP (not served here): parses an XMP packet with System.Xml and reads one property.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace iText.Kernel.XMP
{
    public static class XMPConst
    {
        public const string NS_DC = "http://purl.org/dc/elements/1.1/";
    }

    public class XMPException : Exception
    {
        public XMPException(string message, Exception inner) : base(message, inner) { }
    }

    public class XMPMeta
    {
        private readonly XDocument document;
        internal XMPMeta(XDocument document) { this.document = document; }

        /// <summary>A property is an element or an attribute in the schema's namespace; null when absent.</summary>
        public string GetPropertyString(string schemaNS, string propName)
        {
            XNamespace ns = schemaNS;
            var element = document.Descendants(ns + propName).FirstOrDefault();
            if (element != null) return element.Value;
            return document.Descendants().Attributes(ns + propName).FirstOrDefault()?.Value;
        }
    }

    public static class XMPMetaFactory
    {
        public static XMPMeta ParseFromBuffer(byte[] buffer)
        {
            try
            {
                using (var stream = new MemoryStream(buffer))
                    return new XMPMeta(XDocument.Load(stream));
            }
            catch (System.Xml.XmlException e)
            {
                throw new XMPException(e.Message, e);
            }
        }
    }
}
