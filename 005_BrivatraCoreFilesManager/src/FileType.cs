/*
 * Output formats; CuttentMoi equals CSV, so it takes the CSV branches.
 */
namespace Brivatra.Core.FilesManager
{
    public enum FileType
    {
        CSV,
        XML,
        TXT,
        CuttentMoi = CSV
    }
}
