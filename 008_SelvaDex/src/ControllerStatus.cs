/*
 * Holds seven connection and role flags for a controller, all false on construction; the
 * constructor repeats the values the field initializers already give.
 */
namespace SelvaDex
{
    public class ControllerStatus
    {
        public ControllerStatus()
        {
            IsSource = false;
            IsDFP = false;
            IsAttach = false;
            IsDetach = false;
            IsTesterConnected = false;
            IsAPDOEnabled = false;
            IsFlip = false;
        }
        public bool IsSource = false;
        public bool IsDFP = false;
        public bool IsAttach = false;
        public bool IsDetach = false;
        public bool IsTesterConnected = false;
        public bool IsFlip = false;
        public bool IsAPDOEnabled = false;
    }
}
