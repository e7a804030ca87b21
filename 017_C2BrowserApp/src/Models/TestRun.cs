/*
 * Lists one results folder with its size and its creation time as text.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class TestRun
    {
        public decimal FolderSize;
        public string ResultsFolder;
        public string CreationDateTime;
    }
}
