/*
 * Wraps a network-connected PD controller as a piece of equipment whose settings page can switch a
 * short on or off on channel 1 or channel 2. Both constructors create the settings page and wire
 * its four buttons to Short, which acts only after a successful connection has set bConnected.
 * Connect depends on the parent window: it proceeds only when the parent's C2 link is up, builds
 * the controller against the C2 IP address through PWRConnect, then enables or disables the
 * buttons on the UI thread. Every register write goes through the static PD_Controller.CommPORT,
 * so Short sets the port before each write while holding a lock.
 */
using System;

namespace PowerApp.ExternalEquipment.PD_PWR
{
    using BeltaRex;
    using PowerApp;
    using PowerApp.ExternalEquipment;
    using System.Windows;
    using System.Xml.Serialization;

    [Serializable]
    public class PD_PWRRuntime : PowerAppEquipmentBase
    {
        [XmlIgnore]
        private MainWindow mParent;
        private PD_Controller pd_contrl;
        /// <summary>
        /// Held for the whole of Short, so that two calls, for example one from each channel's
        /// buttons, cannot interleave their write sequences or change the static CommPORT between
        /// another call's writes.
        /// </summary>
        readonly object UpdateController = new object();

        [XmlIgnore]
        public string FWVersion;
        [XmlIgnore]
        public string BuildVersion;

        [XmlIgnore]
        public PD_PWRSettings usrSetting;


        /// <summary>
        ///  Parent Windows of the object
        /// </summary>
        [XmlIgnore]
        public MainWindow ParentWindow
        {
            get
            {
                return mParent;
            }
            set
            {
                mParent = value;
            }
        }




        [XmlIgnore]
        public BeltaRex.PD_Controller PDController
        {
            get
            {
                return pd_contrl;
            }
            set
            {
                pd_contrl = value;
            }

        }

        /// <summary>
        /// Parameterless form gives ID 99999 and a null parent; Connect reads mParent without a
        /// null check, so ParentWindow has to be assigned before Connect is called on an object
        /// built this way.
        /// </summary>
        public PD_PWRRuntime()
        {
            this.ID = 99999;
            this.ParentWindow = null;
            this.IP = "-";
            EquipmentName = "Northwind-USB-PD-PWR";
            EquipmentStatus = "";
            EditPage = usrSetting = new PD_PWRSettings();
            usrSetting.btnOpen.Click += BtnOpen_Click;
            usrSetting.btnShort.Click += BtnShort_Click;
            usrSetting.btnOpen2.Click += BtnOpen2_Click;
            usrSetting.btnShort2.Click += BtnShort2_Click;
        }


        public PD_PWRRuntime(int ID, MainWindow parent)
        {
            this.ID = ID;
            this.ParentWindow = parent;
           
            
            this.IP = "-";
            EquipmentName = "Northwind-USB-PD-PWR";
            EquipmentStatus = "";
            EditPage = usrSetting = new PD_PWRSettings();
            usrSetting.btnOpen.Click += BtnOpen_Click;
            usrSetting.btnShort.Click += BtnShort_Click;

            usrSetting.btnOpen2.Click += BtnOpen2_Click;
            usrSetting.btnShort2.Click += BtnShort2_Click;
        }


        /// <summary>
        /// Open and Short handlers do nothing until a connection has succeeded; the buttons ending
        /// in 2 send the same request with CommunicationPORT.CH2 instead of the default CH1.
        /// </summary>
        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            if (bConnected)
            {
                Short(false);
            }
        }
        private void BtnShort_Click(object sender, RoutedEventArgs e)
        {
            if (bConnected)
            {
                Short(true);
            }
        }



