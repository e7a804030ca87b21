/*
 * Collects PD_Error_Element entries for one check, tagged either with a CommonValTypeEn value or
 * with a flag given to the second constructor. Callers add elements one at a time or as a list.
 * The list overload passes each item through the single-element overload, so both paths drop
 * nulls. Exceptions are written to the framework debug log instead of being thrown.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;

namespace TestCaseHelper
{
    [Serializable]
    public class Common_Check_PD_Element_List//List of well defined errors. Please expand or modify this list as needed
    //It contains PD_Error_Element objects
    {

        #region Private_Variables

        private CommonValTypeEn
        _CheckType;

        private List<PD_Error_Element>
        _ccElementLst;

        bool
        amsGen;



        #endregion Private_Variables

        #region Public_Properties

        public List<PD_Error_Element> CCElementLst
        {
            get { return _ccElementLst; }
        }

        public CommonValTypeEn
        CheckType
        {
            get { return _CheckType; }
            set { _CheckType = value; }
        }

        public bool
        AmsGen
        {
            get { return amsGen; }
            set { amsGen = value; }
        }
        public int TotalMsgsValidated { get; set; }


        #endregion Public_Properties

        #region Constructors
        public Common_Check_PD_Element_List(CommonValTypeEn en)
        {
            _CheckType = en;
            _ccElementLst = new List<PD_Error_Element>();
            TotalMsgsValidated = 0;
        }

        /// <summary>
        /// This constructor leaves CheckType at the enum's default value, and TotalMsgsValidated
        /// stays 0 from the property default.
        /// </summary>
        public Common_Check_PD_Element_List(bool amsGenErr)
        {
            amsGen = amsGenErr;
            _ccElementLst = new List<PD_Error_Element>();
        }


        #endregion Constructors

        #region Public_Functions

        public void AddCommChkElement(PD_Error_Element ele)
        {
            try
            {
                // Null elements are skipped without a message; duplicates are not checked, so the
                // same element can be added twice.
                if (ele != null)
                    _ccElementLst.Add(ele);
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddCommChkElement--> " + E.ToString());
            }
        }

        public void AddCommChkElement(List<PD_Error_Element> errLst)
        {
            try
            {
                if (errLst != null)
                {
                    // Each item goes through the single-element overload so it gets the same null
                    // check; a null list adds nothing.
                    for (int i = 0; i < errLst.Count; i++)
                    {
                        AddCommChkElement(errLst[i]);
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddCommChkElement--> " + E.ToString());
            }
        }

        #endregion Public_Functions
    }
}
