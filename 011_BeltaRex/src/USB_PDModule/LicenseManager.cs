/*
 * Checks a stored license end date and a stored last-run time against the system clock, and keeps
 * the last-run time and license fields up to date. Writes are staged as byte lists in
 * storeFramData, keyed by FRAM address, and WriteLicense flushes them through FramData.Write.
 * LicenseValid is the usual entry point: it runs ValidateLicense and, only when that passes,
 * stamps the current time and writes it. An expired end date, or a clock behind the recorded last
 * run, zeroes the temporary license and writes it at once. DemoLicenseUpdate, for a listed board
 * serial with no demo applied yet, clears the permanent license and writes the old value as a
 * three-day temporary license.
 */
using BeltaRex.SysData;
using BeltaRex.SysData.Data;
using CalibLibrary.C2SysData.C2EPR.Baseboard;
using System;
using System.Collections.Generic;

namespace USB_PDModule
{
    public class C2LicenseManager
    {
        private C2SystemData sysData_Mpp;
        /// <summary>
        /// Pending FRAM writes, keyed by start address. Staging a key again before a flush replaces
        /// the earlier bytes, and WriteLicense writes every entry and then clears the map.
        /// </summary>
        private Dictionary<int, List<byte>> storeFramData;
        private FramData _framDatawrite;
        /// <summary>
        /// FRAM addresses used as storeFramData keys. Dates stored at these addresses take four
        /// bytes: day, month, then the year with its low byte first, as built by UpdateTimestamp
        /// and UpdateTempLicense.
        /// </summary>
        private readonly int index_LastRun_Date = 2445;
        private readonly int index_TempLicense = 2435;
        private readonly int index_PermanentLicense = 75;
        private readonly int index_StartDate = 2437;
        private readonly int index_EndDate = 2441;
        /// <summary>
        /// Start of six bytes holding hour, minute and second, two low-byte-first bytes each.
        /// UpdateLastRunHour reads this block and UpdateTimestamp stages it.
        /// </summary>
        private readonly int C2LastRunTimeAddress = 2457;
        private readonly int index_IsDemoLicenseApplied = 2463;
        /// <summary>
        /// Filled only by UpdateLastRunHour; these keep their previous values if that read throws.
        /// </summary>
        private int License_LastRun_Hour;
        private int License_LastRun_Minute;
        private int License_LastRun_Second;
        private DateTime licLastRunDateTime;
        private DateTime licEndtDate;
        /// <summary>
        /// Set by ValidateLicense when the FRAM revision or application type does not match. From
        /// then on, UpdateTimestamp and WriteLicense do nothing for this instance.
        /// </summary>
        private bool isFRAMRevnotCompatible = false;
        private DateTime currentDateTime;
        /// <summary>
        /// License value captured by DemoLicenseUpdate before the permanent slot is zeroed;
        /// UpdateTempLicense then writes it as the temporary license.
        /// </summary>
        private int licenceVal = 0;
        private int TempLicenseValue;
        /// <summary>
        /// Serial numbers for which DemoLicenseUpdate applies the demo license; the code only tests
        /// whether a serial is in this list.
        /// </summary>
        private static readonly List<int> BoardSerialNumber = new List<int>()
       {
            183,
            184,
            185,
            179,
            203,
            213,
            197,
            202,
            214,
            160,
            182,
            206,
            195,
            198,
            204,
            208
       };
        /// <summary>
        /// Status shared by all methods. LicenseValid replaces it with ValidateLicense's result,
        /// and catch blocks elsewhere overwrite its Message and sometimes IsSuccess.
        /// </summary>
        public ReturnLicenseStatus ReturnStatus;
       
