/*
 * Checks that the unit under test answers a tester's Get_Revision with a Revision message whose
 * header reports one data object and whose revision and version fields match the VIF model.
 * Validate runs the base checks and returns early when the PC/CP assertion check reports true.
 * Otherwise it walks each PD mode entry in order and builds one child result per entry. For each
 * entry, the stream and the expected sequence list are bounded to that iteration's start and stop
 * indexes, the Get_Revision exchange is located, and its reply is judged. Passive and optical
 * cables may ignore the request and still pass; other products must reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using SelvaDex;
using BeltaRex;
using AppFrameWork;
using NorveVo;
using USB_PDModule.USBPD_Rev2.Protocol_tests;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_ALL3_8_Get_Revision_Response : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion {get;set;}

        public TEST_PD_PROT_ALL3_8_Get_Revision_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Marks the test as PD3-only and takes the firmware implementation flag from the
            // current host.
            m_SupportedPDVersion = SupportedPDMode.PD3;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
     
        public override bool Configure()
        {
            // The result of base.Configure is not kept, so this only reports whether configuration
            // threw.
            bool retValue = true;
            try
            {
                retValue = true;
                base.Configure();
            }
            catch (Exception ex)
            {
                retValue = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retValue;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            // No messages are added to the after-PDC group here, and the method returns true.
            bool retValue = true;
            try
            {
              
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retValue;
        }     
        

        /// <summary>
        /// Builds a Get_Revision message config for the after-PDC group: the command is sent
        /// through the PD controller, and the bytes then in m_databuffer_PDC become the message's
        /// header and payload.
        /// </summary>
        private void ConfigureGetRevisionMsg()
        {
            try
            {
                FwMsgGrp objAfterGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg objGetRevisionCmd = new FwMsgCfg(true, true, SOP_TYPE.SOP_NONE, true);
                PDCommandParameter pdCommandParameter = new PDCommandParameter(MsgType.GET_REVISION, SOP_TYPE.SOP_NONE, VDM_CMD.VDM_DisplayPort_Sttus_Update, 0);
                // The buffer is read right after this call, so the bytes copied are whatever this
                // call left in m_databuffer_PDC.
                m_ObjConfHelp.m_objPDCtrl.SendCommand(pdCommandParameter);
                objGetRevisionCmd.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterGrp.msgList.Add(objGetRevisionCmd);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override PDTestResult Validate()
        {
            PDTestResult objPD3_Tst = new PDTestResult("PD3 Mode", "");
           
            try
            {
               // The return value of base.Validate is discarded; only the checks below decide the
               // outcome.
               base.Validate();
             

                // When the helper reports true, the top result is returned with no per-mode
                // children.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(objPD3_Tst))
                {
                    return objPD3_Tst;
                }

                ValidationChanges_FirmwareConfig(objPD3_Tst);                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return objPD3_Tst;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult objPD3_Tst)
        {
            try
            {
                // Entries are visited in list order, and the position i, not the dictionary key,
                // is what the per-iteration lookups receive.
                List<KeyValuePair<int, PDModeDetails>> ObjReqdIndexes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<AtomicMessageSequence> expamsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
               
                for (int i = 0; i < ObjReqdIndexes.Count; i++)
                {
                    // A fresh result per entry keeps each mode's checks grouped under that entry's
                    // test condition name.
                    PDTestResult objPD2_0_IterativeTest = new PDTestResult("PD3 Mode", "");

                    objPD2_0_IterativeTest.TestName = ObjReqdIndexes[i].Value.TestConditionName;
                    ValidateGetRevisionFwCfg(objPD2_0_IterativeTest, i);
                    objPD3_Tst.AddTest(objPD2_0_IterativeTest);
                }
                                                                  

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
        }

        private void ValidateGetRevisionFwCfg(PDTestResult rev3TestResult, int i)
        {
            try
            {
                List<AtomicMessageSequence> expAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> totalStreamMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int expStartsIndex = -1;
                int expSpIndex = -1;
                // Gives the bounds of iteration i within the expected sequence list, so the search
                // below only sees this mode's exchange.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out expStartsIndex, out expSpIndex, expAMSList, false);

                int PacketStIndex, PacketSpIndex;
                // Gives the matching bounds of iteration i within the captured message stream.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out PacketStIndex, out PacketSpIndex, totalStreamMsgList, false);

                CurrentIterationDetails objCurDet = new CurrentIterationDetails(totalStreamMsgList, PacketStIndex, PacketSpIndex, expAMSList, expStartsIndex, expSpIndex);


                // Check #1 judges whether a reply came and what type it was; check #2 below judges
                // the reply's content against the VIF.
                PDTestResult objGetRvnTestResult2_0 = new PDTestResult("Get_Revision response check", "TEST.PD.PROT.ALL3.8#1");
                PDTestResult objRvnMsgTestResult2_0 = new PDTestResult("Revision message details check", "TEST.PD.PROT.ALL3.8#2");

                PDMessage ActrevisionRespMsg = null;
                {

                    int count1 = 1;
                    int ToggleCount = 0;
                    int TestersTrialIndex = 0;
                    // A null result means no Get_Revision exchange was found in this iteration's
                    // range, and the iteration is marked Incomplete.
                    var result1 = m_ObjPD2Helper.FindAMSForCheckID(rev3TestResult, count1, objCurDet, out ToggleCount, out TestersTrialIndex, AMSName.Initiator_Get_Revision);
                    if (result1 != null)
                    {
                        // The checks go on only when the found sequence reports the
                        // Responder_Get_Revision name; any other name also leads to Incomplete.
                        if (result1.m_AMSName == AMSName.Responder_Get_Revision)
                        {
                           
                          
                            // The message index at element 1 is taken as the reply. With fewer
                            // elements, ActrevisionRespMsg stays null, which counts as no reply
                            // below.
                            if (result1.ExpAMS.AmsElement.Count > 1)
                            {
                                int actualRevisionMsgIndex = result1.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                ActrevisionRespMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(actualRevisionMsgIndex);
                            }
                           
                            // A missing VIF value falls back to NotACable, which sends the product
                            // down the path that requires a reply.
                            VDM_PRODUCT_Type_Cable? vdmCableType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PRODUCT_Type_Cable_VDM) ?? VDM_PRODUCT_Type_Cable.NotACable;

                            // Stays true only when a Revision reply from the UUT was seen, and
                            // gates the content checks further down.
                            bool _addTestResult = true;
                            if(vdmCableType == VDM_PRODUCT_Type_Cable.Passive || vdmCableType == VDM_PRODUCT_Type_Cable.Optical)
                            {
                                // A cable that ignores the request passes both checks and skips
                                // the content checks.
                                if (ActrevisionRespMsg == null)
                                {
                                    objGetRvnTestResult2_0.UpdateTestDesc(String.Format("UUT ignored {0} message", MsgType.GET_REVISION.DeclaredName()), -1, false);
                                   
                                    objGetRvnTestResult2_0.UpdateTestResult(TestResult.Pass);
                                    objRvnMsgTestResult2_0.UpdateTestResult(TestResult.Pass);
                                    _addTestResult = false;
                                }
                                else if (ActrevisionRespMsg.msgType == MsgType.REVISION && !ActrevisionRespMsg.IsTesterMsg)
                                {
                                    objGetRvnTestResult2_0.UpdateTestDesc(String.Format("UUT responded with {0} message for Tester's {1} message at protocol index {2}.", ActrevisionRespMsg.msgType.DeclaredName(), MsgType.GET_REVISION.DeclaredName(), ActrevisionRespMsg.ActualGlobalIndex), -1, false);
                                  
                                    objGetRvnTestResult2_0.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    // Any other reply fails check #1. With the flag cleared, check
                                    // #2 is later set to Pass, so only #1 carries the failure.
                                    objGetRvnTestResult2_0.UpdateTestDesc(String.Format("UUT responded with {0} message for Tester's {1} message at protocol index {2}.", ActrevisionRespMsg.msgType.DeclaredName(), MsgType.GET_REVISION.DeclaredName(), ActrevisionRespMsg.ActualGlobalIndex), -1, false);
                                    objGetRvnTestResult2_0.UpdateTestResult(TestResult.Fail);
                                    _addTestResult = false;
                                }                               
                            }
                            else
                            {
                                if (ActrevisionRespMsg != null)
                                {

                                    // Packet details are attached only on the non-cable path.
                                    objGetRvnTestResult2_0.MapPacketDetails(ActrevisionRespMsg);
                                   
                                    if (ActrevisionRespMsg.msgType == MsgType.REVISION && !ActrevisionRespMsg.IsTesterMsg)
                                    {

                                        objGetRvnTestResult2_0.UpdateTestDesc(String.Format("UUT responded with {0} message for Tester's {1} message at protocol index {2}.", ActrevisionRespMsg.msgType.DeclaredName(), MsgType.GET_REVISION.DeclaredName(), ActrevisionRespMsg.ActualGlobalIndex), -1, false);

                                        objGetRvnTestResult2_0.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        objGetRvnTestResult2_0.UpdateTestDesc(String.Format("UUT responded with {0} message for Tester's {1} message at protocol index  {2} .", ActrevisionRespMsg.msgType.DeclaredName(), MsgType.GET_REVISION.DeclaredName(), ActrevisionRespMsg.ActualGlobalIndex), -1, false);
                                       
                                        objGetRvnTestResult2_0.UpdateTestResult(TestResult.Fail);
                                        _addTestResult = false;
                                    }
                                }
                                else
                                {
                                    // A product that is not a passive or optical cable must reply,
                                    // so silence fails check #1.
                                    objGetRvnTestResult2_0.UpdateTestDesc(String.Format("UUT failed to respond for Tester's {0} message", MsgType.GET_REVISION.DeclaredName()), -1, false);
                                    
                                    objGetRvnTestResult2_0.UpdateTestResult(TestResult.Fail);
                                    _addTestResult = false;
                                }
                            }
                            if (_addTestResult)
                            {
                                if (ActrevisionRespMsg != null && (ActrevisionRespMsg.msgType == MsgType.REVISION && !ActrevisionRespMsg.IsTesterMsg))
                                {
                                    PDOData testHeaderDetails = UsbPDHelper.GetHeaderDetails(ActrevisionRespMsg.Header, ActrevisionRespMsg.sopType, ActrevisionRespMsg.msgType);
                                    PDOElement objDataObjtsEl = testHeaderDetails.GetPDOElement(PDOEnum.Number_of_Data_Objects, "");
                                  
                                    // A header whose data object count is 1 passes; a count of 2,
                                    // for example, fails.
                                    objRvnMsgTestResult2_0.UpdateTestResult(objDataObjtsEl.ParamValue == 1 ? TestResult.Pass : TestResult.Fail);
                                    objRvnMsgTestResult2_0.UpdateTestDesc(String.Format("UUT responded {0} message for Tester's {1} The Number of Data objects in Revision message header is {2}", MsgType.REVISION.DeclaredName(), MsgType.GET_REVISION.DeclaredName(), objDataObjtsEl.ParamValue), -1, false);
                                    // The four field checks run in this order, and each writes its
                                    // own result and description into the same check #2 result.
                                    CheckRevisionMessageDetails(objRvnMsgTestResult2_0, ActrevisionRespMsg, PDOEnum.PD_Spec_Revision,USB_PD_Module_C2_Enums.PD_Spec_Revision);
                                    CheckRevisionMessageDetails(objRvnMsgTestResult2_0, ActrevisionRespMsg, PDOEnum.PD_Spec_Revision_Version, USB_PD_Module_C2_Enums.PD_Spec_Revision_Version);
                                    CheckRevisionMessageDetails(objRvnMsgTestResult2_0, ActrevisionRespMsg, PDOEnum.PD_Hardware_Version, USB_PD_Module_C2_Enums.PD_Hardware_Version);
                                    CheckRevisionMessageDetails(objRvnMsgTestResult2_0, ActrevisionRespMsg, PDOEnum.PD_Firmware_Version, USB_PD_Module_C2_Enums.PD_Firmware_Version);
                                }
                                else
                                {
                                    objRvnMsgTestResult2_0.UpdateTestDesc(String.Format("UUT failed to respond with {0} message for Tester's {1}", MsgType.REVISION.DeclaredName(), MsgType.GET_REVISION.DeclaredName()), -1, false);
                                   
                                    objRvnMsgTestResult2_0.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                // When the flag is cleared, check #2 is marked Pass, so the
                                // outcome rests on check #1 alone.
                                objRvnMsgTestResult2_0.UpdateTestResult(TestResult.Pass);
                            }                         
                        }
                        else
                        {
                            rev3TestResult.UpdateTestDesc(String.Format("Tester failed to initiate {0} message", MsgType.GET_REVISION.DeclaredName()), -1, false);
                            // Incomplete marks the iteration, not the UUT, because the tester's
                            // own request could not be found.
                            rev3TestResult.UpdateTestResult(TestResult.Incomplete);
                        }
                    }
                    else
                    {
                        rev3TestResult.UpdateTestDesc(String.Format("Tester failed to initiate {0} message", MsgType.GET_REVISION.DeclaredName()), -1, false);
                        rev3TestResult.UpdateTestResult(TestResult.Incomplete);
                    }

                    // Both child results are added on every path, including the Incomplete ones
                    // where neither child was updated.
                    rev3TestResult.AddTest(objGetRvnTestResult2_0);
                                  rev3TestResult.AddTest(objRvnMsgTestResult2_0);
                }
                

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so any result already updated before the throw keeps
                // its state.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Compares one field of the reply's first data object with the VIF element of the same
        /// meaning and records Pass or Fail with a description. It is called once per field, all on
        /// one shared result.
        /// </summary>
        private void CheckRevisionMessageDetails(PDTestResult valOneTestResult, PDMessage respPDMsg, PDOEnum revisionVersionPdoEle,USB_PD_Module_C2_Enums usbPdmoduleVifEle)
        {
            try
            {
                // Only the first data object is read. An empty PdoList throws here and is only
                // logged by the catch below, leaving the result unchanged.
                PDOElement revisionVersionPDO = respPDMsg.PdoList[0].GetPDOElement(revisionVersionPdoEle, "");
                if (null != revisionVersionPDO)
                {
                    VIFElementClass vifSpecRev = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(usbPdmoduleVifEle);

                    if (vifSpecRev != null)
                    {
                        // For example, a reply carrying 3 in the field passes against a VIF
                        // SpecVal of 3 and fails against 2.
                        if (revisionVersionPDO.DecValue == vifSpecRev.SpecVal)
                        {
                            valOneTestResult.UpdateTestResult(TestResult.Pass);

                        }
                        else
                        {                            
                            valOneTestResult.UpdateTestResult(TestResult.Fail);

                        }
                        // The description is written after the result, so it records the values
                        // compared for this field.
                        valOneTestResult.UpdateTestDesc(String.Format("{0} field with respect to VIF file, DUT sent {1} to VIF field {2}", revisionVersionPdoEle.DeclaredName(), revisionVersionPDO.DecValue, vifSpecRev.SpecVal), -1, false);
                    }
                    else
                    {
                        valOneTestResult.UpdateTestDesc("VIF PD_Spec_Revision field didn't find with respect to VIF file", -1, false);
                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // The field is absent from the reply's data object, so the check fails without
                    // consulting the VIF.
                    valOneTestResult.UpdateTestDesc(String.Format("{0} field didn't find with respect to VIF file", revisionVersionPdoEle.DeclaredName()), -1, false);
                    valOneTestResult.UpdateTestResult(TestResult.Fail);

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
        }


    }
}
