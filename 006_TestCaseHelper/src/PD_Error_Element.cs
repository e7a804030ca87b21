/*
 * Describes one reported error: an error ID from either of two enums, a main text, extra detail
 * lines and the message indices where the error occurred. Indices are deduplicated and echoed into
 * a comma-separated text as they are added. The main text is filled from the enum description the
 * first time an ID is set. ClearDescMsgId empties the indices and details but keeps the IDs and
 * the main text, so one element can be reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;

namespace TestCaseHelper
{
    [Serializable]
    public class PD_Error_Element
    {
        #region Localvariables

        private List<int>
        _msgInd = null;
        private string
        _description = "";
        private string
        _IndexDesc = "";
        private string
        _MainDesc = "";
        private CommonCheck_PD_Error errorId_Com_Check = CommonCheck_PD_Error.Invalid;
        private CommonProcedure_PD_Error errorId_Com_Procedure = CommonProcedure_PD_Error.NA;

        #endregion Localvariables
        #region Properties
        public List<int>
        MsgInd
        {
            get { return _msgInd; }
        }
        public string
        AdditionalDesc
        {
            get { return _description; }
        }
        public string
        IndexDescription
        {
            get { return _IndexDesc; }
        }
        public string
        MainDesc
        {
            get { return _MainDesc; }
        }

        public string
        ErrorTitle
        {
            // The check ID wins over the procedure ID when both are set; the check ID uses
            // DeclaredName, while the procedure ID uses plain ToString.
            get
            {
                string str = "";
                if (errorId_Com_Check != CommonCheck_PD_Error.Invalid)
                {
                    str = errorId_Com_Check.DeclaredName();
                }
                else if (errorId_Com_Procedure != CommonProcedure_PD_Error.NA)
                {
                    str = errorId_Com_Procedure.ToString();
                }
                else
                {
                    str = "Error title is not updated";
                }
                return str;
            }
        }
        #endregion Properties




        #region Constructor
        public PD_Error_Element(string mainDesc = "")
        {
            _msgInd = new List<int>();
            _IndexDesc = "";
            errorId_Com_Check = CommonCheck_PD_Error.Invalid;
            errorId_Com_Procedure = CommonProcedure_PD_Error.NA;
            _MainDesc = mainDesc;
        }
        #endregion Constructor
        #region PublicFunction
        public void AddMessageInd(int i)
        {
            // A duplicate index is ignored and leaves the index text unchanged.
            if (!_msgInd.Contains(i))
            {
                _msgInd.Add(i);
                UpdateIndexDesc();
            }
        }
        public void AddErrorDescription(String str)
        {
            //don't add empty lines or separator lines
            if (str != "")
            {
                // Detail lines stop being added once 50 indices are recorded. The check is a
                // substring match, so a line already contained in a longer one is also skipped.
                // Each accepted line is prefixed with a newline, so the detail text starts with
                // one.
                if (_msgInd.Count < 50) //limit the maximum to 50 error lines for performance
                {
                    bool contains = this.AdditionalDesc.Contains(str);
                    if (!contains)
                    {
                        str = "\n" + str;
                        _description += str;
                    }
                }
            }
        }

        private void UpdateIndexDesc()
        {
            // Relies on the new index being last in the list: adding 3 then 7 gives "3, 7, ". The
            // hundredth index is replaced by " and some more occurances", and later ones add
            // nothing.
            if (_msgInd.Count < 100) _IndexDesc = _IndexDesc + _msgInd[_msgInd.Count - 1].ToString() + ", ";
            else
            {
                if (_msgInd.Count == 100) _IndexDesc += " and some more occurances";
            }
        }
        public string GetIndexDesc()
        {
            return _IndexDesc;
        }




        public void UpdateDescriptionID(CommonCheck_PD_Error errname)
        {
            this.errorId_Com_Check = errname;
            UpdateMainDesc();
        }
        public void UpdateDescriptionID(CommonProcedure_PD_Error errname)
        {
            this.errorId_Com_Procedure = errname;
            UpdateMainDesc();

        }


        public void ClearDescMsgId()
        {
            _msgInd = new List<int>();

            _description = "";
            _IndexDesc = "";

        }

        private void UpdateMainDesc() //Function to convert the ErrorID to string to use in the log reports.
        {
            // Only fills an empty main text, so a description passed to the constructor or set by
            // an earlier ID is kept. Without a check ID, the procedure ID's description is used,
            // even when that ID is NA.
            if (string.IsNullOrEmpty(_MainDesc))
            {
                if (errorId_Com_Check != CommonCheck_PD_Error.Invalid)
                    _MainDesc = EnumHelper.GetEnumDescription(errorId_Com_Check);

                else
                    _MainDesc = EnumHelper.GetEnumDescription(errorId_Com_Procedure);
            }
        }
        public override string ToString()
        {
            return "Title: " + this.ErrorTitle + ". Index: " + this.GetIndexDesc() + " .Error " + this.AdditionalDesc;
        }




        #endregion PublicFunction
    }
}
