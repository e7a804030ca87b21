/*
 * Finds requests flagged as tester messages in a captured PD message list, checks that an RDY_RDO
 * reply and then a PS_RDY follow each one, and turns each confirmed request into upper and lower
 * voltage bounds. UpdateVoltageMask walks the whole capture, keeps the latest source capability
 * list, and calls GetRequestPacketSequence starting at each request's position. The reply message
 * that comes back supplies the time for every mask point. Each request's PDO position becomes the
 * starting voltage for the next request, so the message order drives the shape of the mask. Points
 * are MaskData values grouped in CoordinatePoints pairs.
 */
using System;
using System.Collections.Generic;

namespace USB_PDModule
{
    using AppFrameWork;
    using SelvaDex;
    using TestCaseHelper;

    public class SignalMask
        {

        /// <summary>
        /// Helper used for the reply searches after a request has been located.
        /// </summary>
        Rev3Helper objHelper = null;
        /// <summary>
        /// Constructor
        /// </summary>
        public SignalMask()
            {
            objHelper = new Rev3Helper();
            }
        /// <summary>
        /// Gets the request packet sequence based on PDO Index Payload
        /// </summary>
        public ReturnStatus GetRequestPacketSequence(List<PDMessage> MsgList, int PDOInd, double Crnt, double voltage, out PDMessage Reqmsg, out PDMessage Acceptmsg, out PDMessage PSRdymsg, int iOccurance,
            int iStartIndex = 0, int iPortNumber = 1)
            {

            // Status starts false and becomes true on only one path: a matching tester request,
            // then an RDY_RDO reply, then a PS_RDY. PDCtestRes is set only on the FAIL and UNKNOWN
            // paths. All three out messages stay null unless a later step fills them.
            ReturnStatus returnStatus = new ReturnStatus(false);
            Reqmsg = null;
            Acceptmsg = null;
            PSRdymsg = null;

            try
                {
                List<PDMessage> MList = MsgList;
                if (iPortNumber == 2)
                    MList = MsgList;

                bool IsReqMessage = false;
                int iCount = 0;


                for (int i = iStartIndex; i < MList.Count; i++)
                    {
                    PDMessage PDmsg = MList[i];
                    // Once a request has been taken, the next iteration reaches the break further
                    // down, so at most one request is chosen.
                    if (IsReqMessage == false)
                        {
                        if (PDmsg.msgType == MsgType.REQ_VDM && PDmsg.IsTesterMsg == true)
                            {
                            // A tester request that is the last message has nothing after it. The
                            // scan stops there and the method reports UNKNOWN.
                            if (i + 1 >= MList.Count)
                                {
                                break;
                                }
                            else
                                {
                                // In a run of back-to-back tester requests only the last one is
                                // examined. For example, with requests at 4, 5 and 6, positions 4
                                // and 5 are skipped and 6 is checked.
                                PDMessage PDmsg1 = MList[i + 1];
                                if (PDmsg1.msgType == MsgType.REQ_VDM && PDmsg1.IsTesterMsg == true)
                                    {
                                    continue;
                                    }
                                }


                            PDOElement Objpeak;
                            PDOElement Objrdoelement;
                            PDOElement ObjPDOOutValueElement;

                            UsbPDHelper.TryGetPayloadMsgElement(PDmsg.PdoList, PDOEnum.RDO_POS, out Objpeak);
                            UsbPDHelper.TryGetPayloadMsgElement(PDmsg.PdoList, PDOEnum.RDO_OBJ_POS, out Objrdoelement);
                            UsbPDHelper.TryGetPayloadMsgElement(PDmsg.PdoList, PDOEnum.RDO_OUT_VAL, out ObjPDOOutValueElement);

                            // A request counts only when its RDO_POS equals PDOInd. Every other
                            // request is passed over.
                            if (Objpeak.DecValue == PDOInd)
                                {


                                // The first iOccurance matching requests are skipped. With
                                // iOccurance 1, the second match is used. With 0, the first match
                                // is used.
                                if (iCount < iOccurance)
                                    {
                                    iCount++;
                                    continue;
                                    }



                                // A voltage of 0 turns off the output-value check. Any other value
                                // must be within 0.02 of RDO_OUT_VAL: 9 accepts 8.99 or 9.01 but
                                // rejects 9.05, and the scan then goes on looking.
                                if (voltage != 0)
                                    {
                                    if (Math.Abs(ObjPDOOutValueElement.DecValue - voltage) < 0.02)
                                        {

                                        Reqmsg = PDmsg;
                                        // Stores the list position on the message so the reply
                                        // search can start right after it.
                                        Reqmsg.MsgInd = i;
                                        IsReqMessage = true;
                                        }
                                    else
                                        {
                                        continue;
                                        }
                                    }
                                else
                                    {

                                    Reqmsg = PDmsg;
                                    Reqmsg.MsgInd = i;
                                    IsReqMessage = true;
                                    }


                                }


                            else
                                {
                                continue;
                                }


                            }
                        else
                            {
                            continue;
                            }


                        }
                    else
                        {
                        break;
                        }
                    }



                if (IsReqMessage == true)
                    {
                    // These indices are filled by the helper as out values. The code below reads
                    // acceptMsgInd and psRdyInd to choose between FAIL and UNKNOWN.
                    int acceptMsgInd = 0;
                    int psRdyInd = 0;
                    int softResetInd = 0;
                    ValidateMsgSeq AcceptSeq = new ValidateMsgSeq(MsgType.REQ_VDM, true, 0, 0, 0, MsgTypeSec.REQ_VDM);
                    ValidateMsgSeq PSRdySeq = new ValidateMsgSeq(MsgType.RDY_RDO, false, 0, 0, 0, MsgTypeSec.REQ_VDM);
                    // Looks for the first reply after the chosen request using AcceptSeq.
                    Acceptmsg = objHelper.GetPDMsgResponseFromList(MList, Reqmsg.MsgInd + 1, AcceptSeq, out acceptMsgInd, true, true);
                    if (Acceptmsg != null)
                        {
                        // The expected reply here is an RDY_RDO message. Any other type found
                        // fails the test at once.
                        if (Acceptmsg.msgType != MsgType.RDY_RDO)
                            {
                            returnStatus.Status = false;
                            returnStatus.PDCtestRes = TestResult.FAIL;
                            }
                        else
                            {
                            // A negative accept index is treated as a failure even though a
                            // message came back.
                            if (acceptMsgInd > -1)
                                {
                                // The PS_RDY search starts just after the accept message's own
                                // MsgInd.
                                PSRdymsg = objHelper.GetPDMsgResponseFromList(MList, Acceptmsg.MsgInd + 1, PSRdySeq, out psRdyInd, false, true);
                                if (PSRdymsg != null)
                                    {
                                    // This is the only success path. PDCtestRes is left as it was.
                                    if (PSRdymsg.msgType == MsgType.PS_RDY)
                                        returnStatus.Status = true;
                                    else if (psRdyInd < 0)
                                        {
                                        // A non-PS_RDY message with a negative index is reported
                                        // as UNKNOWN rather than FAIL.
                                        returnStatus.PDCtestRes = TestResult.UNKNOWN;
                                        returnStatus.Status = false;
                                        }
                                    else
                                        {
                                        returnStatus.Status = false;
                                        returnStatus.PDCtestRes = TestResult.FAIL;
                                        }
                                    }
                                else
                                    {
                                    returnStatus.PDCtestRes = TestResult.FAIL;
                                    returnStatus.Status = false;
                                    }
                                }
                            else
                                {
                                returnStatus.PDCtestRes = TestResult.FAIL;
                                returnStatus.Status = false;
                                }

                            }
                        }
                    else
                        {
                        returnStatus.PDCtestRes = TestResult.FAIL;
                        returnStatus.Status = false;
                        }
                    }
                else
                    {
                    // No matching tester request was found, so the result is UNKNOWN and the user
                    // is asked to rerun the test.
                    returnStatus.PDCtestRes = TestResult.UNKNOWN;
                    returnStatus.Status = false;
                    returnStatus.UpdateError("Tester message not found. Rerun the test!");
                    }
                }
            catch (Exception Ex)
                {
                // On any exception PDCtestRes is left unchanged. The error text and the debug log
                // entry are the only traces.
                returnStatus.Status = false;
                returnStatus.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_PPS_Helper-> GetRequestSequenceMsgs()" + Ex, DebLogIdentifier.NONE);
                }
            return returnStatus;
            }
        /// <summary>
        /// Updates the Mask in the List 
        /// </summary>
        public List<CoordinatePoints> UpdateVoltageMask(List<PDMessage> MsgList)
            {
            // Returns mask segments in message order, or null if anything throws. The list can
            // contain null entries, which mark a request that followed fresh source capabilities;
            // consumers must allow for them.
            MaskData objVmask = null;
            CoordinatePoints coordinates = null;
            List<MaskData> UpperCoordinate = new List<MaskData>();
            List<MaskData> LowerCoordinate = new List<MaskData>();


            List<CoordinatePoints> objListCoordinates = new List<CoordinatePoints>();
            try
                {
                bool bSourceFound = false;
                List<TestCaseHelper.PsTestSelection> listPSTestSel = new List<TestCaseHelper.PsTestSelection>();
                PDMessage objPDMessage = null;
                int iSrcInd = 0;
                int iReqPDO = 0;
                int iOccurance = 0;

                PDMessage FirstReqmsg = null;
                PDMessage FirstRdy = null;
                PDMessage psRdymsg = null;
                double UpperMask = 0;
                double LowerMask = 0;
                // The bands sit 5% below and 10% above the nominal voltage. A 5 V PDO gives 4.75
                // to 5.5.
                double lowerbound = 0.05;
                double upperbound = 0.10;



                for (int i = 0; i < MsgList.Count; i++)
                    {
                    // New lists on each iteration, and after each Add, so every CoordinatePoints
                    // owns its own one-point lists.
                    UpperCoordinate = new List<MaskData>();
                    LowerCoordinate = new List<MaskData>();

                    bool IsMsgPass = false;                 
                    if ((MsgList[i].msgType == MsgType.SRC_Capabilities))
                        {
                        // Replaces the PDO table used by all later requests. bSourceFound records
                        // that capabilities arrived after the previous request.
                        listPSTestSel = ModuleHelper.GetPDO_SrcList(MsgList[i], false);
                        bSourceFound = true;
                        }
                    else if (MsgList[i].msgType == MsgType.REQ_VDM)
                        {



                        objPDMessage = MsgList[i];



                        PDOElement Objpeak;
                        PDOElement Objrdoelement;

                        UsbPDHelper.TryGetPayloadMsgElement(objPDMessage.PdoList, PDOEnum.RDO_POS, out Objpeak);
                        UsbPDHelper.TryGetPayloadMsgElement(objPDMessage.PdoList, PDOEnum.RDO_OBJ_POS, out Objrdoelement);




                        // Converts the position to a zero-based index into listPSTestSel. RDO_POS
                        // 2 gives index 1.
                        iReqPDO = (int)Objpeak.DecValue - 1;
                        double ObjRequestVoltage = 0;
                        // Searches from this message with no voltage filter (0), the first
                        // occurrence, and port 1. FirstRdy receives the accept reply, and its
                        // dStopTime times every point added below.
                        ReturnStatus returnStatus = GetRequestPacketSequence(MsgList, iReqPDO + 1, Objrdoelement.DecValue, ObjRequestVoltage, out FirstReqmsg, out FirstRdy, out psRdymsg, iOccurance, i, 1);

                        if (returnStatus.Status)
                            {
                            IsMsgPass = true;

                            }


                        if (IsMsgPass == true)
                            {

                            // With no new capabilities since the last request, two points are
                            // placed at the reply time. The first is the band around the previous
                            // (iSrcInd) voltage. If no capabilities were ever seen, the table is
                            // empty, indexing throws, and the method returns null.
                            if (bSourceFound == false)
                                {

                                LowerMask = listPSTestSel[iSrcInd].Voltage - (listPSTestSel[iSrcInd].Voltage * lowerbound);
                                UpperMask = listPSTestSel[iSrcInd].Voltage + (listPSTestSel[iSrcInd].Voltage * upperbound);

                                objVmask = new MaskData(UpperMask, FirstRdy.dStopTime);
                                UpperCoordinate.Add(objVmask);
                                objVmask = new MaskData(LowerMask, FirstRdy.dStopTime);
                                LowerCoordinate.Add(objVmask);

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Accept CoOrdinate -1 :: Voltage :" + listPSTestSel[iSrcInd].Voltage.ToString() + ", Timing :" + FirstRdy.dStopTime.ToString() + ", UM :" + UpperMask.ToString() + ", LM :" + LowerMask.ToString(), DebLogIdentifier.NONE);
                                coordinates = new CoordinatePoints(UpperCoordinate, LowerCoordinate);
                                objListCoordinates.Add(coordinates);
                                UpperCoordinate = new List<MaskData>();
                                LowerCoordinate = new List<MaskData>();

                                double voltagestep = 0;
                                // The second point stretches from the old voltage's lower bound to
                                // the new voltage's upper bound. A 0.5 margin is added when the
                                // two differ. For 5 V to 9 V: lower 4.75, upper 9.9 + 0.5 = 10.4.
                                if ((listPSTestSel[iSrcInd].Voltage != listPSTestSel[iReqPDO].Voltage))
                                    {
                                    voltagestep = 0.5;
                                    }
                                LowerMask = listPSTestSel[iSrcInd].Voltage - (listPSTestSel[iSrcInd].Voltage * lowerbound);
                                UpperMask = listPSTestSel[iReqPDO].Voltage + (listPSTestSel[iReqPDO].Voltage * upperbound) + voltagestep;

                                objVmask = new MaskData(UpperMask, FirstRdy.dStopTime);
                                UpperCoordinate.Add(objVmask);
                                objVmask = new MaskData(LowerMask, FirstRdy.dStopTime);
                                LowerCoordinate.Add(objVmask);

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Accept CoOrdinate -2 :: Voltage :" + listPSTestSel[iReqPDO].Voltage.ToString() + ", Timing :" + FirstRdy.dStopTime.ToString() + ", UM :" + UpperMask.ToString() + ", LM :" + LowerMask.ToString(), DebLogIdentifier.NONE);
                                coordinates = new CoordinatePoints(UpperCoordinate, LowerCoordinate);
                                objListCoordinates.Add(coordinates);
                                UpperCoordinate = new List<MaskData>();
                                LowerCoordinate = new List<MaskData>();
                                }
                            else
                                {
                                // A request right after new capabilities adds a null placeholder
                                // in place of the two reply-time points. It then clears the flag
                                // so later requests get full points.
                                objListCoordinates.Add(null);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Accept :: Voltage :null, Timing :null", DebLogIdentifier.NONE);
                                bSourceFound = false;
                                }
                            // When the voltage changes, the widened transition band is repeated
                            // 0.55 after the reply time. For 5 V to 9 V, that is 4.75 to 10.4.
                            if ((listPSTestSel[iSrcInd].Voltage != listPSTestSel[iReqPDO].Voltage))
                                {
                                double voltagestep = 0.5;
                                LowerMask = listPSTestSel[iSrcInd].Voltage - (listPSTestSel[iSrcInd].Voltage * lowerbound);
                                UpperMask = listPSTestSel[iReqPDO].Voltage + (listPSTestSel[iReqPDO].Voltage * upperbound) + voltagestep;
                                double preval = FirstRdy.dStopTime + 0.55;

                                objVmask = new MaskData(UpperMask, preval);
                                UpperCoordinate.Add(objVmask);

                                objVmask = new MaskData(LowerMask, preval);
                                LowerCoordinate.Add(objVmask);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PS_RDY CoOridinates  :: Voltage :" + listPSTestSel[iReqPDO].Voltage.ToString() + ", Timing :" + preval.ToString() + ", UM :" + UpperMask.ToString() + ", LM :" + LowerMask.ToString(), DebLogIdentifier.NONE);
                                coordinates = new CoordinatePoints(UpperCoordinate, LowerCoordinate);
                                objListCoordinates.Add(coordinates);
                                UpperCoordinate = new List<MaskData>();
                                LowerCoordinate = new List<MaskData>();
                                }

                            // Final steady band around the requested voltage, also at reply time +
                            // 0.55. For 9 V: 8.55 to 9.9.
                            LowerMask = listPSTestSel[iReqPDO].Voltage - (listPSTestSel[iReqPDO].Voltage * lowerbound);
                            UpperMask = listPSTestSel[iReqPDO].Voltage + (listPSTestSel[iReqPDO].Voltage * upperbound);
                            double preval1 = 0;
                            preval1 = FirstRdy.dStopTime + 0.55;




                            objVmask = new MaskData(UpperMask, preval1);
                            UpperCoordinate.Add(objVmask);

                            objVmask = new MaskData(LowerMask, preval1);
                            LowerCoordinate.Add(objVmask);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PS_RDY CoOridinates  :: Voltage :" + listPSTestSel[iReqPDO].Voltage.ToString() + ", Timing :" + preval1.ToString() + ", UM :" + UpperMask.ToString() + ", LM :" + LowerMask.ToString(), DebLogIdentifier.NONE);
                            coordinates = new CoordinatePoints(UpperCoordinate, LowerCoordinate);
                            objListCoordinates.Add(coordinates);
                            UpperCoordinate = new List<MaskData>();
                            LowerCoordinate = new List<MaskData>();
                            }

                        PDOElement objSrcPart;
                        PDOElement objSrcPartNew;

                        UsbPDHelper.TryGetPayloadMsgElement(objPDMessage.PdoList, PDOEnum.RDO_POS, out objSrcPart);
                        UsbPDHelper.TryGetPayloadMsgElement(objPDMessage.PdoList, PDOEnum.RDO_OBJ_POS, out objSrcPartNew);

                        // The requested position becomes the source for the next request, so each
                        // transition starts from the previous request's voltage. Before any
                        // request, index 0 (the first PDO) is used.
                        iSrcInd = (int)objSrcPart.DecValue - 1;
                        }
                    }
                }
            catch (Exception)
                {
                // Any failure, such as an empty table or an RDO position beyond the table,
                // discards all points built so far.
                return null;
                }

            return objListCoordinates;
            }

        /// <summary>
        /// One mask corner: a voltage limit and the capture time it applies from.
        /// </summary>
        public class MaskData
            {
            public double voltage;
            public double time = 0;

            public MaskData(double Voltage, double Time)
                {
                voltage = Voltage;
                time = Time;
                }
            }

        /// <summary>
        /// One mask segment, pairing the upper-limit points with the lower-limit points.
        /// </summary>
        public class CoordinatePoints
            {
            public List<MaskData> UpperCoordinate = null;
            public List<MaskData> LowerCoordinate = null;

            public CoordinatePoints(List<MaskData> upperCoordinate, List<MaskData> lowerCoordinate)
                {
                UpperCoordinate = upperCoordinate;
                LowerCoordinate = lowerCoordinate;
                }
            }
        }
    }
