/*
 * Keeps per-controller board calibration data for the process in a static store keyed by the
 * host's current controller index, and derives licensed device types and connection settings from
 * it. The static constructor creates an entry for whatever index is active when the type loads.
 * BoardCaliData looks that entry up again on every read, and Reset_BoardCalibData empties the
 * store, so nothing is found until AddActiveController_SystemData runs again.
 * CheckSecondaryLicenseApplicableDUT reads the secondary license word through BoardCaliData, and
 * SetHardwareInfo copies a tester IP address into the Ethernet link's static field. Each public
 * method logs or swallows its own exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using BeltaRex.HelperDataModels;
using BeltaRex.SysData;
using CalibLibrary.C2SysData.C2EPR.Baseboard;

namespace BeltaRex
{
    public static class PD_Helper
    {
        public static DebugLogger m_DebugLog = new DebugLogger();
        public static double m_HSADCoffsetbackup = 0;
        public static int m_HSADCoffsetCount = 22;
        public static int m_Gen2HSADCOffsetCount = 00;
        public static string AppName = "Contoso USB-PD-C2 browser application";
        /// <summary>
        /// Built once when the class is first initialized, so the folder name uses whatever
        /// StrApplicationName holds at that moment and does not follow later changes.
        /// </summary>
        public static string ManualFWUpdateDesc = "\nManual firmware update procedure:\n" +
                                                  "1. Connect firmware update USB port of C2 to the test PC using standard USB Type-B cable where C2 Browser Application is running\n" +
                                                  "2. Press the reset button on the back-side of the C2 controller\n" +
                                                  "3. Wait for the test PC to detect a new removable USB drive\n" +
                                                  "4. Copy all the files from \"C:\\Contoso\\USBPD-C2-Browser-App\\Firmware_Files\\" + FWAppObj.FWHost.StrApplicationName + "\" folder into newly detected removable USB drive\n" +
                                                  "5. Power cycle the C2 controller using the push button on the left top corner in the front panel of C2 controller\n" +
                                                  "Note1. If Step-4 fails, format the C2 SD card's removable drive that appears in the Test PC after connecting FW update USB cable\n" +
                                                  "Note2. If the above step(Note1) Fails, remove the SD card, connect it to the Test PC, and format it";

        /// <summary>
        /// Evaluated on every read, so when Controller_Index changes it returns that controller's
        /// entry. It is null when the store has no entry for the index, for instance after
        /// Reset_BoardCalibData.
        /// </summary>
        public static C2SystemData BoardCaliData { get => GetActiveController_SystemData(); }

        public static List<NoiseGrupDataModel> objLsNoiseGrup = new List<NoiseGrupDataModel>();

        public static Dictionary<int, C2SystemData> SysDataStore = new Dictionary<int, C2SystemData>();

        /// <summary>
        /// Static field initializers run in textual order before this body, so SysDataStore already
        /// exists when the entry for the starting controller index is created.
        /// </summary>
        static PD_Helper()
        {
            AddActiveController_SystemData();
        }

        /// <summary>
        /// Reads the secondary license and fills the secondary license list
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public static List<USBPDDeviceType> CheckSecondaryLicenseApplicableDUT(object module)
        {
            // Returned empty, not null, when the license word is zero, when the module is not an
            // HSB variant, or when anything throws.
            List<USBPDDeviceType> lstUSBTypedevice = new List<USBPDDeviceType>();
            try
            {
                //if HSB board then only this secondary License will work
                uint upSLicencse = PD_Helper.BoardCaliData.Systemdata.License_Secondary;
                // If BoardCaliData is null, reading Systemdata on the line above throws, and the
                // catch below logs it and returns the empty list.
                if (upSLicencse != 0)
                {
                    // The dynamic casts bind the equality at run time against the enum values; a
                    // module whose type cannot be compared that way throws and ends in the catch.
                    if ((dynamic)module == C2_hardwareLicense.HSB || (dynamic)module == C2_hardwareLicense.HSB_is_HSA)
                    {
                        //Reading only the bottom 4 bits which is valid for secondary License
                        if ((upSLicencse & 0x01u) != 0)
                        {
                            // Each set bit adds one type independently, so 0x05 yields HSAx4 and
                            // HSIx16, and bits above 0x08 are ignored.
                            lstUSBTypedevice.Add(USBPDDeviceType.HSAx4);
                        }
                        if ((upSLicencse & 0x02u) != 0)
                        {
                            lstUSBTypedevice.Add(USBPDDeviceType.HSDx16);
                        }
                        if ((upSLicencse & 0x04u) != 0)
                        {
                            lstUSBTypedevice.Add(USBPDDeviceType.HSIx16);
                        }
                        if ((upSLicencse & 0x08u) != 0)
                        {
                            lstUSBTypedevice.Add(USBPDDeviceType.USB_C_LFPS);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, e), DebLogIdentifier.USBPD);
            }
            return lstUSBTypedevice;
        }

        public static C2SystemData GetActiveController_SystemData()
        {
            // Stays null when the store has no entry for the current index, so callers such as
            // BoardCaliData must handle a null result.
            C2SystemData system_data = null;
            try
            {
                if (SysDataStore != null)
                {
                    if (SysDataStore.ContainsKey(AppFrameWork.FWAppObj.FWHost.Controller_Index))
                    {
                        system_data = SysDataStore[AppFrameWork.FWAppObj.FWHost.Controller_Index];
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + e, AppFrameWork.DebLogIdentifier.USBPD);
            }
            return system_data;
        }


        /// <summary>
        /// Both branches leave a fresh, empty C2SystemData under the current index, so calling this
        /// discards any data already held for that controller while other indexes keep theirs.
        /// </summary>
        public static void AddActiveController_SystemData()
        {
            try
            {
                if (SysDataStore != null)
                {
                    if (!SysDataStore.ContainsKey(AppFrameWork.FWAppObj.FWHost.Controller_Index))
                    {
                        SysDataStore.Add(AppFrameWork.FWAppObj.FWHost.Controller_Index, new C2SystemData());
                    }
                    else
                    {
                        SysDataStore[AppFrameWork.FWAppObj.FWHost.Controller_Index] = new C2SystemData();
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + e, AppFrameWork.DebLogIdentifier.USBPD);
            }
        }

        /// <summary>
        /// clears the SysDataStore and reads the latest data to SysDataStore, if the device is reset
        /// </summary>
        public static void Reset_BoardCalibData()
        {
            try
            {
                if (SysDataStore != null)
                {
                    // Removes the entries of every controller, not only the active one, and
                    // BoardCaliData returns null afterwards until AddActiveController_SystemData
                    // is called. Exceptions here are dropped without logging.
                    SysDataStore.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// initializes the ip address for the controller setting.
        /// </summary>
        public static void SetHardwareInfo(int index)
        {
            try
            {
                if (AppFrameWork.FWAppObj.FWHost != null)
                {
                    // The Count > index test rejects indexes past the end; a negative index passes
                    // this check, makes the indexer throw, and is logged by the catch.
                    if (AppFrameWork.FWAppObj.FWHost.HW_Connection_Infos.Count > 0 && AppFrameWork.FWAppObj.FWHost.HW_Connection_Infos.Count > index)
                    {
                        // m_ipAddress is static, so this address applies to every
                        // BrivatraEthernetLink_C2 user, not just to this index.
                        BrivatraEthernetLink_C2.m_ipAddress = AppFrameWork.FWAppObj.FWHost.HW_Connection_Infos[index].TesterIpAddress;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + e, AppFrameWork.DebLogIdentifier.USBPD);
            }
        }

    }

}
