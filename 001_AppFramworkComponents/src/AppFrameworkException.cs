using System;

namespace AppFramworkComponents
{
    /// <summary>An error of a component that ends the current test.</summary>
    public class AppFrameworkException : Exception
    {
        public AppFrameworkException(string message) : base(message)
        {
        }
    }

    /// <summary>The user stopped the run (or cancelled a dialog that the test waits on).</summary>
    public class AppFrameworkUserStopException : Exception
    {
        public AppFrameworkUserStopException(string message) : base(message)
        {
        }
    }
}
