/*
 * Collects CSV text in a StringBuilder and writes it to disk in one step. The caller appends
 * header names, rows and blank lines in order, and nothing reaches disk until WriteToFile. The
 * append methods swallow their exceptions, while WriteToFile passes failures on to the caller.
 */
using Brivatra.Core.FilesManager.Write;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Brivatra.Core.FilesManager.Write
{
    public class CSVWriteFile : IWriteFile
    {
        public StringBuilder FileContents { get; set; }

        /// <summary>
        /// This is read only for the default delimiter. It is a separate instance from any
        /// FileHelper that uses this writer.
        /// </summary>
        private FileHelper fileHelper;
        public CSVWriteFile()
        {
            FileContents = new StringBuilder();
            fileHelper = new FileHelper();
        }

        public void WriteToFile(string filePath)
        {
            try
            {
                // Replaces any existing file at filePath; a failure is passed on to the caller,
                // so it knows that nothing was saved.
                System.IO.File.WriteAllText(filePath, FileContents.ToString());
            }
            catch(Exception)
            {
                throw;
            }
        }

        public void AddColumns(params string[] columns)
        {
            try
            {
                // Null or empty input appends nothing. Each name gets a leading delimiter and no
                // line break, so ("A","B") appends ",A,B" and the caller must end the line.
                if (columns != null && columns.Length > 0)
                {
                    for (int i =0; i < columns.Length; i++)
                    {
                        FileContents.Append(fileHelper.Delimeter);
                        FileContents.Append(columns[i]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void AppendContents(string contents, bool isNewLine = false)
        {
            try
            {
                if (isNewLine)
                {
                    FileContents.AppendLine(contents);
                }
                else
                {
                    FileContents.Append(contents);
                }
            }
            catch (Exception)
            {
            }
        }

        public void AppendEmptyLine()
        {
            try
            {
                FileContents.AppendLine();                
            }
            catch (Exception)
            {
            }
        }
    }
}
