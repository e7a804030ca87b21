/*
 * Holds one AMS validation failure: the PD message index it refers to, its error type, a text
 * description, and the signal-capture start and stop times.
 */
namespace NorveVo.AMS_validation
{
    public class AMSError
    {
        #region PRIVATE MEMBERs
        int _pdMsgInd;
        public AMSErrorType m_AMSErrType;
        string _errrorDesc;
        double _signalCaptureStTime, _signalCaptureSpTime;
        #endregion

        #region PUBLIC PROPERTY
        public int PDMsgIndex
        {
            get
            {
                return _pdMsgInd;
            }
            // Any negative input is stored as -1; for example, -5 becomes -1.
            set
            {
                
                if (value >= 0)
                    _pdMsgInd = value;
                else
                    _pdMsgInd = -1;
            }
        }
        public int SignalCapStTime
        {
            get
            {
                return (int)_signalCaptureStTime;
            }
            // Negative values are ignored and the previous time is kept. The stored double only
            // ever receives int values, so the getter's cast loses nothing.
            set
            {
              
                if (value >= 0)
                    _signalCaptureStTime = value;
            }
        }
        public int SignalCapSpTime
        {
            get
            {
                return (int)_signalCaptureSpTime;
            }
            set
            {
               
                if (value >= 0)
                    _signalCaptureSpTime = value;
            }
        }
        public string ErrorDescription{ get { return _errrorDesc; } set { _errrorDesc = value; } }
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Assigns through the property setters, so a negative iPDMsgInd is stored as -1.
        /// </summary>
        public AMSError(int iPDMsgInd, AMSErrorType errType)
        {
            PDMsgIndex = iPDMsgInd;
            m_AMSErrType = errType;
            ErrorDescription = "";
            SignalCapStTime = 0;
            SignalCapSpTime = 0;
        }

        #endregion
    }

}
