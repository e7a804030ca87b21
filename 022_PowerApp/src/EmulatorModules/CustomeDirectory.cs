/*
 * Lists subdirectory paths, either one level deep or recursively, and reduces paths to their last
 * folder names. For a recursive search, the public GetDirectories grows a list breadth-first
 * through the private overload, which skips folders that deny access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace PowerApp.EmulatorModules
{    
    public class CustomeDirectory
    {
        public static List<string> GetDirectories(string path, string searchPattern = "*",
            SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // A top-level search calls Directory.GetDirectories directly, so access errors here
            // are not caught.
            if (searchOption == SearchOption.TopDirectoryOnly)
                return Directory.GetDirectories(path, searchPattern).ToList();

            // Two-argument calls bind to the private overload because it needs no optional
            // parameters. The loop rereads directories.Count on each pass, so children appended
            // during the walk are searched too.
            var directories = new List<string>(GetDirectories(path, searchPattern));

            for (var i = 0; i < directories.Count; i++)
                directories.AddRange(GetDirectories(directories[i], searchPattern));

            return directories;            
        }

        public static List<string> GetFoldernames(List<string> directories)
        {
            List<string> lstFolder = new List<string>();

            for (int itr = 0; itr < directories.Count; itr++)
            {
                // Takes the text after the last backslash, so "C:\a\b" yields "b".
                string[] splFolderName = directories[itr].Split('\\');
                lstFolder.Add(splFolderName[splFolderName.Length - 1]);
            }
            return lstFolder;
        }

        private static List<string> GetDirectories(string path, string searchPattern)
        {
            try
            {
                return Directory.GetDirectories(path, searchPattern).ToList();
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.WriteLog("CustomeDirectory", "GetDirectories(string path, string searchPattern)", ex.Message);
                return new List<string>();
            }
        }
    }
}
