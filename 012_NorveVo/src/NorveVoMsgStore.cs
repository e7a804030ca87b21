/*
 * Data models for message configuration, in two parallel sets. In one set each field has a uint
 * value, a PDOEnumNew enum, and int bit offset, length and divisor. In the set whose names end in
 * New, the value and enum are strings and those three numbers are nullable. In both sets a message
 * holds a field list and a payload list of complex models that can nest further, and an info model
 * pairs a list of messages with a ConfigActionEnum action. Constructors create every list empty.
 */
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AppFrameWork;

namespace NorveVo
{
    #region Old Code
    public class PDMessageFieldModel
    {
        public uint Value; //value for the field.
        public PDOEnumNew Enum; //enum for the field.
        public MeasurementUnit Units; //MeasurementUnit.
        public int BitOffset; //bit offset in the field
        public int BitLength; //bit length for the fields
        public int unitDivisor; // unit divisor for the field.

        public PDMessageFieldModel()
        {
            // A new field starts as Unused with Unknown units, and its int fields default to 0.
            Enum = PDOEnumNew.Unused;
            Units = MeasurementUnit.Unknown;
        }
        public override string ToString()
        {
            return String.Format("{0}", Enum.DeclaredName());
        }
    }

    public class PDMsgConfigComplexModel
    {
        public List<PDMessageFieldModel> pdMsgFieldList;
        public List<PDMsgConfigComplexModel> pdMsgPayloadList;

        public PDMsgConfigComplexModel()
        {
            pdMsgFieldList = new List<PDMessageFieldModel>();
            pdMsgPayloadList = new List<PDMsgConfigComplexModel>();
        }

        /// <summary>
        /// Linear search that returns the first field whose Enum matches, or null when none does;
        /// duplicates after the first are never returned.
        /// </summary>
        public PDMessageFieldModel GetConfigElement(PDOEnumNew enumVal)
        {
            PDMessageFieldModel retval = null;
            for (int iCnt = 0; iCnt < pdMsgFieldList.Count; iCnt++)
            {
                if (pdMsgFieldList[iCnt].Enum == enumVal)
                {
                    retval = pdMsgFieldList[iCnt];
                    break;
                }
            }

            return retval;
        }
    }

    public class PDConfigMsgModel
    {
        public List<PDMessageFieldModel> pdMsgFieldList;
        public List<PDMsgConfigComplexModel> pdMsgPayloadList;
        public int portIndex; //port count index.
        public string selectedMessageType; // message name
        public int selectedMessageHeader; // message type
        public bool isSelected; //for edit protocol configuration selected message flag

        public PDConfigMsgModel()
        {
            // A new message is unselected with header 0 and empty lists; portIndex defaults to 0
            // and selectedMessageType to null.
            isSelected = false;
            selectedMessageHeader = 0;
            pdMsgFieldList = new List<PDMessageFieldModel>();
            pdMsgPayloadList = new List<PDMsgConfigComplexModel>();
        }
    }
    public class PDConfigInfoModel
    {
        public ConfigActionEnum action { get; set; }
        public List<PDConfigMsgModel> data { get; set; }

        public PDConfigInfoModel()
        {            
            // Starts as NONE with no messages.
            action = ConfigActionEnum.NONE;
            data = new List<PDConfigMsgModel>();
        }
    }
    #endregion

    #region New Code
    public class PDMessageFieldModelNew
    {
        public string Value; //value for the field.
        public string Enum; //enum for the field.
        public MeasurementUnit Units; //MeasurementUnit.
        /// <summary>
        /// Null means the offset, length or divisor was not given, where the int fields in
        /// PDMessageFieldModel read 0.
        /// </summary>
        public int? BitOffset; //bit offset in the field
        public int? BitLength; //bit length for the fields
        public int? UnitDivisor; // unit divisor for the field.

        public PDMessageFieldModelNew()
        {
            Units = MeasurementUnit.Unknown;
        }
        public override string ToString()
        {
            // A null Enum prints as an empty string.
            return String.Format("{0}", Enum ?? "");
        }
    }

    public class PDMsgConfigComplexModelNew
    {
        public List<PDMessageFieldModelNew> pdMsgFieldList;
        public List<PDMsgConfigComplexModelNew> pdMsgPayloadList;

        public PDMsgConfigComplexModelNew()
        {
            pdMsgFieldList = new List<PDMessageFieldModelNew>();
            pdMsgPayloadList = new List<PDMsgConfigComplexModelNew>();
        }

        /// <summary>
        /// Matching uses string equality, which is ordinal and case-sensitive, so "ABC" does not
        /// match "abc". A null enumVal matches the first field whose Enum is null.
        /// </summary>
        public PDMessageFieldModelNew GetConfigElement(string enumVal)
        {
            PDMessageFieldModelNew retval = null;
            for (int iCnt = 0; iCnt < pdMsgFieldList.Count; iCnt++)
            {
                if (pdMsgFieldList[iCnt].Enum == enumVal)
                {
                    retval = pdMsgFieldList[iCnt];
                    break;
                }
            }

            return retval;
        }
    }

    public class PDConfigMsgModelNew
    {
        public List<PDMessageFieldModelNew> pdMsgFieldList;
        public List<PDMsgConfigComplexModelNew> pdMsgPayloadList;
        public int portIndex; //port count index.
        public string selectedMessageType; // message name
        public int selectedMessageHeader; // message type
        public bool isSelected; //for edit protocol configuration selected message flag
        public bool isExtendedMessageHeader; //added for extended message header
        public SOP_TYPE sop_Type; //added for extended message header
        public PDConfigMsgModelNew()
        {
            // New messages default to SOP and a non-extended header, so callers set both for
            // extended messages.
            sop_Type = SOP_TYPE.SOP;
            isExtendedMessageHeader = false;
            isSelected = false;
            selectedMessageHeader = 0;
            pdMsgFieldList = new List<PDMessageFieldModelNew>();
            pdMsgPayloadList = new List<PDMsgConfigComplexModelNew>();
        }
    }
    public class PDConfigInfoModelNew
    {
        public ConfigActionEnum action { get; set; }
        public List<PDConfigMsgModelNew> data { get; set; }

        public PDConfigInfoModelNew()
        {
            action = ConfigActionEnum.NONE;
            data = new List<PDConfigMsgModelNew>();
        }
    }
    #endregion
}
