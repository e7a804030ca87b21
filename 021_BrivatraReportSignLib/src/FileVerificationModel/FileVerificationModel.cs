/*
 * Holds the verifier's output. VerifierResult carries the overall flag, the counts and a status
 * message, and maps each FileType to a FileGroup. A FileGroup lists the FileItems whose signatures
 * did not match. All collections start out empty rather than null, so callers can enumerate them
 * without null checks, even after an early return or a failure.
 */
using System.Collections.Generic;

namespace Brivatra.Report.SignLib.FileVerificationModel
{
    /// <summary>
    /// Represents a group of file items.
    /// </summary>
    public class FileGroup
    {
        /// <summary>
        /// Gets or sets the list of files in the group.
        /// </summary>
        public List<FileItem> Files { get; set; } = new List<FileItem>();
    }

    /// <summary>
    /// Contains information about a file.
    /// </summary>
    public class FileItem
    {
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the path of the file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileItem"/> class.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <param name="filePath">The path of the file.</param>
        public FileItem(string fileName, string filePath)
        {
            // Null arguments become empty strings, so FileName and FilePath are never null when
            // set through this constructor.
            this.FileName = fileName ?? string.Empty;
            this.FilePath = filePath ?? string.Empty;
        }
    }

    /// <summary>
    /// Represents the result of a file verification process.
    /// </summary>
    public class VerifierResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether the file has been tampered.
        /// </summary>
        public bool IsTampered { get; set; } = false;

        /// <summary>
        /// Gets or sets the file groups.
        /// </summary>
        public Dictionary<FileType, FileGroup> FileGroups { get; set; } = new Dictionary<FileType, FileGroup>();

        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        public string StatusMessage { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the total report count.
        /// </summary>
        public int TotalReportCount { get; set; }

        /// <summary>
        /// Gets or sets the genuine report count.
        /// </summary>
        public int GeniuneReportCount { get; set; }

        /// <summary>
        /// Gets or sets the tampered report count.
        /// </summary>
        public int TamperedReportCount { get; set; }
    }
}
