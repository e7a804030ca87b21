/*
 * Common base for external equipment objects. It holds connection details and display state, and
 * raises PropertyChanged from each property setter so bound views refresh. It also offers
 * overridable connect, name, state and stop hooks whose defaults succeed or do nothing. The
 * XmlInclude list lets XmlSerializer write and read the listed runtime subclasses through a
 * reference typed as this base. EquipmentStatus and EquipmentInstance are left out of
 * serialization, so status is not saved and the self-reference is not followed.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PowerApp.ExternalEquipment
{
    [Serializable]
    [XmlInclude(typeof(PowerApp.ExternalEquipment.APE7100.InstekAPE7100Runtime))]
    [XmlInclude(typeof(PowerApp.ExternalEquipment.BRIVATRABattery.BRIVATRABatteryMonitorRuntime))]
    [XmlInclude(typeof(PowerApp.ExternalEquipment.BRIVATRABatteryHTML5.BRIVATRABatteryMonitorRuntimeHTML5))]
    [XmlInclude(typeof(PowerApp.ExternalEquipment.FLIR.FLIRRuntime))]
    [XmlInclude(typeof(PowerApp.ExternalEquipment.ModularStream.ModularStreamRuntime))]
    [XmlInclude(typeof(PowerApp.ExternalEquipment.GPM8213.InstekGPM8213Runtime))]
    [XmlInclude(typeof(PowerApp.ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime))]
    [XmlInclude(typeof(PowerApp.ExternalEquipment.PD_PWR.PD_PWRRuntime))]
    public class PowerAppEquipmentBase : PowerAppCompatibleEquipment, INotifyPropertyChanged
    {
        /// <summary>
        /// PortOne and PortTwo take the values 0 and 1; Standalone, with value 2, is the default
        /// held in _CurrentPort.
        /// </summary>
        public enum CurrentTestPort
        {
            PortOne = 0,
            PortTwo,
            Standalone,
        }

        /// <summary>
        /// _ID holds 99999 until a value is assigned through ID.
        /// </summary>
        protected int _ID = 99999;
        protected string _IPAddress = "";
        protected string _ConnectionID = "";
        protected string _Port = "";
        protected string _EquipmentName = "";
        protected string _EquipmentStatus = "";
        protected bool bConnected = false;
        /// <summary>
        /// EditPage, RunPage and bConnected are only read in this class, through the plain getters
        /// below; bConnected stays false unless something else sets it.
        /// </summary>
        protected UserControl EditPage;
        protected UserControl RunPage;
        protected CurrentTestPort _CurrentPort = CurrentTestPort.Standalone;

        public int ID { get { return _ID; } set { _ID = value; OnPropertyChanged("ID"); } }
        public string IP { get { return _IPAddress; } set { _IPAddress = value; OnPropertyChanged("IP"); } }
        public string ConnectionID { get { return _ConnectionID; } set { _ConnectionID = value; OnPropertyChanged("ConnectionID"); } }
        public string Port { get { return _Port; } set { _Port = value; OnPropertyChanged("Port"); } }
        public string EquipmentName { get { return _EquipmentName; } set { _EquipmentName = value; OnPropertyChanged("EquipmentName"); } }
        [XmlIgnore]
        public string EquipmentStatus { get { return _EquipmentStatus; } set { _EquipmentStatus = value; OnPropertyChanged("EquipmentStatus"); } }
        public CurrentTestPort CurrentPort { get { return _CurrentPort; } set { _CurrentPort = value; OnPropertyChanged("CurrentPort"); } }
        [XmlIgnore]
        public PowerAppEquipmentBase EquipmentInstance {
            get {
                return this;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The delegate is copied to a local before the null check, so a handler removed on
            // another thread between the check and the call cannot leave the call pointing at
            // null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The default Connect and Disconnect return true without changing bConnected.
        /// </summary>
        public virtual bool Connect() { return true; }
        public virtual bool Disconnect() { return true; }
        public virtual string GetEquipmentName() { return EquipmentName; }
        public virtual string GetIPAddress() { return IP; }
        public virtual string GetEquipmentStatus() { return EquipmentStatus; }
        public UserControl GetRelatedEditPage() { return EditPage; }
        public UserControl GetRelatedRunPage() { return RunPage; }
        public bool GetEquipmentConnectionStatus() { return bConnected; }
        public virtual void LoadState() { }
        public virtual void SaveState() { }
        public virtual void StopEquipmentRun() { }
    }
}
