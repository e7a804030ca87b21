/*
 * Records how generating a set of capture files went: a parent record keeps one child record per
 * file, and UpdateFileList stores each child's result and error text by index while folding them
 * into the parent's overall status and failure count.
 */
using System;
using System.Collections.Generic;

namespace C2UnitTestTool_CapFile
{
    public class CaptureFileStatus
    {
        public string Filename = "";
        public AppFrameWork.TestResult CaptFileGenStatus = AppFrameWork.TestResult.NotAvailable;
        public string ErrDesc = "";
        public List<CaptureFileStatus> FileList = new List<CaptureFileStatus>();
        public int ErrCnt = 0;
        public CaptureFileStatus(string name = "")
        {
            Filename = name;
            CaptFileGenStatus = AppFrameWork.TestResult.NotAvailable;
            ErrDesc = "";
            ErrCnt = 0;
            FileList = new List<CaptureFileStatus>();
        }

        public void AddFile(CaptureFileStatus obj)
        {
            FileList.Add(obj);
        }

        public void UpdateFileList(int ind, AppFrameWork.TestResult stat, string err)
        {
            try
            {
                // Once the parent is Failed it stays Failed, so a later success cannot hide an
                // earlier failure.
                if (CaptFileGenStatus != AppFrameWork.TestResult.Failed)
                {
                    CaptFileGenStatus = stat;
                }
                // Counts failed updates, not distinct files: failing the same index twice adds
                // two.
                if (stat == AppFrameWork.TestResult.Failed) ErrCnt++;
                if (ind < FileList.Count)
                {
                    FileList[ind].CaptFileGenStatus = stat;
                    FileList[ind].ErrDesc = err;
                }
                else
                {
                    // The parent status and count were already changed before this out-of-range
                    // case is reached.
                    System.Windows.Forms.MessageBox.Show("Unknown error: CaptureFileStatus");
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
    }
}
