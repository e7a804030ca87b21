/*
 * Routes every library message through one replaceable delegate, which writes to the console by
 * default.
 */
using System;

namespace Brivatra.Report.SignLib
{
    public static class LibraryLogger
    {
        public static Action<string> LogErrorAction = ex => { Console.WriteLine(ex); };
    }
}
