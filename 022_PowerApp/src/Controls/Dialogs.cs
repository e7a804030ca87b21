using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PowerApp
{
    /// <summary>
    /// Start-up splash shown while the main window builds itself.
    /// </summary>
    public class PSPSplashScreen : Window
    {
        public PSPSplashScreen()
        {
            WindowStyle = WindowStyle.None;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Width = 400; Height = 150; ShowInTaskbar = false;
            Content = new TextBlock { Text = "Power Test App: loading...", FontSize = 20, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        }
    }

    /// <summary>
    /// Picks the kind of external equipment to add; EquipmentType is the chosen name.
    /// </summary>
    public class CreateEquipmentDialog : Window
    {
        private readonly ComboBox cboEquipment = new ComboBox { Margin = new Thickness(10) };
        public string EquipmentType { get { return cboEquipment.SelectedItem as string; } }

        public CreateEquipmentDialog()
        {
            Title = "Add Equipment"; Width = 360; Height = 140; WindowStartupLocation = WindowStartupLocation.CenterOwner;
            foreach (string s in new[] { "Instek Power Supply", "Instek Power Meter", "BRIVATRA Phone Battery Monitor", "BRIVATRA Web Battery Monitor",
                "FLIR Thermal Camera", "Modular Stream Plotter", "BRIVATRA 5 Port Switch", "BRIVATRA Type-C VBUS & VCONN Shorting Board" })
                cboEquipment.Items.Add(s);
            cboEquipment.SelectedIndex = 0;
            Button ok = new Button { Content = "Add", Width = 75, Margin = new Thickness(10, 0, 10, 10), IsDefault = true };
            ok.Click += (s, e) => DialogResult = true;
            StackPanel pnl = new StackPanel();
            pnl.Children.Add(cboEquipment);
            pnl.Children.Add(ok);
            Content = pnl;
        }
    }
}

namespace PowerApp.Controls
{
    /// <summary>
    /// Pop-up window a port graph is moved into (pnlPreviewPlot) for a larger view.
    /// </summary>
    public class frmPlot : Window
    {
        public Grid pnlPreviewPlot = new Grid();

        public frmPlot()
        {
            Title = "Plot"; Width = 1000; Height = 600;
            Content = pnlPreviewPlot;
        }
    }

    /// <summary>
    /// About box: version and licence line.
    /// </summary>
    public class AboutUs : Window
    {
        public AboutUs(string version, string license)
        {
            Title = "About"; Width = 360; Height = 160; ResizeMode = ResizeMode.NoResize; WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel pnl = new StackPanel { Margin = new Thickness(10) };
            pnl.Children.Add(new TextBlock { Text = "Power Test App", FontWeight = FontWeights.Bold });
            pnl.Children.Add(new TextBlock { Text = version });
            pnl.Children.Add(new TextBlock { Text = license });
            Content = pnl;
        }
    }

    /// <summary>
    /// Colour picker: SetColor gives the start colour, SelectedColor the chosen one (unchanged on cancel).
    /// </summary>
    public class frmColorPicker : Window
    {
        private readonly Slider[] sliders = new Slider[3];
        private readonly Border preview = new Border { Height = 30, Margin = new Thickness(10) };
        public Color SelectedColor { get; private set; }

        public frmColorPicker()
        {
            Title = "Line Color"; Width = 300; Height = 240; WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel pnl = new StackPanel();
            for (int i = 0; i < 3; i++)
            {
                sliders[i] = new Slider { Minimum = 0, Maximum = 255, Margin = new Thickness(10, 4, 10, 4) };
                sliders[i].ValueChanged += (s, e) => preview.Background = new SolidColorBrush(Current());
                pnl.Children.Add(sliders[i]);
            }
            pnl.Children.Add(preview);
            Button ok = new Button { Content = "OK", Width = 75, IsDefault = true };
            ok.Click += (s, e) => { SelectedColor = Current(); DialogResult = true; };
            pnl.Children.Add(ok);
            Content = pnl;
        }

        private Color Current()
        {
            return Color.FromArgb(SelectedColor.A == 0 ? (byte)255 : SelectedColor.A, (byte)sliders[0].Value, (byte)sliders[1].Value, (byte)sliders[2].Value);
        }

        public void SetColor(Color c)
        {
            SelectedColor = c;
            sliders[0].Value = c.R; sliders[1].Value = c.G; sliders[2].Value = c.B;
        }
    }
}

namespace PowerApp.SequencerModules
{
    /// <summary>
    /// Shown while a sequence pauses; closing it resumes the sequence (the caller's Closing handler).
    /// </summary>
    public class PauseTestWindow : Window
    {
        public PauseTestWindow()
        {
            Width = 320; Height = 120; WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBlock { Text = "Test paused. Close this window to continue.", Margin = new Thickness(10) };
        }
    }

    /// <summary>
    /// Asks for the PDO, test duration, preferred VBUS current and (unless hidden) the PPS voltage of an update step.
    /// </summary>
    public class UpdatePDOPPSDialog : Window
    {
        private readonly TextBox txtPDO = new TextBox { Text = "1" };
        private readonly TextBox txtDuration = new TextBox { Text = "10" };
        private readonly TextBox txtCurrent = new TextBox { Text = "0" };
        private readonly TextBox txtPPS = new TextBox { Text = "" };
        private readonly StackPanel pnl = new StackPanel { Margin = new Thickness(10) };
        private UIElement ppsLabel;

        public int PDOChoice { get { int.TryParse(txtPDO.Text, out int v); return v; } }
        public int TestDuration { get { int.TryParse(txtDuration.Text, out int v); return v; } }
        public double PreferredVbusCurrent { get { double.TryParse(txtCurrent.Text, out double v); return v; } }
        public string PPSVoltage { get { return txtPPS.Text; } }

        public UpdatePDOPPSDialog()
        {
            Title = "Update PDO / PPS"; Width = 300; Height = 300; WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Add("PDO #", txtPDO); Add("Duration (s)", txtDuration); Add("Preferred VBUS current (A)", txtCurrent); ppsLabel = Add("PPS voltage (V)", txtPPS);
            Button ok = new Button { Content = "OK", Width = 75, Margin = new Thickness(0, 10, 0, 0), IsDefault = true };
            ok.Click += (s, e) => DialogResult = true;
            pnl.Children.Add(ok);
            Content = pnl;
        }

        private UIElement Add(string label, TextBox box)
        {
            TextBlock t = new TextBlock { Text = label };
            pnl.Children.Add(t);
            pnl.Children.Add(box);
            return t;
        }

        public void HidePPS()
        {
            ppsLabel.Visibility = Visibility.Collapsed;
            txtPPS.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Lists the PDOs the emulated sink offers (copied from the given list box).
    /// </summary>
    public class EligiblePDODialog : Window
    {
        private readonly ListBox lstPDOs = new ListBox { Margin = new Thickness(10) };

        public EligiblePDODialog()
        {
            Title = "Eligible PDOs"; Width = 400; Height = 300; WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = lstPDOs;
        }

        public void FillListboxPDOs(ListBox source)
        {
            lstPDOs.Items.Clear();
            foreach (object item in source.Items)
                lstPDOs.Items.Add(item.ToString());
        }
    }
}
