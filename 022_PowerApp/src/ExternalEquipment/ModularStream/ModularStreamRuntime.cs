using AppFramworkComponents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Tesseract;
using WebEye;

namespace PowerApp.ExternalEquipment.ModularStream
{
    [Serializable]
    public class ModularStreamRuntime : PowerAppEquipmentBase
    {
        #region Properties
        [XmlIgnore] private MainWindow mParent;
        [XmlIgnore] public MainWindow ParentWindow { set { mParent = value; } get { return mParent; } }
        public string ITEM_NAME { get { return _ItemName + " " + ID.ToString(); } }
        protected string _ItemName = "Modular Stream";
        public int FormDisplay { get; set; }

        [XmlIgnore]
        public Bitmap StreamImage 
        {
            get { return _streamImage; }
            set 
            { 
                _streamImage = value; 
                OnPropertyChanged(nameof(StreamImage)); 
            }
        }

        //Stream Equipment Essentials
        [XmlIgnore] public usrModularStreamSettings usrSetting;
        [XmlIgnore] public usrModularStreamControl usrControl;
        [XmlIgnore] public ModularStreaming modularStreamingWindow;
        [XmlIgnore] private WebEye.StreamControl.Wpf.StreamControl RuntimeStreamControl;
        [XmlIgnore] public VideoSourceStreams RuntimeStream = null;
        [XmlIgnore] private Bitmap _streamImage = null;

        /// <summary>
        /// To be used to identify when it is safe to take a new BitMap Image
        /// </summary>
        [XmlIgnore] private bool bCanTakeImageBitmap = false;

        //Tesseract Image Processing Engine
        [XmlIgnore] private TesseractEngine tesseractEngine;

        //Data Acquisition
        [XmlIgnore] private bool bStreamPlaying = false;
        public bool IsStart { get; set; } = false;
        public int Sleep { get; set; } = 1000;
        public string ImageSavePath = "";
        public bool bSaveImageCheckbox = true;
        [XmlIgnore] private double dblMovementPercentageValue = 1;
        [XmlIgnore] private double dblSizingPercentageValue = 1;
        [XmlIgnore] private ObservableCollection<VideoSourceStreams> VideoSourceStreams = new ObservableCollection<VideoSourceStreams>();
        //Data Plotting
        [XmlIgnore] public ObservableCollection<StreamFocusSection> FocusSections = new ObservableCollection<StreamFocusSection>();

        [XmlIgnore] private double StrictReading_MinValue = 0;
        [XmlIgnore] private double StrictReading_MaxValue = 100;
        [XmlIgnore] private double SporadicReading_Threshold = 3; //If the difference between the recorded readings is not within this range - It is Significant
        [XmlIgnore] private double SporadicReading_RecordedCount = 10; //The total number of previous readings that are recorded for the sporadic check. 
        [XmlIgnore] private double SporadicReading_LowThreshold = 20; //Minimum Value that needs to be recorded before the Sporadic Check is allowed to begin
        [XmlIgnore] private double SporadicReading_HighThreshold = 100; //Maximum Value that needs to be recorded before the Sporadic Check is disabled (Max percentage value possible has been reached)
        #endregion

        #region ModularStreamRuntime Initializations
        public ModularStreamRuntime()
        {
            // ID stays 99999 until the loaded state replaces it. This constructor leaves the
            // parent window and device list unset, so LoadState and the ParentWindow setter must
            // be called before use.
            ID = 99999;
            mParent = null;
            EquipmentName = "Modular Stream";
            EquipmentStatus = "Disconnected";
            EditPage = usrSetting = new usrModularStreamSettings();
            RunPage = usrControl = new usrModularStreamControl();

            RuntimeStreamControl = new WebEye.StreamControl.Wpf.StreamControl();

            IP = "-";
            EquipmentStatus = "";
            CurrentPort = CurrentTestPort.PortOne;

            //Events related to the Configuration Panel
            usrSetting.btnRefreshList.Click += new RoutedEventHandler(BtnRefreshList_Click);            
            usrSetting.btnEnableStream.Click += new RoutedEventHandler(BtnEnableStream_Click);            
            usrSetting.btnAdjustStream.Click += new RoutedEventHandler(BtnAdjustStream_Click);

            //Events related to the Control Panel
            if (usrControl.SectionValuePanels.ItemsSource == null)
            {
                usrControl.SectionValuePanels.ItemsSource = FocusSections;
            }

            usrControl.LinkedEquipment = this;

            // The language data is read from a Dependencies folder beside the executable.
            // Construction fails if it is missing.
            tesseractEngine = new TesseractEngine(System.Windows.Forms.Application.StartupPath + "\\" + "Dependencies", "eng", EngineMode.Default);
            //To ensure that only numbers are recognized
            tesseractEngine.SetVariable("tessedit_char_whitelist", "0123456789.-");

        }

