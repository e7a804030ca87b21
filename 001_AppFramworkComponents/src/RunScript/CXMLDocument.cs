/*
 * Holds process-wide singletons for the script runner. AppIO starts a thread that shows a progress
 * bar while it is constructed, and keeps a static instrument address and timeout. AppXML loads an
 * XML file into a CXMLDocument once and hands out its root node, and AppVAR keeps a file path and
 * root name for a second document. Assigning a new VisaAddress or XMLFile discards the cached
 * object, so the next GetInstance builds a fresh one.
 */
using System;
using System.Xml;
using System.Threading;
using System.Windows.Forms;


namespace RunScript
{
    internal class AppIO
    {
        /// <summary>
        /// The bar thread keeps running until blnFinsih becomes true; the constructor sets it
        /// before returning, and the thread disposes the bar once it sees the flag.
        /// </summary>
        protected AppIO(){

            Thread thr = new Thread(new ThreadStart(thr_StartConnection));
            blnFinsih = false;
            thr.Start();
            try
            {

                blnFinsih = true;
            }
            catch (System.Exception)
            {
                blnFinsih = true;
                return;
            }

        }

        /// <summary>
        /// Runs on its own thread, advancing the bar in steps of 5 and wrapping to 0 on reaching
        /// 100; it pumps messages with DoEvents every 200 ms so the window keeps repainting.
        /// </summary>
        private void thr_StartConnection()
        {
            Bar = new ProgressBar();
            Bar.TopMost = true;
            Bar.Text = "Initializing Connetion...";
            intBar = 0;
            Bar.Show();            
            while (blnFinsih==false)
            {
                intBar += 5;
                if (intBar >= 100)
                    intBar = 0;
                Bar.LoadBar.Value = intBar;
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(200);
            }
            Bar.Dispose();
        }
        #region Singleton
        private static AppIO getInstance;

        private ProgressBar Bar;

        private int intBar = 0;

        private bool blnFinsih = false;

        /// <summary>
        /// Created on the first call and reused until VisaAddress changes or ClearObject runs.
        /// </summary>
        public static AppIO GetInstance()
        {
            if (getInstance == null)
            { 
                getInstance = new AppIO();
            }
            return getInstance;
        }
        #endregion

        public void Disconnect()
        {
           
        }

        private static string strVisaAddr = null;
        /// <summary>
        /// Only a change from the stored address drops the instance, so setting the same address
        /// again keeps it; the store starts as an empty string, so the first assignment of anything
        /// else drops it.
        /// </summary>
        public static string VisaAddress
        {
            get
            {
                return strVisaAddr;
            }
            set
            {
                strVisaAddr = value;
                if (strVISAAddr_Store != strVisaAddr)
                {
                    strVISAAddr_Store = strVisaAddr;
                    getInstance = null;
                }
            }
        }

        private static int lngTimeout = 7000;

        public static int Timeout
        {
            get
            {
                return lngTimeout;
            }
            set
            {
                lngTimeout=value;
            }
        }

        public static void ClearObject()
        {
            getInstance = null;
        }

        private static string strVISAAddr_Store = string.Empty;

    }

    internal class AppXML
    {
        /// <summary>
        /// Loads the file named by XMLFile into a document with root name SCRIPT and caches the
        /// root node for GetInstance.
        /// </summary>
        protected AppXML()
        {
            XMLDocument = new CXMLDocument(strXMLName);
            XMLDocument.Load(strXMLFile);
            XMLChild = XMLDocument.XMLRoot;       
        }
        #region Singleton
        private static AppXML getInstance = null;

        /// <summary>
        /// Keyed on XMLChild rather than getInstance, so the XMLFile setter, which clears XMLChild,
        /// makes the next call reload the file.
        /// </summary>
        public static CXMLChild GetInstance()
        {
           if(XMLChild == null)
           {
                getInstance = new AppXML();
           }
           return XMLChild;
        }
        #endregion
        #region Properties
        private static string strXMLFile = null;
        /// <summary>
        /// Text representation of a structural outline of a file with the .XML extension in the local file system.
        /// </summary>
        public static string XMLFile
        {
            get
            {
                return strXMLFile;
            }
            set
            {
                strXMLFile = value;
                XMLChild = null;
            }
        }
        private static string strXMLName = "SCRIPT";
        /// <summary>
        /// Save the current XmlDocument to the file.
        /// </summary>
        public static void Save()
        {
            // Writes the shared document that GetInstance loaded.
            XMLDocument.Save();
        }
        #endregion

        private static CXMLChild XMLChild = null;

        private static CXMLDocument XMLDocument = null;
    }
}

namespace RunScript.XmlDocument
{
    internal class AppVAR
    {
        
        #region Singleton
        private static AppVAR getInstance = null;

        public static CXMLChild GetInstance()
        {
           if(XMLChild == null)
           {
                getInstance = new AppVAR();
           }
           return XMLChild;
        }
        #endregion
        #region Properties
        private static string strXMLFile = null;
        /// <summary>
        /// Text representation of a structural outline of a file with the .XML extension in the local file system.
        /// </summary>
        public static string XMLFile
        {
            get
            {
                return strXMLFile;
            }
            set
            {
                strXMLFile = value;
            }
        }
        private static string strXMLName = "VAR";

        #endregion

        private static CXMLChild XMLChild = null;

        private static CXMLDocument XMLDocument = null;
    }
}
