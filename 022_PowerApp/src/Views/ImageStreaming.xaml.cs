/*
 * Shows a live thermal picture and saves images to a chosen folder, either one at a time or
 * repeatedly on a timer. The save button's label holds the current state: "Save" in manual mode
 * calls SaveSnapshot on ImageSave, "Run" starts the timer, and "Stop" stops it and resets the
 * image counter. The radio buttons switch between manual and auto mode by relabelling that button
 * and showing or hiding the interval fields. Each timer tick draws an overlay onto the bitmap of
 * _image and saves it under a counter-and-timestamp name in directoryPath, which the browse dialog
 * can change. Selecting a measurement point in the list only updates a caption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Flir.Atlas.Image;
using PowerApp;
using PowerApp.ExternalEquipment;
using System.Windows.Forms;
using static Flir.Atlas.Image.ThermalImage;
using System.Security.Policy;
using System.Windows.Ink;

namespace PowerApp.Views
{
    public partial class ImageStreaming : Window
    {
       
        /// <summary>
        /// The constructor points this at the pictureBox element declared in XAML.
        /// </summary>
        public System.Windows.Controls.Image PictureBox
        {
            get;
            set;
        }

        /// <summary>
        /// Used only by the manual "Save" branch. It has to be assigned from outside before that
        /// branch runs; if it is null, the resulting exception is caught and logged by the click
        /// handler.
        /// </summary>
        public Flir.Atlas.Image.ImageBase ImageSave
        {
            get;
            set;
        }
        /// <summary>
        /// Source of the bitmap for timed saves; the manual path uses ImageSave instead.
        /// </summary>
        ThermalImageFile _image = new Flir.Atlas.Image.ThermalImageFile();
        
        /// <summary>
        /// indicates whether the form is disposed
        /// </summary>
        public bool IsDisposed = false;


        /// <summary>
        /// FLIR.UI.LiveImageStreaming --- LIVE IMAGE STREAMING START ----
        /// </summary>
        string directoryPath = @"C:\Northwind\PowerTestApp\Report\FLIR\";
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that runs the message loop, which lets
        /// the tick handler write to textBlockfilePath directly. The interval of 1000 ms set in the
        /// constructor is replaced whenever Run is pressed.
        /// </summary>
        private readonly System.Windows.Forms.Timer mTimerSaveImage = new System.Windows.Forms.Timer();
        string mFileName = "C:\\Northwind\\PowerTestApp\\Report\\FLIR\\"+"\\"+"Image00";
        /// <summary>
        /// Numbers timed saves starting from 1. It is reset to 0 by Stop and by switching to manual
        /// mode.
        /// </summary>
        int mImageCount = 0;
        DateTime now = System.DateTime.Now;
        String mTimeStamp = "";
        /// <summary>
        /// The timer is only configured here; nothing is saved until Run starts it.
        /// </summary>
        public ImageStreaming()
        {
            InitializeComponent();
            PictureBox = new System.Windows.Controls.Image();
            PictureBox = pictureBox;
            IsDisposed = false;

            mTimerSaveImage.Interval = 1000;
           
            mTimerSaveImage.Tick += mTimerSaveImage_Tick;
        }


        /// <summary>
        /// Timer event function saving an image on each tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTimerSaveImage_Tick(object sender, EventArgs e)
        {

            try
            {
                // The timestamp already begins with an underscore, so the third tick produces a
                // name such as Image_3__YYYY_MM_DD_hh_mm_ss.jpg, with a double underscore.
                now = System.DateTime.Now;
                mTimeStamp = String.Format("_{0}_{1}_{2}_{3}_{4}_{5}", now.Year, now.Month.ToString("D2"), now.Day.ToString("D2"), now.Hour.ToString("D2"), now.Minute.ToString("D2"), now.Second.ToString("D2"));
                mImageCount++;
                mFileName = directoryPath + "Image_" + mImageCount.ToString() + "_" + mTimeStamp + ".jpg";
                _image.Save(mFileName, Image());
                   
                

                textBlockfilePath.Text = "Saved : " + mFileName;

                

            }
            catch (Exception ex)
            {
                Logger.WriteLog("ImageStreaming", "mTimerSaveImage_Tick(object sender, EventArgs e)", ex.Message);
                // After logging, the exception is rethrown, so a failed save propagates out of the
                // Tick handler instead of being skipped.
                throw;
            }
        }

        /// <summary>
        /// Close event function
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // The timer is stopped and disposed so that no tick can touch the window's controls
            // after it has closed.
            IsDisposed = true;
            mTimerSaveImage.Stop();
            mTimerSaveImage.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Close event function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            IsDisposed = true;
            base.OnClosed(e);
        }

     
        /// <summary>
        /// Saves button event function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSaveFlirImage_Click(object sender, RoutedEventArgs e)
        {
            
          
            try
            {
                now = System.DateTime.Now;
                mTimeStamp = String.Format("_{0}_{1}_{2}_{3}_{4}_{5}", now.Year, now.Month.ToString("D2"), now.Day.ToString("D2"), now.Hour.ToString("D2"), now.Minute.ToString("D2"), now.Second.ToString("D2"));
                mFileName = directoryPath + "Image_"  + mTimeStamp + ".jpg";
                // The branch is chosen by comparing the button label with the exact strings this
                // class assigns, so those strings must stay in step with the ones set in the radio
                // button handlers.
                if (buttonSaveFlirImage.Content.ToString() == "Save")
                {                    
                   
                  
                   
                    ImageSave.SaveSnapshot(mFileName);
                    textBlockfilePath.Text = "Saved : " + mFileName;
                }

                else if (buttonSaveFlirImage.Content.ToString() == "Stop")
                {
                    mImageCount = 0;
                    buttonSaveFlirImage.Content = "Run";
                    mTimerSaveImage.Stop();
                   
                      
                    textBlockfilePath.Text = "";
                   
                    
                }
                else if (buttonSaveFlirImage.Content.ToString() == "Run")    
                {
                    buttonSaveFlirImage.Content = "Stop";
                    // The text box accepts digits only, so an entry of "5" gives an interval of
                    // 5000 ms.
                    mTimerSaveImage.Interval = Convert.ToInt32(textBoxTimeInterval.Text) * 1000; //Convert Second to Millisecond
                    mTimerSaveImage.Start();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ImageStreaming", "ButtonSaveFlirImage_Click(object sender, RoutedEventArgs e)", ex.Message);                
                
            }

        }

        /// <summary>
        /// Manual Run option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButtonManualRun_Checked(object sender, RoutedEventArgs e)
        {
            // The Checked event can fire while InitializeComponent is still building the window,
            // before the button exists, and this guard skips that early call.
            if (buttonSaveFlirImage == null)
                return;
            mTimerSaveImage.Stop();
            mImageCount = 0;
            buttonSaveFlirImage.Content = "Save";
            textBoxTimeInterval.IsEnabled = false;
            textBoxTimeInterval.Visibility = Visibility.Hidden;
            textBlockUnit.Visibility = Visibility.Hidden;
            textBlockTimeInterval.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Auto run option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButtonAutoRun_Checked(object sender, RoutedEventArgs e)
        {
            // Switching to auto mode only relabels the button; the timer starts later, when Run is
            // pressed.
            buttonSaveFlirImage.Content = "Run";
            textBoxTimeInterval.IsEnabled = true;
            textBoxTimeInterval.Visibility = Visibility.Visible;
            textBlockUnit.Visibility = Visibility.Visible;
            textBlockTimeInterval.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Browse button event function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {

            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.ShowDialog();
                // If no folder is selected, SelectedPath is left empty and the current directory
                // is kept. The trailing backslash is needed because file names are appended
                // directly.
                if (folderBrowserDialog.SelectedPath != "")
                    directoryPath = folderBrowserDialog.SelectedPath + @"\";
            }
        }

        /// <summary>
        /// Image function used in timer event function
        /// </summary>
        /// <returns></returns>
        private Bitmap Image()
        {
            // The overlay is drawn straight onto the bitmap that _image.Image returns, and that
            // same bitmap is returned. Only the Graphics object is disposed.
            Bitmap bmp = _image.Image;
            using (Graphics graph = Graphics.FromImage(bmp))
            {                
               
                Overlay overlay = new Overlay(_image);
                overlay.Draw(graph);                
            }
            return bmp;
        }

        /// <summary>
        /// TextBox Validation - Numbers Only
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxTimeInterval_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Marking the input as handled rejects any typed text that contains a character other
            // than 0 to 9.
            e.Handled = new Regex("[^0-9]").IsMatch(e.Text);
        }

        private void lvFLIRPoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FLIRFocusPoint point = lvFLIRPoints.SelectedItem as FLIRFocusPoint;

            if (point != null)
            {
                
                // These two points are identified by their titles alone and are labelled non
                // movable; any other title is shown unchanged.
                if (point.Title == "Max Temp" || point.Title == "Min Temp")
                {
                    txtCurrentSelectedPoint.Text = "Currently Selected Measurement Point: " + point.Title + " (Non Movable)";
                }
                else
                {
                    txtCurrentSelectedPoint.Text = "Currently Selected Measurement Point: " + point.Title;
                }
            }
            else
            {
                txtCurrentSelectedPoint.Text = "Currently Selected Measurement Point: None";
            }

        }
    }
}