        public ModularStreamRuntime(int ID, MainWindow m)
        {
            this.ID = ID;
            mParent = m;
            EquipmentName = "Modular Stream";
            EquipmentStatus = "Disconnected";
            EditPage = usrSetting = new usrModularStreamSettings();
            RunPage = usrControl = new usrModularStreamControl();

            RuntimeStreamControl = new WebEye.StreamControl.Wpf.StreamControl();

            IP = "-";
            EquipmentStatus = "";
            CurrentPort = CurrentTestPort.PortOne;

            //Events related to the Configuration Panel
            usrSetting.btnRefreshList.Click += new RoutedEventHandler(BtnRefreshList_Click);                  
            usrSetting.listViewDevices.ItemsSource = this.VideoSourceStreams;
            usrSetting.btnEnableStream.Click += new RoutedEventHandler(BtnEnableStream_Click);
            usrSetting.btnAdjustStream.Click += new RoutedEventHandler(BtnAdjustStream_Click);
            
            //Events related to the Control Panel
            if (usrControl.SectionValuePanels.ItemsSource == null)
            {
                usrControl.SectionValuePanels.ItemsSource = FocusSections;
            }

            usrControl.LinkedEquipment = this;
            SetContextMenu(true);

            tesseractEngine = new TesseractEngine(System.Windows.Forms.Application.StartupPath + "\\" + "Dependencies", "eng", EngineMode.Default);
            //To ensure that only numbers are recognized
            tesseractEngine.SetVariable("tessedit_char_whitelist", "0123456789.-");
        }
        #endregion

        #region ModularStreamRuntime Stream Events of Setting Window
        /// <summary>
        /// Event to trigger a refresh of the list of connected streams
        /// </summary>
        private void BtnRefreshList_Click(object sender, RoutedEventArgs e)
        {
            SearchLocalStreams();
        }

        /// <summary>
        /// Function used to refresh and obtain a new list of Camera Streams connected to the computer
        /// </summary>
        private void SearchLocalStreams()
        {
            // Clearing first prevents duplicates when the list is refreshed more than once.
            this.VideoSourceStreams.Clear();

            // The device list is rebuilt from scratch. StreamID is each device's position in this
            // enumeration, so it can change between refreshes.
            List<Stream> localStreams = new List<Stream>(Stream.GetLocalStreams());
            for (int i = 0; i < localStreams.Count; i++)
            {
                VideoSourceStreams vss = new VideoSourceStreams();
                vss.Stream = localStreams[i];
                vss.StreamID = i;
                this.VideoSourceStreams.Add(vss);
            }
        }

        /// <summary>
        /// Runs when a button has been pressed to enable the current selected stream. It is also important to identify which tab the usercontrol should be displayed under
        /// </summary>
        private void BtnEnableStream_Click(object sender, RoutedEventArgs e)
        {

            System.Collections.IList items = usrSetting.listViewDevices.SelectedItems;
            if (items.Count > 0)
            {
                // The combo boxes are read through the control's dispatcher so the interval and
                // graph index are captured on the UI thread.
                usrControl.Dispatcher.Invoke(() =>
                {
                    FormDisplay = usrSetting.cmbGraphDisplay.SelectedIndex;

                    //To obtain the Interval Speed
                    try
                    {
                        // The selected interval text must be an integer in milliseconds. A missing
                        // selection or non-numeric text throws and falls back to one second.
                        Sleep = int.Parse(usrSetting.cmbAcquisitionInterval.SelectedItem.ToString());
                    }
                    catch (Exception)
                    {
                        Sleep = 1000; //milliseconds
                    }
                });

                //To refresh
                RuntimeStream = null;
                // Only the first selected device is used when several are selected.
                RuntimeStream = items[0] as VideoSourceStreams;
                usrSetting.lblSelectedUVCStream.Text = RuntimeStream.StreamID.ToString();

                usrSetting.btnAdjustStream.IsEnabled = true;

                // Index 2 of the graph selection is the standalone window. The control is removed
                // from every host first so it never ends up in two places.
                if (FormDisplay == 2)
                {
                    usrControl.Height = 80;
                    mParent.ExternalControl.Height = 650;
                    usrControl.VerticalAlignment = VerticalAlignment.Top;
                    mParent.RemoveItem(1, usrControl);
                    mParent.RemoveItem(2, usrControl);
                    mParent.ExternalControl.RemoveItem(usrControl);
                    mParent.ExternalControl.AddItem(this, usrControl);
                    EquipmentStatus = "Standalone Plot";

                    mParent.ExternalControl.Show();
                    mParent.ExternalControl.Focus();

                    bConnected = true;
                }
                else
                {
                    usrControl.Height = 80;
                    mParent.ExternalControl.Height = 150;
                    usrControl.VerticalAlignment = VerticalAlignment.Top;
                    mParent.ExternalControl.RemoveItem(usrControl);
                    mParent.RemoveItem(1, usrControl);
                    mParent.RemoveItem(2, usrControl);
                    // FormDisplay 0 maps to main-window port 1 and any other non-2 value to port
                    // 2. The status text still shows FormDisplay + 1.
                    mParent.AddItem((FormDisplay == 0 ? 1 : 2), this, usrControl);
                    EquipmentStatus = "Plot in Port" + (FormDisplay+1).ToString();

                    bConnected = true;
                }
            }
        }

        /// <summary>
        /// Event to obtain an image whenever the stream updates
        /// </summary>
        private void HandleFrameReceived(object sender, FrameRecievedEventArgs e)
        {            
            // Only one frame is copied per acquisition interval. Every other frame is dropped, so
            // the OCR loop is never handed a bitmap that is being replaced mid-read.
            if (bCanTakeImageBitmap)
            {
                // The copy and the flag reset run on the stream control's dispatcher. This is the
                // same thread the capture loop uses to read StreamImage, so a frame cannot be
                // swapped during OCR.
                RuntimeStreamControl.Dispatcher.Invoke(() =>
                {
                    StreamImage = null;
                    // The frame is copied into a new Bitmap instead of keeping e.Frame, so later
                    // frames from the stream do not change the image held for OCR.
                    StreamImage = new Bitmap(e.Frame);
                    bCanTakeImageBitmap = false;
                });               
            }
        }

