/*
 * Every writer has a text buffer and a save method.
 */
using System.Text;

namespace Brivatra.Core.FilesManager.Write
{
    public interface IWriteFile
    {
        StringBuilder FileContents { get; set; }
        void WriteToFile(string filePath);
    }
}
