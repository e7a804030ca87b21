/*
 * Provides a base class for VISA-controlled test instruments, plus a static registry that builds
 * and caches one instance per configured equipment name. Initialize fills the library-to-type
 * table from built-in classes and from DLLs in the framework's EquipmentLib folder. GetEquipment
 * then uses the name's Lib and EquipmentAddress properties to create or reuse an instance and to
 * set its VISA resource string. Each instance opens its session lazily in Connect; WriteCmd,
 * ReadCmd, Query and ReadBinary all call Connect first and clear the connected flag on failure, so
 * the next call reopens the session. SendCommand lets a TCP/IP client call static or per-instance
 * public methods by name through reflection.
 */
using System;
using System.Collections.Generic;
using AppFramworkComponents.DebugConsole;
using AppFrameWork;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml.Serialization;
using AppFramworkComponents.EquipmentLib;
using AppFramworkComponents.TCPIPServer;
using AppFrameWork.TCPIPServer;

namespace AppFramworkComponents.TestEquipmentObj
{
    public class Equipment
    {
        /// <summary>
        /// Cache of live instances keyed by equipment name. CreateEquipment adds or replaces
        /// entries and GetEquipment reads them, so every caller asking for the same name shares one
        /// object and its VISA session.
        /// </summary>
        public static Dictionary<String, Object> EquipmentMapTable = new Dictionary<String, Object>();
        /// <summary>
        /// Maps a library name, which is the value of a name's Lib property, to the class that
        /// CreateEquipment instantiates.
        /// </summary>
        public static System.Collections.Generic.Dictionary<String, System.Type> EquipmentDictionary = new System.Collections.Generic.Dictionary<String, System.Type>();
        public static System.Collections.Generic.Dictionary<String, List<String>> SupportedEquipmentTable = new Dictionary<String, List<String>>();
        /// <summary>
        /// Shared by all instances. Keys join the type name, the equipment name and the property
        /// with double underscores, so type Standard, name Scope1 and property Gain give
        /// Standard__Scope1__Gain.
        /// </summary>
        public static System.Collections.Generic.Dictionary<String, String> EquipmentProperty = new System.Collections.Generic.Dictionary<String, String>();
        /// <summary>
        /// Each instance owns its own VISA I/O object, and Disconnect releases it as a COM object.
        /// </summary>
        protected BRIVATRAVisaIO m_VisaObject = new BRIVATRAVisaIO();

        /// <summary>
        /// Passed to the session only when Connect opens it, so a change made after connecting
        /// takes effect at the next open.
        /// </summary>
        public Int32 Timeout = 60000;
        /// <summary>
        /// Set as the session's termination character when Connect opens it, alongside Timeout.
        /// </summary>
        protected char TerminationChar = '\n';

        /// <summary>
        /// Placeholder until SetResourceName replaces it. GetEquipment compares this value before
        /// and after re-deriving it to detect an address change.
        /// </summary>
        protected String m_ResourceName = "TCPIP::INSTR";
        public String ResourceName
        {
            set
            {
                m_ResourceName = value;
            }
            get
            {
                return m_ResourceName;
            }
        }
        /// <summary>
        /// LECROY is the only value this class acts on: WriteCmd then pauses 100 ms after every
        /// write.
        /// </summary>
        protected ScopeVendor m_ScopeVendorInfo = ScopeVendor.UNKNOWN;
        public ScopeVendor ScopeVendorInfo
        {
            set
            {
                m_ScopeVendorInfo = value;
            }
            get
            {
                return m_ScopeVendorInfo;
            }
        }
        public virtual List<String> GetPermisstionString()
        {
            return null;
        }
        /// <summary>
        /// Set by CreateEquipment to the configured name. It forms part of each property key and of
        /// the screenshot titles.
        /// </summary>
        public String EquipmentName = "";

        protected String m_strDefaultSavePath = "";

        /// <summary>
        /// Connect returns early while this is true, so this flag alone decides whether a new
        /// session is opened. Every communication failure clears it.
        /// </summary>
        protected Boolean m_IsConnected = false;

