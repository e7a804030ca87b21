using System.Diagnostics;
using System;
using System.Threading.Tasks;
using AppFramworkComponents;

namespace RunScript
{
    public class ConversionFunctions
    {
        [RunScript(true)]
        public static string ConvertToNumeric(string strInput, string UnitType)
        {
           
            return "";
        }

        /// <summary>
        /// Execute a program with the given command line arguments
        /// </summary>
        ///
        /// <param name="ApplicaitonPath">
        /// Path to the program to run
        /// </param>
        ///
        /// <param name="command">
        /// Arguments passed to the program
        /// </param>
        ///
        /// <returns>
        /// The exit code of the program, or an empty string on failure
        /// </returns>
        [RunScript(true)]
        public static string ExecuteBatchCommand(string ApplicaitonPath, string command)
        {
            try
            {
                string appName = ApplicaitonPath;
                // A null argument string is passed as empty.
                ProcessStartInfo psi = new ProcessStartInfo(appName, command ?? "");
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;

                Process p = Process.Start(psi);
                // Standard error is read in the background while standard output is read here, so
                // neither pipe can fill up and block the child.
                Task<string> errorsTask = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                string errors = errorsTask.Result;
                int exitCode = p.ExitCode;
                Console.WriteLine("output>>" + (String.IsNullOrEmpty(output) ? "(none)" : output));
                Console.WriteLine("error>>" + (String.IsNullOrEmpty(errors) ? "(none)" : errors));
                Console.WriteLine("ExitCode: " + exitCode.ToString(), "ExecuteCommand");
                p.Close();

                

                // Returns the exit code as text, for example "0"; an empty string means the
                // program could not be started or read.
                return exitCode.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }

        }

    }
}
