using System;

namespace AppFrameWork
{
    /// <summary>
    /// Raised when the application configuration (appconfiguration.bin) is missing or cannot be
    /// read; the program shows the message and stops.
    /// </summary>
    public class AppConfigurationException : Exception
    {
        public AppConfigurationException(string message) : base(message) { }

        public AppConfigurationException(string message, Exception innerException) : base(message, innerException) { }
    }
}

namespace AppFrameWork
{
    /// <summary>
    /// Raised when a framework service (e.g. the remote-command TCP/IP port) cannot start.
    /// </summary>
    public class AppFrameworkException : Exception
    {
        public AppFrameworkException(string message) : base(message) { }
    }
}
