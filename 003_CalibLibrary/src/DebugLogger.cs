/*
 * Writes diagnostic text to one log file through a single, lazily created shared instance. Create
 * chooses the file: with a file name it targets that name under the given path, otherwise it
 * builds the HOMEDRIVE directory tree and remembers a default path. An existing log under
 * 1,000,000 bytes is first copied aside to CopyDebugLogger.log. The main Write overload appends
 * one entry per call under a lock, filtered by DebugMode, and swallows errors raised while
 * writing; the other two overloads format their input and pass it on.
 */
using System;
using System.IO;

namespace CalibLibrary
{
    class DebugLogger
    {
        /// <summary>
        /// Created on first access to Instance; the outer null check skips locking once it exists,
        /// and the inner check stops two threads that both saw null from each creating one.
        /// </summary>
        private static DebugLogger instance = null;
        private static readonly object padlock = new object();
        StreamWriter debugLogWriter = null;
        const string MAIN_DIRECTORY = "\\BRIVATRA\\";
        const string PROJECT_DIRECTORY = "BRIVATRA_Mpp_Calibration\\";
        const string PROJECT_DEBUGLOG_DIRECTORY = "AppData\\";
        const string DEBUGLOG_FILE_NAME = "DebugLogger.log";
        const string DEBUGLOG_FILE_NAME_COPY = "CopyDebugLogger.log";
        const string HOMEDRIVE = "HOMEDRIVE";
        /// <summary>
        /// Serializes every call to the main Write overload, so entries from different threads do
        /// not interleave in the file.
        /// </summary>
        private static readonly object padlockWrite = new object();
        /// <summary>
        /// With DEBUG every entry is written; with any other mode only entries marked STATUS are
        /// written.
        /// </summary>
        public DebugType DebugMode { get; set; }
        /// <summary>
        /// Set only when Create is given a file name; while empty, Write replaces it with
        /// defaultFileName.
        /// </summary>
        public string DebugLogFile { get; set; } = "";
        public static DebugLogger Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new DebugLogger();
                        }
                    }
                }
                return instance;
            }
        }
        private DebugLogger()
        {

        }
        /// <summary>
        /// Set around each write; Write checks it at most 100 times before dropping the entry.
        /// </summary>
        bool writtingInProgress = false;
        string defaultFileName = "";
        /// <summary>
        /// Call before the first Write: without it both DebugLogFile and defaultFileName stay
        /// empty, the StreamWriter rejects the empty path and every entry is silently lost.
        /// </summary>
        public void Create(string filePath = "", string fileName = "")
        {
            if (fileName != "")
            {
                DebugLogFile = filePath + "\\" + fileName;
                // The existence check, copy and delete use filePath joined directly to fileName,
                // so filePath is expected to end with a separator here.
                if (File.Exists(filePath + fileName))
                {
                    FileStream fs = File.Open(filePath + fileName, FileMode.Open, FileAccess.Read);
                    long length = fs.Length;
                    fs.Close();
                    // Only logs under 1,000,000 bytes become the copy; a larger log leaves any
                    // older copy in place and is still deleted below.
                    if (length < 1000 * 1000)
                    {
                        if (File.Exists(filePath + DEBUGLOG_FILE_NAME_COPY))
                            File.Delete(filePath + DEBUGLOG_FILE_NAME_COPY);
                        File.Copy(filePath + fileName, filePath + DEBUGLOG_FILE_NAME_COPY);
                    }
                    // The old log is deleted whether or not it was copied, so this run starts a
                    // fresh file.
                    File.Delete(filePath + fileName);
                }
            }
            else
            {
                string driveLetter = Environment.GetEnvironmentVariable(HOMEDRIVE);
                // HOMEDRIVE normally holds a drive letter and colon, such as "C:". A missing value or
                // any value of a different length falls back to "C:".
                if (driveLetter == null || driveLetter.Length != 2)
                {
                    driveLetter = "C:";
                }
                // With "C:" the final log path is
                // C:\BRIVATRA\BRIVATRA_Mpp_Calibration\AppData\DebugLogger.log.
                string DirecPath = driveLetter + MAIN_DIRECTORY;
                // Failures creating directories or copying are printed to the console and not
                // rethrown, so defaultFileName is still set afterwards.
                try
                {
                    if (!Directory.Exists(DirecPath))
                    {
                        Directory.CreateDirectory(DirecPath);
                    }

                    if (!Directory.Exists(DirecPath + PROJECT_DIRECTORY))
                    {
                        Directory.CreateDirectory(DirecPath + PROJECT_DIRECTORY);
                    }

                    DirecPath = DirecPath + PROJECT_DIRECTORY;
                    if (!Directory.Exists(DirecPath + PROJECT_DEBUGLOG_DIRECTORY))
                    {
                        Directory.CreateDirectory(DirecPath + PROJECT_DEBUGLOG_DIRECTORY);
                    }

                    DirecPath = DirecPath + PROJECT_DEBUGLOG_DIRECTORY;
                    // Here the existing log is backed up but not deleted, so new entries keep
                    // appending to it.
                    if (File.Exists(DirecPath + DEBUGLOG_FILE_NAME))
                    {
                        FileStream fs = File.Open(DirecPath + DEBUGLOG_FILE_NAME, FileMode.Open, FileAccess.Read);
                        long length = fs.Length;
                        fs.Close();
                        if (length < 1000 * 1000)
                        {
                            if (File.Exists(DirecPath + DEBUGLOG_FILE_NAME_COPY))
                                File.Delete(DirecPath + DEBUGLOG_FILE_NAME_COPY);
                            File.Copy(DirecPath + DEBUGLOG_FILE_NAME, DirecPath + DEBUGLOG_FILE_NAME_COPY);
                        }
                    }
                }
                catch (Exception exp)
                {
                    System.Console.WriteLine(exp.ToString());
                }
                // After a failure above, DirecPath may still point at a parent directory, so the
                // default file is placed there instead.
                defaultFileName = DirecPath + DEBUGLOG_FILE_NAME;

            }
        }
        /// <summary>
        /// Falls back to defaultFileName, gives up if a write is flagged as running, filters by
        /// DebugMode and objMode, then opens, appends and closes the file for this one entry.
        /// </summary>
        public void Write(DebugType objMode, string str, Exception exp = null)
        {
            lock (padlockWrite)
            {
                try
                {
                    if (DebugLogFile == "")
                    {
                        DebugLogFile = defaultFileName;
                    }
                    // If the flag is still set after 100 passes, the entry is dropped without any
                    // output.
                    if (writtingInProgress == true)
                    {
                        int x = 0;
                        do
                        {
                            x++;
                            if (x > 100)
                            {
                                return;
                            }
                        }
                        while (writtingInProgress == true);
                    }
                    writtingInProgress = true;
                    try
                    {
                        bool isWrite = false;
                        if (DebugMode == DebugType.DEBUG)
                        {
                            isWrite = true;
                        }
                        else if (objMode == DebugType.STATUS)
                        {
                            isWrite = true;
                        }
                        if (isWrite == true)
                        {
                            string expMessage = "";
                            if (exp != null)
                            {
                                // Exception details follow the message, each on its own line:
                                // message, stack trace, source, failing method and the full
                                // ToString text.
                                expMessage = exp.Message + " \n" + exp.StackTrace + " \n" + exp.Source + " \n" + exp.TargetSite.ToString() + "\n" + exp.ToString();
                            }

                            // Opened with append set to true and closed after one line, so the
                            // file is not held open between entries.
                            debugLogWriter = new StreamWriter(DebugLogFile, true);
                            debugLogWriter.WriteLine(str + " \n" + expMessage);
                            debugLogWriter.Close();
                        }
                    }
                    catch (Exception)
                    {
                        writtingInProgress = false;

                    }
                    writtingInProgress = false;
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// Logs at DEBUG level as "timestamp : message : bytes"; for bytes 0x0A and 0xFF the data
        /// part is "0x0A 0xFF ".
        /// </summary>
        public void Write(byte[] databuffer, string message)
        {
            string data = string.Join("", System.Linq.Enumerable.Select(databuffer, b => "0x" + b.ToString("X2") + " "));
            Write(DebugType.DEBUG, string.Format("{0} : {1} : {2} ", DateTime.Now, message, data));
        }

        public void Write(string message)
        {
            Write(DebugType.DEBUG, message);
        }
    }
}