        public C2LicenseManager(C2SystemData c2SystemData)
        {
            // ValidateLicense refreshes this before the end-date check and reuses the same value
            // for the last-run check.
            currentDateTime = DateTime.Now;
            sysData_Mpp = c2SystemData;
            storeFramData = new Dictionary<int, List<byte>>();
            _framDatawrite = new FramData();
            ReturnStatus = new ReturnLicenseStatus(false, "");
        }
        /// <summary>
        /// Passes unless the end date is before today or the clock is earlier than the stored last
        /// run, and both failures zero the temporary license first. A FRAM revision below 3 or a
        /// different application type passes without any check, and an unreadable end date also
        /// passes, carrying the error text.
        /// </summary>
        public ReturnLicenseStatus ValidateLicense(bool isFRAMRead = false)
        {
            try
            {
                if (sysData_Mpp==null && !isFRAMRead)
                {
                    return new ReturnLicenseStatus(false,"System data is not available.");
                }
                else if (sysData_Mpp.FRAMRev < 3 || AppFrameWork.FWAppObj.FWHost.ApplicationType != AppFrameWork.AppType.GUIClient_NUnger )
                {
                    // Marks this instance so that the later timestamp and write calls are skipped.
                    isFRAMRevnotCompatible = true;
                    return new ReturnLicenseStatus(true, "System data is not compatible");
                }
                try
                {
                    int year = sysData_Mpp.Systemdata.License_End_Year;
                    int month = sysData_Mpp.Systemdata.License_End_Month;
                    int day = sysData_Mpp.Systemdata.License_End_Date;
                    // Throws for an out-of-range year, month or day, and the inner catch turns
                    // that into a pass with the error text.
                    licEndtDate = new DateTime(year, month, day);
                    currentDateTime = DateTime.Now;
                    // Compares whole dates only, so a license ending on day 10 still passes on day
                    // 10 and fails on day 11.
                    if (licEndtDate.Date < currentDateTime.Date)
                    {
                        DisableTempLic();
                        return new ReturnLicenseStatus(false,"Review Check - 1 Expired");
                    }
                }
                catch (Exception ex)
                {
                    return new ReturnLicenseStatus(true, "Review Check - 1 Data Read Error: " + ex.Message);
                }


                int year_lr = sysData_Mpp.Systemdata.License_LastRun_Year;
                int month_lr = sysData_Mpp.Systemdata.License_LastRun_Month;
                int day_lr = sysData_Mpp.Systemdata.License_LastRun_Date;
                // Only hour, minute and second come from FRAM; the date parts come from
                // Systemdata.
                UpdateLastRunHour();
                int hour_lr = License_LastRun_Hour;
                int minute_lr = License_LastRun_Minute;
                int second_lr = License_LastRun_Second;
                // Out-of-range parts are replaced so the DateTime below can be built. For example,
                // year 0 becomes 2000, month 13 becomes 1, day 31 in April becomes 1, and an
                // out-of-range hour, minute or second becomes 1.
                int validYear = (year_lr <= 0) ? 2000 : year_lr;
                int validMonth = (month_lr < 1 || month_lr > 12) ? 1 : month_lr;
                int validDay = (day_lr < 1 || day_lr > DateTime.DaysInMonth(validYear, validMonth)) ? 1 : day_lr;
                int validHour = (hour_lr < 0 || hour_lr > 23) ? 1 : hour_lr;
                int validMinute = (minute_lr < 0 || minute_lr > 59) ? 1 : minute_lr;
                int validSecond = (second_lr < 0 || second_lr > 59) ? 1 : second_lr;
                licLastRunDateTime = new DateTime(validYear, validMonth, validDay, validHour, validMinute, validSecond);
                // A clock earlier than the stored last run fails the check; for example, 09:00
                // against a stored 10:00 on the same day.
                if (currentDateTime < licLastRunDateTime)
                {
                    DisableTempLic();
                    return new ReturnLicenseStatus(false, "Review Check - 2 detected");
                }              
            }
            catch (Exception ex)
            {
                // Any other exception fails the check, including one thrown while reading the
                // last-run date fields.
                return new ReturnLicenseStatus(false,"Unexpected Method Exception \n " + ex.Message);
            }
            return new ReturnLicenseStatus(true, "Reviewed");
        }

