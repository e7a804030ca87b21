using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace SelvaDex
{
    /// <summary>
    /// This class for buffering based on Extended Message Chunking and Decoding
    /// Step 1: Create and get PdoData for Extended Chunked Alert and Extended Chunked Request and based on Request Chunk, Get buffer.
    /// Step 2: PDO Data List to be created from buffer in case of chunking or otherwise.
    /// </summary>
    public class Helper_ChunkModeDecode
    {
        #region variables
        private static Dictionary<string, List<byte>> Request_Dic = new Dictionary<string, List<byte>>();
        private static Dictionary<string, List<byte>> Response_Dic = new Dictionary<string, List<byte>>();
        #endregion

        #region functions
        /// <summary>
        /// This constructor will be creating object of Helper_ChunkModeDecode.
        /// </summary>
        public Helper_ChunkModeDecode()
            : base()
        {
            
        }
        /// <summary>
        /// This function will be getting buffer for Extended Chunked Alert Data Object and Extende Chunked Request Data Object.
        /// </summary>
        /// <param name="pdoExdHdr">PDO Data of Extended Chunked Alert/Extended Chunked Request.</param>
        /// <param name="isChunked">bool for message chunked.</param>
        /// <param name="pdolst">List of bytes of pdo.</param>
        /// <param name="PDOList">List of bytes of pdo.</param>
        /// <returns></returns>
        public List<byte> GetExtendedChunk_Unchunk_PDOList (PDOData pdoExdHdr, bool isChunked, List<byte> pdolst, List<byte> PDOList)
        {
            try
            {
                Dictionary<string, List<byte>> tempDic = new Dictionary<string, List<byte>>();
                // The Request_Chunk description chooses which static buffer is used: response
                // chunks go to Response_Dic, everything else to Request_Dic. Both buffers are
                // shared by all instances.
                if (pdoExdHdr.GetPDOElement(PDOEnum.Request_Chunk, "").Desc == Request_chk.Response_Chunk.DeclaredName()) tempDic = Response_Dic;
                else tempDic = Request_Dic;

                if (isChunked)
                {
                    PDOElement element = pdoExdHdr.GetPDOElement(PDOEnum.Chunk_Number, "");
                    string chk_no = element.DecValue.ToString();
                    // Chunk 0, or a chunk number already present, starts a new buffer, so a
                    // repeated chunk restarts reassembly instead of being appended twice.
                    if(tempDic.ContainsKey(chk_no) || element.DecValue == 0)
                    {
                        tempDic = new Dictionary<string, List<byte>>();
                    }
                    tempDic.Add(chk_no, pdolst);//via key to avoid duplicate and sync with Chk_Num
                }
                else
                {
                    // An unchunked message replaces any partly collected chunks with its own
                    // payload under key "0".
                    tempDic = new Dictionary<string, List<byte>>();
                    tempDic.Add("0", pdolst);
                }

                // Count is never negative, so this branch always runs. All buffered chunks are
                // appended to PDOList in dictionary order, one after another.
                if (tempDic.Count >= 0)
                {
                    foreach (KeyValuePair<string, List<byte>> entry in tempDic)
                    {
                        for (int ind = 0; ind < entry.Value.Count; ind++)
                        {
                            PDOList.Add(entry.Value[ind]);
                        }
                    }
                }
                else
                    PDOList = pdolst;

                // The buffer is written back so that later chunks of the same message append to
                // it.
                if (pdoExdHdr.GetPDOElement(PDOEnum.Request_Chunk, "").Desc == Request_chk.Response_Chunk.DeclaredName()) Response_Dic = tempDic;
                else Request_Dic = tempDic;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetExtendedChunk_Unchunk_PDOList --> " + e);
            }
            return PDOList;
        }
        #endregion
    }
}
