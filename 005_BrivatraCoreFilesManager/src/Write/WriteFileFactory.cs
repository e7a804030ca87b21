/*
 * CreateFile returns whatever writer the subclass's MakeFile builds.
 */
namespace Brivatra.Core.FilesManager.Write
{
    public abstract class WriteFileFactory
    {
        protected abstract IWriteFile MakeFile();

        public IWriteFile CreateFile()
        {
            return this.MakeFile();
        }
    }
}
