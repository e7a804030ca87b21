namespace C2BrowserApp.Models
{
    /// <summary>
    /// TestRun
    /// </summary>
    public class TestRun
    {
        /// <summary>
        /// ResultsFolder
        /// </summary>
        public string ResultsFolder;

        /// <summary>
        /// Folder creation date
        /// </summary>
        public string CreationDateTime;

        /// <summary>
        /// FolderSize
        /// </summary>
        public decimal FolderSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestRun"/> class.
        /// </summary>
        public TestRun()
        {
        }
    }
}
