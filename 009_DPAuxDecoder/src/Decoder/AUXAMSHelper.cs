/*
 * Declares an empty helper class whose only member is a parameterless constructor.
 */
using System.Text;

namespace DPAuxDecoder.Decoder
{
    class AUXAMSHelper
    {
        #region Constructor
        public AUXAMSHelper()
        {

        }
        #endregion
    }
}
