/*
 * Keeps capture state for the USB-PD module: a lane count, per-lane start and stop index arrays, a
 * reset flag, a symbol count and a host used to log errors. The constructor stores the host and
 * clears flags but leaves the index arrays null, so Initialize must run before they are used. The
 * length, trigger, sample-interval and time-stamp queries return constant zero or empty values,
 * and SaveEndResults returns true. CloseFileStream closes the frame file stream when one is set.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using System.Xml.Serialization;
using Flir.Atlas.Image;
using Flir.Atlas.Image.Palettes;
using BeltaRex;
using System.Management;


namespace USB_PDModule
{
    internal class USB_PDClassFactory
    {
        #region Variable Declaration
        private bool m_ResetFound;
        private int m_PixelCount;
        private AppFrameWork.Host m_Host;
        public int TOTAL_SYMBOLS;
        private double[] m_StartIndexes;
        private double[] m_StopIndexes;
        public SymbolPosition Symb_Position;
        private bool m_AdvanceLFSR;
        private bool m_EnableDescrambler;
        private List<int> m_8BitValue;
        private string m_strHeader = "";
        private int m_elementCount = 0;
        /// <summary>
        /// Defaults to 1 and is replaced by Initialize's argument.
        /// </summary>
        private int NO_OF_LANES = 1;
        private string m_PartialSequence = "";
        private bool FoundCompleteBS = false;
        int m_PreviousPercentageUpdated = 0;
        int tempStatus = 10000;
        private int m_NormBE = 0;
        private bool IsFirstSymbol = false;
        private bool IsLastSymbol = false;
        private int m_tempLineLimit = 0;
        private FileStream m_fsFrameRef = null;
        private BinaryFormatter m_bfFrameRef = null;
        private ArrayList tempList = new ArrayList();

        #endregion
        #region Constructor
        public USB_PDClassFactory(AppFrameWork.Host host, int iStreamIndex)
        {
            try
            {
                // Assigned first so the catch block has a logger.
                m_Host = host;
                FoundCompleteBS = false;
                m_elementCount = 0;
                tempList = new ArrayList();
                IsFirstSymbol = false;
                IsLastSymbol = false;
                m_EnableDescrambler = false;
            }
            catch (Exception localException)
            {
                m_Host.WriteToDebugLogger(DebugModeType.ERROR, "DPClassFactory : DPClassFactory() : ", localException);
            }
        }
        #endregion

        public bool SaveEndResults()
        {
            try
            {
                return true;
                
            }
            catch (Exception localException)
            {
                m_Host.WriteToDebugLogger(DebugModeType.ERROR, "SaveEndResults() : ", localException);
                return false;
            }
        }

        /// <summary>
        /// Initialize Capture filter by reseting values
        /// </summary>
        /// <param name="iNoOfLanes"></param>
        /// 
        public void Initialize(int iNoOfLanes)
        {
            try
            {
                // Sizes both index arrays to the lane count; with 4 lanes each becomes a new
                // zero-filled array of 4, dropping any earlier indexes.
                NO_OF_LANES = iNoOfLanes;
                TOTAL_SYMBOLS = 0;
                m_ResetFound = false;
                m_StartIndexes = new double[NO_OF_LANES];
                m_StopIndexes = new double[NO_OF_LANES];
                // Returns this counter to the same 10000 it starts with.
                tempStatus = 10000;


            }
            catch (Exception localException)
            {
                m_Host.WriteToDebugLogger(DebugModeType.ERROR, "DPClassFactory : Initialize() : ", localException);
            }
        }

        /// <summary>
        /// Cleared to false by Initialize; otherwise it changes only through this setter.
        /// </summary>
        public bool ResetFound
        {
            get
            {
                return m_ResetFound;
            }
            set
            {
                m_ResetFound = value;
            }
        }

        public double GetRecordLength(int iLaneIndex)
        {
            try
            {
                return 0;
            }
            catch (Exception localException)
            {
                m_Host.WriteToDebugLogger(DebugModeType.ERROR, "DPClassFactory : GetRecordLength() - ", localException);
                return 0;
            }
        }

        public double GetTriggerPosition(int iLaneIndex)
        {
            try
            {
                return 0;
            }
            catch (Exception localException)
            {
                m_Host.WriteToDebugLogger(DebugModeType.ERROR, "DPClassFactory : GetTriggerPosition() - ", localException);
                return 0;
            }
        }

        public double GetSampleInterval(int iLaneIndex)
        {
            try
            {
                return 0;
            }
            catch (Exception localException)
            {
                m_Host.WriteToDebugLogger(DebugModeType.ERROR, "DPClassFactory : GetSampleInterval() - ", localException);
                return 0;
            }
        }

        private string GetTimeStamp(double startIndex, int laneIndex)
        {
            try
            {
            }
            catch (Exception localException)
            {
                m_Host.WriteToDebugLogger(DebugModeType.ERROR, "DPClassFactory : GetTimeStamp() - ", localException);
                return "";
            }
            return "";
        }

        public void CloseFileStream()
        {
            try
            {
                // The field is not set back to null after closing, so a later call closes the same
                // stream again, which FileStream allows.
                if (m_fsFrameRef != null)
                {
                    m_fsFrameRef.Close();
                }
            }
            catch (Exception localException)
            {
                m_Host.WriteToDebugLogger(DebugModeType.ERROR, "DPClassFactory : CloseFileStream() - ", localException);
            }
        }
    }
}
