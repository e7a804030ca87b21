/*
 * Holds a list of named graph lines, each with a display colour, bound to a list view. Other code
 * adds names with AddGraphComponent, which gives each new line a random colour from a fixed
 * palette, and looks lines up with GetSelectedElleZa. Context menu items recolour one line, either
 * with a colour picker or with a random RGB value. Buttons recolour every line at once, from the
 * palette or from random RGB. All random picks share one Random instance.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PowerApp.Controls
{
    /// <summary>
    /// Interaction logic for frmElleZaPresetColours.xaml
    /// </summary>
    public partial class frmElleZaPresetColours : Window
    {
        /// <summary>
        /// One instance is shared by all the random colour choices, so picks made close together
        /// still differ.
        /// </summary>
        Random r = new Random();

        /// <summary>
        /// Bindable line entry: every setter raises PropertyChanged so the list view refreshes in
        /// place.
        /// </summary>
        public class LineColour : INotifyPropertyChanged
        {

            private string _name;
            private System.Windows.Media.Color _colour;

            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
            public System.Windows.Media.Color Colour
            {
                get
                {
                    return _colour;
                }
                set
                {
                    _colour = value;
                    OnPropertyChanged("Colour");
                    // BorderColour has no backing field and is built from _colour, so it must be
                    // announced here as well or the border would keep showing the old colour.
                    OnPropertyChanged("BorderColour");
                }
            }

            public System.Windows.Media.SolidColorBrush BorderColour
            {
                get
                {
                    // A new brush is created on every read; nothing caches it.
                    return new System.Windows.Media.SolidColorBrush(_colour);
                }
            }

            /// <summary>
            /// Returns the entry itself, so a binding can get the whole object rather than a single
            /// property.
            /// </summary>
            public LineColour Instance
            {
                get
                {
                    return this;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string name)
            {
                // Copying the delegate to a local first means a handler removed on another thread
                // between the null check and the call cannot cause a null reference.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
        }

        /// <summary>
        /// Bound to lvElleZaList in the constructor, so adding items here adds rows to the view.
        /// </summary>
        public ObservableCollection<LineColour> ElleZaCollection = new ObservableCollection<LineColour>();

        System.Windows.Media.Color[] presetColors =
        {
            System.Windows.Media.Colors.Red, System.Windows.Media.Colors.Brown, System.Windows.Media.Colors.Chocolate, System.Windows.Media.Colors.Crimson, System.Windows.Media.Colors.LightCoral,
            System.Windows.Media.Colors.Black, System.Windows.Media.Colors.LightSlateGray,
            System.Windows.Media.Colors.Blue, System.Windows.Media.Colors.CadetBlue,
            System.Windows.Media.Colors.Navy, System.Windows.Media.Colors.Aqua, System.Windows.Media.Colors.DarkTurquoise,
            System.Windows.Media.Colors.Green, System.Windows.Media.Colors.Lime, System.Windows.Media.Colors.DarkKhaki, System.Windows.Media.Colors.ForestGreen, System.Windows.Media.Colors.GreenYellow, System.Windows.Media.Colors.Olive, System.Windows.Media.Colors.OliveDrab,
            System.Windows.Media.Colors.Yellow, System.Windows.Media.Colors.Gold, System.Windows.Media.Colors.Khaki, System.Windows.Media.Colors.SandyBrown,
            System.Windows.Media.Colors.Purple, System.Windows.Media.Colors.Plum,
            System.Windows.Media.Colors.Pink, System.Windows.Media.Colors.PaleVioletRed,
            System.Windows.Media.Colors.Orange, System.Windows.Media.Colors.Orchid, System.Windows.Media.Colors.Tan
        };

        public frmElleZaPresetColours()
        {
            InitializeComponent();
            lvElleZaList.ItemsSource = ElleZaCollection;
        }

        public void AddGraphComponent(string GraphName)
        {
            LineColour newLine = new LineColour();
            newLine.Name = GraphName;
            // r.Next(Length) returns an index from 0 to Length - 1, so any palette entry can be
            // picked and the index never runs past the end.
            newLine.Colour = presetColors[(r.Next(presetColors.Length))];
            ElleZaCollection.Add(newLine);
        }

        private void MenuItem_SetPresetColour_Click(object sender, RoutedEventArgs e)
        {

            frmColorPicker frmColorPicker = new frmColorPicker();

            // The menu item's Tag is expected to carry the LineColour of the row that was clicked;
            // if it is missing, the next lines throw a null reference.
            var senderMenuItem = (sender as MenuItem);
            //Get the line colour object from the context menu item
            var LineColourItem = senderMenuItem.Tag as LineColour;
            var currentColor = LineColourItem.Colour;
            // The picker starts on the line's current colour.
            frmColorPicker.SetColor(currentColor);
            frmColorPicker.ShowDialog();
            // SelectedColor is assigned whatever the dialog result was.
            LineColourItem.Colour = frmColorPicker.SelectedColor;
        }

        private void MenuItem_Randomize_Click(object sender, RoutedEventArgs e)
        {
            var senderMenuItem = (sender as MenuItem);
            var LineColourItem = senderMenuItem.Tag as LineColour;

            // r.Next(255) yields 0 to 254 per channel, and this FromArgb overload sets alpha to
            // 255, so the colour is always opaque.
            System.Drawing.Color color = System.Drawing.Color.FromArgb(r.Next(255), r.Next(255), r.Next(255));
            // Converts the System.Drawing colour to the WPF Color type channel by channel, because
            // Colour holds a WPF colour.
            System.Windows.Media.Color WPFColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);

            LineColourItem.Colour = WPFColor;
        }

        /// <summary>
        /// Scans the whole collection without stopping early, so if two lines share a name the last
        /// one wins, and null comes back when no name matches.
        /// </summary>
        public LineColour GetSelectedElleZa(string GraphName)
        {
            LineColour matchingLine = null;
            foreach (LineColour line in ElleZaCollection)
            {
                if (line.Name == GraphName)
                {
                    matchingLine = line;
                }
            }
            return matchingLine;
        }

        /// <summary>
        /// Each line gets its own random value, so lines are unlikely to end up the same colour.
        /// </summary>
        private void Btn_RandomizeAllFromRandom(object sender, RoutedEventArgs e)
        {
            foreach (LineColour line in ElleZaCollection)
            {
                System.Drawing.Color color = System.Drawing.Color.FromArgb(r.Next(255), r.Next(255), r.Next(255));
                System.Windows.Media.Color WPFColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);

                line.Colour = WPFColor;
            }
        }

        /// <summary>
        /// Palette picks are independent, so two lines can draw the same preset colour.
        /// </summary>
        private void Btn_RandomizeAllFromPreset(object sender, RoutedEventArgs e)
        {
            foreach (LineColour line in ElleZaCollection)
            {
                line.Colour = presetColors[(r.Next(presetColors.Length))];
            }
        }
    }
}
