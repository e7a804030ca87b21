using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace AppFrameWork.RealTimeDataModule
{
    /// <summary>
    /// this Class is used to store order of HSADC Capture. 
    /// 
    /// </summary>
    [Serializable]
    public class HSADCHelper
    {
        /// <summary>
        /// Records the HSADC captures taken and the trace file for each, so a later step can find a
        /// capture by its user data, DUT type and VCONN level.
        /// </summary>
        public int CaptureCnt = 0;
        public int DataCnt = 0;
        public double ExpDataCnt = 0;
        public List<HSADCCaptureDetails> TraceFiles = null;

        /// <summary>
        /// Specify if HSADC capture supports multiple captures or flexi compliance.
        /// </summary>
        public static bool IsHSADCMultiCap = true;

        /// <summary>
        /// Contructure to init the member.
        /// </summary>
        public HSADCHelper()
        {
            CaptureCnt = 0;
            DataCnt = 0;
            TraceFiles = new List<HSADCCaptureDetails>();
            ExpDataCnt = 0;
        }
        /// <summary>
        /// This Method will Get the Captured HSADC file based on DUT type and Capture type by searching details from fileneme.
        /// </summary>
        /// <param name="userDat"></param>
        /// <param name="dutTy"></param>
        /// <param name="vCLev"></param>
        /// <param name="fileFound"></param>
        /// <returns></returns>
        public string GetCapture(HSADCUserDat userDat, HSADCDUTType dutTy, HSADCVcVltLev vCLev, out bool fileFound)
        {
            string strCaptureFile = "";
            fileFound = false;
            HSADCCaptureDetails obj = null;
            try
            {
                if (TraceFiles != null)
                {
                    // Each later Find replaces this match, so the narrowest applicable query
                    // decides the result.
                    obj = TraceFiles.Find(x => (x.DUTTy == dutTy && x.UserDat == userDat));
                    if (vCLev != HSADCVcVltLev.None)
                    {
                        obj = TraceFiles.Find(x => (x.DUTTy == dutTy && x.UserDat == userDat && x.VCLev == vCLev));
                    }
                    // For a cable DUT the VCONN level is always part of the match, even when it is
                    // None.
                    if (dutTy == HSADCDUTType.Cable)
                        obj = TraceFiles.Find(x => (x.DUTTy == dutTy && x.UserDat == userDat && x.VCLev == vCLev));
                    // With no match the method returns "" with fileFound false; callers should
                    // test fileFound rather than the string.
                    if (obj != null)
                    {
                        fileFound = true;
                        strCaptureFile = obj.FileName;
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADC Helper GetCapture " + e.ToString(), DebLogIdentifier.NONE);
            }
            return strCaptureFile;
        }
    }

    [Serializable]
    public class HSADCCaptureDetails
    {
        public HSADCUserDat UserDat = HSADCUserDat.NONE;
        public string FileName = "";
        public HSADCDUTType DUTTy = HSADCDUTType.None;
        public HSADCVcVltLev VCLev = HSADCVcVltLev.None;

        /// <summary>
        /// Constructor to initialize all the Member objects.
        /// </summary>
        /// <param name="userDat">Specifies the User data.</param>
        /// <param name="fileName">File Name of the captured HSADC.</param>
        /// <param name="dUTTy">DUT type of the Captured HSADC.</param>
        /// <param name="vCLev">Valid only for Bulk HSADC captures</param>
        public HSADCCaptureDetails(HSADCUserDat userDat, string fileName, HSADCDUTType dUTTy, HSADCVcVltLev vCLev)
        {
            UserDat = userDat;
            FileName = fileName;
            DUTTy = dUTTy;
            VCLev = vCLev;
        }
    }
}
