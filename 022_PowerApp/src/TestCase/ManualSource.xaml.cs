/*
 * A WPF control that keeps a list of USB PD source PDOs as text entries shaped "PDO#n Type: value
 * current", lets the user edit the selected entry with sliders and a PPS checkbox, loads and saves
 * the list as text files under the DUT folder, and sends capabilities to the controller through
 * PortAsSource. Each entry's Description string is the only place the PDO values are stored. The
 * handlers split it on spaces and rebuild it, so they all depend on its four-token layout.
 * PortAsSource sets the port mode, stores the capabilities, triggers sending them and then
 * attaches, with a blocking pause between steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelvaDex;
using System.IO;
using System.Collections.Generic;

namespace PowerApp.TestCase
{
    public partial class ManualSource : UserControl
    {
        /// <summary>
        /// Owning window; supplies the C2 controller and the bC2EPRMode flag that chooses between
        /// the EPR and standard paths here.
        /// </summary>
        MainWindow mParent = null;
        /// <summary>
        /// Port given to the constructor; PortAsSource copies it before possibly switching to
        /// PORTB.
        /// </summary>
        ControllerPort mPort = ControllerPort.PORTA;

        public ManualSource(ControllerPort Port, MainWindow Parent)
        {
            InitializeComponent();
            mPort = Port;
            mParent = Parent;
        }

        public void PortAsSource(NorveVo.SourceCapability srcCap)
        {
            try
            {
                ControllerPort port = mPort;
                // The queued delegate switches the captured port to PORTB when this control
                // instance is named Source2.
                Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    if (this.Name.Equals("Source2"))
                        port = ControllerPort.PORTB;
                }));

                mParent.C2.SetControllerMode(ControllerMode.PORT_AS_SOURCE, port);
                // Blocks the calling thread for 100 ms after the mode change, before any
                // capability command is issued.
                System.Threading.Thread.Sleep(100);
                // In EPR mode the capabilities go through the EPR configuration call; otherwise
                // through the standard source-capability call.
                if (mParent.bC2EPRMode)
                {
                    mParent.C2.SetTesterUnChkExdMsgSupport(0, false, true);

                    srcCap.UpdateHeader(2, 2, 1);
                    //EPR_Capabilities
                    mParent.C2.Set_EPR_SourceCap_Configuration(srcCap, port);
                }
                else
                {
                    //Send Source_Capabilities.
                    mParent.C2.SetSourceCapability(srcCap, port);
                }

                // Capabilities are stored first, then a send is triggered, then the port attaches;
                // each step is followed by a fixed pause.
                System.Threading.Thread.Sleep(500);
                if (mParent.bC2EPRMode)
                {
                    mParent.C2.SetEPRActionConfiguration(BeltaRex.EPRConfig.SEND_SRC_CAP_AND_EXIT_EPR, port);
                }
                else
                {
                    mParent.C2.SendControlMessage(MsgType.SEND_SRC_CAP, port);
                }
                System.Threading.Thread.Sleep(1000);
                mParent.C2.Attach(port);
                System.Threading.Thread.Sleep(500);
            }
            catch (Exception ex)
            {
                // Failures are logged and shown to the user rather than rethrown, so callers get
                // no error signal.
                Logger.WriteLog("PortAsSource.xaml.cs", "PortAsSource(SourceCapability srcCap)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Running Port As Source", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btnAddSourcePDO_Click(object sender, RoutedEventArgs e)
        {
            // Standard mode allows at most 7 entries and offers the PPS form; EPR mode allows 13
            // and only builds Fixed entries.
            if (!mParent.bC2EPRMode)
            {
                if (lstSourcePDO.Items.Count == 7)
                {
                    MessageBox.Show("USB PD supports up to 7 PDOs", "PDOs At Maximum Capacity", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // The number is Count+1 before the add, so with two entries, sliders at 5 and 3
                // give "PDO#3 Fixed: 5V 3A"; with PPS checked at 3.3 and 11 it gives "PDO#3 PPS:
                // (3.3~11)V 3A".
                lstSourcePDO.Items.Add(new listBoxItem()
                {
                    Description = "PDO#" + (lstSourcePDO.Items.Count + 1).ToString() +
                    ((chkPPS.IsChecked == true) ?
                    " PPS: (" + sldSourcePDO1.Value.ToString("0.#") + "~" + sldSourcePDO2.Value.ToString("0.#") + ")" :
                    " Fixed: " + sldSourcePDO1.Value.ToString("0.#"))
                    + "V " + sldSourceCurrent.Value.ToString("0.#") + "A",
                    isChecked = true,
                    isVisible = Visibility.Hidden,
                });
            }
            else
            {
                if (lstSourcePDO.Items.Count == 13)
                {
                    MessageBox.Show("USB PD EPR supports up to 13 PDOs", "PDOs At Maximum Capacity", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                lstSourcePDO.Items.Add(new listBoxItem()
                {
                    Description = "PDO#" + (lstSourcePDO.Items.Count + 1).ToString() + " Fixed: " + sldSourcePDO1.Value.ToString("0.#")
                    + "V " + sldSourceCurrent.Value.ToString("0.#") + "A",
                    isChecked = true,
                    isVisible = Visibility.Hidden,
                });
            }
        }

        private void btnDelSourcePDO_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is selected when idx is -1, so there is nothing to delete.
            int idx = lstSourcePDO.SelectedIndex;
            if (idx < 0) return;

            lstSourcePDO.Items.RemoveAt(idx);
            // Entries after the removed one are renumbered by rebuilding them from tokens 1–3;
            // deleting PDO#2 of three turns the old PDO#3 into PDO#2. The rebuilt entries have
            // isChecked reset to true.
            for (int i = idx; i < lstSourcePDO.Items.Count; i++)
            {
                string[] strTmp = ((listBoxItem)lstSourcePDO.Items.GetItemAt(i)).Description.ToString().Split(' ');
                lstSourcePDO.Items[i] = new listBoxItem()
                {
                    Description = "PDO#" + (i + 1).ToString() + " " + strTmp[1] + " " + strTmp[2] + " " + strTmp[3],
                    isChecked = true,
                    isVisible = Visibility.Hidden,
                };
            }
            // Keeps the selection at the same position if an entry still exists there, i.e. on the
            // entry that moved up.
            if (idx <= lstSourcePDO.Items.Count - 1)
                lstSourcePDO.SelectedIndex = idx;
        }

        private void btnLoadPDO_Click(object sender, RoutedEventArgs e)
        {
            LoadPDO(lstSourcePDO, "");
        }

        public void LoadPDO(ListBox lst, string strFileName)
        {
            try
            {
                // An empty name means ask the user; cancelling the dialog returns before the list
                // is cleared.
                if (strFileName == "")
                {
                    System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                    dlg.Title = "Select DUT file";
                    dlg.InitialDirectory = System.Windows.Forms.Application.StartupPath + @"\DUT\";
                    dlg.Filter = "Text files|*.txt";
                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                    strFileName = dlg.FileName;
                }
                // The list is replaced, and each file line becomes one entry verbatim with no
                // format check. The other handlers later split these lines, so the lines must
                // follow the four-token layout.
                lst.Items.Clear();
                StreamReader f = new StreamReader(strFileName);
                string line;
                while ((line = f.ReadLine()) != null)
                {
                    lst.Items.Add(new listBoxItem() { Description = line, isChecked = true, isVisible = Visibility.Hidden });
                }
                f.Close();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("PortAsSource", "LoadPDO(ListBox lst, string strFileName)", ex.Message);
            }
        }

        public void LoadPDO(ListBox lst, List<EmulatorModules.HTML_TableValues> AcceptedPDOs)
        {
            try
            {
                // Entries are appended to whatever the list already holds. PDONumber advances for
                // every element, so an element that is neither fixed nor augmented leaves a gap in
                // the numbering.
                int PDONumber = 1;
                if (AcceptedPDOs.Count != 0)
                {
                    foreach (EmulatorModules.HTML_TableValues pdo in AcceptedPDOs)
                    {
                        if (pdo.PowerSupplyType == PowerSupplyType.FIXED_SUPPLY)
                        {
                            lst.Items.Add(new listBoxItem() { Description = "PDO#" + PDONumber.ToString() + " Fixed: " + pdo.Voltage.ToString() + "V " + pdo.Current.ToString() + "A", isChecked = true, isVisible = Visibility.Hidden });
                        }

                        if (pdo.PowerSupplyType == PowerSupplyType.AUGMENTED_PDO)
                        {
                            lst.Items.Add(new listBoxItem() { Description = "PDO#" + PDONumber.ToString() + " PPS: (" + pdo.MinVoltage.ToString() + "~" + pdo.MaxVoltage.ToString() + ")V " + pdo.Current.ToString() + "A", isChecked = true, isVisible = Visibility.Hidden });
                        }

                        PDONumber++;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("PortAsSource", "LoadPDO(ListBox lst, SourceCapability srcCaps)", ex.Message);
            }
        }

        private void btnSavePDOs_Click(object sender, RoutedEventArgs e)
        {
            SavePDO(lstSourcePDO, "");
        }

        private void btnClearAllPDO_Click(object sender, RoutedEventArgs e)
        {
            lstSourcePDO.Items.Clear();
        }

        public void SavePDO(ListBox lst, string strFileName)
        {
            try
            {
                // The file name is relative to the DUT folder, and ".txt" is appended. An existing
                // file of that name is overwritten.
                string strBasicPath = System.Windows.Forms.Application.StartupPath + @"\DUT\";
                if (strFileName == "")
                    strFileName = Microsoft.VisualBasic.Interaction.InputBox("Please Input file name (brand+model name)\nThe file will be saved to the " + System.Windows.Forms.Application.StartupPath + @"\DUT\ directory.", "Save", "");
                // An empty name from the input box (including a cancelled box) ends the save with
                // nothing written.
                if (strFileName == "")
                    return;

                if (!Directory.Exists(strBasicPath))
                {
                    Directory.CreateDirectory(strBasicPath);
                }

                StreamWriter f = new StreamWriter(strBasicPath + strFileName + ".txt");
                foreach (var item in lst.Items)
                {
                    // Entries that are not listBoxItem are written using their ToString text.
                    if (item.GetType() == typeof(listBoxItem))
                    {
                        string str = (item as listBoxItem).Description;
                        f.WriteLine(str);
                    }
                    else
                    {
                        f.WriteLine(item);
                    }
                }
                f.Close();
                // The _tmp1 and _tmp2 names are the files AutoLoadPDO reads back, so saving to
                // them shows no confirmation.
                if (!strFileName.Equals("_tmp1") && !strFileName.Equals("_tmp2"))
                    MessageBox.Show("The PDO save process is completed.", "Save Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception) { }
        }

        private void chkPPS_Checked(object sender, RoutedEventArgs e)
        {
            lblPPS.Visibility = Visibility.Visible;
            txtSourcePDO2.Visibility = Visibility.Visible;
            sldSourcePDO1.Visibility = Visibility.Hidden;

            // NotUpdated = 1 keeps the first entry from being changed. Token 1 becomes "PPS:" and
            // token 2 the voltage range.
            SetListValue(lstSourcePDO, 1, lstSourcePDO.SelectedIndex, 1, "PPS:", "(" + sldSourcePDO1.Value.ToString("0.#") + "~" + sldSourcePDO2.Value.ToString("0.#") + ")V");
        }

        private void chkPPS_UnChecked(object sender, RoutedEventArgs e)
        {
            lblPPS.Visibility = Visibility.Hidden;
            txtSourcePDO2.Visibility = Visibility.Hidden;
            sldSourcePDO1.Visibility = Visibility.Visible;
            SetListValue(lstSourcePDO, 1, lstSourcePDO.SelectedIndex, 1, "Fixed:", sldSourcePDO1.Value.ToString("0.#") + "V");
        }

        private void sldSourcePDO_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only token 2, the voltage, is replaced; the type token is left as it is.
            if (chkPPS.IsChecked == true)
                SetListValue(lstSourcePDO, 1, lstSourcePDO.SelectedIndex, 2, "(" + sldSourcePDO1.Value.ToString("0.#") + "~" + sldSourcePDO2.Value.ToString("0.#") + ")V", "");
            else
                SetListValue(lstSourcePDO, 1, lstSourcePDO.SelectedIndex, 2, sldSourcePDO1.Value.ToString("0.#") + "V", "");
        }

        private void sldSourceCurrent_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // NotUpdated = 0, so the first entry's current can be edited even though its type and
            // voltage cannot. Current uses two decimals, voltage one.
            SetListValue(lstSourcePDO, 0, lstSourcePDO.SelectedIndex, 3, sldSourceCurrent.Value.ToString("0.##") + "A", "");
        }

        private void lstSourcePDO_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int idx = lstSourcePDO.SelectedIndex;
            if (idx < 0) return;

            // The selected entry is parsed back into the controls; "PDO#1 PPS: (3.3~11)V 3A" sets
            // PPS on, 3.3, 11 and 3. Setting these controls raises their change handlers.
            // SetListValue's early return on an unchanged token stops them from rewriting the
            // entry.
            string[] strTmp = ((listBoxItem)lstSourcePDO.Items.GetItemAt(idx)).Description.ToString().Split(' ');
            if (strTmp[1].Equals("PPS:"))
            {
                chkPPS.IsChecked = true;
                string[] strPPSTmp = strTmp[2].Split('~');
                // Strips "(" from the lower bound and ")V" from the upper bound before conversion.
                sldSourcePDO1.Value = Convert.ToDouble(strPPSTmp[0].Replace("(", ""));
                sldSourcePDO2.Value = Convert.ToDouble(strPPSTmp[1].Replace(")V", ""));
            }
            else
            {
                chkPPS.IsChecked = false;
                sldSourcePDO1.Value = Convert.ToDouble(strTmp[2].Replace("V", ""));
            }
            sldSourceCurrent.Value = Convert.ToDouble(strTmp[3].Replace("A", ""));
        }

        public void AutoLoadPDO(string port)
        {
            // Loads _tmp1 or _tmp2 for the given port when present; otherwise starts with a
            // default 5V 3A entry.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\DUT\" + @"_tmp" + port + ".txt"))
                LoadPDO(lstSourcePDO, System.Windows.Forms.Application.StartupPath + @"\DUT\" + @"_tmp" + port + ".txt");
            else
                lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#1 Fixed: 5V 3A", isChecked = true, isVisible = Visibility.Hidden });

            // A file that exists but holds no lines also falls back to the default entry.
            if (lstSourcePDO.Items.Count == 0)
            {
                lstSourcePDO.Items.Add(new listBoxItem() { Description = "PDO#1 Fixed: 5V 3A", isChecked = true, isVisible = Visibility.Hidden });
            }
        }

        /// <summary>
        /// Replaces token ListColumn of the entry at ListIndex with NewValue1, and the following
        /// token with NewValue2 when that is not empty. Indexes below NotUpdated or past the end
        /// are ignored.
        /// </summary>
        public void SetListValue(ListBox lst, int NotUpdated, int ListIndex, int ListColumn, string NewValue1, string NewValue2)
        {
            if (lst == null) return;
            if ((ListIndex < NotUpdated) || (ListIndex >= lst.Items.Count)) return;

            listBoxItem lstTmp = lst.Items.GetItemAt(ListIndex) as listBoxItem;
            string[] strTmp = lstTmp.Description.ToString().Split(' ');
            // Returning when the token already matches makes the call a no-op for unchanged
            // values. This ends the chain started when the selection handler sets the sliders and
            // the checkbox.
            if (strTmp[ListColumn] == NewValue1) return;

            strTmp[ListColumn] = NewValue1;
            if (NewValue2 != "")
                strTmp[ListColumn + 1] = NewValue2;

            lst.Items[ListIndex] = null;
            lst.Items[ListIndex] = new listBoxItem()
            {
                Description = strTmp[0] + " " + strTmp[1] + " " + strTmp[2] + " " + strTmp[3],
                isChecked = lstTmp.isChecked,
                isVisible = lstTmp.isVisible,
            };

            // Reselects the rebuilt entry, which raises the selection handler again; that handler
            // re-reads the same values.
            lst.SelectedIndex = ListIndex;
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            // Enter moves keyboard focus to the next control instead of being handled by the
            // current one.
            if (e.Key == Key.Return)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void txtboxAutoStopTest_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+"); //regex that matches disallowed text
            // Typed text containing any non-digit character is rejected.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
