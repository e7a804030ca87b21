using PowerApp.ExternalEquipment;
using PowerApp.ExternalEquipment.APE7100;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static PowerApp.ExternalEquipment.APE7100.InstekAPE7100Runtime;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for InstekAPE7100Settings.xaml
    /// </summary>
    public partial class InstekAPE7100Settings : UserControl


    {
        /// <summary>
        /// While this is null, the port combo box handlers do nothing. It is set once, in the
        /// constructor.
        /// </summary>
        private ExternalEquipment.APE7100.InstekAPE7100Runtime LinkedEquipment = null;

        //Stores the currently selected equipment checkbox (Be it VAC, VDC)
        CheckBox _selectedVACCheckbox = null;

        /// <summary>
        /// Gets and sets the current selected VAC checkbox. When the selected checkbox is set, it'll reset the sliders & label values
        /// </summary>
        public CheckBox SelectedVACCheckbox
        {
            get => _selectedVACCheckbox;
            // The value must be a checkbox in lstSourceVAC whose text reads "<volts>V <hertz>Hz".
            // Null or any other text makes MakeVACCheckboxAsActiveSelection throw.
            set
            {
                _selectedVACCheckbox = value;
                MakeVACCheckboxAsActiveSelection();
            }
        }

        /// <summary>
        /// Constructor call to initialise INSTEK 7100 userControl
        /// </summary>
        public InstekAPE7100Settings(ExternalEquipment.APE7100.InstekAPE7100Runtime Instek)
        {
            //Initialize UI Element
            InitializeComponent();

            //Pass values
            LinkedEquipment = Instek;
            this.DataContext = Instek;
        }

        private void btnAddVACSetting_Click(object sender, RoutedEventArgs e)
        {
            //Check that the voltage & frequency values are numerical
            double Voltage, Frequency;

            bool isVoltageNumerical = double.TryParse(txtVACVoltageValue.Text, out Voltage);
            bool isFrequencyNumerical = double.TryParse(txtVACFrequencyValue.Text, out Frequency);

            if (!isVoltageNumerical || !isFrequencyNumerical)
            {
                System.Windows.MessageBox.Show("Please ensure that the values are numerical only", "Invalid Values Entered", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            //Else, create a temporary VAC setting
            else
            {
                //Set the checkbox name & text from the text fields
                string currentElementName = Voltage + "V " + Frequency + "Hz";

                //Create a checkbox
                CheckBox vacCheckBox = new CheckBox();
                // GetVACSetting splits this text on the single space to read it back, so keep the
                // "<V>V <F>Hz" form. For 230 and 50 it reads "230V 50Hz".
                vacCheckBox.Content = currentElementName;
                // Added boxes get no Name, which is what lets the Remove button delete them.
                vacCheckBox.Click += SetCurrentVACCheckboxAsActive;

                //Add the checkbox to the list
                lstSourceVAC.Children.Add(vacCheckBox);
            }

        }

        //When initialising a UI based on the current equipment settings, set the UI elements to these values
        /// <summary>
        /// When initialising a UI based on the current equipment settings, set the UI elements to these values.
        /// </summary>
        /// <param name="ACSettings">A VAC Checkboxes object that has both a VAC settings object and a bool field</param>
        public void RestoreVACSettingCheckboxes(List<InstekAPE7100Runtime.VACCheckbox> ACSettings)
        {
            //Clear Existing Checkboxes
            lstSourceVAC.Children.Clear();

            // The first saved entries are the four XAML presets, so the named boxes are reused for them
            CheckBox[] presets = { chkVACSetting1, chkVACSetting2, chkVACSetting3, chkVACSetting4 };
            int presetIndex = 0;

            //Add checkboxes according to the information in the object list
            foreach (var Item in ACSettings)
            {
                // Uses the same text format as btnAddVACSetting_Click, so GetVACSetting can parse
                // it back.
                string currentElementName = Item.VAC.Voltage + "V " + Item.VAC.Frequency + "Hz";
                //Set the checkbox name & text from the text fields
                CheckBox vacCheckBox = presetIndex < presets.Length ? presets[presetIndex] : new CheckBox();
                presetIndex++;
                vacCheckBox.Content = currentElementName;
                vacCheckBox.IsChecked = Item.bChecked;
                vacCheckBox.Click -= SetCurrentVACCheckboxAsActive;
                vacCheckBox.Click += SetCurrentVACCheckboxAsActive;

                //Add the checkbox to the list
                lstSourceVAC.Children.Add(vacCheckBox);
            }
        }

        /// <summary>
        /// When initialising a UI based on the current equipment settings, set the UI elements to these values. 
        /// </summary>
        public void RestoreComboBoxPortSelection()
        {
            // Setting SelectedIndex raises cboxPortSelect_SelectionChanged, so restoring the port
            // can also show the duplicate-port warning.
            if (LinkedEquipment != null)
            {
                if (LinkedEquipment.CurrentPort == PowerAppEquipmentBase.CurrentTestPort.PortOne)
                {
                    //Set Combobox to port one
                    cboxPortSelect.SelectedIndex = 0;
                }
                else if (LinkedEquipment.CurrentPort == PowerAppEquipmentBase.CurrentTestPort.PortTwo)
                {
                    //Set Combobox to port two
                    cboxPortSelect.SelectedIndex = 1;
                }
                else
                {
                    //Set Combobox to standalone
                    cboxPortSelect.SelectedIndex = 2;
                }
            }
        }

        /// <summary>
        /// Saves the current list items for the VAC Checkboxes - Returns a list of VAC Checkboxes
        /// </summary>
        public List<InstekAPE7100Runtime.VACCheckbox> SaveACCheckboxesVAC()
        {
            //Create temporary storage for the VAC checkboxes
            List<InstekAPE7100Runtime.VACCheckbox> VACCheckbox = new List<InstekAPE7100Runtime.VACCheckbox>();

            //Go through the list and save the checkbox according to the information
            foreach (CheckBox checkbox in lstSourceVAC.Children)
            {
                // IsChecked is read with .Value, so the checkboxes must stay two-state. A null
                // state would throw here.
                InstekAPE7100Runtime.VACCheckbox temp = new InstekAPE7100Runtime.VACCheckbox();

                //Store the current VAC Settings
                temp.VAC = GetVACSetting(checkbox);

                //Store the whether the checkbox was checked in this field
                temp.bChecked = checkbox.IsChecked.Value;

                //Add this to the list
                VACCheckbox.Add(temp);
            }

            //Return the object list
            return VACCheckbox;
        }

        //Removes all selected checkboxes
        private void btnRemoveVACSetting_Click(object sender, RoutedEventArgs e)
        {
            //Set a default checkbox as the active selection
            SelectedVACCheckbox = chkVACSetting1;

            //List to store all checkboxes that were selected
            List<CheckBox> RemovableCheckboxes = new List<CheckBox>();

            //Find the check boxes that have the.IsChecked flag on
            foreach (CheckBox checkbox in lstSourceVAC.Children)
            {
                //No need to remove the 4 default checkboxes
                if (checkbox.Name == "chkVACSetting1" ||
                    checkbox.Name == "chkVACSetting2" ||
                    checkbox.Name == "chkVACSetting3" ||
                    checkbox.Name == "chkVACSetting4")
                {
                    // The four XAML presets are matched by Name and always kept. Added boxes have
                    // no Name, so they can be removed.
                    continue;
                }

                if (checkbox.IsChecked == true)
                {
                    // Removal waits for the second loop because changing Children while
                    // enumerating it throws.
                    RemovableCheckboxes.Add(checkbox);
                }
            }

            //Go through the removable checkboxes and remove them from the list
            foreach (CheckBox removable in RemovableCheckboxes)
            {
                // The selection was moved to chkVACSetting1 before this, so the sliders are not
                // left editing a box removed here.
                lstSourceVAC.Children.Remove(removable);
            }

        }

        //Returns a list of checked VAC Settings when called
        /// <summary>
        /// Returns a list of checked VAC Settings when called
        /// </summary>
        public List<VACSettings> GetSelectedVACSettings()
        {
            List<VACSettings> SelectedSettings = new List<VACSettings>();

            // Every child is cast to CheckBox, so lstSourceVAC must hold nothing else.
            foreach (CheckBox checkbox in lstSourceVAC.Children)
            {
                //If the checkbox is selected, add this to the list
                if (checkbox.IsChecked == true)
                {
                    //Get the VAC Settings from the checkbox
                    VACSettings vacSetting = GetVACSetting(checkbox);

                    //Add the VAC Settings to the list
                    SelectedSettings.Add(vacSetting);
                }
            }

            return SelectedSettings;
        }

        /// <summary>
        /// Parses with Double.Parse in the current culture. Text without a space throws
        /// IndexOutOfRangeException, and non-numeric parts throw FormatException. "115V 60Hz" gives
        /// 115 and 60.
        /// </summary>
        private VACSettings GetVACSetting(CheckBox c)
        {
            //New VAC Settings to store the variables
            VACSettings currentVACSetting = new VACSettings();

            //Take the current checkbox name & text, and parse out the values
            string currentElementName = c.Content.ToString().Trim();

            //Parse the values for Voltage & Frequency
            string[] SplitValuesByUnits = currentElementName.Split(' ');
            //Voltage is always first
            currentVACSetting.Voltage = Double.Parse(SplitValuesByUnits[0].Replace("V", "").Trim());
            //Frequency is always second
            currentVACSetting.Frequency = Double.Parse(SplitValuesByUnits[1].Replace("Hz", "").Trim());

            //Return the VAC Setting
            return currentVACSetting;
        }

        //Sets the current Checkbox as the active checkbox to be tweaked
        private void SetCurrentVACCheckboxAsActive(object sender, RoutedEventArgs e)
        {
            CheckBox TargetVACSetting = sender as CheckBox;

            SelectedVACCheckbox = TargetVACSetting;
        }

        private void MakeVACCheckboxAsActiveSelection()
        {
            //Go through the items in the list and 'revert' the bold font style
            foreach (CheckBox c in lstSourceVAC.Children)
            {
                // Clearing every box first leaves only one bold entry.
                c.SetValue(Control.FontWeightProperty, FontWeights.Regular);
            }

            //Make the current selection's font bold
            SelectedVACCheckbox.SetValue(Control.FontWeightProperty, FontWeights.Bold);

            //Convert the current values of the selected check box into numbers we can use
            VACSettings CurrentVAC = GetVACSetting(SelectedVACCheckbox);

            //Set the sliders
            sldSourceVACVoltage.SetValue(Slider.ValueProperty, CurrentVAC.Voltage);
            // Setting the voltage first rewrites the label with the previous frequency slider
            // value, and this line puts the right frequency back. The sliders clamp to their
            // ranges, so an entry like "20V 30Hz" can become "20V 45Hz", because 45 is the
            // frequency minimum.
            sldSourceVACFrequency.SetValue(Slider.ValueProperty, CurrentVAC.Frequency);
        }

        //Updating checkbox voltage/frequency text according to the Voltage/Frequency sliders
        private void sldSourceVACVoltage_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateCheckboxText();
        }

        private void sldSourceVACFrequency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateCheckboxText();
        }

        private void UpdateCheckboxText()
        {
            //Sometimes OnValueChanged occurs before initialisation - do not proceed
            if (sldSourceVACVoltage == null || sldSourceVACFrequency == null || SelectedVACCheckbox == null)
            {
                // ValueChanged can fire while InitializeComponent is still assigning the fields.
                // SelectedVACCheckbox stays null until a box is clicked or Remove is used.
                return;
            }

            //Format: "2.53V 12.3Hz"

            //We need V, and Hz attached
            double v = sldSourceVACVoltage.Value;
            double f = sldSourceVACFrequency.Value;

            //Limit the values to at most one decimal place
            string output = v.ToString("0.#") + "V " + f.ToString("0.#") + "Hz";


            // "0.#" rounds to one decimal and drops a trailing zero, so 229.96 V and 50.04 Hz give
            // "230V 50Hz".
            SelectedVACCheckbox.Content = output;

        }

        //Adding in an event handler so that when the user presses return/enter, the focus shifts away from the text box and applies the value
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // TextBox.Text bindings update the slider on lost focus by default, so moving
                // focus is what applies the typed value.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void cboxPortSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LinkedEquipment != null)
            {
                // SelectedIndex -1 (nothing selected) falls through to Standalone.
                if (cboxPortSelect.SelectedIndex == 0)
                {
                    //Set current power port to port one
                    LinkedEquipment.CurrentPort = InstekAPE7100Runtime.CurrentTestPort.PortOne;
                }
                else if (cboxPortSelect.SelectedIndex == 1)
                {
                    //Set current power port to port two
                    LinkedEquipment.CurrentPort = InstekAPE7100Runtime.CurrentTestPort.PortTwo;
                }
                else
                {
                    //Set current power port to standalone
                    LinkedEquipment.CurrentPort = InstekAPE7100Runtime.CurrentTestPort.Standalone;
                }

                //Since the port is selected, check to see if another equipment with the same port is selected - warn the user for incorrect usage
                var lstEquipmentConnected = LinkedEquipment.ParentWindow.GetListOfEquipmentConnected();

                // One warning is shown for each other equipment of the same type on the same port.
                // Standalone never warns.
                foreach (var item in lstEquipmentConnected)
                {
                    //Skip checking against itself
                    if (item.Equals(LinkedEquipment))
                    {
                        continue;
                    }

                    //Check against the same port and the same object type
                    if (item.CurrentPort == LinkedEquipment.CurrentPort && item.GetType() == LinkedEquipment.GetType())
                    {
                        //No need for warning if stand alone mode
                        if (item.CurrentPort == InstekAPE7100Runtime.CurrentTestPort.Standalone)
                        {
                            continue;
                        }

                        MessageBox.Show("There is another similar equipment with the same port. Any test running this equipment may not be accessing this current equipment, instead use the other one.", "Warning: Equipment Currently In Use", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }


            }
        }

        private void btnInstantSetVACSetting_Click(object sender, RoutedEventArgs e)
        {
            if (LinkedEquipment.GetEquipmentConnectionStatus() == true)
            {
                // The raw slider values are sent, not the rounded label text, so 229.96 is sent
                // while the label shows 230V. Voltage is set before frequency.
                LinkedEquipment.SetPSUVoltage(sldSourceVACVoltage.Value);
                LinkedEquipment.SetPSUFrequencyHz(sldSourceVACFrequency.Value);
            }
        }
    }
}
