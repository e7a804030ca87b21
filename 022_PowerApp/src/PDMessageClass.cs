/*
 * Collects PD messages for one port in memory and writes them to a per-port CSV file in chunks.
 * AddPDMessage fills the list. Once it holds more than maxListLength entries, AddNewList hands a
 * copy to a new thread that appends it to the CSV under fileLock, and a fresh list starts.
 * ExportToCSVCustomLocation joins the saved CSV with what is still in memory, and ClearAllPDList
 * drops both.
 */
using IxneRio;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace PowerApp
{
    /// <summary>
    /// Pairs one message with the integer timestamp that becomes the first CSV column.
    /// </summary>
    public class PDMessageClass
    {
        private rptPdMsg _msg;
        private int _timestamp;

        public rptPdMsg Message { get => _msg; set => _msg = value; }
        public int Timestamp { get => _timestamp; set => _timestamp = value; }

        public PDMessageClass(rptPdMsg msg, int timestamp = 0)
        {
            this.Message = msg;
            this.Timestamp = timestamp;
        }
    }
    public class PDMessageList
    {
        private List<PDMessageClass> _pdMessageList;

        public string FilePath { get => CSVPath; }
        public bool WritingToFile { get => bWritingToFile; }
        public List<PDMessageClass> PDMessages { get => _pdMessageList; }

        /// <summary>
        /// Returns only the in-memory chunk; messages already written to the CSV are not included.
        /// </summary>
        public List<rptPdMsg> GetPdMsgs()
        {
            List<rptPdMsg> lstResult = new List<rptPdMsg>();
            for (int i = 0; i < _pdMessageList.Count; i++)
            {
                lstResult.Add(_pdMessageList[i].Message);
            }
            return lstResult;
        }
        private int maxListLength = 60000;
        /// <summary>
        /// The constructor overwrites this with the per-port path, e.g. temp\Report1\PDMessage.csv
        /// for Port 1.
        /// </summary>
        private string CSVPath = Application.StartupPath + "//temp//Report1//" + "PDMessage.csv"; // For CSV file saving
        public bool bWritingToFile = false;
        private readonly object fileLock = new object();
        public PDMessageList(int Port, int _maxPDListLength)
        {
            _pdMessageList = new List<PDMessageClass>();
            maxListLength = _maxPDListLength;
            CSVPath = Application.StartupPath + "\\temp\\" + "Report" + (Port).ToString() + "\\" + "PDMessage.csv";
            // With the list still empty, this starts a write that adds nothing to the file.
            AddNewList();
        }

        void AddNewList()
        {
            // The copy is taken on the calling thread before the thread starts, so the caller can
            // clear or replace _pdMessageList straight afterwards without changing what gets
            // written.
            var lambdaList = new List<PDMessageClass>(_pdMessageList);
            var t = new Thread(new ThreadStart(() => { lock (fileLock) { SaveToFile(lambdaList); } }));
            t.Start();
        }

        public void ClearAllPDList()
        {
            _pdMessageList.Clear();
            _pdMessageList = null;
            _pdMessageList = new List<PDMessageClass>();
            RemovePDMessageCSV();
            AddNewList();
        }

        public void AddPDMessage(rptPdMsg msg, int timestamp = 0)
        {
            if (_pdMessageList == null)
            {
                _pdMessageList = new List<PDMessageClass>();
            }
            // The check is strictly greater, so with 60000 a chunk of 60001 messages is written
            // when the 60002nd arrives, and that message starts the new list. The copy must be
            // taken before the clear; in the other order it would copy an empty list.
            if (_pdMessageList.Count > maxListLength)
            {
                AddNewList();
                _pdMessageList.Clear();
                _pdMessageList = null;
                _pdMessageList = new List<PDMessageClass>();
            }
            _pdMessageList.Add(new PDMessageClass(msg, timestamp));
        }
        /// <summary>
        /// Appends to the CSV, creating it if absent. Runs on a background thread, and
        /// overlapping flushes take turns on the same file.
        /// </summary>
        public void SaveToFile(List<PDMessageClass> pdList)
        {
            bWritingToFile = true;
            // An empty list writes nothing, and the file is not created.
            if (pdList.Count != 0)
            {

                if (File.Exists(CSVPath))
                {
                    using (StreamWriter sw = new StreamWriter(CSVPath, true))
                    {
                        for (int i = 0; i < pdList.Count; i++)
                        {
                            sw.WriteLine(pdList[i].Timestamp.ToString() + ",\"" + pdList[i].Message.PowerRole + "\",\"" + pdList[i].Message.MessageType + "\",\"" + pdList[i].Message.Description + "\"");
                        }
                    }
                }
                else
                {
                    using (StreamWriter sw = new StreamWriter(CSVPath))
                    {
                        for (int i = 0; i < pdList.Count; i++)
                        {
                            sw.WriteLine(pdList[i].Timestamp.ToString() + ",\"" + pdList[i].Message.PowerRole + "\",\"" + pdList[i].Message.MessageType + "\",\"" + pdList[i].Message.Description + "\"");
                        }
                    }
                }
            }
            bWritingToFile = false;
        }
        /// <summary>
        /// Copies the saved CSV first, then appends the unflushed messages in memory to the
        /// copy.
        /// </summary>
        public void ExportToCSVCustomLocation(string CustomFilePath)
        {
            var lambdaList = new List<PDMessageClass>(_pdMessageList);
            // When nothing is held in memory the method returns without writing anything, even if
            // the saved CSV exists.
            if (lambdaList.Count != 0)
            {
                bool copied = false;
                if (File.Exists(CSVPath))
                {
                    // Overwrites any file at the target. The append flag below follows whether
                    // this copy happened, so without a saved CSV the target is created fresh.
                    File.Copy(CSVPath, CustomFilePath, true);
                    copied = true;
                }

                using (StreamWriter sw = new StreamWriter(CustomFilePath, copied))
                {
                    for (int i = 0; i < lambdaList.Count; i++)
                    {
                        sw.WriteLine(lambdaList[i].Timestamp.ToString() + ",\"" + lambdaList[i].Message.PowerRole + "\",\"" + lambdaList[i].Message.MessageType + "\",\"" + lambdaList[i].Message.Description + "\"");
                    }
                }
            }
        }
        public void RemovePDMessageCSV()
        {
            if (File.Exists(CSVPath))
            {
                File.Delete(CSVPath);
            }
        }
    }
}
