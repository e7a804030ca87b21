using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace PowerApp.ExternalEquipment.GPM8213
{
    /// <summary>
    /// Interaction logic for InstekGPM8213Settings.xaml
    /// </summary>
    public partial class InstekGPM8213Settings : UserControl
    {
        /// <summary>
        /// The equipment associated with this settings page. 
        /// </summary>
        private InstekGPM8213Runtime LinkedEquipment;

        /// <summary>
        /// The selected checkbox whose values should be displayed; this field is backing to the public property for the checkbox
        /// </summary>
        private CheckBox _selectedVACCheckbox;

        /// <summary>
        /// The selected check box whose values should be displayed; note that if this value is changed the sliders will automatically be updated to match the values of this property.
        /// </summary>
        public CheckBox SelectedVACCheckbox
        {
            get { return _selectedVACCheckbox; }
            set
            {
                _selectedVACCheckbox = value;
                // Setting this always restyles the checkboxes and reloads the sliders, so a null
                // value would throw inside MakeVACCheckboxAsActiveSelection.
                MakeVACCheckboxAsActiveSelection();
            }
        }

        /// <summary>
        /// Constructor for the settings page
        /// </summary>
        /// <param name="Instek">The equipment assoicated with these settings</param>
        public InstekGPM8213Settings(InstekGPM8213Runtime Instek)
        {
            //Standard WPF code
            InitializeComponent();

            //Set the linked equipment property as well as the data context of this settings page
            LinkedEquipment = Instek;
            // The port handler checks LinkedEquipment for null, so setting it here means later
            // selection changes are acted on.
            this.DataContext = LinkedEquipment;

            //Set the default selected VAC checkbox as the first checkbox
            SelectedVACCheckbox = chkVACSetting1;
        }

        /// <summary>
        /// Handles the process of making the SelectedVACCheckbox look like it is the selected checkbox (on this page only); makes the sliders show the values of that checkbox.
        /// </summary>
        private void MakeVACCheckboxAsActiveSelection()
        {
            //Go through the checkboxes and make them regular;
            //this action makes it so that the selected checkbox will look bold only on this page
            foreach (CheckBox c in lstSourceVAC.Children)
            {
                // Every child of lstSourceVAC is cast to CheckBox; a different child type there
                // would throw InvalidCastException.
                c.SetValue(CheckBox.FontWeightProperty, FontWeights.Regular);
            }

            //Make the selected checkbox look selected/bold on this page
            SelectedVACCheckbox.SetValue(CheckBox.FontWeightProperty, FontWeights.Bold);

            //Get the VAC setting associated with this checkbox; note that settings are stored in the checkboxes themselves
            InstekGPM8213Runtime.SingleVACSetting tempSetting = GetVACSetting(SelectedVACCheckbox);

            //Make the sliders show the selected source AC data for the selected voltage/frequency checkbox state
            sldSourceVACVoltage.SetValue(RangeBase.ValueProperty, tempSetting.Voltage);
            // Setting each slider fires its ValueChanged, which rewrites the checkbox text from
            // both sliders; after the voltage is set, the label briefly holds the new voltage with
            // the old frequency, and setting the frequency completes it.
            sldSourceVACFrequency.SetValue(RangeBase.ValueProperty, tempSetting.Frequency);
        }

        /// <summary>
        /// Gets the VAC setting encoded on a senger checkbox; uses the string stored on the checkbox itself to do the bulk of the work.
        /// </summary>
        /// <param name="c">The checkbox whose setting should be stored</param>
        /// <returns>The recovered voltage and frequency setting from the checkbox</returns>
        private InstekGPM8213Runtime.SingleVACSetting GetVACSetting(CheckBox c)
        {
            //What we will return
            InstekGPM8213Runtime.SingleVACSetting tempSetting= new InstekGPM8213Runtime.SingleVACSetting();

            //We encode the voltage/frequency of this setting in the checkbox itself; see the XAML page for an example of how we encode these settings.
            //We simply pull this string and then parse it into a separate voltage and frequency associated with this checkbox.
            string tempSettingAsText = c.Content.ToString().Trim();
            // The label must be "<number>V <number>Hz" with one space between the two parts; any
            // other form makes Split or Double.Parse fail, and a missing part throws
            // IndexOutOfRangeException.
            string[] labelParts = tempSettingAsText.Split(' ');
            // Double.Parse uses the current culture, while the text is built with ToString in that
            // same culture, so a comma decimal separator still round-trips on one machine.
            tempSetting.Voltage = Double.Parse(labelParts[0].Replace("V", "").Trim());
            tempSetting.Frequency = Double.Parse(labelParts[1].Replace("Hz", "").Trim());
            return tempSetting;
        }

        /// <summary>
        /// Public utility interface that allows the parent program to request the VAC settings from this checkbox in the form of a VACSetting object.
        /// </summary>
        /// <returns></returns>
        public InstekGPM8213Runtime.SingleVACSetting SaveVACSetting()
        {
            // Only the first checkbox is saved, since it is the single VAC setting on this page.
            return GetVACSetting(chkVACSetting1);
        }

        /// <summary>
        /// Using a VACSetting restore the specified voltage and frequency onto the GUI checkboxes
        /// </summary>
        /// <param name="ACSetting"></param>
        public void RestoreVACSettingCheckboxes(InstekGPM8213Runtime.SingleVACSetting ACSetting)
        {
            //Helper to set up the checkbox text
            string checkboxText = ACSetting.Voltage.ToString() + "V " +ACSetting.Frequency.ToString() + "Hz";
           
            //Actually set the checkbox text
            chkVACSetting1.Content = checkboxText;

            //Set the verify voltage checkbox to check (if it wasn't already)
            chkVACSetting1.IsChecked = true;

            //Set the selected checkbox appropriately
            SelectedVACCheckbox = chkVACSetting1;
        }

        /// <summary>
        /// This event listens for a change in the combobox that identifies the selected port; sets the CurrentPort property of the associated equipment.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboxPortSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Ensure the gui is done loading
            if (LinkedEquipment != null)
            {
                //Based on the selected index correctly select the CurrentPort property
                if (cboxPortSelect.SelectedIndex == 2)
                {
                    // Index 2 is the third combo item, "Standalone"; this mapping must match
                    // RestoreComboBoxPortSelection and the item order in the XAML.
                    LinkedEquipment.CurrentPort = PowerAppEquipmentBase.CurrentTestPort.Standalone;
                }
                else if (cboxPortSelect.SelectedIndex == 0)
                {
                    LinkedEquipment.CurrentPort = PowerAppEquipmentBase.CurrentTestPort.PortOne;
                }
                else
                {
                    // Any index other than 0 or 2, including -1 with no selection, maps to
                    // PortTwo.
                    LinkedEquipment.CurrentPort = PowerAppEquipmentBase.CurrentTestPort.PortTwo;
                }

                //Ensure no other equipment has the same port setting; this is a possible error in the application
                ObservableCollection<PowerAppEquipmentBase> packetOfEquipmentConnected = LinkedEquipment.ParentWindow.GetListOfEquipmentConnected();
                foreach (PowerAppEquipmentBase anEquipment in packetOfEquipmentConnected)
                {
                    // The equipment itself is in the list, so it is skipped so that it is not
                    // compared against itself.
                    if (anEquipment.Equals(LinkedEquipment))
                    {
                        continue;
                    }

                    // A warning is raised only for the same equipment type on the same numbered
                    // port; Standalone never clashes.
                    if ((anEquipment.CurrentPort == LinkedEquipment.CurrentPort) && (anEquipment.GetType() == LinkedEquipment.GetType()) && (anEquipment.CurrentPort != PowerAppEquipmentBase.CurrentTestPort.Standalone))
                    {
                        // This only warns, and one box is shown for each clashing instrument; the
                        // port change is kept.
                        MessageBox.Show("There is another similar equipment with the same port. Any test running this equipment may not be accessing this current equipment, instead use the other one.", "Warning: Equipment Currently In Use", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// This function can be called by the parent application to force the combo box to display the correct port setting; this is important if the user is loading settings off a file, or this settings page is loaded after initial instantiation of the object (as is the case when the program starts)
        /// </summary>
        public void RestoreComboBoxPortSelection()
        {
            //Only do something if this objects linkedequipment is set
            if (LinkedEquipment != null)
            {
                //Select the correct index based on the linked equipments CurrentPort property
                if (LinkedEquipment.CurrentPort == PowerAppEquipmentBase.CurrentTestPort.Standalone)
                {
                    // Changing SelectedIndex raises SelectionChanged, so restoring also reassigns
                    // the port and may show the duplicate-port warning.
                    cboxPortSelect.SelectedIndex = 2;
                }
                else if (LinkedEquipment.CurrentPort == PowerAppEquipmentBase.CurrentTestPort.PortOne)
                {
                    cboxPortSelect.SelectedIndex = 0;
                }
                else
                {
                    // PortTwo and any other port value map to index 1.
                    cboxPortSelect.SelectedIndex = 1;
                }
            }
        }

        /// <summary>
        /// A function to deal with updating the user interface with the correct setting from the corresponding checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetCurrentVACCheckboxAsActive(object sender, RoutedEventArgs e)
        {
            CheckBox vACSetting = sender as CheckBox;
            // The sender is always a CheckBox here, since only chkVACSetting1 is wired to this
            // handler.
            SelectedVACCheckbox = vACSetting;
        }

        /// <summary>
        /// Code to handle key-press event over the value entry boxes.
        /// Moves the focus to the next control when the enter key is pressed, otherwise it will not respond. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Moving focus makes the LostFocus binding push the typed text into the slider.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// If the VAC voltage slider changes then update the correct values on the selected voltage frequency checkbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldSourceVACVoltage_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateCheckboxText();
        }

        /// <summary>
        /// If the VAC frequency slider changes then update the correct values on the selected voltage frequency checkbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldSourceVACFrequency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateCheckboxText();
        }

        /// <summary>
        /// Private utility function that sets the header text on the currently selected voltage/frequency checkbox using the values of the sliders on the GUI.
        /// </summary>
        private void UpdateCheckboxText()
        {
            //Simple precautionary null check if GUI if still loading
            if (sldSourceVACVoltage == null || sldSourceVACFrequency == null || SelectedVACCheckbox == null)
            {
                // Slider ValueChanged can fire during InitializeComponent before the later
                // controls and the selected checkbox exist.
                return;
            }

            //Get values of the sliders
            var voltageValue = sldSourceVACVoltage.Value;
            var frequencyValue = sldSourceVACFrequency.Value;

            //Encode the values into a string
            string checkboxText = voltageValue.ToString("0.#") + "V " + frequencyValue.ToString("0.#") + "Hz";

            //Update the selected checkbox with this string
            SelectedVACCheckbox.Content = checkboxText;
        }

        /// <summary>
        /// Keeps the single VAC setting checkbox always checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkVACSetting1_Checked(object sender, RoutedEventArgs e)
        {
            chkVACSetting1.IsChecked = true;
        }

        /// <summary>
        /// Keeps the single VAC setting checkbox always checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkVACSetting1_Unchecked(object sender, RoutedEventArgs e)
        {
            // Re-checking on uncheck keeps the single setting always active; the Click handler
            // still runs and reselects it.
            chkVACSetting1.IsChecked = true;
        }
    }
}
