/*
 * Turns a raw status buffer from the C2-EPR into a TemperatureData object, appends that object as
 * a row of a CSV temperature log, and checks its readings against fixed limits. Decoding comes
 * first, and its result feeds both the logging and the checking. The CSV file name is kept in
 * ModuleHelper.TemperatureFileName, so every save after the first appends to the same file. Each
 * method catches its own exceptions and writes them to the framework debug logger instead of
 * passing them on.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace USB_PDModule
{
    public partial class Rev3Helper
    {
        public Temperature.TemperatureData DecodeTemperatureData(byte[] dataBuffer)
        {
            // The object is created first inside the try, so a buffer shorter than 18 bytes still
            // returns the fields filled before the out-of-range index rather than null.
            Temperature.TemperatureData temperatureData = null;

            try
            {
                temperatureData = new Temperature.TemperatureData();

                // A flag is set only when its byte equals exactly 1. Any other value leaves the
                // field as constructed. Bytes 2 and 6 are not read.
                if ((dataBuffer[0] & 0xFF) == 1)
                {
                    temperatureData.E_Load_MISC_Error = true;
                }
                if ((dataBuffer[1] & 0xFF) == 1)
                {
                    temperatureData.E_Load_VBUS_Error = true;
                }
                if ((dataBuffer[3] & 0xFF) == 1)
                {
                    temperatureData.E_Load_VCONN_Error = true;
                }
                if ((dataBuffer[4] & 0xFF) == 1)
                {
                    temperatureData.PPS_MISC_Error = true;
                }
                if ((dataBuffer[5] & 0xFF) == 1)
                {
                    temperatureData.PPS_VBUS_Error = true;
                }
                if ((dataBuffer[7] & 0xFF) == 1)
                {
                    temperatureData.PPS_VCONN_Error = true;
                }

                // Each temperature is copied as a raw byte, 0 to 255, with no scaling. Bytes 12
                // and 15 are skipped, so the highest index used is 17.
                temperatureData.E_Load_Heat_Sink_1_Temp = dataBuffer[8];
                temperatureData.E_Load_Board_Temp = dataBuffer[9];
                temperatureData.E_Load_Die_Temp = dataBuffer[10];
                temperatureData.E_Load_Heat_Sink_2_Temp = dataBuffer[11];

                temperatureData.PPS_Board_Temp = dataBuffer[13];
                temperatureData.PPS_Die_Temp = dataBuffer[14];

                temperatureData.Ethernet_Phy_Temp = dataBuffer[16];
                temperatureData.FPGA_Temp = dataBuffer[17];
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ID2_Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }

            return temperatureData;
        }

        public void SaveTemperatureData(Temperature.TemperatureData temperatureData)
        {
            try
            {
                // The file name is chosen only once and then cached, which keeps all rows of a
                // session in one file.
                if (string.IsNullOrWhiteSpace(ModuleHelper.TemperatureFileName))
                {
                    ModuleHelper.TemperatureFileName = ModuleHelper.GetTemperatureDataFileName();
                }

                string outputvariable = string.Empty;

                // The directory and name are joined as plain strings, so DirTempreport must
                // already end with a path separator.
                string outputFile = AppFrameWork.FWAppObj.FWHost.DirTempreport + ModuleHelper.TemperatureFileName + ".csv";

                // The columns follow the header order below, not the decode order. For example,
                // heat sink 2 comes second, ahead of board and die.
                string text = temperatureData.Date + "," + temperatureData.Time + "," + temperatureData.E_Load_Heat_Sink_1_Temp.ToString() + "," + temperatureData.E_Load_Heat_Sink_2_Temp.ToString() + "," + temperatureData.E_Load_Board_Temp.ToString() + "," + temperatureData.E_Load_Die_Temp.ToString() + "," +
                      temperatureData.PPS_Board_Temp.ToString() + "," + temperatureData.PPS_Die_Temp.ToString() + "," + temperatureData.Ethernet_Phy_Temp.ToString() + "," + temperatureData.FPGA_Temp.ToString() + "," + temperatureData.E_Load_MISC_Error.ToString() + "," + temperatureData.E_Load_VBUS_Error.ToString() +
                      "," + temperatureData.E_Load_VCONN_Error.ToString() + "," + temperatureData.PPS_MISC_Error.ToString() + "," + temperatureData.PPS_VBUS_Error.ToString() + "," + temperatureData.PPS_VCONN_Error.ToString() + Environment.NewLine;

                // The header is written only when the file does not yet exist. It is closed before
                // the append below reopens the file.
                if (!File.Exists(outputFile))
                {
                    outputvariable = "Date,Time,E-Load Heat Sink 1(T5),E-Load Heat Sink 2(T6),E-Load Board(T7),E-Load Die(T8),PPS Board(T3),PPS Die(T4),Ethernet PHY(T2),FPGA(T1),E-Load MISC,E-Load VBUS,E-Load VCONN,PPS MISC,PPS VBUS,PPS VCONN" + Environment.NewLine;
                    using (StreamWriter outputFileStream = new StreamWriter(outputFile))
                    {
                        outputFileStream.Write(outputvariable);
                    }
                }

                using (StreamWriter sw = File.AppendText(outputFile))
                {
                    sw.Write(text);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ID2_Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }

        public bool IsValidTemperature(Temperature.TemperatureData temperatureData)
        {
            bool results = true;

            try
            {
                // A reading fails only when it is strictly above its limit. For example, FPGA_Temp
                // 60 passes and 61 fails. Both heat sinks share the 75 limit.
                int ethernetTemp = 35;
                int fpgaTemp = 60;
                int ppsBoardTemp = 95;
                int ppsDieTemp = 85;
                int eLoadBoardTemp = 60;
                int eLoadDieTemp = 80;
                int heatSinkTemp = 75;

                if (((temperatureData.Ethernet_Phy_Temp > ethernetTemp)
                     || (temperatureData.FPGA_Temp > fpgaTemp)
                     || (temperatureData.PPS_Board_Temp > ppsBoardTemp)
                     || (temperatureData.PPS_Die_Temp > ppsDieTemp)
                     || (temperatureData.E_Load_Board_Temp > eLoadBoardTemp)
                     || (temperatureData.E_Load_Die_Temp > eLoadDieTemp)
                     || (temperatureData.E_Load_Heat_Sink_1_Temp > heatSinkTemp))
                    || (temperatureData.E_Load_Heat_Sink_2_Temp > heatSinkTemp))
                {
                    results = false;
                    // The warning is shown once per failing check. The method returns false
                    // whether or not the dialog reports OK, because the final return also yields
                    // false.
                    var ret = AppFrameWork.FWAppObj.FWHost.ShowMessage("C2-EPR temperature is not in expected range. Please check temperature log and reconnect the C2-EPR again.", string.Empty, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, true, AppFrameWork.ResponseButton.OK);
                    if (ret != null && ret.ResponseButton == AppFrameWork.ResponseButton.OK)
                    {
                        return results;
                    }
                }
            }
            catch (Exception ex)
            {
                // A null argument throws inside the try, is logged here, and leaves results at
                // true.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ID2_Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }

            return results;
        }
    }
}
