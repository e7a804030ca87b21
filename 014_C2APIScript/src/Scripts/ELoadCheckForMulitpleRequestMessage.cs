/*
 * Drives both ports of one controller through a request-and-load check. After resetting and
 * starting capture on both ports, it attaches them, waits, and takes the first SOURCE_CAPABILITIES
 * message not sent by the tester from each port's message list. For every PDO in each of those
 * messages, it builds a request for that PDO's position, sends it and sets it as the sink request.
 * It then switches ELOAD1 on with the PDO's voltage and current, and off again. The first loop
 * uses the message found on PORT1's list and drives PORT1; the second does the same for PORT2.
 * After both ports are detached, capture stops and CSV, HTML and trace files are saved.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using IxneRio;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;

namespace C2APIScript.Scripts
{
    class ELoadCheckForMulitpleRequestMessage
    {
        public void RunScript()
        {
            Console.WriteLine("TG4_TS1_Wrong_Behaviour_Request_Execution_started");

            // One controller object serves both ports; each later call chooses its port through
            // the ControllerPort argument.
            BrivatraC2Controller ObjController = new BrivatraC2Controller(true);

            int iControllerConnect_Retval = ObjController.Initialize("192.168.4.227", 0, true);
            List<MeasurementChannel> tempMeasChannel1 = null;

            ObjController.ClearPlotDisplayList();// The Display list for the Plot is cleared

            // Only the list returned by the last of these calls is kept in tempMeasChannel1, and
            // that list is handed to StartCapture for both ports.
            tempMeasChannel1 = ObjController.AddPlotDisplayList(MeasurementChannel.CC1_CURRENT);
            tempMeasChannel1 = ObjController.AddPlotDisplayList(MeasurementChannel.CC1_VOLTAGE);
            tempMeasChannel1 = ObjController.AddPlotDisplayList(MeasurementChannel.VBUS);
            tempMeasChannel1 = ObjController.AddPlotDisplayList(MeasurementChannel.VCONN);
            tempMeasChannel1 = ObjController.AddPlotDisplayList(MeasurementChannel.ELOAD1_CURRENT);
            tempMeasChannel1 = ObjController.AddPlotDisplayList(MeasurementChannel.ELOAD2_CURRENT);
            tempMeasChannel1 = ObjController.AddPlotDisplayList(MeasurementChannel.ELOAD1_VOLTAGE);
            tempMeasChannel1 = ObjController.AddPlotDisplayList(MeasurementChannel.ELOAD2_VOLTAGE);

            ObjController.ResetController();

            ObjController.StartCapture(tempMeasChannel1, 1000, false, true, true, 1, ControllerPort.PORT1, false);
            ObjController.StartCapture(tempMeasChannel1, 1000, false, true, true, 1, ControllerPort.PORT2, false);

            // Both ports are detached before mode, cable type and message group are set, and are
            // attached again only once that setup is done.
            ObjController.Detach(ControllerPort.PORT1);
            ObjController.Detach(ControllerPort.PORT2);
            ObjController.CreateReportFolder();

            ObjController.SetControllerMode(ControllerMode.WORKFLOWMODE, ControllerPort.PORT1);
            ObjController.SetControllerMode(ControllerMode.WORKFLOWMODE, ControllerPort.PORT2);

            ObjController.WaitFor(1000);
            ObjController.GroupMessageClear();

            ObjController.SetCableType(0, ControllerPort.PORT1);//Set Cable type as DRP for connector 1
            ObjController.SetCableType(0, ControllerPort.PORT2);   //Set Cable type as DRP for connector 2 

            ObjController.Attach(ControllerPort.PORT1);
            ObjController.Attach(ControllerPort.PORT2);

            // Messages are read only after this wait, so anything exchanged more than five seconds
            // after attach is not in the lists searched below.
            ObjController.WaitFor(5000);

            List<PDMessage> lstMessageRecv1 = ObjController.GetMessages(ControllerPort.PORT1, true);
            List<PDMessage> lstMessageRecv2 = ObjController.GetMessages(ControllerPort.PORT2, true);
            // These stay null if no matching message is found, and the PDO loops below are then
            // skipped.
            PDMessage objPDMessageport1=null;
            PDMessage objPDMessageport2 = null;
            // Takes only the first SOURCE_CAPABILITIES in PORT1's list that the tester did not
            // send; it is stored in objPDMessageport2, which drives the requests sent on PORT1
            // below.
            for (int i = 0; i < lstMessageRecv1.Count; i++)
            {
                if (lstMessageRecv1[i].msgType == MsgType.SOURCE_CAPABILITIES && !lstMessageRecv1[i].IsTesterMsg)
                {
                    objPDMessageport2 = lstMessageRecv1[i];
                    break;
                }
            }

            // Same search on PORT2's list; the match goes into objPDMessageport1 and drives the
            // requests sent on PORT2.
            for (int i = 0; i < lstMessageRecv2.Count; i++)
            {
                if (lstMessageRecv2[i].msgType == MsgType.SOURCE_CAPABILITIES && !lstMessageRecv2[i].IsTesterMsg)
                {
                    objPDMessageport1 = lstMessageRecv2[i];
                    break;
                }
            }

            // Each pass handles one PDO and waits at least nine seconds (5 + 2 + 2), or two more
            // for an APDO, so a message with four fixed PDOs takes about 36 seconds.
            for (int i = 0; objPDMessageport2 != null && i < objPDMessageport2.PdoList.Count; i++)
            {
                PDOElement objParam_PowerSupplyType = objPDMessageport2.PdoList[i].GetPDOElement(PDOEnum.PDO_PowerSupplyType, "");
                PDOElement objPDOElementVoltage = objPDMessageport2.PdoList[i].GetPDOElement(PDOEnum.PDO_VOLTAGE, "");

                PDOElement objPDOElementCurrent = objPDMessageport2.PdoList[i].GetPDOElement(PDOEnum.PDO_CURRENT1K, "");
                PDOElement objPDOElementMaxCurrent = objPDMessageport2.PdoList[i].GetPDOElement(PDOEnum.PDO_CURRENT1K, "");

                // Object positions are 1-based: the PDO at index 0 is requested as position 1,
                // index 3 as position 4.
                uint ObjectPos = (uint)(i + 1);


                // The supply type decoded from this PDO's type field selects which of the four
                // branches below fills the request.
                PowerSupplyType Type = UsbPDHelper.GetSupplyType(objParam_PowerSupplyType.ParamValue);
                RequestMessage objRequestMessage = new RequestMessage(false);

                if(Type== PowerSupplyType.FIXED_SUPPLY)
                {
                    objRequestMessage.AddFixedVariableRequestDataObj(objPDOElementMaxCurrent.ParamValue, objPDOElementCurrent.ParamValue, ObjectPos, false, false, false, false, false, false);
                }
                else if (Type == PowerSupplyType.BATTERY)
                {
                    // Battery PDOs use capability and operating values that are read only in this
                    // branch, in place of the current elements.
                    PDOElement objPDoParam_Capability = objPDMessageport2.PdoList[i].GetPDOElement(PDOEnum.PDO_BATT_CAPABILITY, "");
                    PDOElement objPDoParam_operating = objPDMessageport2.PdoList[i].GetPDOElement(PDOEnum.PDO_BATT_OPERATING, "");
                    objRequestMessage.AddBatteryRequestDataObj(objPDoParam_Capability.ParamValue, objPDoParam_operating.ParamValue, ObjectPos, false, false, false, false, false);
                }
                else if (Type == PowerSupplyType.VARIABLE_SUPPLY)
                {
                    objRequestMessage.AddFixedVariableRequestDataObj(objPDOElementMaxCurrent.ParamValue, objPDOElementMaxCurrent.ParamValue, ObjectPos, false, false, false, false, false, false);
                }
                else if (Type == PowerSupplyType.APDO)
                {
                    PDOElement objPDoParam_OpCurrent = objPDMessageport2.PdoList[i].GetPDOElement(PDOEnum.PDO_APDO_OPCURRENT, "");
                    // DecValue is scaled by 1000, cast to uint, then integer-divided by 20: 2.5
                    // gives 2500 / 20 = 125, and 2.51 also gives 125 because the remainder is
                    // dropped.
                    uint operatingCurrent = (uint)(objPDoParam_OpCurrent.DecValue * 1000) / 20;
                    objRequestMessage.AddProgramRequestDataObj(objPDOElementMaxCurrent.ParamValue, operatingCurrent, ObjectPos, false, false, false, false, false);

                    // Only the APDO branch adds this two-second wait, and it comes before the
                    // request is sent.
                    ObjController.WaitFor(2000);
                }

                // The request goes out on PORT1, the same port whose message list supplied these
                // PDOs.
                ObjController.SendPdoRequestMessage(objRequestMessage, ControllerPort.PORT1);

                ObjController.SetSinkRequestMessage(objRequestMessage, ControllerPort.PORT1);


                // ELOAD1 is switched on only after this five-second pause that follows the
                // request.
                ObjController.WaitFor(5000);


                // ELOAD1 is turned on with this PDO's voltage and current and held for two
                // seconds. It is then turned off with zero values before the next PDO, so each PDO
                // is loaded on its own.
                ObjController.SetEloadCurrent(objPDOElementVoltage.DecValue, objPDOElementCurrent.DecValue, SwitchState.ON, EloadChannel.ELOAD1, ControllerPort.PORT1);
                ObjController.SetEloadCurrentRange(0, 1000, 100, 1000, EloadMode.CONSTANT_CURRENT, 1, EloadChannel.ELOAD1, ControllerPort.PORT1);
                // GroupMessageConfigure with the DEFAULT setting follows each load change, both
                // when switching on and when switching off.
                ObjController.GroupMessageConfigure(FwMsgCfgType.DEFAULT);

                ObjController.WaitFor(2000);
                ObjController.SetEloadCurrent(0, 0, SwitchState.OFF, EloadChannel.ELOAD1, ControllerPort.PORT1);
                ObjController.SetEloadCurrentRange(0, 1000, 100, 1000, EloadMode.CONSTANT_CURRENT, 1, EloadChannel.ELOAD1, ControllerPort.PORT1);
                ObjController.GroupMessageConfigure(FwMsgCfgType.DEFAULT);
                ObjController.WaitFor(2000);

            }
            // Mirrors the loop above for the message found on PORT2's list, with every request,
            // sink and load call aimed at PORT2.
            for (int i = 0; objPDMessageport1 != null && i < objPDMessageport1.PdoList.Count; i++)
            {
                PDOElement objParam_PowerSupplyType = objPDMessageport1.PdoList[i].GetPDOElement(PDOEnum.PDO_PowerSupplyType, "");
                PDOElement objPDOElementVoltage = objPDMessageport1.PdoList[i].GetPDOElement(PDOEnum.PDO_VOLTAGE, "");

                PDOElement objPDOElementCurrent = objPDMessageport1.PdoList[i].GetPDOElement(PDOEnum.PDO_CURRENT1K, "");
                PDOElement objPDOElementMaxCurrent = objPDMessageport1.PdoList[i].GetPDOElement(PDOEnum.PDO_CURRENT1K, "");

                uint ObjectPos = (uint)(i + 1);

                PowerSupplyType Type = UsbPDHelper.GetSupplyType(objParam_PowerSupplyType.ParamValue);
                RequestMessage objRequestMessage = new RequestMessage(false);

                if (Type == PowerSupplyType.FIXED_SUPPLY)
                {
                    objRequestMessage.AddFixedVariableRequestDataObj(objPDOElementMaxCurrent.ParamValue, objPDOElementCurrent.ParamValue, ObjectPos, false, false, false, false, false, false);
                }
                else if (Type == PowerSupplyType.BATTERY)
                {
                    PDOElement objPDoParam_Capability = objPDMessageport1.PdoList[i].GetPDOElement(PDOEnum.PDO_BATT_CAPABILITY, "");
                    PDOElement objPDoParam_operating = objPDMessageport1.PdoList[i].GetPDOElement(PDOEnum.PDO_BATT_OPERATING, "");
                    objRequestMessage.AddBatteryRequestDataObj(objPDoParam_Capability.ParamValue, objPDoParam_operating.ParamValue, ObjectPos, false, false, false, false, false);
                }
                else if (Type == PowerSupplyType.VARIABLE_SUPPLY)
                {
                    objRequestMessage.AddFixedVariableRequestDataObj(objPDOElementMaxCurrent.ParamValue, objPDOElementMaxCurrent.ParamValue, ObjectPos, false, false, false, false, false, false);
                }
                else if (Type == PowerSupplyType.APDO)
                {
                    PDOElement objPDoParam_OpCurrent = objPDMessageport1.PdoList[i].GetPDOElement(PDOEnum.PDO_APDO_OPCURRENT, "");
                    uint operatingCurrent = (uint)(objPDoParam_OpCurrent.DecValue * 1000) / 20;
                    objRequestMessage.AddProgramRequestDataObj(objPDOElementMaxCurrent.ParamValue, operatingCurrent, ObjectPos, false, false, false, false, false);
                    ObjController.WaitFor(2000);
                }

                ObjController.SendPdoRequestMessage(objRequestMessage, ControllerPort.PORT2);

                ObjController.SetSinkRequestMessage(objRequestMessage, ControllerPort.PORT2);//Added to send explicit request messages after changing the sink request message again


                ObjController.WaitFor(5000);

                ObjController.SetEloadCurrent(objPDOElementVoltage.DecValue, objPDOElementCurrent.DecValue, SwitchState.ON, EloadChannel.ELOAD1, ControllerPort.PORT2);
                ObjController.SetEloadCurrentRange(0, 1000, 100, 1000, EloadMode.CONSTANT_CURRENT, 1, EloadChannel.ELOAD1, ControllerPort.PORT2);
                ObjController.GroupMessageConfigure(FwMsgCfgType.DEFAULT);

                ObjController.WaitFor(2000);
                ObjController.SetEloadCurrent(0, 0, SwitchState.OFF, EloadChannel.ELOAD1, ControllerPort.PORT2);
                ObjController.SetEloadCurrentRange(0, 1000, 100, 1000, EloadMode.CONSTANT_CURRENT, 1, EloadChannel.ELOAD1, ControllerPort.PORT2);
                ObjController.GroupMessageConfigure(FwMsgCfgType.DEFAULT);
                ObjController.WaitFor(2000);
            }
            // Only lstMessageRecv1, the PORT1 list read after attach, is saved to CSV; the HTML
            // output goes to the report folder path fetched here.
            string ReportFolderPath = ObjController.GetReportFolderPath();
            ObjController.SaveTestPDPacketInCSV(lstMessageRecv1, "TG4_TS1_Wrong_Behaviour_Request", false);
            ObjController.SaveHTMLForPDPackets(ReportFolderPath, "", "", false);

            // Both ports are detached before StopCapture, so the detach happens while capture is
            // still running.
            ObjController.Detach(ControllerPort.PORT1);
            ObjController.Detach(ControllerPort.PORT2);
            ObjController.StopCapture(5000);
            ObjController.SaveTraceFile("TG4_TS1_Wrong_Behaviour_Request");
            ObjController.GroupMessageClear();
            ObjController.WaitFor(5000);

            Console.WriteLine("TG4_TS1_Wrong_Behaviour_Request_Execution_End");
        }
    }
}
