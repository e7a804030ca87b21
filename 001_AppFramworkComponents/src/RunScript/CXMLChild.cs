using System.IO;
using System.Xml;

namespace RunScript
{
    /// <summary>One element of a script XML document.</summary>
    public class CXMLChild
    {
        public XmlElement Element;

        public CXMLChild(XmlElement element)
        {
            Element = element;
        }
    }

    /// <summary>A script XML document with a fixed root element name, loaded from and saved to one file.</summary>
    public class CXMLDocument
    {
        readonly System.Xml.XmlDocument m_Document = new System.Xml.XmlDocument();
        readonly string m_RootName;
        string m_File;

        public CXMLDocument(string rootName)
        {
            m_RootName = rootName;
        }

        /// <summary>Reads the file; a missing file gives an empty document with the root element.</summary>
        public void Load(string file)
        {
            m_File = file;
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
                m_Document.Load(file);
            else
                m_Document.AppendChild(m_Document.CreateElement(m_RootName));
        }

        public void Save()
        {
            m_Document.Save(m_File);
        }

        public CXMLChild XMLRoot
        {
            get { return new CXMLChild(m_Document.DocumentElement); }
        }
    }
}
