/*
 * Finds module assemblies in a library directory, builds a ModuleInfo list with one entry per
 * assembly's ICompModule type plus any sub-apps that module reports, and passes that list to the
 * license manager. Later it loads one of those modules by display name and makes it the active
 * module. Initialize or AddNonFrameWorkModule must run first, because they set the directory and
 * the list that LoadModule reads. LoadModule reloads the recorded assembly, refills
 * TestMethodCollections.TestListCollections with ITestImpl types from it and from a local
 * TestMethodDll folder, and activates a new instance. Execute, GetActiveApp and the property
 * methods forward to whichever module is active, and a DummyModule fills that slot whenever no
 * real module is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using AppFramworkComponents.TestImplementation;
using System.IO;
using System.Windows.Forms;

namespace AppFramworkComponents
{
    #region Class ModuleManager
    /// <summary>
    /// Besides its own fields, LoadModule reads the list held by AppFrameWorkHelper.moduleManager,
    /// so version lookups depend on that shared instance being the one that was initialized.
    /// </summary>
    public class ModuleManager
    {
        #region Fields, Initialization, Routines

        const string PROP_ACTIVE_MODULE = "ACTIVE_MODULE";

        //The Host class
        private Host m_Host;
        /// <summary>
        /// Replaced by a new list in Initialize and AddNonFrameWorkModule and then filled by
        /// GetInsalledModuleDetails; lookups search it in order and take the first entry whose name
        /// matches.
        /// </summary>
        private List<ModuleInfo> m_Modules;
        //The currently active module
        private ICompModule m_ActiveModule = null;

        /// <summary>
        /// Null until Initialize or AddNonFrameWorkModule sets it; LoadModule passes it to
        /// Directory.GetFiles, which throws on null, so one of those must be called before loading.
        /// </summary>
        private string m_ModuleDirectory = null;

        /// <summary>
        /// Constructor for the Module Manager
        /// </summary>
        /// <param name="hostReference">The Host Application</param>
        public ModuleManager(Host hostReference)
        {
            // The delegate is only wired when a host is given, but UnLoadModule and the error
            // logging later call m_Host directly.
            m_Host = hostReference;
            // remote commands the host's TCP server does not handle itself go to the remote clients
            if (m_Host != null)
                m_Host.DetegateRemoteCommand = AppFrameWorkHelper.DetegateRemoteCommand;
            m_Modules = new List<ModuleInfo>();
            // Starting with a DummyModule gives Execute, GetActiveApp and the other forwarding
            // methods a target before any module is loaded.
            m_ActiveModule = new DummyModule();
            AppProperty prop = new AppProperty();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the the Current Active Module
        /// </summary>
        public ICompModule ActiveModule
        {
            get
            {
                // If the field was set to null, a fresh DummyModule is put back here, so readers
                // of this property always get an object.
                if (m_ActiveModule == null)
                {
                    m_ActiveModule = new DummyModule();
                }
                return m_ActiveModule;
            }
            set
            {
                // Null is accepted; the next read through the getter replaces it with a
                // DummyModule.
                m_ActiveModule = value;
            }

        }



        /// <summary>
        /// Gets or sets the list of modules
        /// </summary>
        public List<ModuleInfo> Modules
        {
            get { return m_Modules; }
            set { m_Modules = value; }
        }
        /// <summary>
        /// Intializes the module manager
        /// </summary>
        /// <param name="dirPath">The directory path where all modules are to be
        /// loaded from</param>
        /// <returns>True if operation was successful, else false</returns>
        public bool Initialize(string dirPath)
        {
            bool retVal = true;
            m_Modules = new List<ModuleInfo>();
            m_ModuleDirectory = dirPath;
            // AppConfig.cfg is read from the executable's directory, and a BASELIB line overrides
            // dirPath; for "baselib = C:\Mods" the split gives "baselib " and " C:\Mods", the key
            // matches after ToUpper and Trim, and the path is kept with its leading space.
            if(File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\AppConfig.cfg"))
            {
                StreamReader sR = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "\\AppConfig.cfg");
                while(sR.Peek()!=-1)
                {
                    string line = sR.ReadLine();
                    // With RemoveEmptyEntries, "KEY=" yields one part and "A=B=C" yields three, so
                    // both end the scan below.
                    string[] mess = line.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if(mess.Length == 2)
                    {
                        if(mess[0].ToUpper().Trim() == "BASELIB")
                        {
                            m_ModuleDirectory = mess[1];
                        }
                    }
                    else
                    {
                        // Reading stops at the first line that does not split into exactly two
                        // parts, so a blank line (zero parts) hides every setting after it.
                        break;
                    }
                }
                // The reader sits outside the try block, so an exception while reading the config
                // leaves Initialize without a return value.
                sR.Close();
            }
            // When neither dirPath nor the BASELIB path exists, the Libraries folder under the
            // framework path is used.
            if(!Directory.Exists(m_ModuleDirectory))
            {
                m_ModuleDirectory = AppFrameWorkHelper.GetBRIVATRAFrameworkPath() + @"\Libraries";
            }
            // GetInsalledModuleDetails catches its own per-file and directory errors, so false
            // here means an exception escaped it or came from LicenseManager.Initialize.
            try
            {
                m_Modules = GetInsalledModuleDetails();
                // The list is passed by ref, so after this call m_Modules is whatever list the
                // license manager leaves in it.
                AppFrameWorkHelper.LicenseManager.Initialize(ref m_Modules);
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Rescans only the fixed Libraries folder, ignoring BASELIB and any earlier dirPath, then
        /// appends an entry with an empty module path and version "1.0" and reruns license
        /// initialization; LoadModule for that display name would try to load from the empty path
        /// and throw.
        /// </summary>
        public bool AddNonFrameWorkModule(string appName 
            ,string DisplayName)
        {
            bool retVal = true;
            m_Modules = new List<ModuleInfo>();
            m_ModuleDirectory = AppFrameWorkHelper.GetBRIVATRAFrameworkPath() + @"\Libraries";
            try
            {
                m_Modules = GetInsalledModuleDetails();
                m_Modules.Add(new ModuleInfo(appName, DisplayName, "", "1.0", true));
                AppFrameWorkHelper.LicenseManager.Initialize(ref m_Modules);
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Get the Type Of the IComp Module
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        private Type GetICompModuleType(Assembly assembly)
        {
            // Returns the first type, in GetTypes order, whose interface list (which includes
            // interfaces gained through base types) contains ICompModule, or null if there is
            // none. The match can be an interface or an abstract class, which is why callers test
            // IsClass. Only one module type is taken from each assembly.
            Type[] tList = assembly.GetTypes();
            foreach (Type t in tList)
            {
                Type[] inhList = t.GetInterfaces();
                //Go thru all the interfaces
                foreach (Type inh in inhList)
                {
                    if (inh.Equals(typeof(ICompModule)))
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the License value of the first entry whose license name matches, cast to int; -1
        /// means the list is null or no entry matched.
        /// </summary>
        public int GetLicenseStatus(string appName)
        {
            int status = -1;
            if(m_Modules != null)
            {
                AppFrameWorkHelper.LicenseManager.GetLicenseStatus(appName);
                for(int j = 0; j < m_Modules.Count;j++)
                {
                    if(m_Modules[j].AppLicenseName == appName)
                    {
                        return (int)m_Modules[j].License;
                    }
                }
            }
            return status;
        }
        /// <summary>
        /// Loads the Module into the System.
        /// Create a instance of the module.
        /// </summary>
        /// <param name="moduleAppDisplayName">The Name of the Module</param>
        /// <returns></returns>
        public bool LoadModule(string moduleAppDisplayName)
        {
            bool retVal = true;
            
            try
            {
                // Cleared first so test types from a previously loaded module do not stay; if
                // loading then fails, the collection can be left partly filled.
                TestMethodCollections.TestListCollections.Clear();
                string[] Files = Directory.GetFiles(m_ModuleDirectory);
                foreach(ModuleInfo moduleinfo in m_Modules)
                {
                    // Entries are matched by display name, and the loop keeps trying entries until
                    // a created instance reports the same display name.
                    if(moduleinfo.AppDisplayName == moduleAppDisplayName)
                    {
                        
                        //First create the instance of the module.
                        Assembly asm = Assembly.LoadFrom(moduleinfo.ModulePath);
                        // Every ITestImpl type in the module assembly is collected before the
                        // module is instantiated, so these types stay in the collection even if
                        // the instance's name check below fails; the break stops at the first
                        // matching interface, so each type is added once.
                        Type[] tList = asm.GetTypes();
                        foreach(Type t in tList)
                        {
                            Type[] interfaceList = t.GetInterfaces();
                            foreach(Type ctype in interfaceList)
                            {
                                if(ctype.Equals(typeof(ITestImpl)))
                                {
                                    //Add this test type to the test collection
                                    TestMethodCollections.TestListCollections.Add(t);
                                    break;
                                }
                            }
                        }
                        
                        Type moduleType = GetICompModuleType(asm);

                        
                        if (moduleType.IsClass == true)
                        {
                            // Needs a public parameterless constructor; each call creates a new
                            // instance, separate from the ModuleObj stored during the scan.
                            object moduleObj = Activator.CreateInstance(moduleType);
                            ICompModule cmpModule = (ICompModule)moduleObj;
                            if (cmpModule != null)
                            {
                                // The instance is accepted only if it reports the requested
                                // display name; if not, the outer loop goes on to the next entry.
                                if (cmpModule.AppDisplayName == moduleAppDisplayName)
                                {
                                    //Set the current module to load
                                    ActiveModule = cmpModule;
                                    for (int j = 0; j < AppFrameWorkHelper.moduleManager.m_Modules.Count; j++)
                                    {
                                        if (moduleAppDisplayName == AppFrameWorkHelper.moduleManager.m_Modules[j].AppDisplayName)
                                        {
                                            ActiveModule.AppVersion = AppFrameWorkHelper.moduleManager.m_Modules[j].Version;
                                            break;
                                        }
                                    }

                                    //After Loading the Adapters check for Local Cycle No Adapters
                                    string mjPath = AppFrameWorkHelper.GetAppPath() + @"\" + "TestMethodDll";
                                    // Each file under the app path's TestMethodDll folder that
                                    // ends in ".DLL" (case-insensitive) is loaded, and its
                                    // ITestImpl types are appended after the module's own types;
                                    // GetInterfaces lists each interface once, so each type is
                                    // added once here too.
                                    if (Directory.Exists(mjPath))
                                    {
                                        string[] LocalAdapters = Directory.GetFiles(mjPath);
                                        if (LocalAdapters != null)
                                        {
                                            foreach (string adapterPath in LocalAdapters)
                                            {
                                                //Load only dlls
                                                if (adapterPath.ToUpper().EndsWith(".DLL"))
                                                {
                                                    Assembly adapterAsm = Assembly.LoadFrom(adapterPath);
                                                    Type[] adapterTypes = adapterAsm.GetTypes();
                                                    foreach (Type t in adapterTypes)
                                                    {
                                                        Type[] interfaceList = t.GetInterfaces();
                                                        foreach (Type ctype in interfaceList)
                                                        {
                                                            if (ctype.Equals(typeof(ITestImpl)))
                                                            {
                                                                //Add this test type to the test collection
                                                                TestMethodCollections.TestListCollections.Add(t);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                    // Leaves the module list loop once a module is accepted, so
                                    // later entries with the same name are not tried.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is rethrown, so callers see the exception and not false. When no
                // entry matches, nothing changes, the previous module stays active and true is
                // still returned.
                retVal = false;
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// Removes the Module from the System
        /// Calls the Unload Function of the Module.
        /// </summary>
        /// <param name="moduleName">The Name of the Module</param>
        /// <returns></returns>
        public bool UnLoadModule(string moduleName)
        {
            // moduleName is not used; the getter never yields null, so whatever module is active,
            // a DummyModule included, is unloaded and replaced.
            bool retVal = true;
            if (ActiveModule != null)
            {
                ActiveModule.UnLoad();
                ActiveModule = new DummyModule();
                // Requires a host, because the results keeper is reached through m_Host.
                m_Host.ResultsKeeper.UnRegisterEvent();
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }


        /// <summary>
        /// Invokes the Worker Method Or the Default Method of the currently
        /// Active Module
        /// </summary>
        /// <returns>True if the Operation was Successful</returns>
        public bool Execute()
        {
            // With no module loaded this returns whatever the DummyModule's WorkerMethod returns.
            return ActiveModule.WorkerMethod();
        }


        /// <summary>
        /// Get the Currently Active App/Module Name
        /// The current App that has been loaded
        /// </summary>
        /// <returns></returns>
        public string GetActiveApp()
        {
            return ActiveModule.AppDisplayName;
        }
        /// <summary>
        /// Get the version infromation for a given application name.
        /// </summary>
        /// <param name="strAppDisplayName"></param>
        /// <returns></returns>
        public string GetVersionInfo(string strAppDisplayName)
        {
            // Matches either display name or license name and takes the first hit; "-" comes back
            // when nothing matches, or when the search throws, for example on a null list, in
            // which case the error is also logged.
            string retVal="-";
            try
            {
                foreach (ModuleInfo moduleitem in this.m_Modules)
                {
                    if (moduleitem.AppDisplayName == strAppDisplayName || 
                        moduleitem.AppLicenseName == strAppDisplayName)
                    {
                        retVal = moduleitem.Version;
                        break;
                    }
                }
            }   
            catch(Exception ex)
            {
                m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Exception,"ModuleManager : GetVersionInfo() -> ",ex);
            }
            return retVal;
        }
        public string GetDisplayNameInfo(string strLicenseName)
        {
            // Unknown names pass through unchanged; a license name "X" on an entry whose display
            // name is "Y" returns "Y".
            string retVal = strLicenseName;
            try
            {
                foreach (ModuleInfo moduleitem in this.m_Modules)
                {
                    if (moduleitem.AppDisplayName == strLicenseName ||
                        moduleitem.AppLicenseName == strLicenseName)
                    {
                        retVal = moduleitem.AppDisplayName;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Exception, "ModuleManager : GetVersionInfo() -> ", ex);
            }
            return retVal;
        }
        public List<ModuleInfo> GetInsalledModuleDetails()
        {
            // Builds a fresh list and leaves m_Modules untouched; a missing directory gives an
            // empty list.
            List<ModuleInfo> dltlist = new List<ModuleInfo>();
            try
            {
               
                if (Directory.Exists(m_ModuleDirectory))
                {
                    //Get All files
                    string[] Files = Directory.GetFiles(m_ModuleDirectory);
                    //Go thru all files and get only .DLLs
                    foreach (string dllFile in Files)
                    {
                        string ext = Path.GetExtension(dllFile);
                        // Each file has its own try, so a file that fails to load, exposes types
                        // that cannot be resolved, or has a constructor that throws is logged and
                        // skipped while the scan continues.
                        try
                        {
                            //DLL Module
                            if (ext.ToUpper() == ".DLL")
                            {
                                //First create the instance of the module.
                                Assembly asm = Assembly.LoadFrom(dllFile);
                                Type moduleType = GetICompModuleType(asm);
                                if (moduleType != null && moduleType.IsClass == true)
                                {
                                    //Create the Module instance
                                    object moduleObj = Activator.CreateInstance(moduleType);
                                    ICompModule cmpModule = (ICompModule)moduleObj;
                                    if (cmpModule != null)
                                    {
                                        //Get the Details from the module
                                        Version version = asm.GetName().Version;
                                        ModuleInfo minfo = new ModuleInfo(cmpModule.AppLicenseName,
                                                                                  cmpModule.AppDisplayName,
                                                                                  dllFile,
                                                                                  version.ToString(),
                                                                                  true);
                                        // The cast requires every module to derive from
                                        // BaseBRIVATRAModule; a module that only implements
                                        // ICompModule throws here and is logged and skipped by the
                                        // per-file catch.
                                        minfo.AddRequireLicenses(((BaseBRIVATRAModule)cmpModule).GetRequiredLicenseOption());
                                        minfo.AddOptionalLicenses(((BaseBRIVATRAModule)cmpModule).GetOptionalLicenseOption());
                                        minfo.ModuleObj = cmpModule;
                                        dltlist.Add(minfo);
                                        // Sub-app entries are appended directly after their
                                        // parent; they come from the module itself rather than
                                        // from the directory, and null means there are none.
                                        List<ModuleInfo> dllList = cmpModule.GetSubApps();
                                        if (cmpModule.GetSubApps() != null)
                                        {
                                            dltlist.AddRange(dllList);
                                            
                                        }
                                    }
                                    else
                                    {
                                        m_Host.WriteToDebugLogger(DebugModeType.Info, "Could not load the module; GetInsalledModuleDetails() : " + dllFile.ToString() + "");
                                        string strMsg;
                                        strMsg = "Could not load the module : " + dllFile;
                                        // The message names the file and uses the active module's
                                        // display name, usually the DummyModule's during a startup
                                        // scan, as its caption.
                                        FWAppObj.FWHost.ShowMessage(strMsg, AppFrameWorkHelper.moduleManager.ActiveModule.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.OK, 15, false); 
                                    }
                                }

                            }
                        }
                        catch (Exception e)
                        {
                            m_Host.WriteToDebugLogger(DebugModeType.Info, "Could not load the module; GetInsalledModuleDetails() : " + dllFile.ToString() + "", e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches errors from checking or listing the directory itself; the method
                // still returns the entries gathered so far.
                string strMsg;
                strMsg = "get Installed Module details" + ex.Message;
                FWAppObj.FWHost.ShowMessage(strMsg, AppFrameWorkHelper.moduleManager.ActiveModule.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.OK, 15, false); 
            }
            return dltlist;
        }
        /// <summary>
        /// Updates all external dependency specific to the loaded module
        /// </summary>
        /// <returns>Success (true) or failure (false)</returns>
        public bool UpdateProperties()
        {
            // Reads the field rather than the property, so the getter's DummyModule fallback does
            // not apply here.
            return m_ActiveModule.UpdateProperties();
        }

        /// <summary>
        /// Unloads all external dependency specific to the loaded module
        /// </summary>
        /// <returns>Success (true) or failure (false)</returns>
        public bool UnLoadProperties()
        {
            // Unlike UnLoadModule, this calls UnLoad but keeps the module active and does not
            // unregister the results keeper event.
            return ActiveModule.UnLoad();
        }
        #endregion

    }

    #endregion
}
