/*
 * Appends a raw byte array to a .bin file under the application's SignalFiles folder, and logs any
 * failure instead of throwing.
 */
using System;
using System.Linq;

using AppFrameWork;

namespace NorveVo
{
   public class WritePacketDatatoFile_RawData
    {
        public WritePacketDatatoFile_RawData()
        {
        }
        public void WritedatatoFile(PacketDataFileRaWData FileName, byte[] arry)
        {
            try
            {
                // The enum formats as its member name, giving AppDataFolder +
                // SignalFiles\<name>.bin. AppDataFolder is concatenated directly, so it must
                // supply its own trailing separator.
                string sPBMdata = FWAppObj.FWHost.AppDataFolder + string.Format("SignalFiles\\{0}.bin", FileName);
                // FileMode.Append creates the file if it is missing and writes at its end, so
                // repeated calls accumulate data.
                using (System.IO.FileStream oFileReader = new System.IO.FileStream(sPBMdata, System.IO.FileMode.Append))
                {
                    oFileReader.Write(arry, 0, arry.Length);
                    oFileReader.Close();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, string.Format("{0} - {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex), DebLogIdentifier.Prod);

            }
        }
    }
}
