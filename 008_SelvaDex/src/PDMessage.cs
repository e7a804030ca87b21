/*
 * Models one decoded USB Power Delivery message as captured: its category, header, extended
 * header, payload words, CRC values, timing and voltage measurements, decoded PDOs and errors.
 * Smaller types below hold per-error details, named bit fields and legacy QC data-line fields. The
 * decoder fills the public fields directly. Errors build up in three places: a space-joined text
 * through UpdateError/GetError, a newline-joined list of error type names through UpdateErrorType,
 * and PDMessageErrorDetails entries in msgErrorLst. GetPakcetDescription and ToString turn the
 * fields into display text. Equals treats two messages as matching when their type fields agree
 * and the second starts soon after the first stops.
 */
using System;
using System.Collections.Generic;
using SelvaDex.DPEnum;
using AppFrameWork;

namespace SelvaDex
{
    [Serializable]
    public class PDMessage
    {
        /// <summary>
        /// Allocates the payload, symbol, data, field, PDO, PDO byte, error and additional-bit
        /// lists, so the decoder can append without null checks. It also creates QCField and
        /// TimeStampData, and resets every enum to its NONE, Unknown or Reserved value.
        /// </summary>
        public PDMessage()
        {
            m_MsgCategory = MsgCatagory.UNKNOWN;
            msgID = 0;
            msgPwrRole = Port_Power_Role.NONE;
            msgDataRole = PD_PORT_Type.NONE;
            m_Header = 0x0000;
            m_ExtHeader = 0x0000;
            m_CRCPkt = 0x0000;
            m_PayloadList = new List<uint>();
            iDataObjCnt = 0;
            sopType = SOP_TYPE.NONE;
            ErrorDesc = "";
            ErrorTypeDesc = "";
            ErrorType = PDErrorType.NO_ERROR;

            m_List5bSymb = new List<uint>();
            m_List4bData = new List<uint>();
            m_FieldDetails = new List<PdMsgField>();
            // Indexes
            iHdrInd = 0;
            iPayloadInd = 0;
            iCrcInd = 0;
            MsgDesc = "";
            // GetPakcetDescription dereferences QCField for DP/DN assertion group commands, so a
            // message built here never hits a null there.
            QCField = new QC_Legacy_Field();
            vdmCmd = VDM_CMD.Unknown;
            vdmCmdType = VDM_CMD_Type.UNKNOWN;
            msgType = MsgType.NONE;
            msgTypeSec = MsgTypeSec.NONE;

            dStartIndex = 0.0;
            dStopIndex = 0.0;
            dStartTime = 0.0;
            dStopTime = 0.0;
            dAvgBitInt = 0.0;
            dAvgBitInt_32Bits = 0.0;
            dMsgVoltMax = 0.0;
            dMsgVoltMin = 0.0;
            dMsgVoltMaxHys = 0.0;
            dMsgVoltMinHys = 0.0;
            dSampleInt = 0.0;
            dDataRate = 0.0;
            IsTesterMsg = false;
            // BitList is the only list left null, so code that reads it has to check for null
            // first.
            BitList = null;
            PdoList = new List<PDOData>();
            PdoByteList = new List<byte>();
            rpVal = RpValue.NONE;
            PlotIndex = 0;
            msgErrorLst = new List<PDMessageErrorDetails>();

            BistType = BIST_TYPE.Reserved;
            DPAuxPacketDirection = "";
            AdditionalBits = new List<short>();
            SpecRevAlgn = SpecificationRevision_PD.Reserved;
            TimeStampData = new TS_DataModel();
        }
        #region data_member
        public MsgCatagory m_MsgCategory;
        private static int m_TotalPacketCount;
        private int m_GlobalIndex = 0;
        /// <summary>
        /// ToString appends this index as the last " - " part of its text, so it tells apart
        /// messages that otherwise print alike.
        /// </summary>
        public int ActualGlobalIndex { get => m_GlobalIndex; set => m_GlobalIndex = value; }
        private List<uint> m_List5bSymb = null;
        private List<uint> m_List4bData = null;
        public List<PdMsgField> m_FieldDetails = null;
        private int iHdrInd = 0;
        private int iPayloadInd = 0;
        private int iCrcInd = 0;
        public SOP_TYPE sopType = SOP_TYPE.NONE;
        public MsgType msgType = MsgType.NONE;
        public MsgTypeSec msgTypeSec = MsgTypeSec.NONE;
        public int msgID = 0;
        public Port_Power_Role msgPwrRole = Port_Power_Role.NONE;
        public PD_PORT_Type msgDataRole = PD_PORT_Type.NONE;
        public VDM_CMD vdmCmd = VDM_CMD.Unknown;
        public VDM_CMD_Type vdmCmdType = VDM_CMD_Type.UNKNOWN;
        //For QC Legacy Data Line Message
        public VDM_CMD_QC vdmCmd_QC = VDM_CMD_QC.Unknown;
        public VDM_CMD_Type_QC vdmCmdType_QC = VDM_CMD_Type_QC.UNKNOWN;
        public QC_Legacy_Field QCField = null;
        public double dStartIndex = 0;
        public double dStopIndex = 0;
        public double dStartTime = 0;
        public double dStopTime = 0;
        public double dTempstopInd = 0;
        public double dStopIndEop = 0;
        public long StartTickIndex = 0;
        public long StopTickIndex = 0;
        public double dAvgBitInt = 0;
        public double dAvgBitInt_32Bits = 0;
        public double dMsgVoltMax = 0;
        public double dMsgVoltMin = 0;
        public double dMsgVoltMaxHys = 0;
        public double dMsgVoltMinHys = 0;
        public double dSampleInt = 0.0;
        public double dDataRate = 0.0;
        /// <summary>
        /// IsTesterMsg takes part in Equals, so a tester-sent message and a device-sent message of
        /// the same type never compare equal.
        /// </summary>
        public bool IsTesterMsg = false;
        public string MsgDesc = "";
        /// <summary>
        /// ErrorType holds a single value, while ErrorTypeDesc builds up names through
        /// UpdateErrorType; neither one updates the other.
        /// </summary>
        public PDErrorType ErrorType = PDErrorType.NO_ERROR;
        /// <summary>
        /// ErrorDesc is private: it only grows through UpdateError and is read through GetError.
        /// </summary>
        private string ErrorDesc = "";
        public string ErrorTypeDesc = "";
        public int iDataObjCnt = 0;
        private UInt32 m_Header = 0x0000;
        public UInt32 Header { get => m_Header; set => m_Header = value; }
        private UInt32 m_ExtHeader = 0x0000;
        public UInt32 ExtHeader { get => m_ExtHeader; set => m_ExtHeader = value; }
        private List<UInt32> m_PayloadList = null;
        public List<UInt32> PayloadList { get => m_PayloadList; set => m_PayloadList = value; }
        public UInt32 m_CRCPkt = 0x0000;
        public UInt32 m_CRCResidue = 0x0000;
        public UInt32 m_CRCComp = 0x0000;
        public List<UsbPdBit> BitList = null;
        public List<PDOData> PdoList = null;
        public RpValue rpVal = RpValue.NONE;
        public RpValue FPGAStopRp = RpValue.NONE;
        public RpValue CurrentRp = RpValue.NONE;

