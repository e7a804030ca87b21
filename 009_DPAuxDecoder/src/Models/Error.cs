/*
 * Pairs a fixed error type with a description that grows as UdpateErrorDesc appends pieces.
 */
using SelvaDex.DPEnum;

namespace DPAuxDecoder.Models
{
    public class Error
    {
        public Enums.ErrorType ErrorTy { get; }
        public string Description { get { return ErrorDesc; } }
        
        string ErrorDesc = "";

        public Error(Enums.ErrorType errType)
        {
            ErrorTy = errType;
        }        

        public void UdpateErrorDesc(string errorDesc)
        {
            // Appends with no separator, so callers must add their own spacing.
            ErrorDesc += errorDesc;
        }
    }
}
