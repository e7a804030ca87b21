/*
 * Holds one log entry: the time it was created, its DebugType (DEBUG by default), a message and an
 * optional exception.
 */
using System;

namespace CalibLibrary
{
    public class ErrorValue
    {
        public DateTime DateTime { get; set; } = DateTime.Now;
        public DebugType Type { get; set; } = DebugType.DEBUG;
        public string Message { get; set; } = "";
        public Exception Exception { get; set; }
    }
}
