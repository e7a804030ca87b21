namespace C2BrowserApp.Models
{
    using System.Collections.Generic;

#pragma warning disable CS1591

    /// <summary>
    /// This model is generated for preparing test case list
    /// </summary>
    public class TestSelectionNode
    {
        /// <summary>
        /// Key
        /// </summary>
        public string Key;

        /// <summary>
        /// Title
        /// </summary>
        public string Title;

        /// <summary>
        /// CTSVersion
        /// </summary>
        public string CTSVersion;

        /// <summary>
        /// Children
        /// </summary>
        public List<TestSelectionNode> Children;

        /// <summary>
        /// lsTags
        /// </summary>
        public List<string> lsTags;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestSelectionNode"/> class.
        /// </summary>
        public TestSelectionNode()
        {
            // Every field starts empty rather than null, so child and tag lists can be appended to
            // directly.
            Key = "";
            Title = "";
            CTSVersion = "";
            Children = new List<TestSelectionNode>();
            lsTags = new List<string>();
        }
    }
#pragma warning restore CS1591
}