        /// <summary>
        /// Event that allows the resizing or movement of the overlay tabs 
        /// </summary>
        private void BtnAdjustStream_Click(object sender, RoutedEventArgs e)
        {
            if (RuntimeStream != null)
            {
                InitializeModularStreamingWindow();
                PlayStream();
            }
        }

        /// <summary>
        /// Event that triggers the stream to display when the 'Show Stream' in the context menu is clicked
        /// </summary>
        private void ShowStream_Click(object sender, RoutedEventArgs e)
        {
            if (RuntimeStream != null)
            {
                InitializeModularStreamingWindow();
                PlayStream();
            }
        }

        /// <summary>
        /// Function to Initialize and to Begin or Activate the stream window
        /// </summary>
        private void InitializeModularStreamingWindow()
        {
            // The window is created once and reused until it closes. The Closed handler nulls the
            // field so the next call builds a new one.
            if (modularStreamingWindow == null)
            {
                modularStreamingWindow = new ModularStreaming();

                //Initializing Events for buttons in the toolstrip
                modularStreamingWindow.lvFocusSections.ItemsSource = this.FocusSections;
                modularStreamingWindow.canvasStreamOverlay.ItemsSource = this.FocusSections;
                modularStreamingWindow.btnAddFocusSection.Click += ModularStreaming_AddFocusSection;
                modularStreamingWindow.btnRemoveFocusSection.Click += ModularStreaming_RemoveFocusSection;
                modularStreamingWindow.Closed += ModularStreamingWindow_Closed;
                modularStreamingWindow.lvFocusSections.SelectionChanged += ModularStreaming_ListViewFocusSection_SelectionChanged;               
                modularStreamingWindow.streamControl.SizeChanged += ModularStream_StreamOverlay_SizeChanged;
                // A WPF element can have only one parent, so the single RuntimeStreamControl
                // instance is moved into each new window and removed again on close.
                modularStreamingWindow.streamControl.Children.Add(RuntimeStreamControl);
                modularStreamingWindow.btnMoveUp.ButtonHeldDown += ModularStreaming_BtnMoveUp_ButtonHeldDown;
                modularStreamingWindow.btnMoveDown.ButtonHeldDown += ModularStreaming_BtnMoveDown_ButtonHeldDown;
                modularStreamingWindow.btnMoveLeft.ButtonHeldDown += ModularStreaming_BtnMoveLeft_ButtonHeldDown;
                modularStreamingWindow.btnMoveRight.ButtonHeldDown += ModularStreaming_BtnMoveRight_ButtonHeldDown;
                modularStreamingWindow.btnIncreaseHeight.ButtonHeldDown += ModularStreaming_BtnIncreaseHeight_ButtonHeldDown;
                modularStreamingWindow.btnDecreaseHeight.ButtonHeldDown += ModularStreaming_BtnDecreaseHeight_ButtonHeldDown;
                modularStreamingWindow.btnIncreaseWidth.ButtonHeldDown += ModularStreaming_BtnIncreaseWidth_ButtonHeldDown;
                modularStreamingWindow.btnDecreaseWidth.ButtonHeldDown += ModularStreaming_BtnDecreaseWidth_ButtonHeldDown;
                modularStreamingWindow.Show();
            }
            modularStreamingWindow.Activate();
            //To bring it into view
            modularStreamingWindow.Topmost = true;
            modularStreamingWindow.Topmost = false;
            modularStreamingWindow.Focus();
        }

        /// <summary>
        /// Function to handle the updating of the stream overlay tabs whenever the size of the stream control is adjusted in the stream window (Zoom In-Out, Enlarged Screen)
        /// </summary>
        private void ModularStream_StreamOverlay_SizeChanged(object sender, RoutedEventArgs e)
        {
            // The sender is the stream control grid. Its rendered size is the pixel space the
            // percentage-based overlays are mapped into.
            double dblHeight =  (sender as Grid).RenderSize.Height;
            double dblWidth = (sender as Grid).RenderSize.Width;

            foreach (StreamFocusSection section in FocusSections)
            {
                section.UpdateCanvas(dblHeight, dblWidth);
            }
        }

        /// <summary>
        /// Function to handle close events to the stream window. This frees up resources
        /// </summary>
        private void ModularStreamingWindow_Closed(object sender, EventArgs e)
        {
            // The shared stream control is detached from the closing window so it can be
            // re-parented when a new window is created.
            modularStreamingWindow.streamControl.Children.Remove(RuntimeStreamControl);
            // The field is cleared before StopStream because StopStream only stops the stream when
            // no window exists.
            modularStreamingWindow = null;            
            StopStream();
        }
        #endregion

        #region ModularStreamRuntime Focus Section Functions
        /// <summary>
        /// Function to allow the addition of additional Focus Sections
        /// </summary>
        private void ModularStreaming_AddFocusSection(object sender, RoutedEventArgs e)
        {
            AddFocusSection();
        }

        /// <summary>
        /// Function to remove the currently selected Focus Stream
        /// </summary>
        private void ModularStreaming_RemoveFocusSection(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {
                    RemoveFocusSection((modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).Title);
                }
            }
        }

