/*
 * Streams live frames from a thermal camera found through the Atlas discovery API and redraws
 * them, with temperature markers, into a WPF window. ConnectCamera creates and connects the camera
 * and blocks until it reports connected. The camera's Image_Changed event only sets a dirty flag.
 * A WinForms timer checks that flag every 20 ms and, under the image lock, has ImageProcessingNew
 * measure the frame, update parentRuntime.FocusPoints and render a bitmap for the picture box. A
 * second timer saves snapshots of the last frame seen by the refresh tick at a fixed number of
 * seconds.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;

using Flir.Atlas.Image;
using Flir.Atlas.Live;
using Flir.Atlas.Live.Discovery;
using Flir.Atlas.Live.Device;
using System.IO;
using System.Windows.Media.Imaging;
using Point = System.Drawing.Point;
using ImageFormat = Flir.Atlas.Live.Discovery.ImageFormat;


using PowerApp.Views;
namespace PowerApp
{
    /// <summary>
    /// Holds one camera connection, one lazily built ImageStreaming window and two timers. The
    /// first two entries of parentRuntime.FocusPoints are the hottest and coldest points; entries
    /// from index 2 onward are user spots.
    /// </summary>
    public class ThermalCameraStreaming : ExternalEquipment.PowerAppEquipmentBase
    {
        /// <summary>
        /// Redraw timer. It ticks on the UI message loop and only renders when mIsDirty shows that
        /// a new frame has arrived.
        /// </summary>
        private readonly Timer mTimerRefreshUi = new Timer();
        /// <summary>
        /// Snapshot timer. Its interval is set from ImageSaveInterval in Connect before it starts.
        /// </summary>
        private readonly Timer mTimerSaveImage = new Timer();
        /// <summary>
        /// Created on first Connect or ReopenClosedCamera, and built again whenever it has been
        /// disposed.
        /// </summary>
        private ImageStreaming mImageStreamWindow = null;
        public ImageStreaming ImageStreamWindow
        {
            get { return mImageStreamWindow; }
        }


        private Discovery _discovery;
        private Camera mCamera;
        /// <summary>
        /// Last frame taken from the camera in mTimerRefreshUi_Tick. The click handler and the save
        /// timer read it between ticks, and it is null until the first frame is drawn.
        /// </summary>
        private ThermalImage mThermalImage;
        public ExternalEquipment.FLIR.FLIRRuntime parentRuntime { get; set; }

        public ThermalImage GetImage { get; set; }
        public BitmapImage GetBitmapImage { get; set; }
        public static bool IRImageReaderFormClosed { get; set; }
        public Point GetHotSpot { get; set; }
        public Point GetColdSpot { get; set; }
        public Point GetAreaSpot { get; set; }
        public double GetSpotTemprature { get; set; } = 0;
        public double GetMaxTemprature { get; set; } = 0;
        public double GetMinTemprature { get; set; } = 0;
        public double GetAverageTemprature { get; set; } = 0;

        public bool ImageFormClosed { get; set; } = false;
        public static bool PhotoViewerFormClosed { get; set; }


        /// <summary>
        /// Also set to true by AddDevice as soon as a matching device is found, before any
        /// connection exists.
        /// </summary>
        public bool IsCamaraConnected { get; set; } = false;
        public CameraDeviceInfo SelectedCameraDevice { get; set; }

        public bool IsStandaloneWindow { get; set; } = false;
        public string ImageStorePath { get; set; }
        public bool bClearImages { get; set; }
        public string ImageStreamingWindowTitle { get; set; }
        public bool IsImageSaveEnbled { get; set; } = false;
        public int ImageSaveInterval { get; set; } = 5;

        /// <summary>
        /// Set on the camera's event thread by Image_Changed and cleared by the refresh tick, so
        /// each new frame is drawn at most once.
        /// </summary>
        private bool mIsDirty = false;
        private string mDefaultImageStorePath = @"C:\BRIVATRA\PowerTestApp\Report\FLIR\";
        /// <summary>
        /// Folder that snapshots are written into. Only CreateFolderName assigns it.
        /// </summary>
        private string mImageFilePath = "";
        private int mImageCount = 0;


        #region Initialization

        public ThermalCameraStreaming()
        {
            // A 20 ms interval means up to about 50 checks a second. Work is only done when
            // mIsDirty is set.
            mTimerRefreshUi.Interval = 20;
            mTimerRefreshUi.Tick += mTimerRefreshUi_Tick;
            mTimerSaveImage.Tick += mTimerSaveImage_Tick;
        }

        #endregion
        #region Methods


        /// <summary>
        /// Needs SelectedCameraDevice, normally filled by AddDevice, and parentRuntime, which must
        /// be set before the window is built. ConnectCamera runs outside the try block, so an
        /// unsupported streaming format throws to the caller instead of being logged.
        /// </summary>
        public bool Connect()
        {
            bool isConnected = false;
            if (SelectedCameraDevice == null) { return false; }
            isConnected = ConnectCamera(SelectedCameraDevice);
            if (isConnected)
            {
                if (!mTimerRefreshUi.Enabled) { mTimerRefreshUi.Enabled = true; }
                mTimerRefreshUi.Start();
            }
            try
            {
                // Builds a new window when none exists or the old one was disposed, and wires the
                // point list to the shared FocusPoints collection. The same steps appear in
                // ReopenClosedCamera.
                if ((mImageStreamWindow == null) || (mImageStreamWindow.IsDisposed == true))
                {
                    mImageStreamWindow = new ImageStreaming();
                    mImageStreamWindow.lvFLIRPoints.ItemsSource = parentRuntime.FocusPoints;
                    mImageStreamWindow.btnAddPoint.Click += ImageStreamingAddPoint;
                    mImageStreamWindow.btnRemovePoint.Click += ImageStreamingRemovePoint;
                    mImageStreamWindow.pictureBox.MouseDown += ImageStreamingChangePointCoordinates;
                }

                // Only the empty string is skipped here, so a null title is still assigned.
                if (ImageStreamingWindowTitle != "")
                {
                    mImageStreamWindow.Title = ImageStreamingWindowTitle;
                }
                if (isConnected)
                {
                    this.ImageFormClosed = false;
                    if (IsStandaloneWindow)
                    {
                        // The window is a WPF object, so Show must run on the application
                        // dispatcher thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            mImageStreamWindow.Show();
                        });

                    }

                    if(IsImageSaveEnbled)
                    {
                        // An interval of 0 becomes 1 second. For example, the default of 5 gives a
                        // timer interval of 5 * 1000 = 5000 ms.
                        if (ImageSaveInterval == 0) ImageSaveInterval = 1;
                        mTimerSaveImage.Interval = ImageSaveInterval * 1000;
                        mTimerSaveImage.Start();
                    }
                    return true;
                }
                else
                {
                    // Marks the window as closed, which makes the next refresh tick stop its own
                    // timer.
                    this.ImageFormClosed = true;
                    return false;
                }
            }
            catch (Exception excp)
            {
                // Logs the error and returns the camera result. A camera that connected is still
                // reported as connected even if the window setup failed.
                Logger.WriteLog("ThermalCameraStreaming", "Connect()", excp.Message);
                return isConnected;
            }
        }

        /// <summary>
        /// Moves the selected user point to the clicked spot. Titles are trimmed before the check,
        /// so the max and min entries cannot be moved. Every FocusPoints entry whose title matches
        /// the selection gets the new position.
        /// </summary>
        private void ImageStreamingChangePointCoordinates(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((mImageStreamWindow != null) && (mImageStreamWindow.IsDisposed != true))
            {
                if (mImageStreamWindow.lvFLIRPoints.SelectedIndex != -1)
                {
                    if (((FLIRFocusPoint)mImageStreamWindow.lvFLIRPoints.SelectedItem).Title.Trim() != "Max Temp"
                        && ((FLIRFocusPoint)mImageStreamWindow.lvFLIRPoints.SelectedItem).Title.Trim() != "Min Temp")
                    {
                        foreach (FLIRFocusPoint fp in parentRuntime.FocusPoints)
                        {
                            if (fp.Title == ((FLIRFocusPoint)mImageStreamWindow.lvFLIRPoints.SelectedItem).Title)
                            {
                                // The click arrives in picture-box coordinates, while the stored
                                // point is kept in thermal-frame pixels.
                                Point pt = new Point((int)e.GetPosition(mImageStreamWindow.pictureBox).X, (int)e.GetPosition(mImageStreamWindow.pictureBox).Y);
                                int pictureBoxWidth = System.Convert.ToInt32(mImageStreamWindow.pictureBox.Width);
                                int pictureBoxHeight = System.Convert.ToInt32(mImageStreamWindow.pictureBox.Height);
                                // Uses the same aspect-preserving scale that ImageProcessingNew
                                // draws with. For example, a 640x400 box and an 80x60 frame give
                                // min(8, 6.67) = 6.67, so a click at (320, 200) is stored as (48,
                                // 30).
                                double scaleFactor = Math.Min(Convert.ToDouble(pictureBoxWidth) / Convert.ToDouble(mThermalImage.Width), Convert.ToDouble(pictureBoxHeight) / Convert.ToDouble(mThermalImage.Height));
                                float ratioPixelToScreen = float.Parse(scaleFactor.ToString());
                                fp.CurrentFocusPoint = new Point((int)(pt.X / ratioPixelToScreen), (int)(pt.Y / ratioPixelToScreen));
                            }
                        }
                    }
                }
            }
        }

        //Add a maximum of five points for display
        private void ImageStreamingAddPoint(object sender, System.Windows.RoutedEventArgs e)
        {
            // The limit counts every entry in the bound FocusPoints list, including the hot and
            // cold entries at index 0 and 1. That leaves room for at most three user points.
            if ((mImageStreamWindow != null) && (mImageStreamWindow.IsDisposed != true))
            {
                if (mImageStreamWindow.lvFLIRPoints.Items.Count < 5)
                {
                    parentRuntime.AddFocusPoint();
                }
                else
                {
                    System.Windows.MessageBox.Show("Only 5 points at a time are allowed", "Cannot Add Additional Points", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
        }

        //Remove custom points
        private void ImageStreamingRemovePoint(object sender, System.Windows.RoutedEventArgs e)
        {
            // Titles are compared here without trimming, unlike the check in the click handler.
            // The point is removed by title through parentRuntime.
            if ((mImageStreamWindow != null) && (mImageStreamWindow.IsDisposed != true))
            {
                if (mImageStreamWindow.lvFLIRPoints.SelectedIndex != -1)
                {
                    if (((FLIRFocusPoint)mImageStreamWindow.lvFLIRPoints.SelectedItem).Title == "Max Temp"
                        || ((FLIRFocusPoint)mImageStreamWindow.lvFLIRPoints.SelectedItem).Title == "Min Temp")
                    {
                        return;
                    }
                    parentRuntime.RemoveFocusPoint(((FLIRFocusPoint)mImageStreamWindow.lvFLIRPoints.SelectedItem).Title);
                }
            }
        }


        /// <summary>
        /// Creates and connects the camera without building the window or starting the snapshot
        /// timer. ConnectCamera still starts the refresh timer.
        /// </summary>
        public bool ConnectCameraOnly(Flir.Atlas.Live.Discovery.CameraDeviceInfo cam)
        {
            return ConnectCamera(cam);
            
        }

        /// <summary>
        /// Always works on the default folder, not on ImageStorePath. The folder is deleted with
        /// everything under it and then created again, so it exists and is empty afterwards.
        /// </summary>
        public void ClearImages()
        {
            if (Directory.Exists(this.mDefaultImageStorePath))
            {
                Directory.Delete(this.mDefaultImageStorePath, true);
                Directory.CreateDirectory(this.mDefaultImageStorePath);
            }
            else
                Directory.CreateDirectory(this.mDefaultImageStorePath);
            return;
        }



        /// <summary>
        /// Stops both timers first so that no tick uses the camera while it is being released.
        /// Handlers are removed before Dispose, and the method returns early when no camera was
        /// ever created.
        /// </summary>
        public void DisposeCamera()
        {
            this.mTimerRefreshUi.Stop();
            this.mTimerSaveImage.Stop();
            if (this.mCamera == null)
                return;
            this.mCamera.ConnectionStatusChanged -= new EventHandler<ConnectionStatusChangedEventArgs>(this.mCamera_ConnectionStatusChanged);
            this.mCamera.GetImage().Changed -= new EventHandler<ImageChangedEventArgs>(Image_Changed);
            this.mCamera.Dispose();
            this.IsCamaraConnected = false;
        }

        /// <summary>
        /// Shows the window again, building it if needed. It does not restart the timers or change
        /// ImageFormClosed.
        /// </summary>
        public void ReopenClosedCamera()
        {

             if ((mImageStreamWindow == null) || (mImageStreamWindow.IsDisposed == true))
             {
                 mImageStreamWindow = new ImageStreaming();
                 mImageStreamWindow.lvFLIRPoints.ItemsSource = parentRuntime.FocusPoints;
                 mImageStreamWindow.btnAddPoint.Click += ImageStreamingAddPoint;
                 mImageStreamWindow.btnRemovePoint.Click += ImageStreamingRemovePoint;
                 mImageStreamWindow.pictureBox.MouseDown += ImageStreamingChangePointCoordinates;
             }
            
            // Both the title and Show run on the dispatcher because they touch a WPF window.
            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                if (ImageStreamingWindowTitle != "")
                {
                    mImageStreamWindow.Title = ImageStreamingWindowTitle;
                }
                this.mImageStreamWindow.Show();
            });
            
        }

        /// <summary>
        /// Disconnects but does not dispose, so mCamera must be non-null here. The window is hidden
        /// rather than closed, so the same instance can be shown again later.
        /// </summary>
        public void StopCameraProcess()
        {
            this.mTimerRefreshUi.Stop();
            this.mTimerSaveImage.Stop();

            this.mCamera.Disconnect();
            this.mCamera.ConnectionStatusChanged -= new EventHandler<ConnectionStatusChangedEventArgs>(this.mCamera_ConnectionStatusChanged);
            this.mCamera.GetImage().Changed -= new EventHandler<ImageChangedEventArgs>(Image_Changed);
            this.IsCamaraConnected = false;
            if (IsStandaloneWindow)
            {
                this.ImageFormClosed = true;
                System.Windows.Application.Current.Dispatcher.Invoke(() => {
                    this.mImageStreamWindow.Hide();
                });

            }
        }
        /// <summary>
        /// Must run before snapshots are saved, because it is the only place that sets
        /// mImageFilePath. An empty ImageStorePath falls back to the default folder.
        /// </summary>
        public string CreateFolderName()
        {

            if (this.ImageStorePath == "")
                this.ImageStorePath = mDefaultImageStorePath;
            this.mImageFilePath = this.ImageStorePath;
            if (this.bClearImages)
            {
                // Deletes only the files directly in the folder, not subfolders. GetFiles throws
                // if the folder does not exist.
                DirectoryInfo directory = new DirectoryInfo(this.mImageFilePath);
                foreach (FileInfo file in directory.GetFiles())
                    file.Delete();
            }
            return ImageStorePath;
        }



        /// <summary>
        /// Converts a GDI+ bitmap into a WPF BitmapImage by encoding it as BMP into memory. Returns
        /// null for a null bitmap.
        /// </summary>
        public BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            {
                using (MemoryStream memory = new MemoryStream())
                {



                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                    // The stream must be rewound after Save, or the decoder would start reading at
                    // the end.
                    memory.Position = 0;
                    BitmapImage bitmapimage = new BitmapImage();
                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = memory;
                    // OnLoad makes EndInit read the whole stream right away, so the MemoryStream
                    // can be disposed when the using block ends.
                    bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapimage.EndInit();

                    return bitmapimage;
                }
            }
        }

        /// <summary>
        /// Older single-spot renderer: one spot at the frame centre plus a rectangle over the whole
        /// frame. With the default size of 0x0, the Bitmap constructor throws, the error is logged,
        /// and null is returned.
        /// </summary>
        public BitmapImage ImageProcessing(int width = 0,int height=0)
        {
            Bitmap bitma = null;
           
            try
            {
                // Each call clears the measurements, so the indexes below depend on the order they
                // are added: the spot is [0] and the rectangle is [1].
                bitma = new Bitmap(width, height);
                //Clear all the previous measurements
                mThermalImage.Measurements.Clear();
                //Obtain the max, min and average temperature values of the in-view
                //Add a spot measurement to the center of the view.
                GetAreaSpot = new Point(mThermalImage.Width / 2, mThermalImage.Height / 2);
                mThermalImage.Measurements.AddSpot(GetAreaSpot.X, GetAreaSpot.Y);
                //Add a rectangle around the whole in-view
                mThermalImage.Measurements.AddRectangle(0, 0, mThermalImage.Width, mThermalImage.Height);

                //Retrieve the spot measurement
                GetSpotTemprature = ((Flir.Atlas.Image.Measurements.MeasurementSpot)mThermalImage.Measurements[0]).GetValues()[0];
                // Max, min, average, hot spot and cold spot are all read from the full-frame
                // rectangle. The hot and cold spots are in frame pixels.
                GetMaxTemprature = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[1]).Max.Value;
                GetMinTemprature = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[1]).Min.Value;
                GetAverageTemprature = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[1]).Average.Value;
                GetHotSpot = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[1]).HotSpot;
                GetColdSpot = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[1]).ColdSpot;

                //Corrdinate of hot and cold spot
                Point CenterSpot = GetHotSpot;
                // These locals only rename the hot spot, cold spot and centre spot for the drawing
                // code below.
                Point CornerSpot = GetColdSpot;
                double dCenterSpotTemrature = GetAverageTemprature;

                Point AreaSpot = GetAreaSpot;

                Bitmap displayimage = mThermalImage.Image;
                // Scales the frame to fit inside the target bitmap while keeping its aspect ratio.
                // The image is drawn at the top-left, and the rest stays dark gray.
                double scaleFactor = Math.Min(Convert.ToDouble(bitma.Width)/ Convert.ToDouble(mThermalImage.Width),Convert.ToDouble(bitma.Height)/ Convert.ToDouble(mThermalImage.Height));
                float ratio = float.Parse(scaleFactor.ToString());
                
                
                Graphics canvas = Graphics.FromImage(bitma);

                Brush mysolidbrush = new SolidBrush(Color.White);
                Brush backgroundBrush = new SolidBrush(Color.DarkGray);
                
                Brush mysolidbrush3 = new SolidBrush(Color.Blue);
                Pen mypen = new Pen(mysolidbrush);
                
                Pen mypen2 = new Pen(mysolidbrush3);


                int ResizedWidth = (int)(mThermalImage.Width * ratio);
                int ResizedHeight = (int)(mThermalImage.Height * ratio);

                int spotDetectWidth = 20;


                
                canvas.FillRectangle(backgroundBrush, new RectangleF(0, 0, width, height));
                canvas.DrawImage(displayimage,0,0,ResizedWidth, ResizedHeight);

                mypen.Width = 1;
                // Each marker is a 20-pixel circle centred on the scaled point, with its label
                // drawn just below. Hottest is blue and coldest is white.
                canvas.DrawEllipse(mypen2, CenterSpot.X * ratio - spotDetectWidth / 2, CenterSpot.Y * ratio - spotDetectWidth / 2, spotDetectWidth, spotDetectWidth);
                canvas.DrawString("Hottest:" + "\n" + Math.Round(GetMaxTemprature, 2).ToString() + "°C", new Font(FontFamily.GenericMonospace, 14), mysolidbrush3, new Point(Convert.ToInt32(CenterSpot.X * ratio), Convert.ToInt32(CenterSpot.Y * ratio) + spotDetectWidth / 2));
                canvas.DrawEllipse(mypen, CornerSpot.X * ratio - spotDetectWidth / 2, CornerSpot.Y * ratio - spotDetectWidth / 2, spotDetectWidth, spotDetectWidth);
                canvas.DrawString("Coldest:" + "\n" + Math.Round(GetMinTemprature, 2).ToString() + "°C", new Font(FontFamily.GenericMonospace, 14), mysolidbrush, new Point(Convert.ToInt32(CornerSpot.X * ratio), Convert.ToInt32(CornerSpot.Y * ratio) + spotDetectWidth / 2));


                // Threshold at 30% of the range above the minimum. For example, min 20 and max 30
                // give 20 + 10 * 0.3 = 23, so a centre reading of 25 is drawn in blue and 22 in
                // white.
                double doutTemperature = GetMaxTemprature - GetMinTemprature;
                double dcenterTemperature = GetMinTemprature + doutTemperature * 0.3;
                if (Math.Round(GetSpotTemprature, 2) > dcenterTemperature)
                {
                    canvas.DrawEllipse(mypen2, AreaSpot.X * ratio - spotDetectWidth / 2, AreaSpot.Y * ratio - spotDetectWidth / 2, spotDetectWidth, spotDetectWidth);
                    canvas.DrawString("Center:" + "\n" + Math.Round(GetSpotTemprature, 2).ToString() + "°C", new Font(FontFamily.GenericSansSerif, 14), mysolidbrush3, new Point(Convert.ToInt32(AreaSpot.X * ratio), Convert.ToInt32(AreaSpot.Y * ratio) + spotDetectWidth / 2));
                }
                else
                {
                    canvas.DrawEllipse(mypen, AreaSpot.X * ratio - spotDetectWidth / 2, AreaSpot.Y * ratio - spotDetectWidth / 2, spotDetectWidth, spotDetectWidth);
                    canvas.DrawString("Center:" + "\n" + Math.Round(GetSpotTemprature, 2).ToString() + "°C", new Font(FontFamily.GenericSansSerif, 14), mysolidbrush, new Point(Convert.ToInt32(AreaSpot.X * ratio), Convert.ToInt32(AreaSpot.Y * ratio) + spotDetectWidth / 2));
                }
            }
            catch(Exception exp)
            {
                // On failure the partly drawn bitmap, or null, is still converted and returned.
                Logger.WriteLog("ThermalCameraStreaming", "ImageProcessing(int width = 0, int height = 0)", exp.Message);
            }

            return BitmapToImageSource(bitma);
        }

        /// <summary>
        /// Renderer used by the refresh timer. It needs FocusPoints to hold at least two entries,
        /// because [0] and [1] are overwritten with the hot and cold spot on every frame.
        /// </summary>
        public BitmapImage ImageProcessingNew(int width = 0, int height = 0)
        {
            Bitmap bitma = null;

            try
            {
                bitma = new Bitmap(width, height);
                //Clear all the previous measurements
                mThermalImage.Measurements.Clear();
                //Obtain the max, min and average temperature values of the in-view
                //Add a rectangle around the whole in-view
                mThermalImage.Measurements.AddRectangle(0, 0, mThermalImage.Width, mThermalImage.Height);

                // The full-frame rectangle is the only measurement before the loop, so it sits at
                // index 0.
                GetMaxTemprature = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[0]).Max.Value;
                GetMinTemprature = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[0]).Min.Value;
                GetAverageTemprature = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[0]).Average.Value;
                GetHotSpot = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[0]).HotSpot;
                GetColdSpot = ((Flir.Atlas.Image.Measurements.MeasurementRectangle)mThermalImage.Measurements[0]).ColdSpot;
                parentRuntime.FocusPoints[0].CurrentFocusPoint = GetHotSpot;
                parentRuntime.FocusPoints[0].Temperature = GetMaxTemprature;
                parentRuntime.FocusPoints[1].CurrentFocusPoint = GetColdSpot;
                parentRuntime.FocusPoints[1].Temperature = GetMinTemprature;

                Bitmap displayimage = mThermalImage.Image;
                // The same fit-to-box scale as in the click handler, so stored frame-pixel points
                // line up with what is drawn.
                float ratio = float.Parse(Math.Min(Convert.ToDouble(bitma.Width) / Convert.ToDouble(mThermalImage.Width), Convert.ToDouble(bitma.Height) / Convert.ToDouble(mThermalImage.Height)).ToString());
                
                Graphics canvas = Graphics.FromImage(bitma);

                Brush mysolidbrush = new SolidBrush(Color.White);
                Brush backgroundBrush = new SolidBrush(Color.DarkGray);

                Brush mysolidbrush3 = new SolidBrush(Color.Blue);
                Pen mypen = new Pen(mysolidbrush);

                Pen mypen2 = new Pen(mysolidbrush3);


                int ResizedWidth = (int)(mThermalImage.Width * ratio);
                int ResizedHeight = (int)(mThermalImage.Height * ratio);
                int spotDetectWidth = 20;
                Font font = new Font(FontFamily.GenericMonospace, 14);


                canvas.FillRectangle(backgroundBrush, new RectangleF(0, 0, width, height));
                canvas.DrawImage(displayimage, 0, 0, ResizedWidth, ResizedHeight);
                mypen.Width = 1;
                // bShow hides or shows a marker only. Its temperature is still measured and
                // stored.
                if (parentRuntime.FocusPoints[0].bShow)
                {
                    canvas.DrawEllipse(mypen2, parentRuntime.FocusPoints[0].CurrentFocusPoint.X * ratio - spotDetectWidth / 2,
                            parentRuntime.FocusPoints[0].CurrentFocusPoint.Y * ratio - spotDetectWidth / 2, spotDetectWidth, spotDetectWidth);
                    canvas.DrawString("Hottest:" + "\n" + Math.Round(GetMaxTemprature, 2).ToString() + "°C", font, mysolidbrush3, new Point(Convert.ToInt32(parentRuntime.FocusPoints[0].CurrentFocusPoint.X * ratio), Convert.ToInt32(parentRuntime.FocusPoints[0].CurrentFocusPoint.Y * ratio) + spotDetectWidth / 2));
                }
                if (parentRuntime.FocusPoints[1].bShow)
                {
                    canvas.DrawEllipse(mypen, parentRuntime.FocusPoints[1].CurrentFocusPoint.X * ratio - spotDetectWidth / 2,
                            parentRuntime.FocusPoints[1].CurrentFocusPoint.Y * ratio - spotDetectWidth / 2, spotDetectWidth, spotDetectWidth);
                    canvas.DrawString("Coldest:" + "\n" + Math.Round(GetMinTemprature, 2).ToString() + "°C", font, mysolidbrush, new Point(Convert.ToInt32(parentRuntime.FocusPoints[1].CurrentFocusPoint.X * ratio), Convert.ToInt32(parentRuntime.FocusPoints[1].CurrentFocusPoint.Y * ratio) + spotDetectWidth / 2));
                }

                double doutTemperature = GetMaxTemprature - GetMinTemprature;
                double dcenterTemperature = GetMinTemprature + doutTemperature * 0.3;

                // User spots start at index 2. Each one adds a spot measurement in list order, so
                // FocusPoints[mCount] matches MeasurementSpots[mCount - 2]. For example,
                // FocusPoints[2] reads MeasurementSpots[0].
                for (int mCount = 2; mCount < parentRuntime.FocusPoints.Count; mCount++)
                {
                    if(parentRuntime.FocusPoints[mCount].bPrepareToRecentre)
                    {
                        // A point flagged for recentring is moved to the frame centre once, and
                        // the flag is cleared so later clicks are kept.
                        parentRuntime.FocusPoints[mCount].CurrentFocusPoint = new System.Drawing.Point(mThermalImage.Width / 2, mThermalImage.Height / 2);
                        parentRuntime.FocusPoints[mCount].bPrepareToRecentre = false;
                    }
                    // Stored points for user spots are kept in frame pixels, whether set by a
                    // click or by a recentre, and are used unscaled.
                    System.Drawing.Point pt = parentRuntime.FocusPoints[mCount].CurrentFocusPoint;
                    mThermalImage.Measurements.AddSpot(pt.X, pt.Y);
                    parentRuntime.FocusPoints[mCount].Temperature =
                        mThermalImage.Measurements.MeasurementSpots[mCount - 2].GetValues()[0];

                    if (parentRuntime.FocusPoints[mCount].bShow)
                    {
                        // The rounded reading is compared with the 30% threshold above to pick a
                        // blue marker for warmer points and a white one for cooler points.
                        if (Math.Round(parentRuntime.FocusPoints[mCount].Temperature, 2) > dcenterTemperature)
                        {

                            canvas.DrawEllipse(mypen2, parentRuntime.FocusPoints[mCount].CurrentFocusPoint.X * ratio - spotDetectWidth / 2,
                            parentRuntime.FocusPoints[mCount].CurrentFocusPoint.Y * ratio - spotDetectWidth / 2, spotDetectWidth, spotDetectWidth);

                            canvas.DrawString(parentRuntime.FocusPoints[mCount].Title + ":" + "\n" + Math.Round(parentRuntime.FocusPoints[mCount].Temperature, 2).ToString() + "°C", font, mysolidbrush3,
                            new Point(Convert.ToInt32(parentRuntime.FocusPoints[mCount].CurrentFocusPoint.X * ratio), Convert.ToInt32(parentRuntime.FocusPoints[mCount].CurrentFocusPoint.Y * ratio) + spotDetectWidth / 2));
                        }
                        else
                        {
                            canvas.DrawEllipse(mypen, parentRuntime.FocusPoints[mCount].CurrentFocusPoint.X * ratio - spotDetectWidth / 2,
                            parentRuntime.FocusPoints[mCount].CurrentFocusPoint.Y * ratio - spotDetectWidth / 2, spotDetectWidth, spotDetectWidth);

                            canvas.DrawString(parentRuntime.FocusPoints[mCount].Title + ":" + "\n" + Math.Round(parentRuntime.FocusPoints[mCount].Temperature, 2).ToString() + "°C", font, mysolidbrush,
                            new Point(Convert.ToInt32(parentRuntime.FocusPoints[mCount].CurrentFocusPoint.X * ratio), Convert.ToInt32(parentRuntime.FocusPoints[mCount].CurrentFocusPoint.Y * ratio) + spotDetectWidth / 2));

                        }
                    }
                    
                }

                // GDI objects are released at the end of the try block. If an exception is thrown
                // earlier, they are not disposed here.
                font.Dispose();
                mypen.Dispose();
                mypen2.Dispose();
                mysolidbrush.Dispose();
                mysolidbrush3.Dispose();
                backgroundBrush.Dispose();
                canvas.Dispose();
                displayimage.Dispose();
            }

            catch (Exception exp)
            {
                Logger.WriteLog("ThermalCameraStreaming", "ImageProcessingNew(int width = 0, int height = 0)", exp.Message);
            }
            // The result is decoded fully on load, so the source bitmap can be disposed right
            // after the conversion.
            BitmapImage result = BitmapToImageSource(bitma);
            if (bitma != null) bitma.Dispose();
            return result;
        }

        /// <summary>
        /// Stops any earlier discovery before starting a new one, so only one Discovery instance
        /// reports devices at a time.
        /// </summary>
        private void DiscoveryStart()
        {
            DiscoveryStop();

            _discovery = new Discovery();
            _discovery.DeviceFound += _discovery_DeviceFound;
            _discovery.DeviceLost += _discovery_DeviceLost;
            _discovery.DeviceError += _discovery_DeviceError;
            _discovery.Start();
        }

        /// <summary>
        /// Handlers are removed first so that no late events reach this object. Dispose runs on a
        /// thread-pool thread, so the caller does not wait for it.
        /// </summary>
        private void DiscoveryStop()
        {
            if (_discovery == null) return;
            _discovery.DeviceFound -= _discovery_DeviceFound;
            _discovery.DeviceLost -= _discovery_DeviceLost;
            _discovery.DeviceError -= _discovery_DeviceError;
            System.Threading.ThreadPool.QueueUserWorkItem(DisposeDiscovery, _discovery);
            _discovery = null;
        }

        private void _discovery_DeviceError(object sender, DeviceErrorEventArgs e)
        {
            // Shown from a separate task so the discovery callback returns without waiting for the
            // dialog.
            Task.Factory.StartNew(() => System.Windows.MessageBox.Show(e.ErrorMessage, "FLIR C2 Discovery Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop));
        }

        private void _discovery_DeviceLost(object sender, CameraDeviceInfoEventArgs e)
        {
            Task.Factory.StartNew(() => RemoveDevice(e.CameraDevice));
        }

        private void _discovery_DeviceFound(object sender, CameraDeviceInfoEventArgs e)
        {
            // AddDevice runs as a task, off the discovery callback's thread.
            Task.Factory.StartNew(() => AddDevice(e.CameraDevice));
        }

        private void RemoveDevice(CameraDeviceInfo cameraDeviceInfo)
        {

        }

        /// <summary>
        /// Tries each streaming format on its own copy of the device info. Only the first format
        /// whose device name matches the string checked and whose format is ThermalImage is
        /// selected, and discovery then stops.
        /// </summary>
        private void AddDevice(CameraDeviceInfo cameraDeviceInfo)
        {
            foreach (ImageFormat streamFormat in cameraDeviceInfo.StreamingFormats)
            {
                CameraDeviceInfo newCamera = new CameraDeviceInfo(cameraDeviceInfo);

                newCamera.SelectedStreamingFormat = streamFormat;
                //only for C2
                if (newCamera.Name == "FLIR C2" && streamFormat == ImageFormat.ThermalImage)
                {
                    // Marks a device as found by setting the connection flag. The actual
                    // connection is made later by Connect.
                    newCamera.SelectedStreamingFormat = streamFormat;
                    SelectedCameraDevice = newCamera;
                    this.IsCamaraConnected = true;
                    DiscoveryStop();
                    break;
                }
            }
        }

        private static void DisposeDiscovery(object context)
        {
            var discovery = (Discovery)context;
            discovery.Dispose();
        }

        /// <summary>
        /// Runs on the camera's thread for each new frame. It only sets the flag, and the refresh
        /// tick does the drawing.
        /// </summary>
        private void Image_Changed(object sender, ImageChangedEventArgs e)
        {
            mIsDirty = true;
        }

        private void mCamera_ConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            try
            {
                // Checks the status enum's name for the text Connected, and starts grabbing frames
                // once that matches.
                if (e.Status.ToString().IndexOf("Connected") >= 0)
                {
                    this.IsCamaraConnected = true;
                    this.mCamera.StartGrabbing();
                }
            }
            catch (Exception exp)
            {
                Logger.WriteLog("ThermalCameraStreaming", "mCamera_ConnectionStatusChanged(object sender, Flir.Atlas.Live.ConnectionStatusChangedEventArgs e)", exp.Message);
            }
        }

        /// <summary>
        /// Releases any previous camera first so that handlers and connections do not pile up. Only
        /// the ThermalImage and VideoOverlay formats are supported; any other format throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private bool ConnectCamera(CameraDeviceInfo cameraDeviceInfo)
        {
            bool flag = false;

            //Dispose any objects that already exist.
            DisposeCamera();

            switch (cameraDeviceInfo.SelectedStreamingFormat)
            {
                case ImageFormat.ThermalImage:
                    this.mCamera = new ThermalCamera();
                    break;
                case ImageFormat.VideoOverlay:
                    this.mCamera = new VideoOverlayCamera();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }


            // Handlers are attached before Connect so that the first status change and frames are
            // not missed.
            this.mCamera.ConnectionStatusChanged += new EventHandler<ConnectionStatusChangedEventArgs>(this.mCamera_ConnectionStatusChanged);
            this.mCamera.GetImage().Changed += new EventHandler<ImageChangedEventArgs>(this.Image_Changed);
            this.mCamera.Connect(cameraDeviceInfo);
            this.mTimerRefreshUi.Start();
            // Polls IsConnected in a tight loop and returns only after the camera reports
            // connected, so the calling thread is blocked until then.
            do
            {
                flag = this.mCamera.IsConnected;
            }
            while (!flag);
            this.IsCamaraConnected = flag;
            return flag;
        }

        /// <summary>
        /// Draws the latest frame into the window. If ImageFormClosed is set the timer stops, but
        /// the current tick still finishes.
        /// </summary>
        private void mTimerRefreshUi_Tick(object sender, EventArgs e)
        {
            if (this.ImageFormClosed)
                this.mTimerRefreshUi.Stop();
            if (!this.mIsDirty)
                return;
            this.mIsDirty = false;
            if (this.mCamera == null)
                return;
            // The lock is taken before the try block and released in the finally block, so it is
            // released even on the early return when the image is not a ThermalImage.
            this.mCamera.GetImage().EnterLock();
            try
            {
                this.mThermalImage = this.mCamera.GetImage() as ThermalImage;
                if (this.mThermalImage == null)
                    return;
                // Picks a fixed palette by its index in the palette manager list, so every frame
                // uses the same colour scheme.
                this.mThermalImage.Palette = Flir.Atlas.Image.Palettes.PaletteManager.Palettes[3];
                var width = Convert.ToInt32(mImageStreamWindow.pictureBox.Width);
                var height = Convert.ToInt32(mImageStreamWindow.pictureBox.Height);

                //update only the streaming image here.
                //saving is done in mTimerSaveImage_Tick()
                GetBitmapImage = ImageProcessingNew(width, height);
                
                // The bitmap is rendered at the picture box's current size, so
                // ImageProcessingNew's scale follows any window resize.
                mImageStreamWindow.pictureBox.Source = GetBitmapImage;
            }
            catch (Exception exp)
            {
                Logger.WriteLog("ThermalCameraStreaming", "mTimerRefreshUi_Tick(object sender, EventArgs e)", exp.Message);
                System.Diagnostics.Trace.TraceError(exp.Message);
                
            }
            finally
            {
                this.mCamera.GetImage().ExitLock();
            }
        }

        /// <summary>
        /// Saves the frame last held in mThermalImage. Before the first refresh it is null, and the
        /// resulting error is only logged.
        /// </summary>
        private void mTimerSaveImage_Tick(object sender, EventArgs e)
        {
            DateTime n = DateTime.Now;
            // Builds the file name suffix as underscore-separated year, month, day, hour, minute
            // and second, with each part after the year padded to two digits, so 9 becomes 09.
            // Snapshots taken within the same second get the same name.
            string imgname = string.Format("_{0}_{1}_{2}_{3}_{4}_{5}", n.Year, n.Month.ToString("D2"), n.Day.ToString("D2"), n.Hour.ToString("D2"), n.Minute.ToString("D2"), n.Second.ToString("D2"));
            
            try
            {
                // The name is joined to mImageFilePath with a backslash and given a FLIR_ prefix
                // and a .jpg extension.
                mThermalImage.SaveSnapshot(this.mImageFilePath + "\\FLIR_" + imgname + ".jpg");
            }
            catch (Exception exp)
            {
                Logger.WriteLog("ThermalCameraStreaming", "mTimerSaveImage_Tick(object sender, EventArgs e)", exp.Message);
            }

        }
    }
    #endregion
}
