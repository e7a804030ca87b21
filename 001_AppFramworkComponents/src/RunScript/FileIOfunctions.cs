/*
 * Script-callable wrappers over System.IO that take and return strings. Directory and file
 * operations return an empty string on success and the exception message on failure. FileExist
 * returns True or False, and FileRead returns the file's text.
 */
using System;
using System.IO;
using AppFramworkComponents;

namespace RunScript
{
    public class FileIOFunctions
    {

        [RunScript(true)]
        public static string DirectoryCreate(string Directory)
        {
            try
            {
                System.IO.Directory.CreateDirectory(Directory);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "";
        }

        [RunScript(true)]
        public static string DirectoryDelete(string Directory)
        {
            try
            {
                // Without the recursive flag, a directory that is not empty throws, and its
                // message is returned.
                System.IO.Directory.Delete(Directory);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "";

        }

        [RunScript(true)]
        public static string FileDelete(string FileName)
        {
            try
            {
                // File.Delete does not throw for a missing file, so deleting one returns an empty
                // string.
                System.IO.File.Delete(FileName);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "";
        }

        [RunScript(true)]
        public static string FileCopy(string FileFrom, string FileTo, string Overwrite)
        {
            try
            {
                bool bolOverwrite = true;
                // TryParse sets the flag to false when parsing fails, overwriting the initial
                // true. "True" or "true" allow overwriting, while "yes" or an empty string do not,
                // and the copy then fails if the target exists.
                bool.TryParse(Overwrite, out bolOverwrite);

                System.IO.File.Copy(FileFrom, FileTo, bolOverwrite);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "";

        }

        [RunScript(true)]
        public static string FileExist(string FileName)
        {
            try
            {
                bool isExist = true;

                // File.Exists returns false rather than throwing for a missing file, a bad path or
                // no permission, so False covers all of these.
                if (System.IO.File.Exists(FileName))
                {

                    return "True";
                }


                return "False";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        [RunScript(true)]
        public static string FileRead(string FileName)
        {
            try
            {


                StreamReader sr = new StreamReader(FileName);

                string strRead = sr.ReadToEnd();

                sr.Close();

                return strRead;


            }
            catch (Exception e)
            {
                // A read failure and an empty file both give an empty string.
                return "";

            }
        }
    }
}
