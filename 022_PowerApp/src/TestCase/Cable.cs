/*
 * Runs a cable measurement on two ports. Port 1 is set as sink and port 2 as source, and the
 * cable's vendor-defined-message capability is read from port 1. Each source PDO row is then
 * applied in turn while VBUS voltage and current on both ports are sampled into the report.
 * TestCable is the interactive form: it prompts the operator and always cleans up in a finally
 * block. TestCableSequencer runs the same steps without a prompt and returns true or false. Both
 * block the calling thread with sleeps and queue every control change through the parent window's
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

using AppFrameWork;
namespace PowerApp.TestCase
{
    public class Cable
    {
        /// <summary>
        /// Window whose ports, controls and report this class reads and writes; set once in the
        /// constructor.
        /// </summary>
        private MainWindow mParent = null;
        /// <summary>
        /// Field names mapped to the values reported when the cable capability has no PDO entries.
        /// Every value is empty except VBUS_Current_Handling_Capability, which is 3A, so the
        /// fallback keeps the current at 3A.
        /// </summary>
        private Dictionary<string, string> DefaultVDMResult = new Dictionary<string, string>();
        public Cable(MainWindow Parent)
        {
            mParent = Parent;
            // Dictionary.Add throws on a duplicate key, so the table can be filled only once per
            // instance.
            PopulateDefaultVDMResult();
        }

        /// <summary>
        /// Each key must be unique, because a repeated name makes Add throw ArgumentException and
        /// the constructor fail.
        /// </summary>
        private void PopulateDefaultVDMResult()
        {
            DefaultVDMResult.Add("Vendor_ID", "");
            DefaultVDMResult.Add("VDM_Type", "");
            DefaultVDMResult.Add("VDM_Version", "");
            DefaultVDMResult.Add("Reserved[12:11]", "");
            DefaultVDMResult.Add("Object_Position", "");
            DefaultVDMResult.Add("Command_Type", "");
            DefaultVDMResult.Add("Reserved[5]", "");
            DefaultVDMResult.Add("Command", "");
            DefaultVDMResult.Add("USB_Vendor_ID", "");
            DefaultVDMResult.Add("Reserved", "");
            DefaultVDMResult.Add("ModalOperation_supported", "");
            DefaultVDMResult.Add("Product_Type_UFP_Cable", "");
            DefaultVDMResult.Add("Data_Capable_as_USB_Device", "");
            DefaultVDMResult.Add("Data_Capable_as_USB_Host", "");
            DefaultVDMResult.Add("XID", "");
            DefaultVDMResult.Add("Reserved[31:0]", "");
            DefaultVDMResult.Add("bcdDevice", "");
            DefaultVDMResult.Add("USB_Product_ID", "");
            DefaultVDMResult.Add("USB_Superspeed_Signalling_Support", "");
            DefaultVDMResult.Add("SOP_PP_Controller_present", "");
            DefaultVDMResult.Add("VBUS_through_cable", "");
            DefaultVDMResult.Add("VBUS_Current_Handling_Capability", "3A");
            DefaultVDMResult.Add("SSRX2_Directionality_Support", "");
            DefaultVDMResult.Add("SSRX1_Directionality_Support", "");
            DefaultVDMResult.Add("SSTX2_Directionality_Support", "");
            DefaultVDMResult.Add("SSTX1_Directionality_Support", "");
            DefaultVDMResult.Add("Cable_Termination_Type", "");
            DefaultVDMResult.Add("Cable_Latency", "");
            DefaultVDMResult.Add("TypeC_Plug_To_PlugOrReceptacle", "");
            DefaultVDMResult.Add("TypeC_Plug_To_TypeA_B_C_Captive", "");
            DefaultVDMResult.Add("Reserved[23:20]", "");
            DefaultVDMResult.Add("FW_Version", "");
            DefaultVDMResult.Add("HW_Version", "");
        }
        /// <summary>
        /// Blocks for a modal prompt plus several seconds per PDO, so calling it on the UI thread
        /// would freeze the window until it ends. Control updates are queued with BeginInvoke and
        /// run later, in the order queued.
        /// </summary>
        public void TestCable()
        {

            try
            {
    
                // Resets the current column of every source PDO row to 3A, the same default that
                // cur starts with below.
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    for (int i = 0; i < mParent.Source1.lstSourcePDO.Items.Count; i++)
                    {
                        mParent.Source1.SetListValue(mParent.Source1.lstSourcePDO, 0, i, 3, "3A", "");
                    }
                });


                // Port 1 is detached and port 2's request list and chart are cleared before the
                // modes are set, so results from an earlier run do not mix with this one.
                mParent.C2.Detach(NorveVo.BrivatraConstants.PORT1);
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Sink2.lstRequestPDO.Items.Clear(); });
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.chrt2.ClearGraph(true); });



                mParent.IsAttach2 = true;
                // Modal, so the test does not continue until the operator confirms the cable is
                // connected.
                MessageBox.Show("Connect Type-C with E-Marker Cable to Port 1 and Port2 \nClick [Ok] Button to Start"
                    , "Cable Test", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                mParent.C2.SetControllerMode(NorveVo.BrivatraConstants.SINK_OPERATION, NorveVo.BrivatraConstants.PORT1);
                mParent.C2.SetControllerMode(NorveVo.BrivatraConstants.SOURCE_OPERATION, NorveVo.BrivatraConstants.PORT2);
                // Gives the ports 500 ms after the mode change before the cable capability is
                // queried.
                System.Threading.Thread.Sleep(500);



                // vdmCap.PDO is a sequence of key/value collections; only its count and entries
                // are used below.
                NorveVo.VendorDefinedMessage vdmCap = mParent.C2.GetCableCapability(NorveVo.BrivatraConstants.PORT1);
                // Waits a further second before reading port 1's message log, so messages from the
                // query have time to be logged.
                System.Threading.Thread.Sleep(1000);
                List<SelvaDex.PDMessage> lstMsg1 = new List<SelvaDex.PDMessage>();

                lstMsg1 = mParent.C2.GetMessages(NorveVo.BrivatraConstants.PORT1, true);

                // The list is copied to an array for indexed access. Each pass copies its element
                // into its own local, so every queued delegate shows its own message rather than
                // whichever one the loop reached last.
                SelvaDex.PDMessage[] arrMsg1 = lstMsg1.ToArray();
                for (int i = 0; i < arrMsg1.Length; i++)
                {
                    SelvaDex.PDMessage pdMsg = arrMsg1[i];
                    mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                    {
                        mParent.lstFullMessage1.Items.Add(pdMsg.msgPwrRole.DeclaredName() + ",\t" + pdMsg.msgType.DeclaredName() + ", " + pdMsg.MsgDesc);
                        mParent.ShowKeyMessage1(pdMsg);
                    });
                }
                // Current written back into the source PDOs. It is replaced by each
                // VBUS_Current_Handling_Capability value found, so if several entries carry that
                // key the last one wins.
                string cur = "3A";

                mParent.C2.ClearDutInfo(NorveVo.BrivatraConstants.PORT1);
                // Every key/value pair of every capability entry becomes a checked, collapsed row
                // in Sink2's request list and a row in the VDM report. The report is appended
                // directly on this thread, while the list is updated later through the Dispatcher.
                if (vdmCap.PDO.Count > 0)
                {
                    for (int i = 0; i < vdmCap.PDO.Count; i++)
                    {
                        foreach (KeyValuePair<string, string> entry in vdmCap.PDO[i])
                        {
                            if (entry.Key == "VBUS_Current_Handling_Capability")
                            {
                                cur = entry.Value;
                            }
                            mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                            {
                                mParent.Sink2.lstRequestPDO.Items.Add(new listBoxItem()
                                    {
                                        Description = entry.Key + "\t" + entry.Value,
                                        isChecked = true,
                                        isVisible = Visibility.Collapsed
                                    });
                            });
                            mParent.Report1.VDM.Add(new rptVDM { Key = entry.Key, Value = entry.Value });
                        }
                    }
                }
                else
                {
                    // Same handling for the fallback table, which leaves cur at 3A.
                    foreach (KeyValuePair<string, string> entry in DefaultVDMResult)
                    {
                        if (entry.Key == "VBUS_Current_Handling_Capability")
                        {
                            cur = entry.Value;
                        }
                        mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                        {
                            mParent.Sink2.lstRequestPDO.Items.Add(new listBoxItem()
                            {
                                Description = entry.Key + "\t" + entry.Value,
                                isChecked = true,
                                isVisible = Visibility.Collapsed
                            });
                        });
                        mParent.Report1.VDM.Add(new rptVDM { Key = entry.Key, Value = entry.Value });
                    }
                }

                // Writes the chosen current into every source PDO row, either the cable's reported
                // value or 3A, before the measurement loop reads those rows.
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    for (int i = 0; i < mParent.Source1.lstSourcePDO.Items.Count; i++)
                    {
                        mParent.Source1.SetListValue(mParent.Source1.lstSourcePDO, 0, i, 3, cur, "");
                    }
                });

                // One step per source PDO row: pdo[2] drives the port 1 voltage slider and pdo[4]
                // the port 2 current slider. A three-second wait follows so VBUS can settle before
                // both ports are sampled.
                for (int i = 0; i < mParent.Source1.lstSourcePDO.Items.Count; i++)
                {
                    string[] pdo = mParent.GetListValueSource(mParent.Source1.lstSourcePDO, i);
                    mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                    {
                        mParent.sldSetVbusVoltage1.Value = Convert.ToDouble(pdo[2]);
                        mParent.ShowStatus(NorveVo.BrivatraConstants.PORT1, "Run Step " + (i + 1).ToString() + "/4, Set VBUS Voltage as " + pdo[2] + "V");
                        mParent.sldSetVbusCurrent2.Value = Convert.ToDouble(pdo[4]);
                        mParent.ShowStatus(NorveVo.BrivatraConstants.PORT2, "Run Step " + (i + 1).ToString() + "/4, Set VBUS Current as " + cur);
                    });
                    System.Threading.Thread.Sleep(3000);
                    double vol1 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_VOLTAGE_PORT1);
                    double vol2 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_VOLTAGE_PORT2);
                    double cur1 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_CURRENT_PORT1);
                    double cur2 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_CURRENT_PORT2);
                    // Example: with vol1 20.0, vol2 19.8, cur1 2.0 and cur2 1.98, Percentage_Vol
                    // is 19.8/20.0 = 0.99, shown as 99%. Percentage_Cur is 1.98/2.0, also 99%.
                    // IR_Drop_mohm is (20.0 - 19.8) / 2.0 * 1000 = 100, the voltage lost per amp
                    // of port 1 current, in milliohms.
                    mParent.Report1.CableData.Add(new rptCableData()
                    {
                        PDO = (mParent.Source1.lstSourcePDO.Items.GetItemAt(i) as listBoxItem).Description.ToString(),
                        Port1_Voltage = vol1.ToString("0.##"),
                        Port2_Voltage = vol2.ToString("0.##"),
                        Percentage_Vol = (vol2 / vol1).ToString("0.#%"),
                        Port1_Current = cur1.ToString("0.##"),
                        Port_Current = cur2.ToString("0.##"),
                        Percentage_Cur = (cur2 / cur1).ToString("0.#%"),
                        IR_Drop_mohm = ((vol1 - vol2) / cur1 * 1000).ToString("0")
                    });
                }
                lstMsg1.Clear();

                // Detach1 is queued here only on the normal path; the hardware detach and message
                // clear follow in finally.
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Detach1(true, "", -1); });


            }
            catch (Exception ex)
            {
                // An aborted thread skips the queued Detach1, while any other exception still
                // schedules it. The finally block detaches port 1 in every case.
                if (ex.Message != "Thread was being aborted.")
                {
                    mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Detach1(true, "", -1); });
                }
            }
            finally
            {
                // Runs on success, failure and abort alike, leaving port 1 detached with its
                // message log cleared.
                mParent.C2.Detach(NorveVo.BrivatraConstants.PORT1);
                mParent.C2.ClearPDMessages(NorveVo.BrivatraConstants.PORT1, 0);
            }
        }

        /// <summary>
        /// Same steps as TestCable with no operator prompt and no extra wait after the capability
        /// query, and it does not queue Detach1. Returns true when every PDO step completes and
        /// false when an exception is caught.
        /// </summary>
        public bool TestCableSequencer()
        {
            try
            {
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    for (int i = 0; i < mParent.Source1.lstSourcePDO.Items.Count; i++)
                    {
                        mParent.Source1.SetListValue(mParent.Source1.lstSourcePDO, 0, i, 3, "3A", "");
                    }
                });


                mParent.C2.Detach(NorveVo.BrivatraConstants.PORT1);
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Sink2.lstRequestPDO.Items.Clear(); });
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.chrt2.ClearGraph(true); });


                mParent.IsAttach2 = true;

                mParent.C2.SetControllerMode(NorveVo.BrivatraConstants.SINK_OPERATION, NorveVo.BrivatraConstants.PORT1);
                mParent.C2.SetControllerMode(NorveVo.BrivatraConstants.SOURCE_OPERATION, NorveVo.BrivatraConstants.PORT2);
                System.Threading.Thread.Sleep(500);



                // Messages are read right after the query, without the one-second wait that
                // TestCable adds.
                NorveVo.VendorDefinedMessage vdmCap = mParent.C2.GetCableCapability(NorveVo.BrivatraConstants.PORT1);
                List<SelvaDex.PDMessage> lstMsg1 = new List<SelvaDex.PDMessage>();

                lstMsg1 = mParent.C2.GetMessages(NorveVo.BrivatraConstants.PORT1, true);

                SelvaDex.PDMessage[] arrMsg1 = lstMsg1.ToArray();
                for (int i = 0; i < arrMsg1.Length; i++)
                {
                    SelvaDex.PDMessage pdMsg = arrMsg1[i];
                    mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                    {
                        mParent.lstFullMessage1.Items.Add(pdMsg.msgPwrRole.DeclaredName() + ",\t" + pdMsg.msgType.DeclaredName() + ", " + pdMsg.MsgDesc);
                        mParent.ShowKeyMessage1(pdMsg);
                    });
                }
                string cur = "3A";

                mParent.C2.ClearDutInfo(NorveVo.BrivatraConstants.PORT1);
                if (vdmCap.PDO.Count > 0)
                {
                    for (int i = 0; i < vdmCap.PDO.Count; i++)
                    {
                        foreach (KeyValuePair<string, string> entry in vdmCap.PDO[i])
                        {
                            if (entry.Key == "VBUS_Current_Handling_Capability")
                            {
                                cur = entry.Value;
                            }
                            mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                            {
                                mParent.Sink2.lstRequestPDO.Items.Add(new listBoxItem()
                                {
                                    Description = entry.Key + "\t" + entry.Value,
                                    isChecked = true,
                                    isVisible = Visibility.Collapsed
                                });
                            });
                            mParent.Report1.VDM.Add(new rptVDM { Key = entry.Key, Value = entry.Value });
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<string, string> entry in DefaultVDMResult)
                    {
                        if (entry.Key == "VBUS_Current_Handling_Capability")
                        {
                            cur = entry.Value;
                        }
                        mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                        {
                            mParent.Sink2.lstRequestPDO.Items.Add(new listBoxItem()
                            {
                                Description = entry.Key + "\t" + entry.Value,
                                isChecked = true,
                                isVisible = Visibility.Collapsed
                            });
                        });
                        mParent.Report1.VDM.Add(new rptVDM { Key = entry.Key, Value = entry.Value });
                    }
                }

                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    for (int i = 0; i < mParent.Source1.lstSourcePDO.Items.Count; i++)
                    {
                        mParent.Source1.SetListValue(mParent.Source1.lstSourcePDO, 0, i, 3, cur, "");
                    }
                });

                for (int i = 0; i < mParent.Source1.lstSourcePDO.Items.Count; i++)
                {
                    string[] pdo = mParent.GetListValueSource(mParent.Source1.lstSourcePDO, i);
                    mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                    {
                        mParent.sldSetVbusVoltage1.Value = Convert.ToDouble(pdo[2]);
                        mParent.ShowStatus(NorveVo.BrivatraConstants.PORT1, "Run Step " + (i + 1).ToString() + "/4, Set VBUS Voltage as " + pdo[2] + "V");
                        mParent.sldSetVbusCurrent2.Value = Convert.ToDouble(pdo[4]);
                        mParent.ShowStatus(NorveVo.BrivatraConstants.PORT2, "Run Step " + (i + 1).ToString() + "/4, Set VBUS Current as " + cur);
                    });
                    System.Threading.Thread.Sleep(3000);
                    double vol1 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_VOLTAGE_PORT1);
                    double vol2 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_VOLTAGE_PORT2);
                    double cur1 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_CURRENT_PORT1);
                    double cur2 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_CURRENT_PORT2);
                    mParent.Report1.CableData.Add(new rptCableData()
                    {
                        PDO = (mParent.Source1.lstSourcePDO.Items.GetItemAt(i) as listBoxItem).Description.ToString(),
                        Port1_Voltage = vol1.ToString("0.##"),
                        Port2_Voltage = vol2.ToString("0.##"),
                        Percentage_Vol = (vol2 / vol1).ToString("0.#%"),
                        Port1_Current = cur1.ToString("0.##"),
                        Port_Current = cur2.ToString("0.##"),
                        Percentage_Cur = (cur2 / cur1).ToString("0.#%"),
                        IR_Drop_mohm = ((vol1 - vol2) / cur1 * 1000).ToString("0")
                    });
                }
                // Cleanup is repeated in the catch rather than in a finally block, so both paths
                // leave port 1 detached and its messages cleared.
                mParent.C2.Detach(NorveVo.BrivatraConstants.PORT1);
                mParent.C2.ClearPDMessages(NorveVo.BrivatraConstants.PORT1, 0);
                lstMsg1.Clear();

                return true;
            }
            catch (Exception)
            {
                // If these same calls throw again here, that exception propagates out of the
                // method instead of returning false.
                mParent.C2.Detach(NorveVo.BrivatraConstants.PORT1);
                mParent.C2.ClearPDMessages(NorveVo.BrivatraConstants.PORT1, 0);
                return false;
            }
        }
    }
}
