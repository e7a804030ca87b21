/*
 * Parses a byte stream of firmware packets into FWMessage objects collected in MsgList. UpdateMsgs
 * walks the buffer one header byte at a time. It splits each packet into a payload and an 8-byte
 * timestamp block and hands both, with the header's eop bit, to UpdateHeaderAndPayload. That
 * method decodes the tag, status, 16-bit header, payload words and start/stop times, then appends
 * the message. A zero header followed by three zero bytes ends the scan, and length problems are
 * written as text to ErrMsg, which each UpdateMsgs call clears while MsgList keeps growing across
 * calls.
 */
using SelvaDex;

using System;
using System.Collections.Generic;


namespace BeltaRex
{
    public class FWReader
    {
        public List<FWMessage> MsgList = null;
        /// <summary>
        /// Several problem messages from one call are concatenated here with no separator between
        /// them.
        /// </summary>
        public string ErrMsg = "";
        public FWReader()
        {
            MsgList = new List<FWMessage>();
        }

        //update the message
        public bool UpdateMsgs(List<byte> byteArr)
        {
            bool ret = false;
            ErrMsg = ""; //clear previous data

            try
            {
                // This flag never changes, so every position the loop lands on is read as a
                // header; the body advances i past each whole packet so the next iteration starts
                // on the following header.
                bool packetByteData = true;
                for (int i = 0; i < byteArr.Count; i++)
                {
                    if (packetByteData)
                    {
                        byte header = byteArr[i]; //2021-01-28, FIRMWARECHANGE - START

                        // Bit 0 of the header is the eop flag passed on as the tester marker, and
                        // bits 1 to 7 give the byte count after the header; for example 0x39 gives
                        // eop 1 and length 28.
                        uint eop = (uint)(header & 0x01);                  //extract the eop information
                        uint packetdatalength = (uint)((header >> 1) & 127); //extract the packet data

                        // check can there be any end transition
                        if (header == 0)
                        {
                            // A zero header ends parsing only if three more zero bytes follow; a
                            // nonzero byte first records an error and the outer loop moves on to
                            // the next index, while running out of buffer records nothing.
                            int countFlag = 0;
                            for (int j = i + 1; j < byteArr.Count; j++) //2021-02-02, find out the end transition bytes
                            {
                                if (byteArr[j] == 0)
                                {
                                    countFlag++;
                                    if (countFlag >= 3)
                                    {
                                        break; //successfully found out the end transition in the bytes
                                    }
                                }
                                else
                                {
                                    ErrMsg = ErrMsg + "Insufficient data payload. Index = " + i;
                                    break;
                                }
                            }

                            if (countFlag >= 3)
                            {
                                break; //end transition found, stop reading
                            }
                        } //2021-01-28, FIRMWARECHANGE - END

                        if (header != 0) //2021-01-28 START - FIRMWARECHANGE - if header != 0
                        {
                            List<byte> subMsg = new List<byte>();
                            // Requires length + 1 bytes after the header, one more than the header
                            // announces; otherwise the error is recorded and parsing stops.
                            if (!((packetdatalength + 1) > (byteArr.Count - (i + 1)))) //2021-02-02 - 1.2.0.1, check if these much bytes are there
                            {
                                byte hdr = byteArr[i + 1];
                                // The last 8 bytes of the packet form the timestamp block, so the
                                // payload is length - 8 + 1 bytes starting right after the header;
                                // with length 28 the payload covers i+1 to i+21 and the timestamp
                                // i+22 to i+29.
                                packetdatalength = packetdatalength - 8; //2020-12-11, check 8 bytes is timestamp
                                List<byte> payload = byteArr.GetRange(i + 1, (int)packetdatalength + 1);
                                subMsg = byteArr.GetRange(i + payload.Count + 1, 8);

                                UpdateHeaderAndPayload(payload, subMsg, eop);
                                // Moves i to the packet's last byte (i + 29 for length 28), so the
                                // loop increment lands on the next header.
                                i = i + (int)packetdatalength + subMsg.Count + 1;
                            }
                            else
                            {
                                ErrMsg = ErrMsg + "Insufficient data payload. Index = " + i;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        //update the header and the payload
        bool UpdateHeaderAndPayload(List<byte> byteArr, List<byte> timestammsg, uint uiTstrMsg)
        {
            // Decodes one packet into an FWMessage and appends it to MsgList, returning false when
            // the entry is dropped. Byte 0 holds the tag in bits 0 to 2 and the status in bits 3
            // to 5, bytes 1 and 2 hold the little-endian header, and the remaining bytes hold
            // 32-bit little-endian payload words.
            bool ret = true;
            try
            {
                FWMessage wMsg = new FWMessage();

                if (uiTstrMsg == 0)
                    wMsg.IsTesterMsg = false;
                else
                    wMsg.IsTesterMsg = true;


                if (byteArr.Count >= 1)
                {
                    uint val = byteArr[0];              //index 0
                    uint tag = val & 0x07;      // 111 BIN
                    uint status = (val >> 3) & 0x07;

                    bool IsDataValid = false;
                    if (tag == 6)
                    {
                        wMsg.sopType = SOP_TYPE.SOP;
                    }
                    else if (tag == 5)
                    {
                        wMsg.sopType = SOP_TYPE.CABLE_PLUG;
                    }

                    if (IsDataValid)
                        MsgList.Add(wMsg);
                }



                // A payload shorter than 3 bytes produces no message.
                if (byteArr.Count >= 3)
                {
                    uint val = byteArr[0];              //index 0
                    uint tag = val & 0x07;      // 111 BIN
                    uint status = (val >> 3) & 0x07;

                    if (tag == 6)
                        wMsg.sopType = SOP_TYPE.SOP;
                    else if (tag == 5)
                        wMsg.sopType = SOP_TYPE.CABLE_PLUG;
                    else
                    {
                        // For tester messages, any tag other than 0, 5 or 6 is reduced by 3 before
                        // the cast, so tag 4 becomes SOP_TYPE value 1; non-tester tags are cast
                        // unchanged.
                        if (uiTstrMsg == 1) //2021-02-04, 1.2.0.1 update for data analysis
                        {
                            if (tag != 0)
                            {
                                tag = tag - 3; //2021-02-02, decrementing by 3 for getting correct value
                            }

                        }
                        wMsg.sopType = (SOP_TYPE)tag;
                    }

                    wMsg.MsgStatus = (FwMsgStatus)status;
                    uint index1 = byteArr[1];           //index1
                    uint index2 = byteArr[2];           //index2

                    // For example, bytes 1 and 2 holding 0x41 and 0x12 give Header 0x1241.
                    wMsg.Header = (index2 << 8) | index1;

                    //20 bytes are there, extract the 5 * 4 bytes in the form of DWORD
                    for (int i = 3; ((i + 4) <= byteArr.Count); i = i + 4)
                    {
                        // Words are read from byte 3 onward in groups of four, and trailing bytes
                        // that do not fill a group are skipped; a 21-byte payload yields four
                        // words from bytes 3 to 18, leaving bytes 19 and 20 unread.
                        uint i1 = byteArr[i];        //index1
                        uint i2 = byteArr[i + 1];    //index2
                        uint i3 = byteArr[i + 2];    //index3
                        uint i4 = byteArr[i + 3];    //index4

                        uint val_dword = ((i4 << 24) | (i3 << 16) | (i2 << 8) | i1);

                        wMsg.PayloadList.Add(val_dword);
                    }

                    // The timestamp block is read as 32-bit little-endian values, the first as the
                    // start time and the second as the stop time, each scaled by 2.005e-06. The
                    // loop needs a length that is a multiple of 4, which the 8-byte block from
                    // UpdateMsgs is.
                    for (int i = 0; i < timestammsg.Count; i = i + 4)
                    {
                        uint i1 = timestammsg[i];       //index1
                        uint i2 = timestammsg[i + 1];   //index2
                        uint i3 = timestammsg[i + 2];   //index3
                        uint i4 = timestammsg[i + 3];   //index4

                        uint val_time = ((i4 << 24) | (i3 << 16) | (i2 << 8) | i1);

                        if (i == 0)
                        {
                            wMsg.dStartTime = val_time * 2.005e-06;
                            wMsg.strStartTime = wMsg.dStartTime.ToString();
                            wMsg.firmTimeValStart = val_time; //for matching purpose
                        }
                        else
                        {
                            //2021-02-05, adding the normalization factor for tester
                            if (!wMsg.IsTesterMsg)
                            {
                                // Only non-tester messages get the extra 2.5e-05 added to the stop
                                // time; firmTimeValStop keeps the unscaled counter in both
                                // branches.
                                wMsg.dStopTime = (val_time * 2.005e-06) + 2.5e-05;
                                wMsg.strStopTime = wMsg.dStopTime.ToString();
                                wMsg.firmTimeValStop = val_time;
                            }
                            else
                            {
                                wMsg.dStopTime = (val_time * 2.005e-06);
                                wMsg.strStopTime = wMsg.dStopTime.ToString();

                                wMsg.firmTimeValStop = val_time;
                            }

                        }
                    }


                    // An entry with header 0 and no payload words is discarded unless its type is
                    // CABLE_PLUG, SOP or eop.
                    if ((wMsg.Header == 0) && (wMsg.PayloadList.Count == 0))
                    {
                        if ((wMsg.sopType != SOP_TYPE.CABLE_PLUG) && (wMsg.sopType != SOP_TYPE.SOP) && (wMsg.sopType != SOP_TYPE.eop))
                        {
                            ret = false;    //garbage entry return
                            return ret;
                        }
                    }

                    MsgList.Add(wMsg);

                }
            }
            catch (Exception)
            {
                // Any exception while decoding leaves the message out of MsgList and reports
                // false.
                ret = false;
            }
            return ret;
        }
    }
}
