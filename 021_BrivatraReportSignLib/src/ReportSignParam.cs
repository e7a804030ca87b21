/*
 * Describes what to sign: the FileType chooses the branch in the signer, and either a path or
 * in-memory content supplies the data. HTML is read only from Content, while every other type is
 * read from FilePath. TXT_FILE shares the value of CSV, so a switch treats them as one case.
 */
using System.Text;

namespace Brivatra.Report.SignLib
{
    /// <summary>
    /// Report File Type
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// No File Type
        /// </summary>
        NONE,
        /// <summary>
        /// HTML File
        /// </summary>
        HTML,
        /// <summary>
        /// PDF File
        /// </summary>
        PDF,
        /// <summary>
        /// XML File
        /// </summary>
        XML,
        /// <summary>
        /// CSV File
        /// </summary>
        CSV,
        /// <summary>
        /// JSON File
        /// </summary>
        JSON,
        /// <summary>
        /// Text report in CSV form, signed as CSV
        /// </summary>
        TXT_FILE = CSV
    }

    /// <summary>
    /// Report Sign Parameter
    /// </summary>
    public class ReportSignParam
    {
        /// <summary>
        /// File Path
        /// </summary>
        /// <remarks>This field can be used to indicate which file to process.</remarks>
        public string FilePath { get; set; }

        /// <summary>
        /// Content
        /// </summary>
        /// <remarks>This field can be used to send the content directly.</remarks>
        public StringBuilder Content { get; set; }

        /// <summary>
        /// File Type
        /// </summary>
        public FileType FileType { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReportSignParam()
        {
        }


        /// <summary>
        /// Use this for PDF, XML, JSON, CSV and text reports, which the signer reads from and
        /// rewrites on disk.
        /// </summary>
        public ReportSignParam(string filePath, FileType fileType)
        {
            this.FilePath = filePath;
            this.FileType = fileType;
        }

        /// <summary>
        /// Use this for HTML. The signer inserts the signature tag into this same StringBuilder, so
        /// the caller must write Content out afterwards.
        /// </summary>
        public ReportSignParam(StringBuilder content, FileType fileType)
        {
            this.Content = content;
            this.FileType = fileType;
        }
    }
}
