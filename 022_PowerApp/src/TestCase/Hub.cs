/*
 * Runs a hub test. Port 1 offers the PDOs from Source1's list, and port 2 then requests each PDO
 * the hub advertises, one at a time. For each request it sets the port 2 load current, waits for
 * VBUS to settle, samples voltage and current on both ports and appends a comparison row to the
 * hub report. Blocking waits and modal prompts run on the calling thread. UI work goes through the
 * Dispatcher, using Invoke where the next step depends on that work having finished.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace PowerApp.TestCase
{
    public class Hub
    {
        private MainWindow mParent = null;
        public Hub(MainWindow Parent)
        {
            mParent = Parent;
        }
        /// <summary>
        /// Returns early with both ports detached when no source caps arrive; otherwise Detach1 is
        /// queued after the last step.
        /// </summary>
        public void TestHub()
        {
            try
            {
                mParent.IsAttach2 = true;
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.chrt2.ClearGraph(true); });
                // Port 1 starts sourcing the listed PDOs before the operator prompt, then waits
                // 500 ms.
                NorveVo.SourceCapability spdo = mParent.SetListToPDO(mParent.Source1.lstSourcePDO);
                mParent.Source1.PortAsSource(spdo);
                mParent.ShowStatus(NorveVo.BrivatraConstants.PORT1, "Run Step 1/1, Port 1 as Source...");
                System.Threading.Thread.Sleep(500);
                MessageBox.Show("1. Connect port 1 to Hub PD sink port \n2. Connect port 2 to Hub PD source port \n3. Add devices pulling current from the Hub's type-A ports \n4. Click [Ok] button to start"
                     , "Hub Test", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                // Invoke rather than BeginInvoke, so the caps request has been issued before
                // polling starts.
                mParent.Dispatcher.Invoke(new Action(() =>
                {
                    mParent.Sink2.GetDutPDO(NorveVo.BrivatraConstants.PORT2);
                }));
                // Polls once a second for request entries. iTimeOut first exceeds 5000 on the
                // sixth pass, at 6000, so polling lasts at most about six seconds, followed by a
                // fixed three-second pause.
                bool bTimeOut = false;
                int iTimeOut = 0;
                while (mParent.Sink2.lstRequestPDO.Items.Count == 0 && !bTimeOut)
                {
                    System.Threading.Thread.Sleep(1000);
                    iTimeOut = iTimeOut + 1000;
                    if (iTimeOut > 5000)
                    {
                        bTimeOut = true;
                    }
                }
                System.Threading.Thread.Sleep(3000);
                // Checked again after the pause, because entries can still arrive during it.
                if (mParent.Sink2.lstRequestPDO.Items.Count == 0)
                {

                    MessageBox.Show("Can't Get PD source caps", "Unable To Get PD Source Caps", MessageBoxButton.OK, MessageBoxImage.Error);
                    
                    mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Detach1(true, "", -1); });
                    mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Detach2(true, "", -1); });
                    return;
                }
                else
                {
                    // pdo[3] and pdo[4] from each request row go to PortAsSink with a one-based
                    // index, and pdo[4] also becomes the load current.
                    for (int i = 0; i < mParent.Sink2.lstRequestPDO.Items.Count; i++)
                    {
                        string[] pdo = mParent.GetListValueRequest(mParent.Sink2.lstRequestPDO, i);
                        double cur = Convert.ToDouble(pdo[4]);
                        mParent.ShowStatus(NorveVo.BrivatraConstants.PORT2, "Run Step " + (i + 1).ToString() + "/" + mParent.Sink2.lstRequestPDO.Items.Count + ", Request  " + (mParent.Sink2.lstRequestPDO.Items.GetItemAt(i) as listBoxItem).Description.ToString() + "...");
                        mParent.Dispatcher.Invoke(new Action(() =>
                        {
                            mParent.Sink2.PortAsSink(pdo[3], cur, i + 1,false, ManualSink.SinkRunType.Standard);
                        }));
                        // Setting 0 first makes the second assignment a real change even when cur
                        // equals the previous value, so the slider's value-change handling still
                        // runs.
                        mParent.Dispatcher.BeginInvoke((ThreadStart)delegate
                        {
                            mParent.sldSetVbusCurrent2.Value = 0;
                            mParent.sldSetVbusCurrent2.Value = cur;
                        });

                        System.Threading.Thread.Sleep(3000);
                        double vol1 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_VOLTAGE_PORT1);
                        double vol2 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_VOLTAGE_PORT2);
                        double cur1 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_CURRENT_PORT1);
                        double cur2 = mParent.C2.GetPresentMeasurementValue(NorveVo.BrivatraConstants.VBUS_CURRENT_PORT2);
                        // Row i of Source1's list is paired with request row i. Ratios follow the
                        // cable test: for example, 4.9 V on port 2 over 5.0 V on port 1 gives 98%.
                        mParent.Report1.HubData.Add(new rptHubData() { Port1_PDO = (mParent.Source1.lstSourcePDO.Items.GetItemAt(i) as listBoxItem).Description.ToString(), Port2_PDO = (mParent.Sink2.lstRequestPDO.Items.GetItemAt(i) as listBoxItem).Description.ToString(), Port1_Voltage = vol1.ToString("0.##"), Port2_Voltage = vol2.ToString("0.##"), Percentage_Vol = (vol2 / vol1).ToString("0.#%"), Port1_Current = cur1.ToString("0.##"), Port2_Current = cur2.ToString("0.##"), Percentage_Cur = (cur2 / cur1).ToString("0.#%") });
                        // After each sample the load is removed and port 2 detached, with one
                        // second before the next request.
                        mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.sldSetVbusCurrent2.Value = 0; });
                        mParent.C2.Detach(NorveVo.BrivatraConstants.PORT2);
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Detach1(true, "", -1); });
            }
            catch (ThreadAbortException)
            {
                // Stop Port 1 aborts this thread.
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Detach1(true, "", -1); });
            }
            catch (Exception ex)
            {
                // Other errors are shown to the operator and both ports are detached, whereas the
                // abort path detaches only port 1.
                MessageBox.Show(ex.Message, "Hub Test", MessageBoxButton.OK, MessageBoxImage.Error);
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Detach1(true, "", -1); });
                mParent.Dispatcher.BeginInvoke((ThreadStart)delegate { mParent.Detach2(true, "", -1); });
            }
        }
    }
}
