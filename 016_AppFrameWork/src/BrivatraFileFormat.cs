/*
 * Opens a waveform file by checking that the path exists, then tries several reader types in a
 * fixed order. GetSignalObject returns the first reader whose constructor does not throw, as an
 * ISignal, or null if every one throws.
 */
using System;
using System.IO;
using AppFramworkComponents;
using System.Windows.Forms;
using System.Threading;

namespace AppFrameWork
{
    public class BrivatraFileFormat
    {
        private string m_FileName;
        /// <summary>
        /// A missing file posts a status message, blocks the calling thread for five seconds, then
        /// throws FileNotFoundException, so no instance exists for such a path.
        /// </summary>
        public BrivatraFileFormat(string fileName)
        {
            if (!File.Exists(fileName))
            {
                FWAppObj.FWHost.StatusMessage = fileName + "is not a valid file format";
                Thread.Sleep(5000);
                throw (new FileNotFoundException("File Not Found", fileName));
            }

            m_FileName = fileName;
        }

        /// <summary>
        /// Order matters: a file one reader accepts never reaches the later readers, and each
        /// failure is silently discarded.
        /// </summary>
        public ISignal GetSignalObject()
        {
            ISignal rtn = null;
            try
            {
                rtn = new AgilentBINFormat(m_FileName, true);
                return rtn;
            }
            catch (Exception)
            {

            }

            try
            {
                rtn = new TekWfmFormat(m_FileName, true);
                return rtn;
            }
            catch (Exception)
            {

            }

            try
            {
                rtn = new TekISFFormat(m_FileName, true);
                return rtn;
            }
            catch (Exception)
            {

            }

            try
            {
                rtn = new KeySightHD5Format(m_FileName, true);
                return rtn;
            }
            catch (Exception)
            {

            }

            try
            {
                rtn = new LecroyTrcFormat(m_FileName, true);
                return rtn;
            }
            catch (Exception)
            {

            }
            try
            {
                rtn = new RnSBinFormat(m_FileName, true);
                return rtn;
            }
            catch (Exception)
            {
                
            }

            // Only reached when all six constructors threw, so rtn is still null.
            return rtn;
        }
    }
}