        /// <summary>
        /// Looks up the shared key for this instance. A property that was never set returns an
        /// empty string rather than throwing.
        /// </summary>
        public virtual String GetEquipmentProperty(String strProperty)
        {
            if (EquipmentProperty.ContainsKey(this.GetEquipmentTypeName() + "__" + this.EquipmentName + "__" + strProperty))
            {
                return EquipmentProperty[this.GetEquipmentTypeName() + "__" + this.EquipmentName + "__" + strProperty];

            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Adds the key on first use and overwrites it afterwards, so only the last value is kept.
        /// Changing EquipmentName or the type name makes later lookups use a different key.
        /// </summary>
        public virtual void SetEquipmentProperty(String strProperty, String Value)
        {
            if (!EquipmentProperty.ContainsKey(this.GetEquipmentTypeName() + "__" + this.EquipmentName + "__" + strProperty))
				{
                EquipmentProperty.Add(this.GetEquipmentTypeName() + "__" + this.EquipmentName + "__" + strProperty, Value);
            }
            else
            {
                EquipmentProperty[this.GetEquipmentTypeName() + "__" + this.EquipmentName + "__" + strProperty] = Value;
            }
            
        }

        private Boolean SetTriggerMode(Boolean isAuto)
        {            
            return false;
        }




        /// <summary>
        /// Asks for the next SCPI error queue entry, and LoadGPIBCommandFromFile calls it after
        /// each command line. It goes through Query, so a communication failure raises the retry
        /// prompt.
        /// </summary>
        public virtual String QueryStatus() {
            return Query(":SYST:ERR?");            
        }

        public virtual String GetVendorName()
        {
            return "Standard";
        }

        /// <summary>
        /// Used in three places: the EquipmentProperty key, the setup file path in
        /// LoadGPIBCommandFromFile, and the key under which Initialize registers plugin classes.
        /// </summary>
        public virtual String GetEquipmentTypeName()
        {
            return "Standard";
        }

        /// <summary>
        /// Any non-empty identification reply counts as present. A lost connection does not return
        /// false here, because Query shows its retry prompt and throws on Cancel.
        /// </summary>
        public virtual Boolean CheckDevice()
        {
            if (Query("*IDN?")!="")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Initialize and CreateEquipment build instances through Activator.CreateInstance(Type),
        /// so subclasses need a public parameterless constructor.
        /// </summary>
        public Equipment()
        {

        }

        /// <summary>
        /// Each Add throws on a key that is already present, so this can run only once per process.
        /// </summary>
        public static void InitializeSupportedEquipmentTable ()
        { 
            SupportedEquipmentTable.Add("AgilentBERT",new List<string>{"AgilentJBert"});                     
            SupportedEquipmentTable.Add("AgilentScope",new List<string>{"AgilentScope"});
            SupportedEquipmentTable.Add("TektronixScope", new List<string> { "TekDPOJETScope"});
            SupportedEquipmentTable.Add("TektronixBERT", new List<string> { "TekBertScope" });
            SupportedEquipmentTable.Add("ArtekJitterInjector", new List<string> { "ArtekJitterInjector" });
        }
        /// <summary>
        /// Call once at start-up, before any GetEquipment. A repeated call throws on duplicate
        /// keys, and CreateEquipment falls back to a plain Equipment for any library missing from
        /// the table.
        /// </summary>
        public static void Initialize()
        {
            InitializeSupportedEquipmentTable();
            Equipment.EquipmentDictionary.Add("AgilentScope", typeof(AgilentScope));
            Equipment.EquipmentDictionary.Add("AgilentJBert", typeof(AgilentJBert));
            Equipment.EquipmentDictionary.Add("TekDPOJETScope", typeof(TekDPOJETScope));            
            Equipment.EquipmentDictionary.Add("TekBertScope", typeof(TekBertScope));
            Equipment.EquipmentDictionary.Add("ArtekJitterInjector", typeof(AppFramworkComponents.EquipmentLib.ArtekJitterInjector));
            Equipment.EquipmentDictionary.Add("StandardSerialPort", typeof(AppFramworkComponents.EquipmentLib.StandardSerialPort));
            Equipment.EquipmentDictionary.Add("GenericVISA", typeof(AppFramworkComponents.EquipmentLib.GenericVISA));

            // Plugin DLLs are scanned after the built-in classes, so a plugin that reports a name
            // already registered hits a duplicate key.
            if (Directory.Exists(AppFrameWorkHelper.GetBRIVATRAFrameworkPath() + "\\bin\\EquipmentLib"))
            {
                String[] files = Directory.GetFiles(AppFrameWorkHelper.GetBRIVATRAFrameworkPath() + "\\bin\\EquipmentLib");
                if (files != null)
                {
                    foreach (String name in files)
                    {

                        if (name.ToUpper().EndsWith(".DLL"))
                        {
                            try
                            {
                                // Each DLL has its own try block, so one bad file is logged and
                                // the other files still load. A failure on any single type, such
                                // as a throwing constructor or a duplicate key, skips the
                                // remaining types of that assembly.
                                Assembly myAssembly = Assembly.LoadFrom(name);

                                foreach (Type myType in myAssembly.GetTypes()) 
                                {
                                    if (myType.IsSubclassOf(typeof(Equipment)))
                                    {
                                        
                                        // An instance is built only to ask for its type name, so
                                        // each plugin class's constructor runs during Initialize.
                                        Equipment equipment=Activator.CreateInstance(myType) as Equipment;
                                        Equipment.EquipmentDictionary.Add(equipment.GetEquipmentTypeName(), myType);
                                        continue;
                                    }

                                    if (myType.IsInstanceOfType(typeof(Equipment)))
                                    {
                                        Equipment equipment = Activator.CreateInstance(myType) as Equipment;
                                        Equipment.EquipmentDictionary.Add(equipment.GetEquipmentTypeName(), myType);
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Unable to load " + name, exc);
                            }
                        }
                        
                    }
                }
                
            }
        }

        /// <summary>
        /// Picks the class from the name's Lib setting. An unknown or empty Lib makes the
        /// dictionary lookup throw, and the catch falls back to a plain Equipment. The new object
        /// replaces any cached one under that name and keeps the default ResourceName until
        /// SetResourceName is called.
        /// </summary>
        public static void CreateEquipment(String strName)
        {
            String strAddress = AppFrameWorkHelper.GetProperty(strName + "EquipmentAddress") ;
            String strType = AppFrameWorkHelper.GetProperty(strName + "Type");
            String strVendor = AppFrameWorkHelper.GetProperty(strName + "Vendor");
            String strLib = AppFrameWorkHelper.GetProperty(strName + "Lib");

            Equipment eq = null;

            try
            {
                eq = Activator.CreateInstance(EquipmentDictionary[strLib]) as Equipment;
            }
            catch
            {
                eq = new Equipment();
            }

            eq.EquipmentName = strName;
            if (!Equipment.EquipmentMapTable.ContainsKey(strName))
            {
                Equipment.EquipmentMapTable.Add(strName, eq);
            }
            else
            {
                Equipment.EquipmentMapTable[strName] = eq;
            }
        }

        /// <summary>
        /// Turns a configured address into a VISA resource string. A literal IP address A becomes
        /// TCPIP0::A::inst0::INSTR. Text with exactly one colon, H:P, becomes TCPIP0::H::P::SOCKET
        /// with H trimmed. Anything else is used unchanged, so GPIB0::5::INSTR, which splits into
        /// five parts, passes through as is.
        /// </summary>
        public virtual void SetResourceName(String strEquipmentAddress)
        {
            Boolean bIsIPAddress = false;

            // A throw from Parse is the only signal used here. The exception is discarded and the
            // text is treated as a non-IP address.
            try
            {
                System.Net.IPAddress Address = System.Net.IPAddress.Parse(strEquipmentAddress);
                bIsIPAddress =true;
            }
            catch (Exception exc)
            { 
            }

            if (bIsIPAddress)
            { 
                ResourceName ="TCPIP0::" + strEquipmentAddress + "::inst0::INSTR";
                return;
            }
            else
            {
                if (strEquipmentAddress.Split(':').Length == 2)
                {
                    //This is a socket address....
                    ResourceName ="TCPIP0::" + strEquipmentAddress.Split(':')[0].Trim() + "::" + strEquipmentAddress.Split(':')[1] + "::SOCKET";
                    return;

                }
                else
                {
                    ResourceName = strEquipmentAddress;
                }
            }


        }
        /// <summary>
        /// Returns the cached instance for a name, creating one on the first request. An existing
        /// entry is rebuilt when the Lib property no longer equals the cached object's class name
        /// (an empty Lib keeps the current object). It is also rebuilt when the recomputed resource
        /// string differs from the old one, so a changed address gives a fresh object with its own
        /// session.
        /// </summary>
        public static Equipment GetEquipment(String strName)
        {
            if (Equipment.EquipmentMapTable.ContainsKey(strName))
            {
                //Check if Equipment Library changed
                if (FWAppObj.FWHost.PropertyBag.GetValue(strName + "Lib") != Equipment.EquipmentMapTable[strName].GetType().Name.ToString())
                {
                     
                    if (FWAppObj.FWHost.PropertyBag.GetValue(strName + "Lib") == "")
                    {
                    }
                    else
                    { 
                        Equipment.CreateEquipment(strName);
                    }
                }
                // The old string is captured before SetResourceName overwrites it, so the
                // comparison below can detect an address change.
                String oldResourceName = ((Equipment)Equipment.EquipmentMapTable[strName]).ResourceName;
                ((Equipment)Equipment.EquipmentMapTable[strName]).SetResourceName(FWAppObj.FWHost.PropertyBag.GetValue(strName + "EquipmentAddress"));
                if (oldResourceName != ((Equipment)Equipment.EquipmentMapTable[strName]).ResourceName)
                {
                    Equipment.CreateEquipment(strName);
                }

                ((Equipment)Equipment.EquipmentMapTable[strName]).SetResourceName(FWAppObj.FWHost.PropertyBag.GetValue(strName + "EquipmentAddress"));
                return ((Equipment)Equipment.EquipmentMapTable[strName]);
            }
            else
            {
                Equipment.CreateEquipment(strName);
                ((Equipment)Equipment.EquipmentMapTable[strName]).SetResourceName(FWAppObj.FWHost.PropertyBag.GetValue(strName + "EquipmentAddress"));
                return ((Equipment)Equipment.EquipmentMapTable[strName]);
            }
        }

        /// <summary>
        /// Uses the error query as a round trip to the device, then sleeps 300 ms. It always
        /// returns true, and a lost connection surfaces through Query's prompt instead.
        /// </summary>
        public virtual Boolean Wait()
        {
            //for getting operation complete.
            Query(":SYST:ERR?");
            System.Threading.Thread.Sleep(300); 
            return true;
        }
        /// <summary>
        /// Logs the command, makes sure a session is open and writes the command. If the first
        /// Connect leaves the instance unconnected, one more Connect is tried before the method
        /// reports false. An I/O exception closes the session and asks the user: OK repeats the
        /// same command recursively, prompting again on each failure, and Cancel throws
        /// AppFrameworkException with the command text.
        /// </summary>
        public virtual Boolean WriteCmd(String command)
        {
            Boolean bIsSuccessfull = true;
            try
            {
                FWDebug.Print("Command: " + command.Trim('\n') + "\n");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Command, System.DateTime.Now.ToLongTimeString().PadRight(12, ' ') + "Scope Write: " + command.ToString());
                this.Connect();

                        if (m_IsConnected)
                        {
                            m_VisaObject.WriteString(command);                            
                        }
                        else
                        {
                            if (this.Connect())
                            { 
                                m_VisaObject.WriteString(command);
                            }
                            else
                            {
                                bIsSuccessfull = false;
                            }
                        }
                        if (ScopeVendorInfo == ScopeVendor.LECROY) System.Threading.Thread.Sleep(100);

            }
            catch (System.Exception exc)
            {
                bIsSuccessfull = false;
                // Clearing the flag makes the next Connect open a new session. Zeroing VI and
                // Sesssion lets later handle checks see the session as closed.
                if (m_VisaObject.VI != 0 || m_VisaObject.Sesssion!=0 )
                {
                    this.m_IsConnected = false;
                    this.m_VisaObject.Close();
                    this.m_VisaObject.VI = 0;
                    this.m_VisaObject.Sesssion = 0;
                    
                }
                WebUIMessageReply res=FWAppObj.FWHost.ShowMessage("Error: VISA communication is lost. Please Ok to retry, Cancel to exit", "VISA Error", "OKCancel", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, false, ResponseButton.CANCEL, 400, 0, "", false, null, false, null);

                if (res.ResponseButton == ResponseButton.OK)
                {
                    WriteCmd(command);
                }
                else
                {
                    throw new AppFrameworkException("WriteCmd Error: " + exc.Message + "\nCommand: " + command);
                }

            }
            finally
            {
                if (m_VisaObject.VI != 0 || m_VisaObject.Sesssion != 0)
                {
                }
            }

            return bIsSuccessfull;


        }
        /// <summary>
        /// Reads one reply after an earlier write. Unlike Query, it never prompts or throws: a
        /// failure returns false, and if the read itself throws, response keeps the value it had on
        /// entry.
        /// </summary>
        public virtual Boolean ReadCmd (ref String response)
        {
            Boolean bIsSuccessfull = true;
            try
            {               

                    this.Connect();

                    if (m_IsConnected)
                    {
                        response = m_VisaObject.ReadString();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Command, System.DateTime.Now.ToLongTimeString().PadRight(12, ' ') + "Scope Read: " + response.ToString());
                    }
                    else
                    {
                        response = "";
                        bIsSuccessfull = false;
                    }
            }
            catch (System.Exception exc)
            { 
                bIsSuccessfull=false;
                if (m_VisaObject.VI != 0 || m_VisaObject.Sesssion!=0)
                {
                    m_VisaObject.Close();
                    this.m_IsConnected = false;
                    this.m_VisaObject.VI = 0;
                    this.m_VisaObject.Sesssion = 0;
                }
            }
            finally
            {
            }

            return bIsSuccessfull;
        }
        //ScopeScreenshot Function
        public virtual Boolean IsScreenshotSupported()
        {
            // Base returns false, so both LiveUpdate methods do nothing unless a subclass
            // overrides this as well as CaptureScreenshot.
            return false;
        }
        public virtual void LiveUpdateScreenshots()
        {
            if (IsScreenshotSupported())
            {
                // The folder is created on demand. The capture uses the fixed prefix
                // ScreenShotsTemp inside it, and the path CaptureScreenshot returns is the one
                // published.
                String strFolder = AppFrameWorkHelper.GetAppAppDataPath() + "\\ScreenshotsTemp";
                if (!Directory.Exists(strFolder))
                {
                    Directory.CreateDirectory(strFolder);
                }
                String strFile = CaptureScreenshot(strFolder + "\\" + "ScreenShotsTemp");
                AppFrameWorkHelper.LiveUpdateImage(EquipmentName + " Screen shot", strFile);
            }
            
        }
        public virtual void LiveUpdateAllScreenshots()
        {
            if (IsScreenshotSupported())
            {
                String strFolder = AppFrameWorkHelper.GetAppAppDataPath() + "\\ScreenshotsTemp";
                if (!Directory.Exists(strFolder))
                {
                    Directory.CreateDirectory(strFolder);
                }
                String[] arrFiles = this.CaptureAllScreenShots(strFolder + "\\" + "ScreenShotsTemp");

               

                if (arrFiles != null)
                {
                    // Titles count from 1, so three files become EquipmentName followed by Screen
                    // shots 1, 2 and 3.
                    for (int i = 0; i < arrFiles.Length; i++)
                    {
                        AppFrameWorkHelper.LiveUpdateImage(EquipmentName + " Screen shots " + (i + 1).ToString(), arrFiles[i]);                        
                    }
                }
            }
        
        }


        /// <summary>
        /// Runs a command script line by line. A bare name with no slash is resolved under the
        /// app's Setup folder: with type name Standard, Init becomes
        /// Setup\Standard\Standard_Init.InitSequence, and that folder is created even when the file
        /// is missing. A missing file is only reported, not thrown.
        /// </summary>
        public virtual void LoadGPIBCommandFromFile(String strFile)
{
            StreamReader objReader = null;
            try
            {
                String strNewFile = strFile;

                if (!(strFile.Contains("\\")) && !(strFile.Contains("/")))
                {
                    strNewFile = AppFrameWorkHelper.GetAppPath() + "\\Setup\\" + GetEquipmentTypeName() + "\\" + GetEquipmentTypeName() + "_" + strFile + ".InitSequence";

                    if (!Directory.Exists(Path.GetDirectoryName(strNewFile)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(strNewFile));
                    }

                }


                if (File.Exists(strNewFile))
                {
                    FWDebug.Print("Loading File " + strFile + ".");
                    objReader = new StreamReader(strNewFile);
                    int lineCount = 0;
                    while (objReader.Peek() != -1)
                    {
                        
                        lineCount++;
                        String line = objReader.ReadLine().Trim();
                        
                        // Lines starting with :FWSLEEP, in any case, pause instead of being sent,
                        // so :FWSLEEP 500 passes 500 to AppFrameWorkHelper.Sleep. The argument is
                        // taken after a single space: two spaces leave an empty token, the parse
                        // fails and only an error is printed. A line with no argument is skipped
                        // without a message.
                        if (line.Trim().ToUpper().StartsWith(":FWSLEEP"))
                        {
                            if (line.Split(' ').Length >= 2)
                            {
                                try
                                {
                                    int sleeptime = Int32.Parse(line.Split(' ')[1]);
                                    AppFrameWorkHelper.Sleep(sleeptime);
                                }
                                catch (System.Exception ignore)
                                {
                                    FWDebug.PrintErr("Error: syntax in sleep command at line " + lineCount.ToString() + "at " + strNewFile + "\n");
                                }
                            }

                            continue;
                        }
                        if (line.Trim() != "")
                        {
                            // Each non-blank line waits 10 ms, is written and is followed by an
                            // error-queue query, so a script of n commands makes n writes and n
                            // queries.
                            System.Threading.Thread.Sleep(10);
                            this.WriteCmd(line);
                            this.QueryStatus();
                        }
                    }
                    
                    
                }
                else
                {
                    FWDebug.Print("File " + strFile + "is not Found.");
                }

            }
            catch (System.Exception exc)
            {
                // Every failure, including an AppFrameworkException from WriteCmd, is rethrown as
                // a plain Exception that keeps only the original message.
                throw new System.Exception("Error in running GPIB Command File " + strFile + ".\n" + exc.Message);
                
            }
            finally
            {
                // The reader is closed on every path, including a failure partway through the
                // script.
                if (objReader != null)
                {
                    objReader.Close();
                    objReader.Dispose();
                }
            }
}
        /// <summary>
        /// Clears the flag and releases the VISA object as a COM object. Failures are shown to the
        /// user rather than thrown, and the method returns true in every case.
        /// </summary>
        public virtual Boolean Disconnect()
        {
            try
            {
                if (m_VisaObject != null)
                {
                    m_IsConnected = false;
                    m_VisaObject.Close();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(
                       m_VisaObject);
                }
                
                
            }
            catch (System.Exception exc)
            {
                FWAppObj.FWHost.ShowMessage("Fail to close Equipment " + EquipmentName, "Error", "OK", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, "", false, null, false, null);
            }
            return true;
        }

        /// <summary>
        /// Opens a session only while the flag is false, passing 15000 as the open timeout. It then
        /// enables termination and applies TerminationChar and Timeout. A status other than
        /// VI_SUCCESS, or any exception, leaves the instance disconnected and returns false;
        /// exceptions are only logged.
        /// </summary>
        public virtual Boolean Connect()
        {
            //if not connected do connect here
            try
            {

                if (m_IsConnected)
                {
                    return true;
                }


                    int retVal = m_VisaObject.Open(m_ResourceName, AccessMode.NO_LOCK, 15000);

                    if (retVal == VisaStatusCode.VI_SUCCESS)
                    {
                        m_VisaObject.SetTerminationEnabled(true);
                        m_VisaObject.SetTerminationChar(TerminationChar);
                        m_VisaObject.SetTimeOut(Timeout);
                        this.m_IsConnected = true;
                    }
                    else
                    {
                        this.m_IsConnected = false;
                    }

                    return m_IsConnected;
            }
            catch (System.Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Command, "Equipment Conncet Error " + exc.Message);
                return false;
                
            }
        }

        /// <summary>
        /// Returns whatever the VISA object reads, which may be null. A failure closes the session,
        /// shows an OK-only message and throws AppFrameworkException.
        /// </summary>
        public virtual List<Byte> ReadBinary()
        {
            //if not connected do connect here

            

            try
            {
                List<Byte> retVal = null;

                FWDebug.Print("Reading Binary\n");

                Connect();
                retVal = m_VisaObject.ReadBinary();
                if (retVal != null)
                {
                    FWDebug.Print("Read Successfull:" + retVal.Count.ToString() + " byte retuned!\n");
                }


                return retVal;
               
            }
            catch (System.Exception exc)
            {
                if (m_VisaObject.VI != 0 || m_VisaObject.Sesssion!=0)
                {
                    m_VisaObject.Close();
                    this.m_IsConnected = false;
                    this.m_VisaObject.VI = 0;
                    this.m_VisaObject.Sesssion = 0;
                }
                FWAppObj.FWHost.ShowMessage("Error: VISA communication is lost. Please Ok to retry, Cancel to exit", "VISA Error", "OK", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, "", false, null, false, null);
                
                throw new AppFrameworkException("Read Binary Error: " + exc.Message );

            }
            finally
            {
                if (m_VisaObject.VI != 0)
                {
                   

                }

            }
        }


        /// <summary>
        /// Sends a query and returns the raw reply. The device is cleared first so that a stale
        /// unread reply is not returned for this query, and a 15 ms pause separates the write from
        /// the read.
        /// </summary>
        public virtual String Query(System.String query)
        {
            //if not connected do connect here

            String retVal;

            try
            {
                
                retVal="";

                FWDebug.Print("Query: " + query.Trim('\n') + "\n");
                this.Connect();
                m_VisaObject.Clear();
                
                m_VisaObject.WriteString(query);
                
                //before read ... it seems to require a small sleep to avoid IO timeout problem.
                System.Threading.Thread.Sleep(15);

                retVal = m_VisaObject.ReadString();
                FWDebug.Print("Response: " + retVal.Trim('\n') + "\n");

                AppFrameWorkHelper.SetCheckCancelPoint();

                return retVal;
            }
            catch (AppFrameworkUserStopException exc)
            {
                // A user-stop exception is passed on untouched, so a stop request never reaches
                // the reconnect prompt.
                throw exc;
            }
            catch (System.Exception exc)
            {
                m_IsConnected = false;
                if (m_VisaObject.VI != 0 ||m_VisaObject.Sesssion!=0)
                {
                    
                    m_VisaObject.Close();
                    this.m_VisaObject.VI = 0;
                    this.m_VisaObject.Sesssion = 0;
                    m_IsConnected = false;
                }

                // Any other failure closes the session and asks the user. OK retries the whole
                // query recursively with a new session. Cancel throws
                // AppFrameworkUserStopException, so callers see an abandoned query the same way as
                // a user stop.
                WebUIMessageReply res =FWAppObj.FWHost.ShowMessage("Error: VISA communication is lost. Please Ok to retry, Cancel to exit", "VISA Error", "OKCancel", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, false, ResponseButton.CANCEL, 400, 0, "", false, null, false, null);

                if (res.ResponseButton == ResponseButton.OK)
                {
                    return Query(query);
                }       
                else
                {
                     throw new AppFrameworkUserStopException("Error in Query: " + query);
                }
            }
            finally
            {
                if (m_VisaObject.VI != 0 )
                {                    
                    
                }
            }
        }

        /// <summary>
        /// Call a onboard method from the input strings in the command format <fuctionname> <arg1> <arg2> ... <argn>.
        /// Example1: "SetCommandFiles Setup0 Setup1 Setup2 Setup3". Calling the onboard method SetCommandFiles
        /// with 4 setup files as it's parameters. 
        /// Example2: "SetFrequency 155520000". Calling the onboard method SetFrequency with 
        /// parameter 155520000.
        /// * Caveat: Notice that only method of object with string arguments are supported.
        /// </summary>
        /// <param name="functionName">Function name</param>
        /// <param name="arguments">a String array of paramaters</param>
        /// <returns>The method's return value as a string, or "Error" if no matching method is found.</returns>
        public String Call(String functionName, String[] arguments)
        {
            try
            {

                // GetMethods lists public instance and static methods, inherited ones included.
                // The first method whose name and parameter count match is invoked, so among
                // overloads with the same count the choice follows reflection order. The string
                // array becomes the argument list, so every parameter must accept a string. A void
                // method yields an empty string.
                System.Reflection.MethodInfo[] objMethods = this.GetType().GetMethods();

                foreach (System.Reflection.MethodInfo info in objMethods)
                {
                    if (info.Name == functionName)
                    {
                        //Match overload by paramater
                        if (info.GetParameters().Length == arguments.Length)
                        {
                            return Convert.ToString(info.Invoke(this, arguments));
                        }

                    }
                }
            }
            catch (System.Exception exc)
            {
                // An exception raised inside the target method arrives here wrapped in
                // TargetInvocationException.
                throw exc;
            }

            return "Error";
        }

        /// <summary>
        /// Lists the public methods of the runtime type, so subclass methods can be called. A null
        /// instance gives null.
        /// </summary>
        static MethodInfo[] GetLocalMethods(Equipment objEquipment)
        {
            if (objEquipment != null)
            {
                return objEquipment.GetType().GetMethods();
            }
            return null;
        }


        /// <summary>
        /// Built once from the base type. It holds instance methods too, and calling one of those
        /// in STATIC mode fails because no target object is passed; the catch turns that failure
        /// into an Exception reply.
        /// </summary>
        static MethodInfo[] lStaticMethods = typeof(Equipment).GetMethods();
        /// <summary>
        /// Dispatches a TCP/IP request. Element 1 selects the mode: STATIC, in any case, puts the
        /// method name at element 2 and the arguments from 3. Any other value makes element 2 the
        /// equipment name and element 3 the method, with arguments from 4. For example, [x, obj,
        /// Scope1, Query, *IDN?] calls Query with one argument on Scope1. A single-element command
        /// returns null.
        /// </summary>
        public static String SendCommand(TCPIPCommand oCommand)
        {

            try
            {
                int nIndex = 3;

                if (oCommand.Command.Count == 1)
                {
                    return null;
                }

                Object objEquipment=null;
                
                MethodInfo[] methods = lStaticMethods;

                if (oCommand.Command[1].ToString().ToUpper() != "STATIC")
                {
                    objEquipment=Equipment.GetEquipment(oCommand.Command[2].ToString());
                    nIndex = 4;
                    if (objEquipment == null)
                    {
                        throw new System.Exception("Equipment with ID " + oCommand.Command[2]?.ToString() + " cannot be found!");
                    }
                    methods = GetLocalMethods((Equipment)objEquipment);
                }

                MethodInfo myFunction = null;

                // Matching uses the exact name and the argument count, and the first match wins.
                foreach (MethodInfo method in methods)
                {
                    if (method.Name == oCommand.Command[nIndex - 1].ToString())
                    {
                        if (method.GetParameters().Length == oCommand.Command.Count - nIndex)
                        {
                            myFunction = method;
                            break;
                        }
                    }
                }

                // Errors are returned as plain text starting with Exception:, while successful
                // results are wrapped in a serialized TCPIPCommand.
                if (myFunction == null)
                {
                    return "Exception: Method " + oCommand.Command[nIndex - 1]?.ToString() + " with " + (oCommand.Command.Count - nIndex).ToString() + " parameters are not found!";

                }
                var parameters = myFunction.GetParameters();
                var theType = myFunction.GetType();

                int i = nIndex;
                object[] parms = new object[oCommand.Command.Count - nIndex];

                if (parameters.Length == oCommand.Command.Count - nIndex)
                {
                    foreach (var p in parameters)
                    {
                        var paramType = p.ParameterType;
                        // Strings pass through unchanged. Primitives and decimal go through their
                        // static Parse(string), so 42 becomes an Int32 and True a Boolean. Every
                        // other type is read from JSON text.
                        if (paramType == typeof(String))
                        {
                            parms[i - nIndex] = (oCommand.Command[i]);
                        }
                        else if(paramType.IsPrimitive || paramType==typeof(decimal) || paramType == typeof(string))
                        {                            
                            var parser = paramType.GetMethod("Parse", new[] { typeof(string) });
                            parms[i - nIndex] = parser.Invoke(null, new object[] { (oCommand.Command[i]).ToString() });                            
                        }
                        else
                        {
                            parms[i - nIndex] = JSONSerializer.Deserialize(paramType, oCommand.Command[i].ToString());
                        }
                        i++;
                    } 
                }
                else
                {
                    return "Exception: invalid call of " + oCommand.Command[nIndex - 1]?.ToString() + ". Parameters unmatched.";

                }
                if (myFunction.DeclaringType == typeof(void))
                {
                    return "";
                }
                // objEquipment is null in STATIC mode, and Invoke accepts a null target only for
                // static methods.
                var result = myFunction.Invoke(objEquipment, parms);
                if (result == null)
                {
                    return "";
                }
                // A string or primitive result is sent as its ToString text, and anything else is
                // serialized to JSON first. Either way the reply is a one-element TCPIPCommand.
                if (result.GetType() == typeof(String) || result.GetType().IsPrimitive)
                {
                    TCPIPCommand rtCommand = new TCPIPCommand();
                    rtCommand.Command = new List<object>();
                    rtCommand.Command.Add(result.ToString());
                    return TCPIPCommand.SerializeCommand(rtCommand);
                }
                else
                {
                    TCPIPCommand rtCommand = new TCPIPCommand();
                    rtCommand.Command = new List<object>();
                    rtCommand.Command.Add(JSONSerializer.Serialize(result));
                    return TCPIPCommand.SerializeCommand(rtCommand);
                }
            }
            catch (System.Exception exc)
            {
                // Prints the whole command before the error text, and turns the exception into a
                // reply instead of letting it reach the server.
                if (oCommand != null)
                {
                    if (oCommand.Command != null)
                    {
                        FWDebug.Print("Error in calling:");
                        
                        for (int i = 0; i < oCommand.Command.Count; i++)
                        {
                            FWDebug.Print(oCommand.Command[i].ToString() + " ");
                        }
                        FWDebug.PrintLine("");
                    }
                }
                FWDebug.PrintErr(exc.Message);

                return "Exception:" + exc.Message;
            }

            
        }
        //SaveConfiguration
        public virtual void SavePreset(String strFile)
        { 
        }

        //GetConfiguration
        public virtual void LoadPreset(String strFile)
        { 
        }
        
        /// <summary>
        /// Passing an empty string restores the default that GetSavedFilePath uses.
        /// </summary>
        public virtual void SetSavedFilePath (String strPath)
        {
            m_strDefaultSavePath = strPath;
        }

        public virtual String GetSavedFilePath()
        {
            // Only an empty string selects the Config folder under app data, so a null path set
            // earlier is returned as null.
            if (m_strDefaultSavePath == "")
            {
                return AppFrameWorkHelper.GetAppAppDataPath() + "\\Config";
            }
            else
            {
                return m_strDefaultSavePath;
            }
        }

        public virtual void DefaultSetup()
        { 
        }

        public virtual String GetInfo()
        {
            return "";
        }

        /// <summary>
        /// Wraps the single capture in an array. A null or empty path from CaptureScreenshot gives
        /// an empty array, never null, so the base version always returns an empty array.
        /// </summary>
        public virtual String[] CaptureAllScreenShots(String strFilePreFix)
        {

            List<String> strList=new List<String>();

            String strFile=CaptureScreenshot(strFilePreFix);
                
            if (!String.IsNullOrEmpty(strFile))
            {
                strList.Add(strFile);
            }

            return strList.ToArray();
        }

        /// <summary>
        /// An empty string means no capture was made.
        /// </summary>
        public virtual String CaptureScreenshot(String strFileName)
        {
            return "";
        }
        public virtual String GetEquipmentConnectionHint()
        {
            return "";
        }

    }
}
