using System;

namespace AppFramworkComponents
{
    /// <summary>The user stopped the run (or cancelled a dialog that the test waits on).</summary>
    public class AppFrameworkUserStopException : Exception
    {
        public AppFrameworkUserStopException(string message) : base(message)
        {
        }
    }
}