        public double dStartRpVolt = 0.0;
        public double dStopRpVolt = 0.0;
        public List<byte> PdoByteList = null;
        /// <summary>
        /// For LOAD_CURRENT group command packets, GetPakcetDescription prints this value followed
        /// by "A".
        /// </summary>
        public double EloadConfiguredLoad = 0.0;
        /// <summary>
        /// ADC reading carried by an assertion message (e.g. the VBUS voltage of a VBUS_Voltage message).
        /// </summary>
        public double ADCData = 0.0;
        /// <summary>
        /// When set, the packet description given for this message instead of the one built from its fields.
        /// </summary>
        public string OverideDescription = "";
        /// <summary>
        /// Entries here are looked up by error type with PDMessageErrorDetails.GetPDMsgError, which
        /// returns the first entry of that type.
        /// </summary>
        public List<PDMessageErrorDetails> msgErrorLst = null;
        /// <summary>
        /// MsgInd is the leading number in the LOAD_CURRENT description, for example "3 - 1.5A".
        /// </summary>
        public int MsgInd = 0;

        public UInt32 uiNoOfPaddedZeros_FPGA = 0;
        public MsgTypeSec fsmState_Present = MsgTypeSec.NONE;
        public MsgTypeSec fsmState_Previous = MsgTypeSec.NONE;

        public int PlotIndex = 0;
        public int iGrpCmdInd = 0;
        public object AUXPldInfo = null;
        #region data_fields_DP
        public DPEnum.Enums.AuxCommandType AuxCmd = DPEnum.Enums.AuxCommandType.None;
        public DPEnum.Enums.TransactionType AuxTransTy = DPEnum.Enums.TransactionType.None;
        public DPEnum.Enums.AUXMessageType AuxMsgTy = DPEnum.Enums.AUXMessageType.None;
        #endregion data_fields_DP
        public List<short> AdditionalBits = null;
        public SpecificationRevision_PD SpecRevAlgn = SpecificationRevision_PD.Reserved;

