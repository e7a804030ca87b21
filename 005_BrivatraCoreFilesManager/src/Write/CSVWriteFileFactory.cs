/*
 * Each call makes a new, empty CSV writer.
 */
namespace Brivatra.Core.FilesManager.Write
{
    public class CSVWriteFileFactory : WriteFileFactory
    {
        protected override IWriteFile MakeFile()
        {
            return new CSVWriteFile();
        }
    }
}