        private void BtnShort2_Click(object sender, RoutedEventArgs e)
        {
            if (bConnected)
            {
                Short(true, CommunicationPORT.CH2);
            }
        }

   
        private void BtnOpen2_Click(object sender, RoutedEventArgs e)
        {

            if (bConnected)
            {
                Short(false, CommunicationPORT.CH2);
            }
        }


        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            this.Connect();
        }

        /// <summary>
        /// Sends two register writes to DEST_CONFIG with a 100 ms gap. For example, Short(true,
        /// CH2) first sends { 0x16, 0x23, 0x01 } and then the 8-byte frame ending in 0x02, while
        /// Short(false) sends { 0x16, 0x23, 0x03 } and then { 0x16, 0x23, 0x00 }.
        /// </summary>
        public void Short(bool Short, CommunicationPORT PortNo = CommunicationPORT.CH1)
        {
            lock (UpdateController)
            {

                // set mode 0 action 1 only CH2
                byte[] data = new byte[] { 0x16, 0x23, 0x01 };
                if (Short)
                {
                    data[2] = 0x01;       // short pin
                }

                else
                {
                    data[2] = 0x03;   // short open pin
                }
                // CommPORT is static on PD_Controller rather than per instance, so it is assigned
                // again before each write instead of only once.
                PD_Controller.CommPORT = PortNo;
                PDController.WriteReg(PD_Controller.DEST_CONFIG, 0, data, data.Length, "");

                // The thread sleeps while still holding the lock, so each call blocks its caller
                // for at least 100 ms, and any concurrent caller waits too.
                System.Threading.Thread.Sleep(100);

                // control the short
                if (Short)
                {
                    data = new byte[] { 0x16, 0x23, 0x02, 0x01, 0x00, 0x00, 0x00, 0x02 };
                    PD_Controller.CommPORT = PortNo;
                    PDController.WriteReg(PD_Controller.DEST_CONFIG, 0, data, data.Length, "");

                }
                else
                {
                    data = new byte[] { 0x16, 0x23, 0x00 }; // open the short.
                    PD_Controller.CommPORT = PortNo;
                    PDController.WriteReg(PD_Controller.DEST_CONFIG, 0, data, data.Length, "");

                }

            }
        }

        /// <summary>
        /// When the parent's C2 link is down, nothing is attempted: false is returned and the
        /// buttons and EquipmentStatus keep their previous state. Dispatcher.Invoke runs the button
        /// changes synchronously on the UI thread, so Connect may also be called from a worker
        /// thread.
        /// </summary>
        public override bool Connect()
        {

            bool bsuccess = false;

            if (mParent.bC2Connected)
            {

                bsuccess = PWRConnect();

                if (bsuccess)
                {

                    EquipmentStatus = "Connected";
                    mParent.Dispatcher.Invoke(() =>
                    {

                        usrSetting.btnOpen.IsEnabled = true;
                        usrSetting.btnShort.IsEnabled = true;
                        usrSetting.btnOpen2.IsEnabled = true;
                        usrSetting.btnShort2.IsEnabled = true;

                    });

                }
                else
                {

                    EquipmentStatus = "Not Connected";
                    mParent.Dispatcher.Invoke(() =>
                    {
                        usrSetting.btnOpen.IsEnabled = false;
                        usrSetting.btnShort.IsEnabled = false;
                        usrSetting.btnOpen2.IsEnabled = false;
                        usrSetting.btnShort2.IsEnabled = false;
                    });
                }
            }

            return bsuccess;
        }

        /// <summary>
        /// When already connected, this returns true without rebuilding the controller. Otherwise
        /// it replaces the controller, clears the static Ethernet configuration, registers the
        /// parent's C2 address at index 0, and opens the link. Success means ReadControllerVersion
        /// returned true.
        /// </summary>
        public bool PWRConnect(bool isStartProduction = false)
        {

            bool bsuccess = false;

            if (this.bConnected)
            {
                bsuccess = true;
            }
            else
            {
                if (this.PDController != null)
                {
                    PDController = null;
                }

                PDController = new PD_Controller();
                PD_Controller.ClearBRIVATRAControllerEthernetConfig();
                PD_Controller.UpdateBRIVATRAControllerConfig(0, mParent.C2.IpAddress);
                PDController.InitBRIVATRAEthernetlink();
                PD_Controller.ControllerComm = ControllerCommSelect.Network;

                if (PDController.ReadControllerVersion())
                {
                    bsuccess = true;
                }
            }
            if (bsuccess)
            {
                // Exceptions while reading the version or serial number are swallowed, so the
                // connection still counts as successful and the two fields keep whatever values
                // they had before.
                try
                {
                    FWVersion = PD_Controller.FwVersion;
                    BuildVersion = PDController.GetControllerSerialNo();
                }
                catch (Exception)
                {
                    ;
                }

            }
            // bConnected is overwritten on every attempt, so a failed reconnect turns it off and
            // the button handlers stop acting.
            bConnected = bsuccess;
            return bsuccess;
        }

    }

}