        #region Stream Window Events
        /// <summary>
        /// Function used to dictate when a Focus Section tab in the stream window has been selected
        /// </summary>
        private void ModularStreaming_ListViewFocusSection_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {
                    (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).bEditSelected = true;
                }
            }
        }

        /// <summary>
        /// Function to adjust the focus section position of the selected overlay tab (Moved Up)
        /// </summary>
        private void ModularStreaming_BtnMoveUp_ButtonHeldDown(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {                    
                    // Moving up is clamped at the top edge, 0 percent.
                    if (((modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).YPercentage - dblMovementPercentageValue) >= 0)
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).YPercentage -= dblMovementPercentageValue;
                    }
                    else
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).YPercentage = 0;
                    }                    
                }
            }
        }

        /// <summary>
        /// Function to adjust the focus section position of the selected overlay tab (Moved Down)
        /// </summary>
        private void ModularStreaming_BtnMoveDown_ButtonHeldDown(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {                   
                    // Moving down is clamped so the bottom edge, Y plus height, stays at 100
                    // percent. Example: height 20 and Y 79.5 set Y to 80.
                    if (((modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).YPercentage + (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).HeightPercentage + dblMovementPercentageValue) <= 100)
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).YPercentage += dblMovementPercentageValue;
                    }
                    else
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).YPercentage = 100 - (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).HeightPercentage;
                    }                    
                }
            }
        }

        /// <summary>
        /// Function to adjust the focus section position of the selected overlay tab (Moved Left)
        /// </summary>
        private void ModularStreaming_BtnMoveLeft_ButtonHeldDown(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {                    
                    if (((modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).XPercentage - dblMovementPercentageValue) >= 0)
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).XPercentage -= dblMovementPercentageValue;
                    }
                    else
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).XPercentage = 0;    
                    }
                }
            }
        }

        /// <summary>
        /// Function to adjust the focus section position of the selected overlay tab (Moved Right)
        /// </summary>
        private void ModularStreaming_BtnMoveRight_ButtonHeldDown(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {                    
                    if (((modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).XPercentage + (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).WidthPercentage + dblMovementPercentageValue) <= 100)
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).XPercentage += dblMovementPercentageValue;
                    }
                    else
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).XPercentage = 100 - (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).WidthPercentage;
                    }
                }
            }
        }

        /// <summary>
        /// Function to adjust the focus section position of the selected overlay tab (Increase Height)
        /// </summary>
        private void ModularStreaming_BtnIncreaseHeight_ButtonHeldDown(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {                    
                    (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).HeightPercentage += dblSizingPercentageValue;                    
                }
            }
        }

        /// <summary>
        /// Function to adjust the focus section position of the selected overlay tab (Decrease Height)
        /// </summary>
        private void ModularStreaming_BtnDecreaseHeight_ButtonHeldDown(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {                
                    if (((modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).HeightPercentage - dblSizingPercentageValue) >= 0)
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).HeightPercentage -= dblSizingPercentageValue;
                    }
                    else
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).HeightPercentage = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Function to adjust the focus section position of the selected overlay tab (Increase Width)
        /// </summary>
        private void ModularStreaming_BtnIncreaseWidth_ButtonHeldDown(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {                    
                    (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).WidthPercentage += dblSizingPercentageValue;                   
                }
            }
        }

        /// <summary>
        /// Function to adjust the focus section position of the selected overlay tab (Decrease Width)
        /// </summary>
        private void ModularStreaming_BtnDecreaseWidth_ButtonHeldDown(object sender, RoutedEventArgs e)
        {
            if (modularStreamingWindow != null)
            {
                if (modularStreamingWindow.lvFocusSections.SelectedIndex != -1)
                {                    
                    if (((modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).WidthPercentage - dblSizingPercentageValue) >= 0)
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).WidthPercentage -= dblSizingPercentageValue;
                    }
                    else
                    {
                        (modularStreamingWindow.lvFocusSections.SelectedItem as StreamFocusSection).WidthPercentage = 0;
                    }
                }
            }
        }
       
        #endregion

        /// <summary>
        /// Function that creates a new Focus Section for obtaining the readings and outputs it to the graph. The name is ensured to be unique
        /// </summary>
        public void AddFocusSection()
        {
            // InputBox returns an empty string on cancel, and CreateFocusSection rejects it, so
            // cancelling adds nothing.
            string strInput = Microsoft.VisualBasic.Interaction.InputBox("Please Input Unique Section Name:", "Add Section", "", -1, -1);
            // The new section is appended last, which is why the lines below address it as
            // FocusSections[Count - 1].
            if (CreateFocusSection(strInput, ID))
            {
                var colorGenerator = new Random();
                //To generate a random color to differentiate between focus sections
                Color color1 = Color.FromArgb(colorGenerator.Next(100), colorGenerator.Next(100), colorGenerator.Next(100)); //To ensure that the color created is not too bright as it might cause the resulting elleza to be invisible
                FocusSections[FocusSections.Count - 1].ElleZaColour = color1;
                System.Windows.Media.Color mediaColor = System.Windows.Media.Color.FromArgb(color1.A, color1.R, color1.G, color1.B);
                FocusSections[FocusSections.Count - 1].PanelColour = new System.Windows.Media.SolidColorBrush(mediaColor);

                // The elleza is only created while the stream window is open. The shown Add
                // button is part of that window.
                if (modularStreamingWindow != null)
                {
                    if (modularStreamingWindow != null)
                    {
                        //To update the postion of the new Focus Section Tab (As it is defaulted to 0,0)
                        double dblHeight = modularStreamingWindow.streamControl.RenderSize.Height;
                        double dblWidth = modularStreamingWindow.streamControl.RenderSize.Width;
                        // A new section defaults to position 0,0, so the overlay is sized from the
                        // current stream area straight away instead of waiting for a resize.
                        FocusSections[FocusSections.Count - 1].UpdateCanvas(dblHeight, dblWidth);
                        modularStreamingWindow.lvFocusSections.SelectedIndex = modularStreamingWindow.lvFocusSections.Items.Count - 1;

                        FindGraph(FormDisplay).AddGraph(FocusSections[FocusSections.Count-1].GraphDescription, FocusSections[FocusSections.Count - 1].ElleZaColour, null, true);
                    }
                }
            }
        }

        /// <summary>
        /// Functon to remove a Focus Section given its name
        /// </summary>
        public void RemoveFocusSection(string FocusSectionName)
        {
            StreamFocusSection sectionToRemove = null;

            foreach (StreamFocusSection section in FocusSections)
            {
                if (section.Title == FocusSectionName)
                {
                    sectionToRemove = section;
                    // The elleza is removed from the graph currently chosen by FormDisplay.
                    FindGraph(FormDisplay).RemoveGraph(section.GraphDescription);

                }
            }

            // When no title matches, sectionToRemove stays null. Remove then returns false and the
            // collection is unchanged.
            FocusSections.Remove(sectionToRemove);
        }

        /// <summary>
        /// Function to create and add a new Focus Section into the Focus Sections list
        /// </summary>
        private bool CreateFocusSection(string Name, int ID)
        {
            bool bNameInUse = false;

            // Blank or whitespace-only names are rejected. Name must not be null, or Trim throws.
            if (Name.Trim() == "")
            {
                return false;
            }

            foreach (StreamFocusSection section in FocusSections)
            {
                // Uniqueness is checked by exact, case-sensitive title match against existing
                // sections.
                if (section.Title == Name)
                {
                    bNameInUse = true;
                    break;
                }
            }

            if (bNameInUse)
            {
                return false;
            }
            else
            {
                StreamFocusSection newSection = new StreamFocusSection(Name,ID);
                FocusSections.Add(newSection);
                return true;
            }
        }

        /// <summary>
        /// Function to toggle the visibility of a Focus Section Plot (Show/Hide ElleZa)
        /// </summary>
        public void ctxMenu_ToggleElleZaVisibility(object sender, RoutedEventArgs e)
        {
            MenuItem menuItemClicked = sender as MenuItem;
            // The menu item's Tag holds the line's description. That description is the key into
            // both the legend and dictLineGraph.
            string itemName = menuItemClicked.Tag.ToString();

            Graph graphControl = FindGraph(FormDisplay);
            for (int i = 0; i < graphControl.lstLegend.Items.Count; i++)
            {
                LegentItem legendItem = graphControl.lstLegend.Items[i] as LegentItem;
                if (legendItem.Description == itemName)
                {
                    // Only the Hidden state counts as hidden. Any other state, Collapsed included,
                    // is treated as visible and becomes Hidden.
                    if (graphControl.dictLineGraph[itemName].lineChart.Visibility == Visibility.Hidden)
                    {                        
                        legendItem.IsCheck = true;
                        graphControl.dictLineGraph[itemName].lineChart.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        legendItem.IsCheck = false;
                        graphControl.dictLineGraph[itemName].lineChart.Visibility = Visibility.Hidden;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Function to change the color of a Focus Section Plot (Edit ElleZa Color)
        /// </summary>
        public void ctxMenu_ChangeElleZaColor(object sender, RoutedEventArgs e)
        {
            MenuItem menuItemClicked = sender as MenuItem;
            string itemName = menuItemClicked.Tag.ToString();
            bool bFound = false;
            for (int i = 0; i < FindGraph(FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem legendItem = FindGraph(FormDisplay).lstLegend.Items[i] as LegentItem;
                if(legendItem.Description == itemName)
                {
                    // The legend item is selected first because the graph's own colour handler
                    // works on the selected legend entry.
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(FormDisplay).lstLegend.Items[i];
                    bFound = true;
                    break;
                }
            }

            if (bFound)
            {
                FindGraph(FormDisplay).LineMenuColor_Click(sender, e);
            }
        }

        /// <summary>
        /// Function to change the Offset for a Focus Section Plot (Add ElleZa Offset)
        /// </summary>
        public void ctxMenu_ChangeElleZaXOffset(object sender, RoutedEventArgs e)
        {
            MenuItem menuItemClicked = sender as MenuItem;
            string itemName = menuItemClicked.Tag.ToString();
            bool bFound = false;
            for (int i = 0; i < FindGraph(FormDisplay).lstLegend.Items.Count; i++)
            {
                LegentItem legendItem = FindGraph(FormDisplay).lstLegend.Items[i] as LegentItem;
                if (legendItem.Description == itemName)
                {
                    // The legend item is selected first because the graph's offset handler works
                    // on the selected legend entry.
                    FindGraph(FormDisplay).lstLegend.SelectedItem = FindGraph(FormDisplay).lstLegend.Items[i];
                    bFound = true;
                    break;
                }
            }

            if (bFound)
            {
                FindGraph(FormDisplay).LineMenuOffset_Click(sender, e);
            }
        }

        /// <summary>
        /// Function to change the selected focus section property (Plot Line Color) only when in the Visual Component. While the Plot Line Color is changed from the Graph Legend
        /// </summary>
        public void Chrt1_OnLineColorChanged(object sender, LegentItem e)
        {
            try
            {
                int iValue = 0;
                //if code is FF unknow why will be 8 digit color code
                if (e.LineColor.Length > 7)
                {
                    iValue = int.Parse(e.LineColor.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    iValue = int.Parse(e.LineColor.Replace("#", "FF"), System.Globalization.NumberStyles.HexNumber);
                }
                var color = System.Drawing.Color.FromArgb(iValue);

                System.Drawing.Color graphColor = color;
                System.Windows.Media.Color panelColor = System.Windows.Media.Color.FromArgb(graphColor.A, graphColor.R, graphColor.G, graphColor.B);

                foreach (StreamFocusSection section in FocusSections)
                {
                    // A panel matches when its graph description appears anywhere within the
                    // legend description. Overlapping names can recolour more than one section.
                    if (e.Description.IndexOf(section.GraphDescription) != -1)//if found 
                    {
                        section.PanelColour = new System.Windows.Media.SolidColorBrush(panelColor);
                    }
                }
            }
            catch (Exception ero)
            {
                Logger.WriteLog(this.GetType().Name, "Chrt1_OnLineColorChanged(object sender, LegentItem e)", ero.Message);
                return;
            }

        }
        #endregion

        #region ModularStreamRuntime RunSequence Functions
        /// <summary>
        /// Function to handle what happens when the RUN button is pressed. Stream is started, Recording of data begins
        /// </summary>
        public void StartRun()
        {
            try
            {
                //To obtain the current values set for the OCR process
                bool bNumberReadSuccessfully = ApplyOCRParameters();
                // The run is refused when any sporadic parameter fails to parse. In that case no
                // graph is cleared and no stream is started.
                if (!bNumberReadSuccessfully)
                {
                    System.Windows.MessageBox.Show("There was an error setting the parameters for OCR. Ensure that the parameters are numeric", "Invalid Parameter Values Entered", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // The standalone graph, index 2, keeps its own timebase, so it is reset before
                // logging starts.
                if (FormDisplay == 2)
                {
                    mParent.ExternalControl.BRIVATRATabControl_ResetTimebase();
                }

                //To clear all previous graph values for a fresh logging
                foreach (CLineGraph lineGraph in FindGraph(FormDisplay).dictLineGraph.Values)
                {
                    lineGraph.ClearGraph();
                }

                // IsStart must be true before PlayStream and the capture thread start. StopStream
                // checks it to decide whether the stream may stop when the window closes.
                IsStart = true;
                SetContextMenu(false);

                if (RuntimeStream != null)
                {
                    InitializeModularStreamingWindow();
                    PlayStream();
                }

                // A new thread is started on every StartRun. If StartRun is called again before
                // IsStart has been cleared and the old loop has exited, two loops read and plot at
                // once.
                System.Threading.Thread thrCaptureValues = new System.Threading.Thread(ThreadCaptureValues);
                thrCaptureValues.Start();
            }
            catch (Exception ero)
            {
                Logger.WriteLog(this.GetType().Name, "StartRun()", ero.Message);
            }
        }

        /// <summary>
        /// Function to be used when the data retrieval is running on a Sequence
        /// </summary>
        private void ThreadCaptureValues()
        {
            // The loop keeps running until IsStart is cleared by StopRun or Detached. The flag is
            // read without synchronisation, so the thread can finish one more pass and sleep after
            // a stop.
            while (IsStart)
            {
                if(StreamImage != null)
                {
                    // All OCR work runs on the stream control's dispatcher thread, so the UI is
                    // blocked while every focus section is read. A long interval list of sections
                    // slows the window by that much.
                    RuntimeStreamControl.Dispatcher.Invoke(() =>
                    {
                        BitmapToPixConverter pixConverter = new BitmapToPixConverter();
                        using (Pix pixImage = pixConverter.Convert(StreamImage))
                        foreach (StreamFocusSection section in FocusSections)
                        {
                            // Sections store their position and size as percentages of the frame,
                            // so they stay valid at any stream resolution. Example: a 640x480
                            // frame with XPercentage 25 and WidthPercentage 10 gives a region
                            // starting at x 160 that is 64 pixels wide.
                            double posX = StreamImage.Width * section.XPercentage / 100;
                            double posY = StreamImage.Height * section.YPercentage / 100;
                            double Area_Width = StreamImage.Width * section.WidthPercentage / 100;
                            double Area_Height = StreamImage.Height * section.HeightPercentage / 100;

                            // Convert.ToInt32 rounds to the nearest integer, using banker's
                            // rounding on .5, so edges can shift by a pixel.
                            var regionOfInterest = new Tesseract.Rect(Convert.ToInt32(posX), Convert.ToInt32(posY), Convert.ToInt32(Area_Width), Convert.ToInt32(Area_Height));

                            // The grayscale Pix is disposed after its page. Each section in each
                            // pass makes its own copy.
                            using (Pix grayImage = pixImage.ConvertRGBToGray())  //To reduce processing time, convert the image to grayscale
                            using (Tesseract.Page page = tesseractEngine.Process(grayImage, regionOfInterest))
                            {
                                double number = 0;
                                string strResult = page.GetText();
                                // The text is accepted only if the whole string parses as a
                                // double. Text containing stray spaces between digits, or several
                                // numbers, fails. That reading is skipped, and the section keeps
                                // its previous value.
                                bool bNumberReadSuccessfully = double.TryParse(strResult, out number);
                                if (bNumberReadSuccessfully)
                                {
                                    //To round off the readings to two decimal places
                                    number = Math.Round(number, 2);
                                    //To apply the corrected value
                                    double dblCorrectedValue = section.GetApproriateValue(number, SporadicReading_Threshold, SporadicReading_RecordedCount, SporadicReading_LowThreshold, SporadicReading_HighThreshold);
                                    section.RecordedValue = dblCorrectedValue;
                                    // The target is the graph picked by FormDisplay at enable
                                    // time. If that index is outside 0-2, FindGraph returns null
                                    // and this line throws inside the dispatcher call.
                                    FindGraph(FormDisplay).UpdateGraph(section.GraphDescription, dblCorrectedValue);
                                }
                            }
                        }
                    });
                }
                // Re-armed after every pass, so the frame handler replaces StreamImage at most
                // once per interval. The first pass after StartRun finds StreamImage null (unless
                // an earlier run left one) and only arms the flag.
                bCanTakeImageBitmap = true;

                //Sleep before taking new image
                System.Threading.Thread.Sleep(Sleep);
            }
        }

        /// <summary>
        /// Function to stop the data retrieval sequence (to be initialized by the STOP button)
        /// </summary>
        public void StopRun()
        {
            try
            {               
                IsStart = false;
                SetContextMenu(true);
                StopStream(); //To stop stream when stopping the Run Process
            }
            catch (Exception ero)
            {
                Logger.WriteLog(this.GetType().Name, "StopRun()", ero.Message);
            }
        }
        #endregion

        #region ModularStreamRuntime Context Menu (Before and After RUN) Function
        /// <summary>
        /// Function to toggle the Context Menu that appears when you right click on the tab in the Main window
        /// </summary>
        /// <param name="bPlayEnabled">True - Shows option that allows the sequence to begin (Play); False - Shows option to Stop the Sequence and to Show the Stream Overlay (after pressing RUN)</param>
        private void SetContextMenu(bool bPlayEnabled)
        {
            usrControl.ContextMenu.Items.Clear();

            MenuItem pMenu1 = new MenuItem() { Header = "Play" };
            pMenu1.Click += new RoutedEventHandler(PlayContextMenu);

            MenuItem pMenu2 = new MenuItem() { Header = "Stop" };
            pMenu2.Click += new RoutedEventHandler(StopContextMenu);

            MenuItem pMenu3 = new MenuItem() { Header = "Remove From Graph" };
            pMenu3.Click += new RoutedEventHandler(RemoveFromGraphContextMenu);

            MenuItem pMenu4 = new MenuItem() { Header = "Show Stream" };
            pMenu4.Click += new RoutedEventHandler(ShowStream_Click);

            if (bPlayEnabled)
            {
                // The first entry is a disabled header with the item name, followed by a
                // separator. Before a run it offers Play and Remove. During a run it offers Stop,
                // Show Stream and Remove.
                usrControl.ContextMenu.Items.Insert(0, new MenuItem() { Header = ITEM_NAME, IsEnabled = false });
                usrControl.ContextMenu.Items.Insert(1, new Separator());
                usrControl.ContextMenu.Items.Insert(2, pMenu1);
                usrControl.ContextMenu.Items.Insert(3, pMenu3);
            }
            else
            {
                usrControl.ContextMenu.Items.Insert(0, new MenuItem() { Header = ITEM_NAME, IsEnabled = false });
                usrControl.ContextMenu.Items.Insert(1, new Separator());
                usrControl.ContextMenu.Items.Insert(2, pMenu2);
                usrControl.ContextMenu.Items.Insert(3, pMenu4);
                usrControl.ContextMenu.Items.Insert(4, pMenu3);
            }
        }

        /// <summary>
        /// Event to trigger when the 'PLAY' option has been clicked in the context menu
        /// </summary>
        private void PlayContextMenu(object sender, RoutedEventArgs e)
        {
            StartRun();
        }

        /// <summary>
        /// Event to trigger when the 'STOP' option has been clicked in the context menu
        /// </summary>
        private void StopContextMenu(object sender, RoutedEventArgs e)
        {
            StopRun();
        }

        /// <summary>
        /// Event to trigger when the 'Remove From Graph' option has been clicked in the context menu
        /// </summary>
        private void RemoveFromGraphContextMenu(object sender, RoutedEventArgs e)
        {
            Detached();
        }
        #endregion

        #region ModularStreamRuntime Stream Functions
        /// <summary>
        /// Function to start the stream in the stream window
        /// </summary>
        public void PlayStream()
        {
            // RuntimeStream must be non-null here. Every shown caller checks it before calling
            // PlayStream.
            if (RuntimeStream.Stream != null)
            {
                // Guards against attaching the frame handler twice while the stream is already
                // running.
                if (!bStreamPlaying)
                {
                    RuntimeStreamControl.Stream = this.RuntimeStream.Stream;
                    // The handler is attached before Start so the first frames are not missed.
                    RuntimeStreamControl.Stream.FrameRecieved += HandleFrameReceived;
                    RuntimeStreamControl.Stream.Start();
                    bStreamPlaying = true;
                }
            }
        }

        /// <summary>
        /// Function to stop the stream in the stream window
        /// </summary>
        /// <param name="bForceStop">If True this function is used to handle forced stop of the stream gracefully (Disabling of the Equipment, etc)</param>
        public void StopStream(bool bForceStop = false)
        {
            if (!bForceStop)
            {
                if (RuntimeStream != null)
                {
                    // On a normal stop the stream stops only when neither user still needs it.
                    // Closing the window during a run leaves the stream feeding the capture loop.
                    // StopRun with the window open leaves the preview running.
                    if (modularStreamingWindow == null && !IsStart)
                    {
                        // This is reached only if PlayStream set RuntimeStreamControl.Stream.
                        // RuntimeStream being set by Enable alone does not guarantee that.
                        RuntimeStreamControl.Stream.FrameRecieved -= HandleFrameReceived;
                        RuntimeStreamControl.Stream.Stop();
                    }                   
                }
            }
            else
            {
                // A forced stop ignores window and run state. It only needs a stream to have been
                // attached.
                if (RuntimeStreamControl.Stream != null)
                {
                    RuntimeStreamControl.Stream.FrameRecieved -= HandleFrameReceived;
                    RuntimeStreamControl.Stream.Stop();
                }
            }
           
            // The flag is cleared even when the stream was left running. The next PlayStream then
            // subscribes HandleFrameReceived again and calls Start on it once more.
            bStreamPlaying = false;
        }
        #endregion

        #region ModularStreamRuntime Other Functions
        /// <summary>
        /// Function to be used to set the values set in the UI for the OCR Reader
        /// </summary>
        private bool ApplyOCRParameters()
        {
            try
            {
                // Spaces are stripped before parsing so padded input is accepted. Any other
                // non-numeric text throws, is logged, and makes StartRun abort. Values parsed
                // before the failing field stay applied.
                SporadicReading_Threshold = double.Parse(usrSetting.txtboxSporadicValue_Threshold.Text.Replace(" ", ""));
                SporadicReading_RecordedCount = double.Parse(usrSetting.txtboxSporadicValue_RecordedCount.Text.Replace(" ", ""));
                SporadicReading_LowThreshold = double.Parse(usrSetting.txtboxSporadicValue_LowThreshold.Text.Replace(" ", ""));
                SporadicReading_HighThreshold = double.Parse(usrSetting.txtboxSporadicValue_HighThreshold.Text.Replace(" ", ""));

                return true;
            }
            catch (Exception ero)
            {
                Logger.WriteLog(this.GetType().Name, "ApplyOCRParameters", ero.Message);
                return false;
            }
        }

        /// <summary>
        /// Function to be performed whenever the Equipment is 'Removed from Planner'
        /// </summary>
        public void Detached()
        {
            // The run flag is cleared first so the capture loop exits and the normal stop path
            // does not keep the stream alive.
            IsStart = false;
            EquipmentStatus = "";

            if (modularStreamingWindow != null)
            {
                // Closing raises Closed, which already calls a normal StopStream. The forced stop
                // below then handles the case where the stream is still attached.
                modularStreamingWindow.Close();
            }

            StopStream(true);

            RemoveAllGraph();
        }

        /// <summary>
        /// Function to remove all graphs related to the Equipment. This would ideally be used when the equipment has been removed from the Equipment Planner
        /// </summary>
        private void RemoveAllGraph()
        {
            try
            {
                // Graph and panel removal touches UI elements, so it is marshalled to the
                // control's dispatcher in case Detached comes from another thread.
                usrControl.Dispatcher.Invoke(() =>
                {
                    mParent.ExternalControl.RemoveItem(usrControl);
                    mParent.RemoveItem(1, usrControl);
                    mParent.RemoveItem(2, usrControl);

                    foreach (StreamFocusSection section in this.FocusSections)
                    {                        
                        // Lines are removed from all three graphs because the one a section was
                        // plotted to may have changed since it was added.
                        FindGraph(0).RemoveGraph(section.GraphDescription);
                        FindGraph(1).RemoveGraph(section.GraphDescription);
                        FindGraph(2).RemoveGraph(section.GraphDescription);
                    }
                });

            }
            catch (Exception ero)
            {
                Logger.WriteLog(this.GetType().Name, "RemoveAllGraph()", ero.Message);
            }
        }

        /// <summary>
        /// To obtain the graph the Focus Section will be recorded to
        /// </summary>
        private Graph FindGraph(int intType)
        {
            // 0 and 1 are the main window's two charts, 2 is the standalone window's graph. Any
            // other value gives null, and every shown caller then dereferences the result.
            switch (intType)
            {
                case 0:
                    return mParent.chrt1;
                case 1:
                    return mParent.chrt2;
                case 2:
                    return mParent.ExternalControl.grphStandalone;
            }
            return null;
        }

        /// <summary>
        /// To be used when restoring data from a file upon application startup
        /// </summary>
        public override void LoadState()
        {
            // The device list binding is restored after loading state, since the parameterless
            // constructor does not set it.
            usrSetting.listViewDevices.ItemsSource = this.VideoSourceStreams;

            SetContextMenu(true);
        }
        #endregion
    }
}