        /// <summary>
        /// update the last run time stamp in the RAM variable
        /// </summary>
        public void UpdateTimestamp()
        {
            try
            {
                if (isFRAMRevnotCompatible) return;
                DateTime dateTime = DateTime.Now;
                int year = dateTime.Year;
                int month = dateTime.Month;
                int day = dateTime.Day;
                int hour = dateTime.Hour;
                int minute = dateTime.Minute;
                int second = dateTime.Second;
                // Date layout is day, month, then year low and high bytes; for example, a year of
                // 2000 (0x07D0) adds 0xD0, 0x07.
                List<byte> values = new List<byte>
                {
                   (byte)day,
                   (byte)month,
                };
                values.AddRange(To2Bytes(year));
                List<byte> values_hh = new List<byte>();
                // Two bytes each for hour, minute and second, matching the six-byte read in
                // UpdateLastRunHour.
                values_hh.AddRange(To2Bytes(hour));
                values_hh.AddRange(To2Bytes(minute));
                values_hh.AddRange(To2Bytes(second));
                // This only stages the bytes; nothing reaches FRAM until WriteLicense runs.
                storeFramData[index_LastRun_Date] = values;
                storeFramData[C2LastRunTimeAddress] = values_hh;
            }
            catch(Exception ex)
            {
                ReturnStatus.Message = "Time Stamp Method Exception \n " + ex.Message;
            }

        }
        /// <summary>
        /// write the upadted review timestamp
        /// </summary>
        /// <returns></returns>
        public bool WriteLicense()
        {
            // Ends up holding only the result of the last entry written; with nothing staged it
            // stays false.
            bool flag = false;
            try
            {
                if (isFRAMRevnotCompatible) return false;
                foreach (var item in storeFramData)
                {
                    uint key = (uint)item.Key;
                    List<byte> list = item.Value;
                    // Arguments are the bytes, their count and the FRAM start address taken from
                    // the key.
                    flag = _framDatawrite.Write(list, list.Count, key);
                }
                ReturnStatus.IsSuccess = flag;
                // Cleared after every flush, and also in the catch, so that no entry is written
                // again by a later call.
                storeFramData.Clear();
            }
            catch (Exception ex)
            {
                ReturnStatus.Message = "System Data Update Method Exception \n " + ex.Message;
                ReturnStatus.IsSuccess = false;
                storeFramData.Clear();
            }
            return flag;
        }

