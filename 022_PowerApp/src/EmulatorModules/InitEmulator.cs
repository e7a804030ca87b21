/*
 * Loads emulator settings from a test folder. The folder's VIF text file is read into a VIFInfo,
 * and that is turned into a sink capability and a Discover Identity vendor-defined message. The
 * folder's HTML result file is then decoded into accepted PDOs, for either source or sink mode.
 * Results are stored in public properties for callers to read after LoadEmulator returns. Errors
 * are logged and not rethrown, so properties can be left from an earlier load or only partly
 * updated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using USB_PDModule;
using NorveVo;
using TestCaseHelper;
using SelvaDex;

namespace PowerApp.EmulatorModules
{
    public class InitEmulator
    {
        public List<string> GetFolderDirectories { get; set; }
        public List<string> GetFolderNames { get; set; }
        public VIFInfo GetVIFInfo { get; set; }
        public List<PsTestSelection> GetSinkPDO { get; set; }

        public NorveVo.SinkCapability GetSinkCapability { get; set; }
        public NorveVo.VendorDefinedMessage GetVDMDiscoverID { get; set; }

        /// <summary>
        /// Filled by SourceEmulator or SinkEmulator, and replaced with a new list on each load.
        /// </summary>
        public List<HTML_TableValues> AcceptedPDOs { get; set; }

        /// <summary>
        /// One decoder is created per instance and reused for every load.
        /// </summary>
        DecodeHTML mHTMLDecode = null;

        public InitEmulator()
        {
            mHTMLDecode = new DecodeHTML();
        }

        public List<string> GetFolderDetails(string path)
        {
            try
            {
                // The folder is created if missing, so an absent path gives an empty listing
                // rather than an exception.
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                GetFolderDirectories = CustomeDirectory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly);
                GetFolderNames = CustomeDirectory.GetFoldernames(GetFolderDirectories);
            }
            catch (Exception e)
            {
                Logger.WriteLog("InitEmulator", "GetFolderDetails(string path)", e.Message);
                UsbPDHelper.WriteDebugLog("InitEmulator : GetFolderDetails() -> ", e);
            }
            // If listing fails, the names from the previous call are returned, which is null on a
            // new instance.
            return GetFolderNames;
        }

        VIFInfo GetVIFDetails(string strFilePath)
        {
            VIFInfo objVIF = new VIFInfo();
            // The object is reset before reading, so a failed read still returns a reset VIFInfo
            // rather than null.
            objVIF.Reset_VIFInfo();

            try
            {
                objVIF.ReadVIFFile(strFilePath);
            }
            catch (Exception e)
            {
                Logger.WriteLog("InitEmulator", "GetVIFDetails(string strFilePath)", e.Message);
                UsbPDHelper.WriteDebugLog("InitEmulator : GetVIFDetails() -> ", e);
            }

            return objVIF;
        }

        NorveVo.SinkCapability GetSinkCaps(VIFInfo objVIF)
        {
            NorveVo.SinkCapability objSinkCapability = new NorveVo.SinkCapability();

            for (int i = 0; i < objVIF.ListSinkPDO.Count; i++)
            {
                SINK_PDO sinkPDO = objVIF.ListSinkPDO[i];

                // Each value is scaled by 1000 and divided by a fixed step, then cast to uint,
                // dropping any fraction. For example, a Voltage DecValue of 5 gives 5 * 1000 / 50
                // = 100, and an OpCurrent of 3 gives 3000 / 10 = 300.
                uint volt = ((uint)((sinkPDO.Voltage.DecValue * 1000) / 50));
                uint opper = ((uint)((sinkPDO.MaxVoltage.DecValue * 1000) / 50));
                uint minV = ((uint)((sinkPDO.MinVoltage.DecValue * 1000) / 50));
                uint opPower = ((uint)((sinkPDO.OpPower.DecValue * 1000) / 250));
                uint opCur = ((uint)((sinkPDO.OpCurrent.DecValue * 1000) / 10));
                uint maxCurr = ((uint)((sinkPDO.MaxCurrent.DecValue * 1000) / 50));

                // Only Fixed supply PDOs are added, using just the scaled voltage and operating
                // current; PDOs of other types are skipped.
                if (sinkPDO.Supply_Type == PowerSupplyType.Fixed)
                    objSinkCapability.AddFixedSupply(volt, opCur, 0, false, false, false, false, false);
            }
            return objSinkCapability;
        }

        VendorDefinedMessage GetVdmDiscovID(VIFInfo objVIF)
        {
            VendorDefinedMessage objVDMDiscoverID = new VendorDefinedMessage();

            SelectStatus _res = objVIF.GetVIFselectStatus(PDVendorInfoFields.DataRoleSwapResp);
            // The second header argument is 1 unless the VIF marks DataRoleSwapResp as REMOVE, in
            // which case it is 2.
            uint uDFP_UFPVdo = 1;
            if (_res == SelectStatus.REMOVE)
                uDFP_UFPVdo = 2;

            VIFElement _vifElem = objVIF.GetVIFValueFromElement(PDVendorInfoFields.USBVendorID);
            VIFElement _vifElem1 = objVIF.GetVIFValueFromElement(PDVendorInfoFields.UsbHostCapability);
            VIFElement _vifElem2 = objVIF.GetVIFValueFromElement(PDVendorInfoFields.UsbDevCapability);
            VIFElement _vifElem3 = objVIF.GetVIFValueFromElement(PDVendorInfoFields.USB3Capability);

            bool tstMode = false;
            // Each flag is true only when the VIF value is exactly 1. tstMode comes from
            // USB3Capability, type3 from UsbPDCap and pd2Cap from UsbTypeCCap.
            if (_vifElem3.VIFSpecValue == 1) tstMode = true;
            VIFElement _vifElem4 = objVIF.GetVIFValueFromElement(PDVendorInfoFields.UsbTypeCCap);
            VIFElement _vifElem5 = objVIF.GetVIFValueFromElement(PDVendorInfoFields.UsbPDCap);
            VIFElement _vifElem6 = objVIF.GetVIFValueFromElement(PDVendorInfoFields.CertificationStatVDO);
            bool type3 = false;
            if (_vifElem5.VIFSpecValue == 1) type3 = true;
            bool pd2Cap = false;
            if (_vifElem4.VIFSpecValue == 1) pd2Cap = true;

            VIFElement _vifElem7 = objVIF.GetVIFValueFromElement(PDVendorInfoFields.USBProductID);
            VIFElement _vifElem8 = objVIF.GetVIFValueFromElement(PDVendorInfoFields.USBDevcToHostConfig);
            // The parts are added to the message in this order: structured header, ID header VDO,
            // certification status VDO, product VDO.
            objVDMDiscoverID.AddStructuredVDMHeader(1, uDFP_UFPVdo, 0, 1, 0xFF00, 1);
            objVDMDiscoverID.AddID_HeaderVDO((uint)_vifElem.VIFSpecValue, (uint)_vifElem1.VIFSpecValue, (uint)_vifElem2.VIFSpecValue, tstMode, type3, pd2Cap);
            objVDMDiscoverID.AddCertStatVDO((uint)_vifElem6.VIFSpecValue);
            objVDMDiscoverID.AddProductVDO((uint)_vifElem7.VIFSpecValue, (uint)_vifElem8.VIFSpecValue);

            return objVDMDiscoverID;
        }

        public void LoadEmulator(string directoryPath, EmulatorMode mode = EmulatorMode.Sink)
        {
            try
            {
                string vifFile = "";
                string htmlFile = "";
                string[] rslt = Directory.GetFiles(directoryPath);
                // Matching is by substring on the full path. If several files match, the last one
                // in the listing wins. If none match, the path stays empty and is passed on as is.
                foreach (string st in rslt)
                {
                    if (st.Contains("VIF.txt"))
                        vifFile = st;

                    if (st.Contains(".BRIVATRACryptHTML"))
                        htmlFile = st;
                }

                // These three steps depend on the VIF alone and run before the mode-specific HTML
                // decoding.
                GetVIFInfo = GetVIFDetails(vifFile);
                GetSinkCapability = GetSinkCaps(GetVIFInfo);
                GetVDMDiscoverID = GetVdmDiscovID(GetVIFInfo);

                if (mode == EmulatorMode.Source)
                    SourceEmulator(htmlFile);
                else
                    SinkEmulator(htmlFile);
            }
            catch (Exception e)
            {
                Logger.WriteLog("InitEmulator", "LoadEmulator(string directoryPath, EmulatorMode mode = Sink)", e.Message);
                UsbPDHelper.WriteDebugLog("InitEmulator : LoadEmulator() -> ", e);
            }
        }

        void SourceEmulator(string htmlFilePath)
        {
            AcceptedPDOs = new List<HTML_TableValues>();

            // The decoder's source list is used directly, with no filtering.
            AcceptedPDOs = mHTMLDecode.InitSourceDecoding(htmlFilePath);
        }

        void SinkEmulator(string htmlFilePath)
        {
            AcceptedPDOs = new List<HTML_TableValues>();

            GetSinkPDO = new List<PsTestSelection>();
            List<HTML_TableValues> htmlList = new List<HTML_TableValues>();

            htmlList = mHTMLDecode.InitSinkDecoding(htmlFilePath);

            // Keeps only rows whose measured voltage lies strictly inside ±10% of the sink
            // capability. For example, with sinkCap 5 the bounds are 4.5 and 5.5, so 5.0 passes
            // and 5.5 does not. A sinkCap of 0 accepts nothing, because both bounds are 0.
            foreach (HTML_TableValues item in htmlList)
            {
                int sinkCap = item.SinkCaps;
                double vol = item.Voltage;
                double cur = item.Current;

                double minSCVol = (sinkCap - (sinkCap * 0.10)); // minimum value for sink cap scaled down by 10%
                double maxSCVol = (sinkCap + (sinkCap * 0.10)); // maximum value for sink cap scaled up by 10%

                if (vol < maxSCVol && vol > minSCVol)
                {
                    // Each kept row is rebuilt as a Fixed supply with the fourth value set to 0.
                    AcceptedPDOs.Add(new HTML_TableValues(sinkCap, vol, cur, 0, PowerSupplyType.Fixed));
                }
            }

            for (int i = 0; i < AcceptedPDOs.Count; i++)
            {
                // Selections are numbered from 1 in accepted order, and every one is created with
                // true and typed Fixed.
                PsTestSelection f = new PsTestSelection(i + 1, true);
                f.Voltage = AcceptedPDOs[i].Voltage;
                f.Current = AcceptedPDOs[i].Current;
                f.PsIndex = i + 1;
                f.supplytype = PowerSupplyType.Fixed;
                GetSinkPDO.Add(f);
            }
        }
            
    }
}
