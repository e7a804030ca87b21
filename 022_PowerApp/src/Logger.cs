/*
 * Appends timestamped error lines to err.log in the application's startup folder, creating the
 * file when it is absent.
 */
using System.IO;
using System.Windows.Forms;

namespace PowerApp
{
    public static class Logger
    {
        public static string LogPath = Application.StartupPath + "//" + "err.log";
        public static void RemoveAllPreviousLog()
        {
            if (File.Exists(LogPath))
            {
                File.Delete(LogPath);
            }

        }
        /// <summary>
        /// Each call opens and closes the file. The line holds the current time, " ~ Error at ",
        /// the class name plus ".cs", the function name, " ~ " and the message.
        /// </summary>
        public static void WriteLog(string CodeClass, string FunctionName, string ex)
        {
            if (File.Exists(LogPath))
            {
                using (StreamWriter sw = new StreamWriter(LogPath, true))
                {
                    sw.WriteLine(System.DateTime.Now.ToString() + " ~ Error at " + CodeClass + ".cs " + FunctionName + " ~ " + ex);
                }
            }
            else
            {
                using (StreamWriter sw = new StreamWriter(LogPath))
                {
                    sw.WriteLine(System.DateTime.Now.ToString() + " ~ Error at " + CodeClass + ".cs " + FunctionName + " ~ " + ex);
                }
            }

        }
    }

}
