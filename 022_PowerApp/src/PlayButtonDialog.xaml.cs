/*
 * Builds a modal menu of action buttons for one port and for each external equipment runtime, and
 * reports which one was clicked. SetPort stores the port and whether it is running.
 * PopulatePanelOfOptions reads both to choose Play or Stop buttons, then adds a Start or Stop
 * button for each piece of equipment. Every button shares Button_Click, which copies the button's
 * Tag into ButtonTag and closes the dialog with a true result, so the caller reads ButtonTag after
 * ShowDialog returns true.
 */
using PowerApp.ExternalEquipment;
using PowerApp.ExternalEquipment.APE7100;
using PowerApp.ExternalEquipment.FLIR;
using PowerApp.ExternalEquipment.GPM8213;
using PowerApp.ExternalEquipment.BRIVATRABattery;
using PowerApp.ExternalEquipment.BRIVATRABatteryHTML5;
using PowerApp.ExternalEquipment.ModularStream;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PowerApp
{
    /// <summary>
    /// Interaction logic for PlayButtonDIalog.xaml
    /// </summary>
    public partial class PlayButtonDialog : Window
    {
        /// <summary>
        /// Button_Click is the only code here that sets it, so it stays null if the dialog closes
        /// without a tagged button being clicked.
        /// </summary>
        public string ButtonTag;
        /// <summary>
        /// 0 means Port 1, 1 means Port 2, and any other value means the standalone port, in both
        /// SetPort and PopulatePanelOfOptions.
        /// </summary>
        private int _port = 0;
        private bool _bPortRunning = false;
        public PlayButtonDialog()
        {
            InitializeComponent();
            // The panel starts empty. PopulatePanelOfOptions only appends and never clears, so a
            // second call adds a second set of buttons.
            pnlListOfOptions.Children.Clear();
        }
        /// <summary>
        /// Must be called before PopulatePanelOfOptions, which reads the stored port and running
        /// flag. If it is never called, they stay 0 and false and the Port 1 Play buttons are
        /// shown.
        /// </summary>
        public void SetPort(int Port, bool bPortRunning = false)
        {
            if (Port == 0)
            {
                txtPort.Text = "Port 1";
            }
            else if (Port == 1)
            {
                txtPort.Text = "Port 2";
            }
            else
            {
                txtPort.Text = "Port Standalone";
            }
            this._port = Port;
            this._bPortRunning = bPortRunning;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A button for equipment of an unlisted type has a null Tag and does nothing.
            if (((Button)sender).Tag == null)
            {
                return;
            }
            ButtonTag = ((Button)sender).Tag.ToString();
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }
        /// <summary>
        /// Fixed buttons come first. A stopped port gets Play, Play All and Play All Until; a
        /// running port gets Stop and Stop All. Tags end in Port1, Port2 or PortStandalone, and the
        /// standalone port gets Play All and Stop All whether or not it is running.
        /// </summary>
        public void PopulatePanelOfOptions(List<PowerAppEquipmentBase> listOfEquipments)
        {
            if (_port == 0)
            {
                Button btn1 = new Button();
                if (!_bPortRunning)
                {
                    btn1.Content = "Play";
                    btn1.Margin = new Thickness(5, 0, 5, 5);
                    btn1.Tag = "PlayPort1";
                    btn1.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn1);

                    Button btn5 = new Button();
                    btn5.Content = "Play All";
                    btn5.Margin = new Thickness(5, 0, 5, 5);
                    btn5.Tag = "PlayAllPort1";
                    btn5.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn5);

                    Button btn6 = new Button();
                    btn6.Content = "Play All Until";
                    btn6.Margin = new Thickness(5, 0, 5, 5);
                    btn6.Tag = "PlayAllUntilPort1";
                    btn6.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn6);
                }
                else
                {
                    Button btn3 = new Button();
                    btn3.Content = "Stop";
                    btn3.Tag = "StopPort1";
                    btn3.Margin = new Thickness(5, 0, 5, 5);
                    btn3.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn3);

                    Button btn7 = new Button();
                    btn7.Content = "Stop All";
                    btn7.Tag = "StopAllPort1";
                    btn7.Margin = new Thickness(5, 0, 5, 5);
                    btn7.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn7);
                }
            }
            else if (_port == 1)
            {
                if (!_bPortRunning)
                {
                    Button btn2 = new Button();
                    btn2.Content = "Play";
                    btn2.Margin = new Thickness(5, 0, 5, 5);
                    btn2.Tag = "PlayPort2";
                    btn2.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn2);

                    Button btn8 = new Button();
                    btn8.Content = "Play All";
                    btn8.Margin = new Thickness(5, 0, 5, 5);
                    btn8.Tag = "PlayAllPort2";
                    btn8.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn8);

                    Button btn9 = new Button();
                    btn9.Content = "Play All Until";
                    btn9.Margin = new Thickness(5, 0, 5, 5);
                    btn9.Tag = "PlayAllUntilPort2";
                    btn9.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn9);
                }
                else
                {
                    Button btn4 = new Button();
                    btn4.Content = "Stop";
                    btn4.Tag = "StopPort2";
                    btn4.Margin = new Thickness(5, 0, 5, 5);
                    btn4.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn4);

                    Button btn10 = new Button();
                    btn10.Content = "Stop All";
                    btn10.Tag = "StopAllPort2";
                    btn10.Margin = new Thickness(5, 0, 5, 5);
                    btn10.Click += Button_Click;
                    pnlListOfOptions.Children.Add(btn10);
                }
            }
            else
            {
                Button btn11 = new Button();
                btn11.Content = "Play All";
                btn11.Margin = new Thickness(5, 0, 5, 5);
                btn11.Tag = "PlayAllPortStandalone";
                btn11.Click += Button_Click;
                pnlListOfOptions.Children.Add(btn11);

                Button btn12 = new Button();
                btn12.Content = "Stop All";
                btn12.Tag = "StopAllPortStandalone";
                btn12.Margin = new Thickness(5, 0, 5, 5);
                btn12.Click += Button_Click;
                pnlListOfOptions.Children.Add(btn12);
            }

            // Each equipment button shows Stop or Start from the runtime's start flag and is
            // tagged with its ITEM_NAME. The caller tells these apart from the fixed actions only
            // by the tag string.
            foreach (var eqpBase in listOfEquipments)
            {
                Button btn5 = new Button();
                btn5.Margin = new Thickness(5, 0, 5, 5);
                // Types are matched exactly with GetType, so a subclass of a listed runtime falls
                // through to the unlisted case.
                if (eqpBase.GetType() == typeof(FLIRRuntime))
                {
                    var flirBase = eqpBase as FLIRRuntime;
                    if (flirBase.IsStart)
                    {
                        btn5.Content = "Stop " + flirBase.ITEM_NAME;
                    }
                    else
                    {
                        btn5.Content = "Start " + flirBase.ITEM_NAME;

                    }
                    btn5.Tag = flirBase.ITEM_NAME;

                }
                else if (eqpBase.GetType() == typeof(ModularStreamRuntime))
                {
                    var modularBase = eqpBase as ModularStreamRuntime;
                    if (modularBase.IsStart)
                    {
                        btn5.Content = "Stop " + modularBase.ITEM_NAME;
                    }
                    else
                    {
                        btn5.Content = "Start " + modularBase.ITEM_NAME;

                    }
                    btn5.Tag = modularBase.ITEM_NAME;
                }
                else if (eqpBase.GetType() == typeof(BRIVATRABatteryMonitorRuntime))
                {
                    var grlbattery = eqpBase as BRIVATRABatteryMonitorRuntime;
                    if (grlbattery.isStart)
                    {
                        btn5.Content = "Stop " + grlbattery.ITEM_NAME;
                    }
                    else
                    {
                        btn5.Content = "Start " + grlbattery.ITEM_NAME;

                    }
                    btn5.Tag = grlbattery.ITEM_NAME;
                }
                else if (eqpBase.GetType() == typeof(BRIVATRABatteryMonitorRuntimeHTML5))
                {
                    var grlbattery = eqpBase as BRIVATRABatteryMonitorRuntimeHTML5;
                    if (grlbattery.isStart)
                    {
                        btn5.Content = "Stop " + grlbattery.ITEM_NAME;
                    }
                    else
                    {
                        btn5.Content = "Start " + grlbattery.ITEM_NAME;

                    }
                    btn5.Tag = grlbattery.ITEM_NAME;
                }
                else if (eqpBase.GetType() == typeof(InstekAPE7100Runtime))
                {
                    var Ape7100Base = eqpBase as InstekAPE7100Runtime;
                    if (Ape7100Base.IsStart)
                    {
                        btn5.Content = "Stop " + Ape7100Base.ITEM_NAME;
                    }
                    else
                    {
                        btn5.Content = "Start " + Ape7100Base.ITEM_NAME;

                    }
                    btn5.Tag = Ape7100Base.ITEM_NAME;
                }
                else if (eqpBase.GetType() == typeof(InstekGPM8213Runtime))
                {
                    var Gpm8313Base = eqpBase as InstekGPM8213Runtime;
                    if (Gpm8313Base.IsStart)
                    {
                        btn5.Content = "Stop " + Gpm8313Base.ITEM_NAME;
                    }
                    else
                    {
                        btn5.Content = "Start " + Gpm8313Base.ITEM_NAME;

                    }
                    btn5.Tag = Gpm8313Base.ITEM_NAME;
                }

                // Equipment of a type not listed still gets a button, with no content and a null
                // Tag. Clicking it does nothing in Button_Click.
                btn5.Click += Button_Click;
                pnlListOfOptions.Children.Add(btn5);
            }
        }
    }
}
