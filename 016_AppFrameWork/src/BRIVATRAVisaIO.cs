/*
 * Wraps a VISA library for talking to one instrument: the constructor picks the 64- or 32-bit
 * binding by pointer size, Open fills the Sesssion and VI handles, and the write, read, attribute
 * and clear methods all act on VI. Close releases both handles. Callers must Open before any I/O.
 * ReadBinary parses a '#'-prefixed length header to know how many bytes to collect. ReadEndOfLine
 * and ReadString rely on the termination-character attributes that SetTerminationChar and
 * SetTerminationEnabled manage. GetAllVISAInstruments opens its own resource manager and lists the
 * resources it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Text;

namespace AppFrameWork
{
    public class BRIVATRAVisaIO
    {
        public int Sesssion = 0;
        public int VI = 0;
        /// <summary>
        /// Size of every read buffer and the byte count asked of each viRead. ReadBinary and
        /// ReadString treat a read that fills exactly this many bytes as a sign that more data may
        /// follow.
        /// </summary>
        public int MaxReadCount = 65536;
        public string ResourceName;
        /// <summary>
        /// Late-bound wrapper over the static VISA binding, so every call and constant below is
        /// resolved at run time.
        /// </summary>
        dynamic VISALib = null;


        public BRIVATRAVisaIO()
        {
            // If the wrapper can't be built, the exception is swallowed and VISALib stays null.
            try
            {
                Sesssion = 0;
                VI = 0;
                ResourceName = "GPIB8::1::INSTR";
                // An 8-byte IntPtr means a 64-bit process, so the 64-bit binding is used.
                // Otherwise the 32-bit one is used.
                if (IntPtr.Size == 8)    //64 Bit process
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "VISA Address:Visa64.dll", DebLogIdentifier.NONE);
                    VISALib = new DynamicStaticWrapper(typeof(visa64));
                }
                else   //32 Bit process
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "VISA Address:Visa32.dll", DebLogIdentifier.NONE);
                    VISALib = new DynamicStaticWrapper(typeof(visa32));
                }
            }
            catch (Exception)
            {
            }
        }


        public int Open(string rscName, AccessMode mode, int timeOutinMilliSec)
        {
            int retVal;

            try
            {
                retVal = -1;
                ResourceName = rscName;
                // Both handles are zeroed first, so a failed open never leaves stale values that
                // Close would act on.
                Sesssion = 0;
                VI = 0;
                // viOpenDefaultRM writes the resource-manager handle into Sesssion. Its status is
                // overwritten by the viOpen status two lines below.
                retVal = (int)VISALib.viOpenDefaultRM(out Sesssion);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Opened teh VISA Default RM -" + Sesssion.ToString() + " Retval = " + retVal.ToString(), DebLogIdentifier.NONE);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Before opening the resource = " + rscName, DebLogIdentifier.NONE);

                retVal = (int)VISALib.viOpen(Sesssion, ResourceName, (int)mode, timeOutinMilliSec, out VI);

                // On failure both handles are reset and the VISA status is returned as is. An
                // exception anywhere returns -1 instead.
                if (retVal != VISALib.VI_SUCCESS)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Could not connect the Resource = " + rscName + " Mode = " +
                        mode.ToString() + " Time out = " + timeOutinMilliSec.ToString() +
                        " Ret Val =" + retVal.ToString(), DebLogIdentifier.NONE);
                    VI = 0;
                    Sesssion = 0;
                    return retVal;
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "After opening the resource = " + rscName, DebLogIdentifier.NONE);
                return retVal;

            }
            catch (Exception)
            {
            }

            return -1;
        }


        public int Close()
        {
            // With no open handles nothing is closed and VI_SUCCESS is returned.
            int retVal = (int)VISALib.VI_SUCCESS;
            try
            {
                // Closes the instrument session before the resource manager that opened it. The
                // returned status is that of the instrument close.
                if (Sesssion > 0 && VI > 0)
                {
                    retVal = (int)VISALib.viClose(VI);
                    VISALib.viClose(Sesssion);
                }
            }
            catch (Exception)
            {
                retVal = (int)VISALib.viClose(VI);
            }
            return retVal;
        }

        public int SetTimeOut(int milliSecond)
        {
            return (int)VISALib.viSetAttribute(VI, VISALib.VI_ATTR_TMO_VALUE, milliSecond);
        }

        public int SetTerminationChar(int value)
        {
            // Turns on sending END with writes before setting the termination character value.
            VISALib.viSetAttribute(VI, VISALib.VI_ATTR_SEND_END_EN, 1);
            return (int)VISALib.viSetAttribute(VI, VISALib.VI_ATTR_TERMCHAR, value);
        }

        public int SetTerminationEnabled(bool value)
        {
            // The VISA boolean is passed as a short, for example true gives VI_TRUE.
            short on = (short)VISALib.VI_TRUE;
            if (value == false)
            {
                on = (short)VISALib.VI_FALSE;
            }
            return (int)VISALib.viSetAttribute(VI, VISALib.VI_ATTR_TERMCHAR_EN, on);

        }

        public int WriteString(string cmd)
        {
            int ret;
            int convCount = 0;
            // Each character becomes one ASCII byte (non-ASCII ones become '?'), so cmd.Length
            // equals the buffer length passed to viWrite.
            byte[] dataBuffer = Encoding.ASCII.GetBytes(cmd);
            System.Threading.Thread.Sleep(30);
            ret = (int)VISALib.viWrite(VI, dataBuffer, cmd.Length, out convCount);
            // Any non-zero status is logged and the device is cleared, then the status is returned
            // to the caller.
            if (ret != 0)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Error in writing VISA command string", DebLogIdentifier.NONE);
                Clear();
            }

            return ret;
        }

        /// <summary>
        /// Read the binary data without  '#' header and length header
        /// </summary>
        public List<byte> ReadBinary()
        {
            List<byte> byteList = new List<byte>();
            System.Threading.Thread.Sleep(30);
            byte[] ReadBuffer = new byte[MaxReadCount];
            int noOfReadBytes = 0;
            byte byteVal = 0 ;

            VISALib.viGetAttribute(VI, VISALib.VI_ATTR_TERMCHAR, out byteVal);
            VISALib.viRead(VI, ReadBuffer, MaxReadCount, out noOfReadBytes);

            if (noOfReadBytes <= 0)
                return null;
            int setStrLen = 0;
            int idx = 0;
            // Parses a definite-length block header: '#', one digit giving how many count digits
            // follow, then the count. For example, "#41000" gives setStrLen 4 and setCountStr
            // "1000", and the payload starts at idx+2+4. If the first byte isn't '#', the buffer
            // is scanned for the first '#'.
            if (ReadBuffer[0] == '#')
            {

                setStrLen = Int32.Parse(((char)ReadBuffer[1]).ToString());
            }
            else
            {
                for (int i = 0; i < ReadBuffer.Length; i++)
                {
                    if (ReadBuffer[i] == '#')
                    {
                        idx = i;
                        setStrLen = Int32.Parse(((char)ReadBuffer[idx + 1]).ToString());
                        break;
                    }
                }
            }
            string setCountStr = "";

            for (int i = 0; i < setStrLen; i++)
            {
                setCountStr += ((char)ReadBuffer[idx + 2 + i]).ToString();
            }

            int totalByteCount = Int32.Parse(setCountStr);
            // Keeps only the payload part of the first read. Here noOfReadBytes is 100, idx is 0
            // and setStrLen is 4, so 94 bytes are taken from offset 6.
            var data = ReadBuffer.Skip(idx + 2 + setStrLen).Take(noOfReadBytes - (idx + 2) - setStrLen).ToArray();
            byteList.AddRange(data);
            // Reads whole chunks and appends them until the collected bytes reach or pass the
            // declared count. Both inner branches end the loop only under that same condition.
            while (byteList.Count < totalByteCount)
            {
                VISALib.viRead(VI, ReadBuffer, MaxReadCount, out noOfReadBytes);
                byteList.AddRange(ReadBuffer.Take(noOfReadBytes).ToArray());
                if (noOfReadBytes == MaxReadCount)
                {
                    if (byteList.Count == totalByteCount)
                        break;
                    else
                        continue;
                }
                else
                {
                    if (byteList.Count < totalByteCount)
                        continue;
                    break;
                }
            }
            return byteList;
        }

        /// <summary>
        /// Read the binary data if the measurement is done with an  end of line
        /// </summary>
        public List<byte> ReadEndOfLine()
        {
            try
            {
                // Termination is enabled so each read can end at the termination character. The
                // finally block turns it off again on every exit path.
                SetTerminationEnabled(true);
                List<byte> byteList = new List<byte>();
                System.Threading.Thread.Sleep(30);
                byte[] ReadBuffer = new byte[MaxReadCount];
                int noOfReadBytes = 0;

                // Returns null if the first read yields nothing. Otherwise it keeps reading fresh
                // buffers until a read returns zero bytes.
                VISALib.viRead(VI, ReadBuffer, MaxReadCount, out noOfReadBytes);
                if (noOfReadBytes <= 0)
                    return null;
                byteList.AddRange(ReadBuffer.Take(noOfReadBytes).ToArray());
                while (true)
                {
                    if (noOfReadBytes == 0)
                        break;
                    ReadBuffer = new byte[MaxReadCount];
                    // Exceptions from follow-up reads are ignored, so the loop exit depends only
                    // on noOfReadBytes.
                    try
                    {
                        VISALib.viRead(VI, ReadBuffer, MaxReadCount, out noOfReadBytes);
                    }
                    catch (Exception)
                    {

                    }
                    byteList.AddRange(ReadBuffer.Take(noOfReadBytes).ToArray());
                }
                return byteList;
            }
            catch (Exception)
            {

            }
            finally
            {
                SetTerminationEnabled(false);
            }

            return null;
        }

        public string ReadString()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                System.Threading.Thread.Sleep(30);
                byte[] ReadBuffer = new byte[MaxReadCount];
                int noOfReadBytes = 0;
                byte byteVal = 0;

                // The current termination character is fetched to detect whether a full buffer
                // ended the message.
                VISALib.viGetAttribute(VI, VISALib.VI_ATTR_TERMCHAR, out byteVal);
                while (true)
                {
                    VISALib.viRead(VI, ReadBuffer, MaxReadCount, out noOfReadBytes);
                    // A read of zero or fewer bytes throws. The exception is logged and "" is
                    // returned.
                    if (noOfReadBytes <= 0)
                        throw new AppFrameworkException("Read String Error");
                    // A full buffer whose last byte isn't the termination character means the
                    // reply continues, so the buffer is appended and another read follows after 10
                    // ms. A full buffer ending in that character, or any shorter read, completes
                    // the string.
                    if (MaxReadCount == noOfReadBytes)
                    {
                        if (ReadBuffer[noOfReadBytes - 1] != byteVal)
                        {
                            sb.Append(UTF8Encoding.Default.GetString(ReadBuffer));
                            System.Threading.Thread.Sleep(10);
                        }
                        else
                        {
                            sb.Append(UTF8Encoding.Default.GetString(ReadBuffer));
                            break;
                        }
                    }
                    else
                    {
                        sb.Append(UTF8Encoding.Default.GetString(ReadBuffer.Take(noOfReadBytes).ToArray()));
                        break;
                    }
                }
                return sb.ToString();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, e.ToString(), DebLogIdentifier.NONE);
            }
            finally
            {

            }
            return "";
        }

        public int Clear()
        {
            return (int)VISALib.viClear(VI);
        }

        /// <summary>
        /// The caller's list is replaced with a new one before searching, so the caller receives an
        /// empty list when this returns false.
        /// </summary>
        public bool GetAllVISAInstruments(ref List<TestEquipmentInfo> listOfInstruments)
        {
            int viDefaultRm = 0;
            int retVal = (int)VISALib.viOpenDefaultRM(out viDefaultRm);

            int findList;
            int foundCount = 0;
            StringBuilder stb = new StringBuilder();

            listOfInstruments = new List<TestEquipmentInfo>();
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "--------------------------------", DebLogIdentifier.NONE);
            try
            {
                int viStat = 0;
                // "?*INSTR" matches every instrument resource. The first descriptor lands in stb,
                // and foundCount tells how many exist.
                viStat = (int)VISALib.viFindRsrc(viDefaultRm, "?*INSTR", out findList, out foundCount, stb);
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "VISA not installed, installed any one of the VISA application", DebLogIdentifier.NONE);

                return false;
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Number of instrument identified = " + foundCount.ToString(), DebLogIdentifier.NONE);

            if (foundCount > 0)
            {
                int numTimes = 0;
                // Adds one entry per found resource. Each viFindNext overwrites stb with the next
                // descriptor, so an entry is built from stb before that call. For example,
                // foundCount 3 adds three entries and makes three viFindNext calls.
                do
                {
                    TestEquipmentInfo info = new TestEquipmentInfo("Click \"Test Connection\" to get the instrument name", stb.ToString());
                    listOfInstruments.Add(info);
                    int viStat = (int)VISALib.viFindNext(findList, stb);
                    numTimes++;
                }
                while (numTimes < foundCount);
            }

            return true;
        }


    }
}
