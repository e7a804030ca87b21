/*
 * Forms a tree of selectable tests; each node has a key, a title, a CTSVersion, tags and child
 * nodes.
 */
using System.Collections.Generic;
using System.Web;

namespace C2BrowserApp.Models
{
    /// <summary>
    /// Test Selection Node
    /// </summary>
    public class TestSelectionNode
    {
        public List<TestSelectionNode> Children;
        public string Key;
        public string Title;
        public string CTSVersion;
        public List<string> lsTags;

        public TestSelectionNode()
        {
            Key = "";
            Title = "";
            CTSVersion = "";
            // Both lists start empty, so callers can add children and tags without null checks.
            Children = new List<TestSelectionNode>();
            lsTags = new List<string>();
        }
    }
}
