/*
 * Runs IR-drop calibration sweeps on the PD tester and writes the results to CSV files.
 * EloadConfiguration gets its tester from the communication config at construction. Each sweep
 * sets a VBUS or VCONN source voltage, steps the load current up from 0 A, reads LSADC channels on
 * every pass, and works out a voltage difference and an impedance. Each successful pass fills the
 * shared FinalValue array and adds a VoltageAndCurrentValuesDB row. After the sweep, the load and
 * source are reset, ExcelForIRDrop writes the rows and the average impedance, and the list is
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppFrameWork;
using System.Threading;
using System.Windows;
using BeltaRex;
using Brivatra.Report.SignLib;
using SelvaDex;
using System.IO;
using TestCaseHelper;
using System.Management;
using System.Xml.Schema;

namespace USB_PDModule
{
    public class EloadConfiguration
    {
        /// <summary>
        /// Rows collected during a sweep. The sweeps clear the list only at the end of a run that
        /// did not throw, so rows from a failed run remain for the next one.
        /// </summary>
        public List<VoltageAndCurrentValuesDB> FinalValuesObjList;
        private BeltaRex.PD_Controller m_objTester = null;
        private Port m_port = Port.portA;
        private PD_TesterCommCfg objComm = null;
        /// <summary>
        /// Holds the VCONN channel chosen by the last InitiateIRDropVCONN call, which decides the
        /// register setup, load mode and ADC channels for that sweep.
        /// </summary>
        AppFrameWork.LSADC_Channel m_Channels;

        double m_iFrom = 0, m_iTo = 0, m_Steps = 1, current = 0;
        double voltage = 0;
        int m_TimeIntervel = 0;
        int ADCcount = 0;
        /// <summary>
        /// m_AverageImp is set at the end of each sweep and read by ExcelForIRDrop, so it has to be
        /// written before the CSV is produced.
        /// </summary>
        double m_AverageImp = 0, m_MaxCurrent = 0;

        /// <summary>
        /// Scratch array shared by both sweeps and overwritten on every pass. Only indices 3 to 10
        /// are written here, so indices 0 to 2 stay 0. Rows stay independent because
        /// VoltageAndCurrentValuesDB copies the values out of the array.
        /// </summary>
        double[] FinalValue;
        public EloadConfiguration()
        {
            objComm = PD_TesterCommCfg.GetTesterCommCfgObject(true);
            m_objTester = objComm.objTester;
            FinalValuesObjList = new List<VoltageAndCurrentValuesDB>();
            m_Channels = (AppFrameWork.LSADC_Channel)0;
            FinalValue = new double[20];
        }

        private void wait(int mill)
        {
            Thread.Sleep(mill);
        }

        /// <summary>
        /// Timestamp shared by DumpValues and ExcelForIRDrop. Each method sets it once, so the file
        /// name and the date written inside the file match.
        /// </summary>
        private DateTime now;   
        /// <summary>
        /// Writes the voltage, set current and observed current fields of every row to a new
        /// timestamped CSV in a fixed folder on drive C, creating the folder if needed. The list is
        /// not cleared, and any error, such as a denied write, is dropped without logging.
        /// </summary>
        public void DumpValues()
        {
            string path = @"c:\" + "Clibrated Values\\PPS Vlaues\\";
           
            now = DateTime.Now;

            try
            {
                // Determine whether the directory exists.
                if (!Directory.Exists(path))
                {
                    // Try to create the directory.
                    DirectoryInfo di = Directory.CreateDirectory(path);
                }
                // The suffix holds the year, month, day, hour, minute and second, separated by
                // underscores, with all but the year padded to two digits. Two writes within the
                // same second reuse one name, and because the writer does not append, the later
                // one replaces the earlier.
                string dateTimeFormattedCsv = String.Format("_{0}_{1}_{2}_{3}_{4}_{5}",
                    now.Year, now.Month.ToString("D2"), now.Day.ToString("D2"), now.Hour.ToString("D2"), now.Minute.ToString("D2"), now.Second.ToString("D2"));

                string outFileName = path + @" PPS Test Values " + dateTimeFormattedCsv + ".csv";

                using (System.IO.StreamWriter csvFile = new System.IO.StreamWriter(path + @" PPS Test Values " + dateTimeFormattedCsv + ".csv", false, System.Text.Encoding.GetEncoding("windows-1250")))
                {
                    csvFile.WriteLine("VOltage" + "," + "Set Current" + "," + " Observed Current");

                    //get all values from list along with set current
                    foreach (VoltageAndCurrentValuesDB voltagecurrent in FinalValuesObjList)
                    {
                        csvFile.WriteLine(voltagecurrent.voltage.ToString() + "," + voltagecurrent.setCurrent.ToString() + "," + voltagecurrent.obCurrent.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Sweeps the VBUS load current on one port at a fixed source voltage. If _3a_5a is true
        /// the sweep goes to 3 A, otherwise to 5 A, in 0.5 A steps. A ppsVoltage that does not
        /// parse leaves the voltage at 0. Start_Service runs first with the four channels read
        /// later, and Stop_Service runs at the end even if the sweep throws.
        /// </summary>
        public void InitiateIRDropVBUS(int Selport,string ppsVoltage,bool _3a_5a)
        {            
            objComm.Start_Service("", new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSE_IBUS_CMP,
                               AppFrameWork.LSADC_Channel.SENSOR_VBUS_LS_Port_A,AppFrameWork.LSADC_Channel.SENSE_SWITCH_CMP_CC1,AppFrameWork.LSADC_Channel.SENSOR_VBUS_LS_Port_B }, false, false, true);
            int repeatmeasure = 0;
            
            int incrementvalue = 2;
            int Devibly = 3; //HighVoltage
            double pps_voltage = 0;
            double ppsCurrent = 0;
            double Pa_sensor_VBUS = 0, Py_sensor_VBUS = 0, voltage = 0, imp = 0;
            List<double> Dummy_measurement = new List<double>(); //to calclate avg of measured current
            
            //To get the value as double in PPS voltage variable
            Double.TryParse(ppsVoltage, out pps_voltage);
            //repeat the measurement count and pps current based on pps
            if (_3a_5a)
            {
                // Example: 3 A gives repeatmeasure 6, so there are 7 passes at 0, 0.5 and on up to
                // 3.0 A when every read succeeds.
                repeatmeasure = 3 * incrementvalue;
                m_MaxCurrent = 3;
            }
            else
            {
                repeatmeasure = 5 * incrementvalue;
                m_MaxCurrent = 5;
            }

            m_port = (Port)Selport;

            try
            {
                // EliteII hosts use the Gen2 call with extra zero arguments, and other hosts use
                // the plain call. Both get the same voltage and port.
                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.EliteII)
                {
                    m_objTester.SetTesterVBUSVoltageForGen2(0, pps_voltage, Devibly, 0, 0, 0, Selport);
                }
                else
                {
                    m_objTester.SetTesterVBUSVoltage(Selport, pps_voltage, Devibly);
                }

                // The bound is inclusive, so there are repeatmeasure + 1 passes. With 5 A that is
                // 11 passes.
                for (int i = 0; i <= repeatmeasure; i++)
                {
                    if (m_port == Port.portA)
                    {
                        // CommPORT is a static on PD_Controller, so it is set before each load
                        // command to route that command to the chosen port. Load index 3 serves
                        // port A and index 1 serves port B.
                        BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_A;
                        m_objTester.ConfigEload(3, ppsCurrent, true, 0, false, 100, SelvaDex.VCONNLoading.NoLoading, true);
                    }
                    if (m_port == Port.portB)
                    {
                        BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_B;
                        m_objTester.ConfigEload(1, ppsCurrent, true, 0, false, 100, SelvaDex.VCONNLoading.NoLoading, true);
                    }

                    // Channels are read one call at a time, in this order: VBUS on port A,
                    // SENSE_IBUS_CMP, VBUS on port B, then SENSE_SWITCH_CMP_CC1. Go by the
                    // channel, not by the variable name.
                    List<SelvaDex.LSADC_DataRead> lstVcharge = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSOR_VBUS_LS_Port_A });

                    List<SelvaDex.LSADC_DataRead> lstVbattery = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSE_IBUS_CMP });

                    List<SelvaDex.LSADC_DataRead> lstCurrent_A = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSOR_VBUS_LS_Port_B });

                    List<SelvaDex.LSADC_DataRead> lstCurrent_B = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSE_SWITCH_CMP_CC1 });

                    // A pass counts only when all four reads returned data. Otherwise nothing is
                    // stored and ppsCurrent is not raised, so the same set point is tried again
                    // and the sweep can end below the maximum.
                    if (lstVcharge.Count > 0 && lstVbattery.Count > 0 && lstCurrent_A.Count > 0 && lstCurrent_B.Count > 0)
                    {
                        // The voltage is the absolute difference between the two ports' VBUS
                        // readings. The impedance divides it by SENSE_SWITCH_CMP_CC1 for port A or
                        // by SENSE_IBUS_CMP for port B; for example, 0.15 V over 1.5 A gives 0.1.
                        // A zero reading gives infinity or NaN under double division, not an
                        // exception.
                        voltage = Math.Abs(lstVcharge[0].dValue - lstCurrent_A[0].dValue);
                        if (m_port == Port.portA)
                            imp = Math.Abs(voltage / lstCurrent_B[0].dValue);
                        if (m_port == Port.portB)
                            imp = Math.Abs(voltage / lstVbattery[0].dValue);

                        // Only loaded passes count in the average; the 0 A set point has no
                        // meaningful impedance.
                        if (ppsCurrent > 0)
                            Dummy_measurement.Add(imp);

                        // Indices 3 to 10 line up with the ExcelForIRDrop columns: set voltage,
                        // set current, SENSE_IBUS_CMP, SENSE_SWITCH_CMP_CC1, port A VBUS, port B
                        // VBUS, their difference, and the impedance.
                        FinalValue[3] = pps_voltage;
                        FinalValue[4] = ppsCurrent;
                        FinalValue[5] = lstVbattery[0].dValue;
                        FinalValue[6] = lstCurrent_B[0].dValue;
                        FinalValue[7] = lstVcharge[0].dValue;
                        FinalValue[8] = lstCurrent_A[0].dValue;
                        FinalValue[9] = voltage;
                        FinalValue[10] = imp;

                        FinalValuesObjList.Add(new VoltageAndCurrentValuesDB(FinalValue));
                        ppsCurrent = ppsCurrent + 0.5;
                    }
                }

                // The mean is taken over the loaded passes that succeeded.
                m_AverageImp = Dummy_measurement.Count > 0 ? Dummy_measurement.Average() : 0;

                // After the sweep, the port's load goes to 0 A and VBUS back to 5 V before the CSV
                // is written. If anything throws, these steps, the CSV and the list clear are all
                // skipped.
                if (m_port == Port.portA)
                {
                    BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_A;
                    m_objTester.ConfigEload(3, 0, true, 0, false, 100, SelvaDex.VCONNLoading.NoLoading, true);
                }
                if (m_port == Port.portB)
                {
                    BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_B;
                    m_objTester.ConfigEload(1, 0, true, 0, false, 100, SelvaDex.VCONNLoading.NoLoading, true);
                }

                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.EliteII)
                {
                    m_objTester.SetTesterVBUSVoltageForGen2(0, 5, Devibly, 0, 0, 0, Selport);
                }
                else
                {
                    m_objTester.SetTesterVBUSVoltage(Selport, 5, Devibly);
                }

                ExcelForIRDrop(); FinalValuesObjList.Clear();
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ONLY, "EloadConfiguration : InitiateIRDrop " + ex, DebLogIdentifier.PD_Log);
            }
            objComm.Stop_Service("", false, null, false, null);
        }
        /// <summary>
        /// Runs the same sweep on VCONN. channel must be SENSOR_VCONN_CC1 or SENSOR_VCONN_CC2. If
        /// _p5a_1a is true the sweep goes to 0.5 A, otherwise to 1 A, in 0.25 A steps. Unlike the
        /// VBUS sweep, it does not start or stop the tester service.
        /// </summary>
        public void InitiateIRDropVCONN(int Selport, string ppsVoltage, bool _p5a_1a, int channel)
        {
            int repeatmeasure = 0;
            double pps_voltage = 0, ppsCurrent = 0, voltage = 0;
            double imp = 0;
            List<double> Dummy_measurement = new List<double>();

            Double.TryParse(ppsVoltage, out pps_voltage);
            m_port = (Port)Selport;
            m_Channels = (AppFrameWork.LSADC_Channel)channel;
            if (_p5a_1a)
            {
                // Steps of 0.25 A: 0.5 A gives passes at 0, 0.25 and 0.5 A, and 1 A gives 5
                // passes.
                m_MaxCurrent = 0.5;
                repeatmeasure = 2;
            }
            else
            {
                m_MaxCurrent = 1;
                repeatmeasure = 4;
            }
            try
            {
                // Prepares the chosen CC line with writes to DEST_CONFIG, plus CC2VCONNEnable for
                // CC2, before the VCONN voltage is set.
                if (m_Channels == AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC1)//CC1
                {
                    byte[] master = new byte[] { 0x1C, 0x07 };
                    m_objTester.WriteReg(PD_Controller.DEST_CONFIG, 0x00, master, master.Length, "");
                    master = new byte[] { 0xEF, 0x01 };
                    m_objTester.WriteReg(PD_Controller.DEST_CONFIG, 0x00, master, master.Length, "");
                }
                if (m_Channels == AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC2)//CC2
                {
                    m_objTester.SetControllerConfiguration(ControllerConfigEnum.CC2VCONNEnable);

                    byte[] master = new byte[] { 0xEF, 0x02 };
                    m_objTester.WriteReg(PD_Controller.DEST_CONFIG, 0x00, master, master.Length, "");
                }

                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.EliteII)
                {
                    m_objTester.SetTesterVCONNVoltageForGen2(pps_voltage, 0, 0, 0, 0, 0, 0,true);
                }
                else
                {
                    m_objTester.SetVCONN_Voltage(pps_voltage, false, 0);
                }
                for (int i = 0; i <= repeatmeasure; i++)
                {
                    // Load index 4 serves port A and index 2 serves port B. VCONN_Mode_1 goes with
                    // CC1 and VCONN_Mode_2 with CC2.
                    if (m_port == Port.portA)
                    {
                        if (m_Channels == AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC1)
                        {
                            BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_A;
                            m_objTester.ConfigEload(4, ppsCurrent, true, 0, false, 100, SelvaDex.VCONNLoading.VCONN_Mode_1, true);
                        }
                        if (m_Channels == AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC2)
                        {
                            BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_A;
                            m_objTester.ConfigEload(4, ppsCurrent, true, 0, false, 100, SelvaDex.VCONNLoading.VCONN_Mode_2, true);
                        }
                    }
                    if (m_port == Port.portB)
                    {
                        if (m_Channels == AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC1)
                        {
                            BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_B;
                            m_objTester.ConfigEload(2, ppsCurrent, true, 0, false, 100, SelvaDex.VCONNLoading.VCONN_Mode_1, true);
                        }
                        if (m_Channels == AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC2)
                        {
                            BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_B;
                            m_objTester.ConfigEload(2, ppsCurrent, true, 0, false, 100, SelvaDex.VCONNLoading.VCONN_Mode_2, true);
                        }
                    }

                    List<SelvaDex.LSADC_DataRead> lstVVCONN1A = null;
                    List<SelvaDex.LSADC_DataRead> lstVVCONN1B = null;
                    List<SelvaDex.LSADC_DataRead> lstBRIVATRACurrSensor1 = null;
                    List<SelvaDex.LSADC_DataRead> lstBRIVATRACurrSensor2 = null;
                    // Any other channel value leaves all four lists null, so the Count check below
                    // throws and the catch logs it without resetting the load or the voltage.
                    if (m_Channels == AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC2)
                    {
                        lstVVCONN1A = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSE_VCONN2A });

                        lstVVCONN1B = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSE_VCONN2B });

                        lstBRIVATRACurrSensor1 = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.CURRENT_SENSE_VCONN2B });

                        lstBRIVATRACurrSensor2 = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC2 });
                    }
                    if (m_Channels == AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC1)
                    {
                        lstVVCONN1A = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSE_VCONN1A });

                        lstVVCONN1B = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSE_VCONN1B });

                        lstBRIVATRACurrSensor1 = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.CURRENT_SENSE_VCONN1B });

                        lstBRIVATRACurrSensor2 = m_objTester.ReadLSADCregisters(new List<AppFrameWork.LSADC_Channel> { AppFrameWork.LSADC_Channel.SENSOR_VCONN_CC1 });
                    }
                    if (lstVVCONN1A.Count > 0 && lstVVCONN1B.Count > 0 && lstBRIVATRACurrSensor1.Count > 0 && lstBRIVATRACurrSensor2.Count > 0)
                    {
                        // With x as the chosen CC line, the voltage is SENSE_VCONNxA minus
                        // CURRENT_SENSE_VCONNxB, taken as an absolute value. The impedance divides
                        // it by SENSOR_VCONN_CCx for port A or by SENSE_VCONNxB for port B.
                        voltage = Math.Abs(lstVVCONN1A[0].dValue - lstBRIVATRACurrSensor1[0].dValue);
                        if (m_port == Port.portA)
                            imp = Math.Abs(voltage / lstBRIVATRACurrSensor2[0].dValue);
                        if (m_port == Port.portB)
                            imp = Math.Abs(voltage / lstVVCONN1B[0].dValue);

                        // The 0 A set point is left out of the average, as its current reading is
                        // near zero.
                        if (ppsCurrent > 0)
                            Dummy_measurement.Add(imp);

                        // Uses the same column layout as the VBUS sweep, with index 5 from
                        // SENSE_VCONNxB, 6 from SENSOR_VCONN_CCx, 7 from SENSE_VCONNxA and 8 from
                        // CURRENT_SENSE_VCONNxB.
                        FinalValue[3] = pps_voltage;
                        FinalValue[4] = ppsCurrent;
                        FinalValue[5] = lstVVCONN1B[0].dValue;
                        FinalValue[6] = lstBRIVATRACurrSensor2[0].dValue;
                        FinalValue[7] = lstVVCONN1A[0].dValue;
                        FinalValue[8] = lstBRIVATRACurrSensor1[0].dValue;
                        FinalValue[9] = voltage;
                        FinalValue[10] = imp;

                        FinalValuesObjList.Add(new VoltageAndCurrentValuesDB(FinalValue));
                        // The current is raised only on successful passes, as in the VBUS sweep,
                        // so a failed read repeats the same set point.
                        ppsCurrent = ppsCurrent + 0.25;
                    }
                }

                // The mean is taken over the loaded passes that succeeded.
                m_AverageImp = Dummy_measurement.Count > 0 ? Dummy_measurement.Average() : 0;

                // Returns the load to 0 A with no VCONN loading and sets VCONN to 0 V, then writes
                // and clears the results.
                if (m_port == Port.portA)
                {
                    BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_A;
                    m_objTester.ConfigEload(4, 0, true, 0, false, 100, SelvaDex.VCONNLoading.NoLoading, true);
                }
                if (m_port == Port.portB)
                {
                    BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_B;
                    m_objTester.ConfigEload(2, 0, true, 0, false, 100, SelvaDex.VCONNLoading.NoLoading, true);
                }
                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.EliteII)
                {
                    m_objTester.SetTesterVCONNVoltageForGen2(0, 0, 0, 0, 0, 0, 0,true);
                }
                else
                {
                    m_objTester.SetVCONN_Voltage(0, false, 0);
                }

                ExcelForIRDrop();
                FinalValuesObjList.Clear();
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ONLY, "EloadConfiguration : InitiateIRDropVCONN" + ex, DebLogIdentifier.PD_Log);
            }
        }

        /// <summary>
        /// Sets VBUS on the given port to 0 V, choosing the Gen2 call on EliteII hosts just as the
        /// sweeps do.
        /// </summary>
        public void StopVbus(int Selport)
        {
            if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.EliteII)
            {
                m_objTester.SetTesterVBUSVoltageForGen2(0, 0, 3, 0, 0, 0, Selport);
            }
            else
            {
                m_objTester.SetTesterVBUSVoltage(Selport, 0, 3);
            }
            
        }
        /// <summary>
        /// Writes the last sweep to a new CSV in a fixed folder on drive C. The file holds title
        /// and cable lines, m_AverageImp, the timestamp as the measurement date, a header, and then
        /// one row per entry from the fields filled from FinalValue indices 3 to 10. The list is
        /// left for the caller to clear, and any error is logged.
        /// </summary>
        public void ExcelForIRDrop()
        {
            string path = @"c:\" + "Contoso\\FRAM Clibrated Values\\IRDrop Vlaues\\";

            now = DateTime.Now;

            try
            {
                // Determine whether the directory exists.
                if (!Directory.Exists(path))
                {
                    // Try to create the directory.
                    DirectoryInfo di = Directory.CreateDirectory(path);
                }
                string dateTimeFormattedCsv = String.Format("_{0}_{1}_{2}_{3}_{4}_{5}",
                    now.Year, now.Month.ToString("D2"), now.Day.ToString("D2"), now.Hour.ToString("D2"), now.Minute.ToString("D2"), now.Second.ToString("D2"));

                string SerialNo = m_objTester.GetControllerSerialNo();

                string outFileName = path + @" PPS_Test_Values_" + SerialNo + "_" + dateTimeFormattedCsv + ".csv";

                // The name uses only the timestamp, so two sweeps within one second write the same
                // file and the later one replaces the earlier.
                using (System.IO.StreamWriter csvFile = new System.IO.StreamWriter( path + @"IR Drop" + dateTimeFormattedCsv + ".csv", false, System.Text.Encoding.GetEncoding("windows-1250")))
                {
                    csvFile.WriteLine("IR Drop Calibration");
                    csvFile.WriteLine("Cable Name:,Contoso Cable");
                    csvFile.WriteLine("Avg Impedence : ," + m_AverageImp.ToString());
                    csvFile.WriteLine("Last Measurement Date : ," + dateTimeFormattedCsv);
                    csvFile.WriteLine("Voltage" + "," + "Current" + "," + "Port A Current" + "," + "Port B Current" +
                        "," + " Port A Voltage" + "," + "Port B Voltage" + "," +
                        "PortA - PortB" + "," + " Imp Diff");
                    
                    foreach (VoltageAndCurrentValuesDB voltagecurrent in FinalValuesObjList)
                    {
                        csvFile.WriteLine(voltagecurrent.ir_voltageset.ToString() + "," + voltagecurrent.ir_currentset.ToString() + "," + voltagecurrent.ir_currentPA.ToString() + "," + voltagecurrent.ir_currentPB.ToString()
                        + "," + voltagecurrent.pa_voltage.ToString() + "," + voltagecurrent.pb_voltage.ToString() + "," + voltagecurrent.pa_pb_voltage.ToString() + "," + voltagecurrent.imp_diff.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ONLY, "EloadConfiguration : ExcelForIRDrop()" + ex, DebLogIdentifier.PD_Log);
            }
        }
    }

    /// <summary>
    /// Holds one sweep row, copied field by field out of an array so the shared FinalValue can be
    /// reused. Fields from indices 0 to 2 feed DumpValues and those from 3 to 10 feed
    /// ExcelForIRDrop.
    /// </summary>
    public class VoltageAndCurrentValuesDB
    {
        public double voltage = 0.0;
        public double setCurrent = 0.0;
        public double obCurrent = 0.0;

        public double ir_voltageset = 0;
        public double ir_currentset = 0;
        public double ir_currentPA = 0;
        public double ir_currentPB = 0;
        public double pa_voltage = 0;
        public double pb_voltage = 0;
        public double pa_pb_voltage = 0;
        public double imp_diff = 0;

        /// <summary>
        /// The array needs at least 11 elements, or an IndexOutOfRangeException is thrown. Extra
        /// elements are ignored, so the 20-element FinalValue fits.
        /// </summary>
        public VoltageAndCurrentValuesDB(double[] getAllValue)
        {
            voltage = getAllValue[0];
            setCurrent = getAllValue[1];
            obCurrent = getAllValue[2];
            ir_voltageset = getAllValue[3];
            ir_currentset = getAllValue[4];
            ir_currentPA = getAllValue[5];
            ir_currentPB = getAllValue[6];
            pa_voltage =getAllValue[7];
            pb_voltage =getAllValue[8];
            pa_pb_voltage =getAllValue[9];
            imp_diff =getAllValue[10];
        }
    }
}
