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