        /// <summary>
        /// refers to the last run date time
        /// </summary>
        /// <returns></returns>
        public ReturnLicenseStatus LicenseValid(bool isFRAMReadfromSys = false)
        {
            // Replaces the shared status, so messages left by earlier calls are dropped.
            ReturnStatus = ValidateLicense(isFRAMReadfromSys);           
            try
            {
                // Only a passing check refreshes the last-run time, so after an expiry or a clock
                // rollback the stored time stays as it was.
                if (ReturnStatus.IsSuccess)
                {
                    UpdateTimestamp();
                    WriteLicense();
                }
            }
            catch (Exception ex)
            {
                ReturnStatus.IsSuccess = false;
                ReturnStatus.Message = "ReviewCycle() - Method Exception\n " + ex.Message;
                return ReturnStatus;
            }
            return ReturnStatus;
        }
        #region demoLicense
        /// <summary>
        /// Besides the serial-number and DemoLicenseApplied checks, UpdateTempLicense also writes 1
        /// at index_IsDemoLicenseApplied.
        /// </summary>
        public bool DemoLicenseUpdate()
        {
            bool result = false;
            try
            {
                if (sysData_Mpp == null) return false; 
                if (BoardSerialNumber.Contains(sysData_Mpp.Systemdata.SysSerialNumber)
                   && sysData_Mpp.Systemdata.DemoLicenseApplied == 0)
                {
                    // Captured first so the value survives RemovePermanentLic writing zero to the
                    // permanent license address.
                    licenceVal = sysData_Mpp.Systemdata.License;//read license to add it as temp 
                    // Flushed in its own WriteLicense call before the temporary license is staged;
                    // its result is not checked.
                    RemovePermanentLic();
                    result = UpdateTempLicense();
                }
            }
            catch (Exception ex)
            {
                ReturnStatus.Message = "Demo Update Method Exception\n " + ex.Message;
            }
            return result;
        }
        #endregion
        #region privateMethods
        /// <summary>
        /// convert integer value to 2 bytes
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private List<byte> To2Bytes(int value) => new List<byte>
            {
                (byte)(value & 0xFF),
                (byte)((value >> 8) & 0xFF),
            };
        /// <summary>
        /// updates the last run hour in the object
        /// </summary>
        private void UpdateLastRunHour()
        {
            try
            {
                // Cleared first so that the six bytes of this read start at index 0.
                _framDatawrite.RawData.Clear();
                _framDatawrite.Read(C2LastRunTimeAddress, 6);
                List<byte> framData = _framDatawrite.RawData;
                // Each value is two bytes with the low byte first; bytes 0x0E, 0x00 give hour 14.
                // If fewer than six bytes are present, indexing throws and the catch keeps the old
                // field values.
                License_LastRun_Hour = framData[1] << 8 | framData[0];
                License_LastRun_Minute = framData[3] << 8 | framData[2];
                License_LastRun_Second = framData[5] << 8 | framData[4];
            }
            catch (Exception ex)
            {
                ReturnStatus.Message = "Time stamp Get data Method Exception \n " + ex.Message;
            }
        }
        /// <summary>
        /// Writes immediately, together with anything else already staged in storeFramData.
        /// </summary>
        private void DisableTempLic()
        {
            try
            {
                TempLicenseValue = 0;
                storeFramData[index_TempLicense] = To2Bytes(TempLicenseValue);
                WriteLicense();
            }catch(Exception ex)
            {
                ReturnStatus.Message = "Temp Disabled Data Update Method Exception\n " + ex.Message;
            }
        }
        private bool RemovePermanentLic()
        {
            bool result = false;
            try
            {
                storeFramData[index_PermanentLicense] = To2Bytes(0);
                result = WriteLicense();
            }
            catch (Exception ex)
            {
                ReturnStatus.Message = "Permanent Data Update Method Exception\n " + ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Stages the temporary license, a start date of today, an end date three days later and
        /// the one-byte flag, then writes them all in a single flush.
        /// </summary>
        private bool UpdateTempLicense()
        {
            bool result = false;
            try
            {
                storeFramData[index_TempLicense] = To2Bytes(licenceVal);
                DateTime today = DateTime.Today;
                int year = today.Year;
                int month = today.Month;
                int day = today.Day;
                List<byte> values = new List<byte> 
                { 
                    (byte)day, 
                    (byte)month, 
                }; values.AddRange(To2Bytes(year));
                // AddDays handles month and year rollover; for example, a start on day 30 of a
                // 31-day month ends on day 2 of the next month.
                DateTime nextdates = today.AddDays(3);
                year = nextdates.Year;
                month = nextdates.Month;
                day = nextdates.Day;
                List<byte> list = new List<byte>
                {
                    (byte)day,
                    (byte)month,
                }; list.AddRange(To2Bytes(year));
                storeFramData[index_StartDate] = values;
                storeFramData[index_EndDate] = list;
                storeFramData[index_IsDemoLicenseApplied] =  new List<byte> { 0x01 };
                result = WriteLicense();
            }
            catch (Exception ex)
            {
                ReturnStatus.IsSuccess = false;
                ReturnStatus.Message = "Update Temp Data- Method Exception\n " + ex.Message;
            }
            return result;

        }
        #endregion
    }
    public class ReturnLicenseStatus
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }  
        public ReturnLicenseStatus(bool isSuccess, string message) {
            // Message is still null here, and string concatenation treats null as empty, so
            // Message becomes the given text followed by a newline.
            IsSuccess = isSuccess; Message = Message + message+"\n";
        }
    }
}
