/*
 * Five Rev3 source checks scan a captured list of PD messages and record their verdicts on the
 * PDTestResult passed in, through UpdateTestResult, UpdateTestDesc and AddTest. The bool each
 * method returns is false on every path. E16 and E17 first look for the reply to an
 * Extd_Source_Cap request, or fall back to a Src_Cap reply plus battery values from the loaded
 * vendor info file. They then examine the Batt_Capability replies to Get_Batt_cap requests. E18 to
 * E20 pair Get_manufact_info requests with Man_info replies and check response time, extended
 * header sizing and the returned string. Each method logs any exception to the debug logger, and
 * results already recorded on testobj stay in place.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class SourceTestsRev3
    {
        //Source tests Rev3.0

        /// <summary>
        /// This function used to validate source E16, which checks
        /// Battery capabilities checks.
        /// 
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool SRC3_E16_Battery_Cap_Checks(PDTestResult testobj, List<PDMessage> msglist, int batteryRef, int startInd,bool IsUnchunkedSupp)
        {
            bool function_ok = false;
            try
            {
                // Request side of the first pair: an Extd_Source_Cap sequence flagged true,
                // starting at startInd. It is reused unchanged by the validation after the branch
                // below, and is overwritten inside the loop.
                ValidateMsgSeq battery_cap = new ValidateMsgSeq(MsgType.Extd_Source_Cap, true,0,SOP_TYPE.SOP_V2, startInd,MsgTypeSec.Rev3);

                ValidateMsgSeq battcaps = new ValidateMsgSeq(MsgType.Battery_cap, false,0,SOP_TYPE.SOP_V2,startInd, MsgTypeSec.Rev3);                
                // The reply is searched with a last argument of 0, while both sequences carry
                // startInd. A null result selects the vendor info file fallback below.
                PDMessage battery_cap_resp = objHelper.Get_PDMessage(msglist, battcaps, SOP_TYPE.SOP_V2, battery_cap, 0);

                PDOElement pdo_batt_cnt = null;
                PDOElement pdo_batt_typ = null;
                PDOElement source_capext_eleList = null;
                PDMessage sourcecapmsg = null;

                // -1 marks an unknown battery count. The loop fails the test while it is still
                // negative, which happens when the extended element lookup returns null.
                int Num_Batteries = -1;
                // Carried across loop passes in the Src_Cap branch as the third argument of
                // GetPDMsgFromList.
                int TargetBatt = 0;
                double VBatt_Max = 0; 
                double VBatt_Min = 0;
                
                if(battery_cap_resp == null)
                {
                    // Fallback: battcaps becomes a Src_Cap reply sequence starting at 0, so the
                    // sequence check after this branch pairs the request with Src_Cap instead of
                    // Battery_cap.
                    battcaps = new ValidateMsgSeq(MsgType.Src_Cap, false,0,SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);
                    sourcecapmsg = objHelper.Get_PDMessage(msglist, battcaps, SOP_TYPE.SOP_V2, battery_cap, 0);
                    
                    if (sourcecapmsg == null)
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("DUT not responded for Source capabilities Extended Message.");
                        return function_ok;
                    }

                    // The vendor info file is needed only on this fallback path. Without it the
                    // result is OTHER and none of the later checks run.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        testobj.UpdateTestResult(TestResult.OTHER);
                        testobj.UpdateTestDesc("Vendor Info file was not loaded, Load vendor info file and re-run");
                        function_ok = false;
                        return function_ok;
                    }

                    pdo_batt_cnt = new PDOElement();
                    pdo_batt_typ = new PDOElement();
                    source_capext_eleList = new PDOElement();


                    // Each VIF element is fetched and then passed with testobj to
                    // TryGetVIFElementStatus_New before its values are read. The returned bools
                    // are kept in locals.
                    VIFElementClass VIF_Batt_Cnt = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.NumOfBatterySlots);
                    bool Batt_Cnt_Res = ModuleHelper.TryGetVIFElementStatus_New(VIF_Batt_Cnt, testobj, USB_PD_Module_C2_Enums.NumOfBatterySlots, true);
                    VIFElementClass VIF_Batt_Ref = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Target_Batt_Ref);
                    bool Target_Ref_Res = ModuleHelper.TryGetVIFElementStatus_New(VIF_Batt_Ref, testobj, USB_PD_Module_C2_Enums.Target_Batt_Ref, true);

                    pdo_batt_cnt.DecValue = VIF_Batt_Cnt.DecodedVal;
                    pdo_batt_cnt.ParamValue = (uint)VIF_Batt_Cnt.DecodedVal;
                    VBatt_Max = VIF_Batt_Cnt.DecodedVal;

                    pdo_batt_typ.ParamValue = (uint)VIF_Batt_Ref.DecodedVal;
                    VBatt_Min = VIF_Batt_Ref.DecodedVal;

                    // source_capext_eleList.ParamValue is set to the sum of the two
                    // DecodedVal-based values, e.g. 1 and 2 give 3. On the other path this field
                    // is read from the message.
                    source_capext_eleList.ParamValue = pdo_batt_cnt.ParamValue + pdo_batt_typ.ParamValue;
                    uint extbatt_cnt = VIF_Batt_Cnt.SpecVal + VIF_Batt_Ref.SpecVal;
                    // The count is the sum of the two SpecVal values: 2 and 1 give 3, binary 11,
                    // so the bit test in the loop treats references 0 and 1 as valid.
                    Num_Batteries = (int)extbatt_cnt;
                }
                else
                {
                    // Extended path: the battery count is the ParamValue of the whole
                    // Extd_Src_cap_stat element. If the element is absent, Num_Batteries stays -1.
                    UsbPDHelper.TryGetPayloadMsgElement(battery_cap_resp.PdoList, PDOEnum.Extd_Src_cap_stat, out source_capext_eleList);

                    if (source_capext_eleList != null)
                    {
                        pdo_batt_cnt = source_capext_eleList.GetPDOSub_Element(PDOEnum.No_batteries_limits, "");
                        VBatt_Max = pdo_batt_cnt.DecValue;
                        pdo_batt_typ = source_capext_eleList.GetPDOSub_Element(PDOEnum.Target_batteries_typ, "");
                        VBatt_Min = pdo_batt_typ.DecValue;
                        Num_Batteries = (int)source_capext_eleList.ParamValue;
                    }
                              
                }

                // Validates the Extd_Source_Cap request against whichever reply sequence battcaps
                // now holds. If this fails, the else branch checks one
                // Get_Batt_cap/Batt_Capability pair instead of looping.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, battery_cap, battcaps))
                {
                    MsgType BattcapSeq = MsgType.Batt_Capability;
                    ValidateMsgSeq BattStehCapSeq = new ValidateMsgSeq(MsgType.Get_Batt_cap, true, 0, SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);
                    ValidateMsgSeq BattstatstSeq = new ValidateMsgSeq(MsgType.Batt_Capability, false, 0, SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);
                    
                    // Probe for a Batt_Capability reply to Get_Batt_cap from startInd. The kind of
                    // reply found here decides which branch every loop pass takes.
                    PDMessage Battstsresp = objHelper.Get_PDMessage(msglist, BattstatstSeq, SOP_TYPE.SOP_V2, BattStehCapSeq, startInd);

                    if (Battstsresp == null)
                    {
                        // No Batt_Capability reply: retry with Src_Cap as the reply and switch
                        // BattcapSeq, so the loop only checks response timing.
                        BattstatstSeq = new ValidateMsgSeq(MsgType.Src_Cap, false,0,SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);
                        Battstsresp = objHelper.Get_PDMessage(msglist, BattstatstSeq, SOP_TYPE.SOP_V2, BattStehCapSeq, startInd);
                        BattcapSeq = MsgType.Src_Cap;

                        if (Battstsresp == null)
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("DUT not responded for Get Battery Status Message.");
                            return function_ok;
                        }

                    }

                    // Runs batteryRef + 1 passes, for indices 0 to batteryRef. The index is the
                    // third ValidateMsgSeq argument of both sequences, so each pass selects a
                    // different request/reply pair. A negative batteryRef runs no pass.
                    for (int i = 0; i <= batteryRef; i++)
                    {
                        battery_cap = new ValidateMsgSeq(MsgType.Get_Batt_cap, true,i,SOP_TYPE.SOP_V2,startInd,MsgTypeSec.Rev3);
                        battcaps = new ValidateMsgSeq(BattcapSeq, false,i,SOP_TYPE.SOP_V2,startInd,MsgTypeSec.Rev3);

                        // A pair that fails validation is skipped, and the loop moves on to the
                        // next index.
                        if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, battery_cap, battcaps))
                        {
                            if (BattcapSeq== MsgType.Batt_Capability)
                            {
                                // batstatr is the Batt_Capability reply and batter_stat the
                                // Get_Batt_cap request, found with null as its preceding sequence.
                                // The battery reference comes from the request, and the capability
                                // fields come from the reply.
                                PDMessage batstatr = objHelper.Get_PDMessage(msglist, battcaps, SOP_TYPE.SOP_V2, battery_cap, startInd);
                                PDMessage batter_stat = objHelper.Get_PDMessage(msglist, battery_cap, SOP_TYPE.SOP_V2, null, startInd);

                                if (batstatr != null)
                                {
                                    //Message Header validation
                                    objHelper.Validate_MsgHeader(testobj, batstatr, Port_Power_Role.SOURCE, PD_PORT_Type.DRP, true, false, true);
                                    // The constants 3 and 9 match E17 and the else branch below,
                                    // so every Batt_Capability reply in these checks gets the same
                                    // extended header expectation.
                                    objHelper.Validate_ExtendedHeader(testobj, batstatr, 3, Request_chk.NONE, 0, 9, true, IsUnchunkedSupp,-1);
                                    // An empty PdoList adds a FAIL entry instead of running the
                                    // field checks.
                                    if(batstatr.PdoList.Count > 0)
                                    {
                                        PDOElement batt_cap = null;
                                        PDOElement batt_stg = null;
                                        UsbPDHelper.TryGetPayloadMsgElement(batter_stat.PdoList, PDOEnum.Extd_Battery_St, out batt_stg);
                                        UsbPDHelper.TryGetPayloadMsgElement(batstatr.PdoList, PDOEnum.Batt_Ind, out batt_cap);
                                        // Invalid_Ref is the Invalid_Batt_inf sub-element of the
                                        // reply's Batt_Ind field, compared against the bit test
                                        // below.
                                        PDOElement Invalid_Ref = batt_cap.GetPDOSub_Element(PDOEnum.Invalid_Batt_inf, "");

                                        PDOElement pdo_batt_num = null;
                                        UsbPDHelper.TryGetPayloadMsgElement(batter_stat.PdoList, PDOEnum.Batt_Cnt_num, out pdo_batt_num);
                                        int validbit=0;

                                        if (Num_Batteries > -1)
                                        {
                                            // Bit test of Num_Batteries at the requested
                                            // reference. With Num_Batteries 5 (binary 101),
                                            // reference 2 gives (5 >> 2) & 1 = 1, so Invalid_Ref
                                            // must be 0. Reference 1 gives (5 >> 1) & 1 = 0, so
                                            // Invalid_Ref must be 1.
                                            validbit = (Num_Batteries >> (int)batt_stg.ParamValue) & 1;

                                            if (validbit == 1)
                                            {
                                                if (Invalid_Ref.ParamValue == 0)
                                                    testobj.UpdateTestResult(TestResult.PASS);
                                                else
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Invalid Battery Reference not matched with Number of Batteries field, " +
                                                    "Obtained Invalid Battery Reference value : " + Invalid_Ref.ParamValue +
                                                     ", Obtained number of batteries : " + Num_Batteries);
                                                }
                                            }
                                            else
                                            {
                                                // Clear bit: the reference is taken as invalid, so
                                                // PASS needs the flag to be exactly 1, and any other
                                                // value fails.
                                                if (Invalid_Ref.ParamValue ==1)
                                                    testobj.UpdateTestResult(TestResult.PASS);
                                                else
                                                {
                                                    testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Invalid Battery Reference not matched with Number of Batteries field, " +
                                                    "Obtained Invalid Battery Reference value : " + Invalid_Ref.ParamValue +
                                                     ", Obtained number of batteries : " + Num_Batteries);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Reached while Num_Batteries is still -1, that is,
                                            // when the extended element was not found.
                                            testobj.UpdateTestResult(TestResult.FAIL);
                                            testobj.UpdateTestDesc("Number of Batteries/Battery slot field was invalid");
                                        }

                                        // Bits 2 to 7 of the Batt_Ind field must be zero.
                                        // ParamValue 0x05 gives (0x05 >> 2) & 63 = 1 and adds a
                                        // FAIL entry, while 0x03 gives 0 and adds nothing. This
                                        // runs whatever the verdict above was.
                                        if (((batt_cap.ParamValue >> 2) & 63u) != 0)
                                        {
                                            testobj.AddTest(testobj.MapPacketDetail_PD3(batstatr, "Invalid Battery Capabilities Data Block(BCDB) message", TestResult.FAIL));
                                        }
                                    }
                                    else
                                    {
                                        testobj.AddTest(testobj.MapPacketDetail_PD3(batstatr, "Invalid Battery Capabilities Data Block(BCDB) message", TestResult.FAIL));
                                    }                                    
                                }
                                else
                                {
                                    // The pair validated but no reply was returned for this index,
                                    // so the test fails.
                                    testobj.UpdateTestResult(TestResult.FAIL);
                                    testobj.UpdateTestDesc("DUT failed to send Battery capabilities message");
                                }
                            }
                            else if (BattcapSeq == MsgType.Src_Cap)
                            {
                                // Timing only. TargetBatt is passed to GetPDMsgFromList; once a
                                // request is found, it becomes that request's MsgInd + 1. The
                                // Src_Cap lookup and the next pass's request lookup both use this
                                // position.
                                PDMessage batstatr = null;
                                PDMessage sourcecapmsg_curr = null; 

                                // Both sequences use index 0 rather than i, so progress from pass
                                // to pass comes only from TargetBatt.
                                battery_cap = new ValidateMsgSeq(MsgType.Get_Batt_cap, true, 0, SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);
                                battcaps = new ValidateMsgSeq(MsgType.Src_Cap, false, 0, SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);
                               
                                sourcecapmsg_curr = objHelper.GetPDMsgFromList(msglist,battery_cap,TargetBatt,false);
                                if (sourcecapmsg_curr != null)
                                {
                                    TargetBatt = sourcecapmsg_curr.MsgInd+1;
                                    batstatr = objHelper.GetPDMsgFromList(msglist,battcaps,TargetBatt,false);
                                }

                                // A missing request or reply skips the timing check without
                                // changing the result. The limit of 15 is the same one passed
                                // elsewhere in this file.
                                if(sourcecapmsg_curr != null && batstatr != null)
                                    objHelper.ValidateResponseTime_Msgpck(testobj, sourcecapmsg_curr, batstatr, 15, -1);

                            }
                        }
                    }
                }
                else
                {
                    // The Extd_Source_Cap pair did not validate. One Get_Batt_cap/Batt_Capability
                    // pair at index 0 is checked for header, extended header and response time,
                    // with no battery reference logic.
                    battery_cap = new ValidateMsgSeq(MsgType.Get_Batt_cap, true, 0, SOP_TYPE.SOP_V2, startInd, MsgTypeSec.Rev3);
                    battcaps = new ValidateMsgSeq(MsgType.Batt_Capability, false, 0, SOP_TYPE.SOP_V2, startInd, MsgTypeSec.Rev3);

                    if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, battery_cap, battcaps))
                    {
                        PDMessage batstatr = objHelper.Get_PDMessage(msglist, battcaps, SOP_TYPE.SOP_V2, battery_cap, startInd);

                        objHelper.Validate_MsgHeader(testobj, batstatr, Port_Power_Role.SOURCE, PD_PORT_Type.DRP, true, false, true);
                        objHelper.Validate_ExtendedHeader(testobj, batstatr, 3, Request_chk.NONE, 0, 9, true, IsUnchunkedSupp,-1);
                        objHelper.ValidateResponseTime_Msgpck(testobj, msglist, battery_cap, battcaps, 15, -1, false, 0, false);
                    }
                }


            }
            catch (Exception ex)
            {
                // Logs the method name with the exception. Verdicts set before the throw remain on
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "SourceTestsRev3->SRC3_E16_Battery_Cap_Checks()" + ex);
            }
            return function_ok;
        }

        /// <summary>
        /// This function used to validate source E17, which checks
        /// Battery capabilities checks for invalid battery reference.
        /// 
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool SRC3_E17_Battery_Cap_InvalidRef_Checks(PDTestResult testobj, List<PDMessage> msglist, int startInd,bool IsUnchunkedSupp)
        {
            bool function_ok = false;
            try
            {
                // Unlike E16, only this request carries startInd. The reply sequence and the
                // lookup below both start from 0.
                ValidateMsgSeq battery_cap = new ValidateMsgSeq(MsgType.Extd_Source_Cap, true, 0, SOP_TYPE.SOP_V2, startInd, MsgTypeSec.Rev3);

                ValidateMsgSeq scap = new ValidateMsgSeq(MsgType.Battery_cap, false, 0, SOP_TYPE.SOP_V2, 0, MsgTypeSec.Rev3);

                PDMessage battery_cap_resp = objHelper.Get_PDMessage(msglist, scap, SOP_TYPE.SOP_V2, battery_cap,0);

                PDOElement pdo_batt_cnt = null;
                PDOElement pdo_batt_typ = null;
                PDOElement source_capext_eleList = null;
                PDMessage sourcecapmsg = null;

                if (battery_cap_resp == null)
                {
                    // Same fallback as E16: a Src_Cap reply, then battery values from the vendor
                    // info file.
                    scap = new ValidateMsgSeq(MsgType.Src_Cap, false ,0,SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);
                    sourcecapmsg = objHelper.Get_PDMessage(msglist, scap, SOP_TYPE.SOP_V2, battery_cap,0);

                    if (sourcecapmsg == null)
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("DUT not responded for Source capabilities Extended Message.");
                        return function_ok;
                    }

                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        testobj.UpdateTestResult(TestResult.OTHER);
                        testobj.UpdateTestDesc("Vendor Info file was not loaded, Load vendor info file and re-run");
                        function_ok = false;
                        return function_ok;
                    }

                    pdo_batt_cnt = new PDOElement();
                    pdo_batt_typ = new PDOElement();
                    source_capext_eleList = new PDOElement();

                    VIFElementClass VIF_Batt_Cnt = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.NumOfBatterySlots);
                    bool Batt_Cnt_Res = ModuleHelper.TryGetVIFElementStatus_New(VIF_Batt_Cnt, testobj, USB_PD_Module_C2_Enums.NumOfBatterySlots, true);
                    VIFElementClass VIF_Batt_Ref = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Target_Batt_Ref);
                    bool Target_Ref_Res = ModuleHelper.TryGetVIFElementStatus_New(VIF_Batt_Ref, testobj, USB_PD_Module_C2_Enums.Target_Batt_Ref, true);

                    // SpecVal is used for all three values here, so
                    // source_capext_eleList.ParamValue is the plain sum of slot count and target
                    // reference. For example, 0 and 0 give 0, which the Src_Cap branches below
                    // count as a pass.
                    pdo_batt_cnt.DecValue = VIF_Batt_Cnt.SpecVal;
                    pdo_batt_cnt.ParamValue = VIF_Batt_Cnt.SpecVal;
                    pdo_batt_typ.ParamValue = VIF_Batt_Ref.SpecVal;

                    source_capext_eleList.ParamValue = pdo_batt_cnt.ParamValue + pdo_batt_typ.ParamValue;
                }
                else
                {
                    // If the extended element is missing, source_capext_eleList stays null and the
                    // sub-element lookups are skipped.
                    UsbPDHelper.TryGetPayloadMsgElement(battery_cap_resp.PdoList, PDOEnum.Extd_Src_cap_stat, out source_capext_eleList);
                    if (source_capext_eleList != null)
                    {
                        pdo_batt_cnt = source_capext_eleList.GetPDOSub_Element(PDOEnum.No_batteries_limits, "");
                        pdo_batt_typ = source_capext_eleList.GetPDOSub_Element(PDOEnum.Target_batteries_typ, "");
                    }
                }
                


                if ( objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, battery_cap, scap))
                {
                    battery_cap = new ValidateMsgSeq(MsgType.Get_Batt_cap, true, 0, SOP_TYPE.SOP_V2, 0, MsgTypeSec.Rev3);
                    // Both sequences start at 0 here, but the reply lookup below starts from
                    // startInd.
                    scap = new ValidateMsgSeq(MsgType.Batt_Capability, false,0,SOP_TYPE.SOP_V2, 0, MsgTypeSec.Rev3);

                    if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, battery_cap, scap, false, false, false))
                    {
                        PDMessage batcap = objHelper.Get_PDMessage(msglist, scap, SOP_TYPE.SOP_V2, battery_cap, startInd);
                        if (batcap != null)
                        {
                            //Message Header validation
                            objHelper.Validate_MsgHeader(testobj, batcap, Port_Power_Role.SOURCE, PD_PORT_Type.DRP, true, false, true);
                            objHelper.Validate_ExtendedHeader(testobj, batcap, 3, Request_chk.NONE, 0,
                            9, true,IsUnchunkedSupp, -1);

                            if (batcap.PdoList.Count > 0)
                            {
                                PDOElement batt_cap =null;
                                UsbPDHelper.TryGetPayloadMsgElement(batcap.PdoList, PDOEnum.Batt_Ind, out batt_cap);
                                // Bit 0 of the Batt_Ind field is the flag this invalid-reference
                                // test expects set. ParamValue 0x01 passes, while 0x00 or 0x02
                                // adds a FAIL entry.
                                if ((batt_cap.ParamValue & 1u) != 1u)
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(batcap, "DUT failed to set Invalid Battery reference filed in " +
                                        "Battery Capabilities Data Block(BCDB)", TestResult.FAIL));
                                }


                                // Same bit 2 to 7 check as in E16: any nonzero value there adds a
                                // FAIL entry.
                                if (((batt_cap.ParamValue >> 2) & 63u) != 0)
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(batcap, "Invalid Battery Type filed in " +
                                        "Battery Capabilities Data Block(BCDB)", TestResult.FAIL));
                                }
                            }
                            else
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(batcap, "Invalid Battery capabilities message", TestResult.FAIL));
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("DUT failed to send Battery capabilities");
                        }


                    }
                    else
                    {
                        // No Batt_Capability reply: a Src_Cap reply to the Get_Batt_cap request is
                        // accepted instead. It is judged by the battery total in
                        // source_capext_eleList: zero passes, anything else fails.
                        scap = new ValidateMsgSeq(MsgType.Src_Cap, false, 0, SOP_TYPE.SOP_V2,0, MsgTypeSec.Rev3);

                        if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, battery_cap, scap, false,false))
                        {

                            // On the vendor info path this total is the SpecVal sum set above. On
                            // the extended path it is the element's own ParamValue.
                            if (source_capext_eleList.ParamValue != 0)
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("DUT sent non-zero batteries in Source capabilities Extended message");
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("DUT sent (0) batteries in Source capabilities Extended message");
                            }
                               
                        }
                    }

                }
                else
                {
                    // battery_cap is still the Extd_Source_Cap request here, so this pairs it with
                    // Src_Cap and applies the same zero-battery rule.
                    scap = new ValidateMsgSeq(MsgType.Src_Cap, false, 0, SOP_TYPE.SOP_V2,0, MsgTypeSec.Rev3);

                    if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, battery_cap, scap, false,false))
                    {

                        if (source_capext_eleList.ParamValue != 0)
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("DUT sent non-zero batteries in Source capabilities Extended message");
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("DUT sent (0) batteries in Source capabilities Extended message");
                        }                          
                    }

                }

            }
            catch (Exception ex)
            {
                // Logs the method name with the exception. Verdicts already set on testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "SourceTestsRev3->SRC3_E17_Battery_Cap_InvalidRef_Checks()" + ex);
            }
            return function_ok;
        }


        /// <summary>
        /// This function used to validate source E18, which checks
        /// manufacturer info sent timely.
        ///
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool SRC3_E18_ManufacturerInfo_sentTimely(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool function_ok = false;
            
            try
            {
                // Both sequences start at 0 and the method takes no start index, so the search
                // begins at the start of msglist.
                ValidateMsgSeq manuinf = new ValidateMsgSeq(MsgType.Get_manufact_info, true, 0, SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);
                ValidateMsgSeq manuinfr = new ValidateMsgSeq(MsgType.Man_info, false, 0, SOP_TYPE.SOP_V2,0, MsgTypeSec.Rev3);

                // Only a validated pair goes on to the timing check. Otherwise this method records
                // nothing further.
                if( objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, manuinf, manuinfr, false,false))
                {                    
                    // The limit of 15 matches the battery checks. res must be true, together with
                    // a found reply, before the packet entry below is added.
                    bool res = objHelper.ValidateResponseTime_Msgpck(testobj, msglist, manuinf, manuinfr, 15, -1, false, 0, false);
                    // mni is the Man_info reply, searched from index 0.
                    PDMessage mni = objHelper.GetPDMsgFromList(msglist, manuinfr,0,false);

                    if(res && mni != null)
                        testobj.AddTest(testobj.MapPacketDetail_PD3(mni, "DUT sent "+ mni.msgType.DeclaredName() +" message", testobj.TestResult));
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "SourceTestsRev3->SRC3_E18_ManufacturerInfo_sentTimely()" + ex);
            }
            return function_ok;
        }

        /// <summary>
        /// This function used to validate source E19, which checks
        /// manufacturer info data block.
        ///
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool SRC3_E19_ManufacturerInfo_Checks(PDTestResult testobj, List<PDMessage> msglist, int StartInd,bool IsUnchunkedSupp)
        {
            bool function_ok = false;

            try
            {
                // The names are crossed compared with E18: manuinfr is the Get_manufact_info
                // request and manuinf the Man_info reply. The calls below pass them in that order.
                ValidateMsgSeq manuinfr = new ValidateMsgSeq(MsgType.Get_manufact_info, true, 0, SOP_TYPE.SOP_V2,0, MsgTypeSec.Rev3);
                ValidateMsgSeq manuinf = new ValidateMsgSeq(MsgType.Man_info, false, 0, SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);

                if ( objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, manuinfr, manuinf,false,false))
                {
                    // The reply is searched from StartInd, although both sequences start at 0.
                    PDMessage mninr = objHelper.Get_PDMessage(msglist, manuinf, SOP_TYPE.SOP_V2,  manuinfr, StartInd);

                    if (mninr != null)
                    {
                        PDOElement mnin = null;
                        // mnin is the ManufactData element. Its ParamValue sets the count expected
                        // by the extended header check below.
                        UsbPDHelper.TryGetPayloadMsgElement(mninr.PdoList, PDOEnum.ManufactData, out mnin);

                        objHelper.Validate_MsgHeader(testobj, mninr, Port_Power_Role.SOURCE, PD_PORT_Type.DRP, true, false, true);

                        // (ParamValue + 5) / 4 uses integer division: ParamValue 12 gives 17 / 4 =
                        // 4, and ParamValue 3 gives 2. The constants 26 and 5 differ from E20's
                        // fixed 5 and 18.
                        objHelper.Validate_ExtendedHeader(testobj, mninr, (int)((mnin.ParamValue+5) / 4), Request_chk.NONE, 0, 26, true,IsUnchunkedSupp, 5);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        // The pair validated but no Man_info reply was returned, so the test
                        // fails.
                        testobj.UpdateTestDesc("DUT failed to send Manufacturer Info message");
                    }

                }

            }
            catch (Exception ex)
            {
                function_ok = false;
                // Logs the method name with the exception. Verdicts already set on testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "SourceTestsRev3->SRC3_E19_ManufacturerInfo_Checks()" + ex);
            }
            return function_ok;
        }

        /// <summary>
        /// This function used to validate source E20, which checks
        /// manufacturer info data block with invalid reference and target.
        ///
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <returns></returns>
        public bool SRC3_E20_ManufacturerInfo_Target_InvalidRef_Checks(PDTestResult testobj, List<PDMessage> msglist, int StartInd, bool IsUnchunkedSupp)
        {
            bool function_ok = false;

            try
            {
                // Only the request carries StartInd, and the reply lookup below also starts from
                // StartInd.
                ValidateMsgSeq manuinfr = new ValidateMsgSeq(MsgType.Get_manufact_info, true, 0, SOP_TYPE.SOP_V2, StartInd,MsgTypeSec.Rev3);
                ValidateMsgSeq manuinf = new ValidateMsgSeq(MsgType.Man_info, false, 0, SOP_TYPE.SOP_V2,0,MsgTypeSec.Rev3);

                string strMan = "";
                string expMsg = "Not Supported\0";

                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, manuinfr, manuinf,false,false))
                {
                    PDMessage mninr = objHelper.Get_PDMessage(msglist, manuinf, SOP_TYPE.SOP_V2,manuinfr, StartInd);

                    if (mninr != null)
                    {
                        objHelper.Validate_MsgHeader(testobj, mninr, Port_Power_Role.SOURCE, PD_PORT_Type.DRP, true, false, true);

                        // Fixed values 5 and 18 are used here, unlike E19, where the count is
                        // computed from the data length.
                        objHelper.Validate_ExtendedHeader(testobj, mninr, 5, 
                            Request_chk.NONE, 0, 18, true, IsUnchunkedSupp,-1);

                        // The string check runs only when the byte list is longer than 19.
                        // Otherwise the payload is reported as an invalid byte list.
                        if (mninr.PdoByteList.Count > 19)
                        {
                            // Bytes 6 to 19 are read as 14 characters, the same length as expMsg
                            // ("Not Supported" plus its terminating NUL). A shorter or longer
                            // string therefore never matches. The Count > 19 guard above covers
                            // index 19.
                            for (int i = 6; i < 20; i++)
                            {
                                // Convert.ToChar maps each byte to the char with the same code, so
                                // ASCII bytes become their characters.
                                char c = Convert.ToChar(mninr.PdoByteList[i]);
                                strMan += c.ToString();
                            }

                            // string.Equals compares ordinally, so letter case and the final NUL
                            // byte must both match.
                            if (strMan.Equals(expMsg))
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(mninr, "DUT manufacture info string matched with specified format", TestResult.PASS));
                            }
                            else
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(mninr, "Decoded manufacture info string is not matched with specified string format", TestResult.FAIL));
                            }
                        }
                        else
                            testobj.AddTest(testobj.MapPacketDetail_PD3(mninr, "DUT sent Invalid Byte List", TestResult.FAIL));
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        // The pair validated but no Man_info reply was returned, so the test
                        // fails.
                        testobj.UpdateTestDesc("DUT failed to send Manufacturer Info message");
                    }

                }

            }
            catch (Exception ex)
            {
                function_ok = false;
                // Logs the method name with the exception. Verdicts already set on testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "SourceTestsRev3->SRC3_E20_ManufacturerInfo_Target_InvalidRef_Checks()" + ex);
            }
            return function_ok;
        }
    }
}