        #region data_fields_PD_summaryReportPy
        public BIST_TYPE BistType;
        public string DPAuxPacketDirection;
        /// <summary>
        /// Being NonSerialized, TimeStampData is left out when a message is serialized, so a
        /// deserialized copy does not carry the timestamp data.
        /// </summary>
        [NonSerialized]
        public TS_DataModel TimeStampData;
        #endregion data_fields_PD_summaryReportPy

        public List<UInt32> List5bSymb
        {
            get => m_List5bSymb;
            set => m_List5bSymb = value;
        }
        public List<UInt32> List4bData
        {
            get => m_List4bData;
            set => m_List4bData = value;
        }
        #endregion data_member
        #region local_fun
        /// <summary>
        /// Appends each non-empty text followed by a space, so "a" then "b" gives "a b ". Only the
        /// empty string is skipped: a null argument still appends a single space.
        /// </summary>
        public void UpdateError(string str)
        {
            if (str != "")
            {
                ErrorDesc += str + " ";
            }
        }
        /// <summary>
        /// NO_ERROR is ignored. Every other type appends its declared name and a newline, and
        /// repeats are not removed, so reporting the same error twice lists it twice.
        /// </summary>
        public void UpdateErrorType(PDErrorType err)
        {
            if (err != PDErrorType.NO_ERROR)
            {
                ErrorTypeDesc += err.DeclaredName() + "\n";
            }
        }
        /// <summary>
        /// Returns the accumulated text, including the trailing space left by UpdateError, or "" if
        /// nothing was recorded.
        /// </summary>
        public string GetError()
        {
            return ErrorDesc;
        }
        /// <summary>
        /// A non-empty OverideDescription wins outright. Otherwise only GroupCmdTimingPkt messages
        /// get a built text, and everything else returns MsgDesc. For example, LOAD_CURRENT with
        /// MsgInd 3 and EloadConfiguredLoad 1.5 gives "3 - 1.5A", while GRP_CMD_DPDN_ASSER joins
        /// the two QCField names with " - ".
        /// </summary>
        public string GetPakcetDescription()
        {
            string str = "";
            if (!string.IsNullOrEmpty(OverideDescription))
                return OverideDescription;
            if (msgType == MsgType.GroupCmdTimingPkt)
            {
                switch (msgTypeSec)
                {
                    case MsgTypeSec.LOAD_CURRENT:
                        {
                            str = MsgInd.ToString() + " - " + EloadConfiguredLoad.ToString() + "A";
                        }
                        break;
                    case MsgTypeSec.GRP_CMD_DPDN_ASSER:
                        {
                            str = QCField.D_plusor_minus.DeclaredName() + " - " + QCField.Channel_oper.DeclaredName();
                        }
                        break;
                    default:
                        str = MsgDesc;
                        break;
                }
            }
            else str = MsgDesc;

            return str;
        }
        #endregion local_fun

