/*
 * Finds a thermal camera through FLIR Atlas discovery, connects to it and keeps an annotated
 * preview of its latest frame. The constructor runs the bring-up synchronously: Connect starts
 * discovery and blocks until AddDevice, on a worker task, picks a device with the expected name
 * and file streaming format, then ConnectCamera opens it and subscribes Image_Changed. Each new
 * frame only sets mIsDirty. The 20 ms UI timer consumes that flag, locks the camera image, applies
 * a palette and calls ImageProcessing, which measures the center spot and whole-frame extremes and
 * draws them into a small bitmap exposed as GetBitmapImage. CreateFolderName prepares the folder
 * and counter the snapshot handler writes to.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Flir.Atlas.Image.Measurements;
using Flir.Atlas.Live.Device;
using Flir.Atlas.Live.Discovery;
using Flir.Atlas.Image;
using Flir.Atlas.Image.Palettes;

namespace USB_PDModule
{
    public class ThermalCameraStreaming
    {


        #region Variables
        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that created
        /// it, so renders run one after another and never overlap.
        /// </summary>
        private readonly System.Windows.Forms.Timer mTimerRefreshUi = new System.Windows.Forms.Timer();
        private readonly System.Windows.Forms.Timer mTimerSaveImage = new System.Windows.Forms.Timer();

        private Flir.Atlas.Live.Discovery.Discovery _discovery;

        private Flir.Atlas.Live.Device.Camera mCamera;
        public ThermalImage GetImage { get; set; }
        public BitmapImage GetBitmapImage { get; set; }
        public static bool IRImageReaderFormClosed { get; set; }
        /// <summary>
        /// Hot and cold spot positions are in thermal-image pixels; ImageProcessing multiplies them
        /// by its scale before drawing.
        /// </summary>
        public Point GetHotSpot { get; set; }
        public Point GetColdSpot { get; set; }
        public Point GetAreaSpot { get; set; }
        public static bool PhotoViewerFormClosed { get; set; }
        public static bool ImageFormClosed { get; set; }
        /// <summary>
        /// The four temperatures are refreshed by each successful ImageProcessing call and stay 0
        /// until the first one.
        /// </summary>
        public double GetSpotTemprature { get; set; } = 0;
        public double GetMaxTemprature { get; set; } = 0;
        public double GetMinTemprature { get; set; } = 0;
        public double GetAverageTemprature { get; set; } = 0;
        public CameraDeviceInfo SelectedCameraDevice { get; set; }
        /// <summary>
        /// Set by the AddDevice worker task when a matching device is found, then overwritten with
        /// the real connection state by ConnectCamera; DisposeCamera clears it.
        /// </summary>
        public bool IsCamaraConnected { get; set; } = false;
        public bool IsStandaloneWindow { get; set; } = false;
        public bool IsImageSaveEnbled { get; set; } = false;
        public int ImageSaveInterval { get; set; } = 5;
        public string ImageStorePath { get; set; }
        /// <summary>
        /// Image_Changed sets this for every new frame and the refresh tick clears it, so several
        /// frames between two ticks produce one render.
        /// </summary>
        private bool mIsDirty = false;
        private Flir.Atlas.Image.ThermalImage mThermalImage;
        /// <summary>
        /// ClearImages always works on this folder, while CreateFolderName uses it only when
        /// ImageStorePath is empty.
        /// </summary>
        private string mDefaultImageStorePath = @"C:\BRIVATRA\PowerTestApp\Report\FLIR\";
        private string mImageFilePath = "";
        private int mImageCount = 0;

		#endregion

        /// <summary>
        /// Does not return until a matching camera is found and connected, because
        /// BringUpThermalCamera runs Connect synchronously.
        /// </summary>
        public ThermalCameraStreaming()
        {
            // Let's refresh the UI and check for 'dirty' images every N ms. (the UI will only be rendered when needed,
            // this is just to check if there is something to render)
            mTimerRefreshUi.Interval = 20;
            mTimerRefreshUi.Tick += mTimerRefreshUi_Tick;
            BringUpThermalCamera();
        }

        #region Ocal Method

        /// <summary>
        /// Returns false if discovery or connection throws, because the exception is swallowed;
        /// when already connected it returns true and stops the refresh timer instead of
        /// reconnecting.
        /// </summary>
        public bool Connect()
        {
            bool isConnected = false;
            try
            {
               
                // On the first call this starts discovery and busy-waits. AddDevice, running on a
                // worker task, sets IsCamaraConnected once a matching device is found. If no such
                // camera appears, this wait never ends.
                if (IsCamaraConnected == false)
                {
                    DiscoveryStart();
                    System.Threading.SpinWait.SpinUntil(() => IsCamaraConnected);

                    isConnected = ConnectCamera(SelectedCameraDevice);
                    mTimerRefreshUi.Start();
                }
                else
                {
                    isConnected = true;
                    mTimerRefreshUi.Stop();
                }

            }
            catch (Exception)
            {
            }
            return isConnected;
        }

        /// <summary>
        /// Deletes the default folder with its contents and recreates it, so either branch leaves
        /// an empty folder; a delete failure such as a file in use propagates to the caller.
        /// </summary>
        public void ClearImages()
        {
            if (Directory.Exists(mDefaultImageStorePath))
            {
                Directory.Delete(mDefaultImageStorePath, true);
                Directory.CreateDirectory(mDefaultImageStorePath);
            }
            else
                Directory.CreateDirectory(mDefaultImageStorePath);
        }

        /// <summary>
        /// Both handlers are unsubscribed before Dispose so the old camera raises nothing more into
        /// this instance.
        /// </summary>
        public void DisposeCamera()
        {
            mTimerRefreshUi.Stop();
            if (mCamera != null)
            {
                mCamera.ConnectionStatusChanged -= mCamera_ConnectionStatusChanged;
                mCamera.GetImage().Changed -= Image_Changed;
                mCamera.Dispose();
                IsCamaraConnected = false;
            }
        }

        /// <summary>
        /// Only pauses rendering; the camera stays connected and Image_Changed keeps setting
        /// mIsDirty.
        /// </summary>
        public void StopCameraProcess()
        {
            mTimerRefreshUi.Stop();
        }

        /// <summary>
        /// The name is FLIR_ plus an underscore-led timestamp of year, then two-digit month, day,
        /// hour, minute and second, so it starts with two underscores; two calls in the same second
        /// reuse one folder.
        /// </summary>
        public string CreateFolderName()
        {
            DateTime dt = DateTime.Now;
            string strDate = string.Format("_{0}_{1}_{2}_{3}_{4}_{5}", dt.Year, dt.Month.ToString("D2"),
                dt.Day.ToString("D2"), dt.Hour.ToString("D2"), dt.Minute.ToString("D2"), dt.Second.ToString("D2"));

            string strParent = "FLIR_" + strDate;
            // The default is written back into ImageStorePath, so it stays in effect for later
            // calls.
            if (string.IsNullOrEmpty(ImageStorePath))
                ImageStorePath = mDefaultImageStorePath;

            string strPath = ImageStorePath + @"\" + strParent + @"\";
            if (!Directory.Exists(strPath))
                Directory.CreateDirectory(strPath);

            mImageFilePath = strPath;
            // Resetting the counter makes each new folder's snapshots start again at FLIR_0.jpg.
            mImageCount = 0;

            return strPath;
        }

        /// <summary>
        /// Encodes the bitmap as BMP into a memory stream and decodes that into a WPF BitmapImage;
        /// a null bitmap gives null.
        /// </summary>
        public BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
                return null;

            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad makes EndInit read the whole stream, so the image stays usable after the
                // using block disposes the stream.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }

        /// <summary>
        /// Returns null when drawing fails, because outBmp stays null; with the default 0 by 0 size
        /// the Bitmap constructor throws at once, and the callers in this class pass 100 by 100.
        /// </summary>
        public BitmapImage ImageProcessing(int width=0, int height=0)
        {
            Bitmap outBmp = null;
            try
            {
                outBmp = new Bitmap(width, height);
                double imageScale = 0.0;
                GetAreaSpot = new System.Drawing.Point(mThermalImage.Width / 2, mThermalImage.Height / 2);

                // Index 0 is then read as the center spot and index 1 as the full-frame rectangle,
                // the order in which the two are added here.
                mThermalImage.Measurements.AddSpot(GetAreaSpot.X, GetAreaSpot.Y);
                mThermalImage.Measurements.AddRectangle(0, 0, mThermalImage.Width, mThermalImage.Height);
                GetSpotTemprature = mThermalImage.Measurements[0].GetValues()[0];
                GetMaxTemprature = ((MeasurementRectangle)mThermalImage.Measurements[1]).Max.Value;
                GetMinTemprature = ((MeasurementRectangle)mThermalImage.Measurements[1]).Min.Value;
                GetAverageTemprature = ((MeasurementRectangle)mThermalImage.Measurements[1]).Average.Value;
                GetHotSpot = ((MeasurementRectangle)mThermalImage.Measurements[1]).HotSpot;
                GetColdSpot = ((MeasurementRectangle)mThermalImage.Measurements[1]).ColdSpot;

                System.Drawing.Point ptHotSpot = GetHotSpot;
                System.Drawing.Point ptColdSpot = GetColdSpot;
                double dbMeanTemp = GetAverageTemprature; 
                System.Drawing.Point ptAreaSpot = GetAreaSpot;

                System.Drawing.Bitmap inBmp = mThermalImage.Image;
                // The smaller axis ratio makes the whole frame fit undistorted: a 160 by 120 image
                // in a 100 by 100 bitmap gives min(0.625, 0.833) = 0.625, so it is drawn as 100 by
                // 75 with dark gray below.
                imageScale = Math.Min(Convert.ToDouble(outBmp.Width) / Convert.ToDouble(mThermalImage.Width), 
                    Convert.ToDouble(outBmp.Height) / Convert.ToDouble(mThermalImage.Height));

                float scale = float.Parse(imageScale.ToString());
                Graphics graphics = Graphics.FromImage(outBmp);
                Brush whiteBrush = new SolidBrush(System.Drawing.Color.White);
                Brush backBrush = new SolidBrush(Color.DarkGray);
                Brush BlueBrush = new SolidBrush(Color.Blue);

                Pen pns = new Pen(whiteBrush);
                Pen pnsBlue = new Pen(BlueBrush);
                int imgWidth = (int)(mThermalImage.Width * scale);
                int imgHeight = (int)(mThermalImage.Height * scale);

                // Marker diameter in output pixels; each circle is shifted by half of it to center
                // on the scaled point, and each label starts that same half below the point.
                int lseSize = 20;

                graphics.FillRectangle(backBrush, new System.Drawing.RectangleF(0, 0, width, height));
                graphics.DrawImage(inBmp, 0, 0, imgWidth, imgHeight);
                pns.Width = 1;

                // The hottest point gets a blue circle and label, the coldest a white one.
                graphics.DrawEllipse(pnsBlue, (ptHotSpot.X * scale) - (lseSize / 2),
                    (ptHotSpot.Y * scale) - (lseSize / 2), lseSize, lseSize);
                graphics.DrawString("Hottest:\n" + Math.Round(GetMaxTemprature, 2).ToString() + "°C",
                    new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 14), BlueBrush,
                    new System.Drawing.Point(Convert.ToInt32(ptHotSpot.X * scale), Convert.ToInt32(ptHotSpot.Y * scale) + (lseSize / 2)));

                graphics.DrawEllipse(pns, (ptColdSpot.X * scale) - (lseSize / 2), (ptColdSpot.Y * scale) - (lseSize / 2), lseSize, lseSize);
                graphics.DrawString("Coldest:\n" + Math.Round(GetMinTemprature, 2).ToString() + "°C",
                    new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 14), whiteBrush,
                    new System.Drawing.Point(Convert.ToInt32(ptColdSpot.X * scale), Convert.ToInt32(ptColdSpot.Y * scale) + (lseSize / 2)));

                // The center marker is blue when its temperature lies above 30 percent of the way
                // from minimum to maximum: with min 20 and max 40 the threshold is 26, so a center
                // of 30 is blue and one of 25 is white.
                double dbTempatureDiff = GetMaxTemprature - GetMinTemprature;
                double dbMeanTemprature = GetMinTemprature + (dbTempatureDiff * 0.3);

                if (Math.Round(GetSpotTemprature, 2) > dbMeanTemprature)
                {
                    graphics.DrawEllipse(pnsBlue, (ptAreaSpot.X * scale) - (lseSize / 2),
                        (ptAreaSpot.Y * scale) - (lseSize / 2), lseSize, lseSize);
                    graphics.DrawString("Center:\n" + Math.Round(GetSpotTemprature, 2).ToString() + "°C",
                        new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14), BlueBrush,
                        new System.Drawing.Point(Convert.ToInt32(ptAreaSpot.X * scale), Convert.ToInt32(ptAreaSpot.Y * scale) + (lseSize / 2)));
                }
                else
                {
                    graphics.DrawEllipse(pns, (ptAreaSpot.X * scale) - (lseSize / 2),
                        (ptAreaSpot.Y * scale) - (lseSize / 2), lseSize, lseSize);
                    graphics.DrawString("Center:\n" + Math.Round(GetSpotTemprature, 2).ToString() + "°C",
                        new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14), whiteBrush,
                        new System.Drawing.Point(Convert.ToInt32(ptAreaSpot.X * scale), Convert.ToInt32(ptAreaSpot.Y * scale) + (lseSize / 2)));
                }
            }
            catch (Exception) { }

            return BitmapToImageSource(outBmp);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Stopping any previous discovery first means only one instance raises events into these
        /// handlers.
        /// </summary>
        private void DiscoveryStart()
        {
            DiscoveryStop();
            _discovery = new Flir.Atlas.Live.Discovery.Discovery();
            _discovery.DeviceFound += _discovery_DeviceFound;
            _discovery.DeviceLost += _discovery_DeviceLost;
            _discovery.DeviceError += _discovery_DeviceError;
            _discovery.Start();
        }

        private void DiscoveryStop()
        {
            if (_discovery != null)
            {
                _discovery.DeviceFound -= _discovery_DeviceFound;
                _discovery.DeviceLost -= _discovery_DeviceLost;
                _discovery.DeviceError -= _discovery_DeviceError;
                // Handlers are detached first so the old instance raises no further events here;
                // disposal is queued to a thread-pool thread so this call does not wait, and the
                // field is cleared at once.
                System.Threading.ThreadPool.QueueUserWorkItem(DisposeDiscovery, _discovery);
                _discovery = null;
            }
        }

        #region Discovery EventHandler

        private void _discovery_DeviceError(object sender, DeviceErrorEventArgs e)
        {
            Task.Factory.StartNew(() => ShowError(e.ErrorMessage));
        }

        private void _discovery_DeviceLost(object sender, CameraDeviceInfoEventArgs e)
        {
            Task.Factory.StartNew(() => RemoveDevice(e.CameraDevice));
        }

        /// <summary>
        /// Each discovery event is handed to a new task so the discovery's event thread returns at
        /// once; AddDevice therefore runs alongside Connect's busy wait.
        /// </summary>
        private void _discovery_DeviceFound(object sender, CameraDeviceInfoEventArgs e)
        {
            Task.Factory.StartNew(() => AddDevice(e.CameraDevice));
        }

        #endregion

        private void RemoveDevice(CameraDeviceInfo cameraDeviceInfo)
        {

        }

        /// <summary>
        /// Makes one CameraDeviceInfo copy per streaming format and keeps the first copy whose name
        /// matches the hard-coded camera name and whose format is the FLIR file format; other
        /// devices and formats are ignored while Connect keeps waiting.
        /// </summary>
        private void AddDevice(CameraDeviceInfo cameraDeviceInfo)
        {
            foreach (Flir.Atlas.Live.Discovery.ImageFormat streamingFormat in cameraDeviceInfo.StreamingFormats)
            {
                CameraDeviceInfo cameraInfo = new CameraDeviceInfo(cameraDeviceInfo);
                cameraInfo.SelectedStreamingFormat = streamingFormat;

                if (cameraInfo.Name == "FLIR C2" && streamingFormat == Flir.Atlas.Live.Discovery.ImageFormat.FlirFileFormat)
                {
                    cameraInfo.SelectedStreamingFormat = streamingFormat;
                    // SelectedCameraDevice is assigned before the flag, because setting the flag
                    // releases Connect, which reads the device right away.
                    SelectedCameraDevice = cameraInfo;
                    IsCamaraConnected = true;
                    // Discovery is stopped once a device is chosen, so later DeviceFound events
                    // are no longer handled.
                    DiscoveryStop();
                    break;
                }
            }
        }

        private static void ShowError(string message)
        {

        }

        /// <summary>
        /// Runs on the thread pool through DiscoveryStop, and the context is the discovery instance
        /// captured before the field was cleared.
        /// </summary>
        private static void DisposeDiscovery(object context)
        {
            Flir.Atlas.Live.Discovery.Discovery discovery = (Flir.Atlas.Live.Discovery.Discovery)context;
            discovery.Dispose();
        }

        /// <summary>
        /// Raised by the camera image when frame data changes; it only marks the image dirty so the
        /// heavier rendering happens on the next timer tick.
        /// </summary>
        private void Image_Changed(object sender, ImageChangedEventArgs e)
        {
            mIsDirty = true;
        }

        #region CameraMethods

        private void mCamera_ConnectionStatusChanged(object sender, Flir.Atlas.Live.ConnectionStatusChangedEventArgs e)
        {

        }

        /// <summary>
        /// Releases any previous camera, then creates ThermalCamera for the FLIR file format or
        /// VideoOverlayCamera for ARGB; any other format throws ArgumentOutOfRangeException, which
        /// Connect swallows.
        /// </summary>
        private bool ConnectCamera(CameraDeviceInfo cameraDeviceInfo)
        {
            bool isConnected = false;
            DisposeCamera();

            switch (cameraDeviceInfo.SelectedStreamingFormat)
            {
                case Flir.Atlas.Live.Discovery.ImageFormat.FlirFileFormat:
                    mCamera = new ThermalCamera();
                    break;
                case Flir.Atlas.Live.Discovery.ImageFormat.Argb:
                    mCamera = new VideoOverlayCamera();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Handlers are attached before Connect so the first frames already set mIsDirty.
            mCamera.ConnectionStatusChanged += mCamera_ConnectionStatusChanged;
            mCamera.GetImage().Changed += Image_Changed;

            mCamera.Connect(cameraDeviceInfo);
            mTimerRefreshUi.Start();

            // Waits with no timeout, so it returns only once the camera reports connected, and the
            // next line then reads true.
            System.Threading.SpinWait.SpinUntil(() => mCamera.IsConnected);
            isConnected = mCamera.IsConnected;

            IsCamaraConnected = isConnected;

            return isConnected;
        }
        #endregion

        /// <summary>
        /// Called from the constructor: it connects, then renders a first frame so GetImage and
        /// GetBitmapImage hold values before any tick; mCamera is used outside the try, so if
        /// Connect left it null the NullReferenceException leaves the constructor.
        /// </summary>
        private void BringUpThermalCamera()
        {
            Connect();
            // The image lock keeps the camera from replacing frame data while it is measured and
            // drawn, and the finally releases it even when rendering throws.
            mCamera.GetImage().EnterLock();
            try
            {
                mThermalImage = mCamera.GetImage() as ThermalImage;
                GetImage = mThermalImage;
                // Currently the ThermalImage interface only allows setting one Palette at a time for an image.
                mThermalImage.Palette = PaletteManager.Palettes[3];
                GetBitmapImage = ImageProcessing(100, 100);
            }
            catch (Exception)
            {

            }
            finally
            {
                mCamera.GetImage().ExitLock();
            }
        }

        /// <summary>
        /// ImageFormClosed stops the timer, but the current tick still renders if a frame is
        /// pending.
        /// </summary>
        private void mTimerRefreshUi_Tick(object sender, EventArgs e)
        {
            if (ImageFormClosed)
                mTimerRefreshUi.Stop();

            if (!mIsDirty)
                return;
            // The flag is cleared before rendering, so a frame that arrives during rendering is
            // picked up on the next tick.
            mIsDirty = false;
            if (mCamera == null)
                return;
            mCamera.GetImage().EnterLock();
            try
            {
                mThermalImage = mCamera.GetImage() as ThermalImage;
                GetImage = mThermalImage;
                // Currently the ThermalImage interface only allows setting one Palette at a time for an image.
                mThermalImage.Palette = PaletteManager.Palettes[3];
                GetBitmapImage = ImageProcessing(100, 100);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
            finally
            {
                mCamera.GetImage().ExitLock();
            }
        }

        /// <summary>
        /// Saves the current thermal image as a numbered JPEG in mImageFilePath, for example
        /// FLIR_0.jpg then FLIR_1.jpg; a failed save leaves the counter unchanged, so the next
        /// attempt reuses that name.
        /// </summary>
        private void mTimerSaveImage_Tick(object sender, EventArgs e)
        {
            try
            {
                mThermalImage.SaveSnapshot(mImageFilePath + @"\FLIR_" + mImageCount.ToString() + ".jpg");
                mImageCount++;
            }
            catch (Exception)
            {

            }
        }
        #endregion       
    }
}