        /// <summary>
        /// Builds "Message type: {type}", adds " - {secondary}" unless msgTypeSec is NONE, and adds
        /// " - {VDM command} - {VDM command type}" only for VendorDefined. It always ends with " -
        /// {ActualGlobalIndex}".
        /// </summary>
        public override string ToString()
        {
            string rtnStr = "";
            string str = $@"Message type: {msgType.DeclaredName()}";
            if (msgTypeSec != MsgTypeSec.NONE)
            {
                str += $" - {msgTypeSec.DeclaredName()}";
            }
            rtnStr = str;
            if (msgType == MsgType.VendorDefined)
            {
                rtnStr = $@"{str} - {vdmCmd.DeclaredName()} - {vdmCmdType.DeclaredName()}";
            }
            return rtnStr += $" - {ActualGlobalIndex}";
        }
        /// <summary>
        /// Matching needs all eight type, SOP, VDM, QC and tester fields to be equal. BIST messages
        /// never match. Otherwise the gap from this message's stop time to the other's start time,
        /// multiplied by 1000, must stay under 220. The test is not symmetric, because it pairs
        /// this stop with the other start. Any exception yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool rtnBool = false;
            try
            {
                if (obj is PDMessage)
                {
                    PDMessage objVal = (PDMessage)obj;
                    if (objVal != null)
                    {
                        if ((msgType == objVal.msgType) &&
                            (msgTypeSec == objVal.msgTypeSec) &&
                            (sopType == objVal.sopType) &&
                            (vdmCmd == objVal.vdmCmd) &&
                            (vdmCmd_QC == objVal.vdmCmd_QC) &&
                            (vdmCmdType_QC == objVal.vdmCmdType_QC) &&
                            (IsTesterMsg == objVal.IsTesterMsg) &&
                            (vdmCmdType == objVal.vdmCmdType) )
                        {
                            if (msgType == MsgType.BIST)
                            {
                                rtnBool = false;
                            }
                            else
                            {
                                rtnBool = true;
                                // Worked example: this.dStopTime 1.000 and other.dStartTime 1.150
                                // give 150, so the result is true; a start of 1.300 gives 300, so
                                // the result is false. If the other starts before this one stops,
                                // the gap is negative and the result is true.
                                double dInt = objVal.dStartTime - dStopTime;
                                dInt *= 1000;
                                if (dInt >= 220)
                                    rtnBool = false;
                                else
                                    rtnBool = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { }
            return rtnBool;
        }

        /// <summary>
        /// Returns only the primary type's declared name, without the secondary type or index that
        /// ToString adds.
        /// </summary>
        public string GetMessageName()
        {
            return msgType.DeclaredName();
        }
    }
    /// <summary>
    /// One error recorded against a message: its type, the bit-list start index where it was found,
    /// and a description that builds up over several calls.
    /// </summary>
    [Serializable]
    public class PDMessageErrorDetails
    {
        private PDErrorType m_pdErrorType;
        private double m_dBitLstStIndex;
        private string m_strErrorDescription;
        #region getter
        public PDErrorType PDErrType { get => m_pdErrorType; }
        public double BitLstStIndex { get => m_dBitLstStIndex; }
        public string ErrorDescription { get => m_strErrorDescription; }
        #endregion getter
        #region class
        public PDMessageErrorDetails()
        {
        }
        #endregion class

        #region member_fun
        /// <summary>
        /// The first call stores the text as is, and later calls add " ," before the new text, so
        /// "a" then "b" gives "a ,b".
        /// </summary>
        public void UpdatePDMsgError(string strErrorDesc)
        {
            try
            {
                if (!string.IsNullOrEmpty(m_strErrorDescription))
                    m_strErrorDescription += " ," + strErrorDesc;
                else
                    m_strErrorDescription += strErrorDesc;
            }
            catch (Exception ex) { }
        }
        public void UpdateErrortype(PDErrorType pdErrType)
        {
            try
            {
                m_pdErrorType = pdErrType;
            }
            catch (Exception ex) { }
        }
        public void UpdateBitLstStIndex(double dStIndex)
        {
            try
            {
                m_dBitLstStIndex = dStIndex;
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Returns the first entry in the given list whose type matches, or null if none match. A
        /// null list throws inside the loop; the catch swallows it and null comes back. The
        /// instance this is called on is never read.
        /// </summary>
        public PDMessageErrorDetails GetPDMsgError(List<PDMessageErrorDetails> msgErrorDetailsLst, PDErrorType pdErrorTy)
        {
            PDMessageErrorDetails pdMsgErr = null;
            try
            {
                foreach (PDMessageErrorDetails item in msgErrorDetailsLst)
                {
                    if (item.m_pdErrorType == pdErrorTy)
                    {
                        pdMsgErr = item;
                        return pdMsgErr;
                    }
                }
            }
            catch (Exception ex) { }
            return pdMsgErr;
        }
        #endregion member_fun

    }
    [Serializable]
    public class PdMsgField
    {
        public String m_fieldname = String.Empty;
        public UInt32 m_fieldvalue = 0;
        public String m_error = String.Empty;
        public double dstart = 0;
        public double dstop = 0;
    }
    /// <summary>
    /// Legacy QC data-line fields; GetPakcetDescription joins the declared names of D_plusor_minus
    /// and Channel_oper for DP/DN assertion descriptions.
    /// </summary>
    [Serializable]
    public class QC_Legacy_Field
    {
        public QC_Legacy_Field()
        {
            m_testID = 0;
            m_instructionNo = 0;
            D_plusor_minus = Datachannelmsg.Unknown;
            Channel_oper = ChanelOpermsg.Unknown;
        }
        #region data_member
        public UInt32 m_testID = 0;
        public UInt32 m_instructionNo = 0;
        public Datachannelmsg D_plusor_minus = Datachannelmsg.Unknown;
        public ChanelOpermsg Channel_oper = ChanelOpermsg.Unknown;
        #endregion data_member
    }
}
