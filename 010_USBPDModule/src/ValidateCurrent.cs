/*
 * Holds a previous and present current reading with a rise-time flag.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;
using CalibLibrary;
using System.Security.Cryptography;

namespace USB_PDModule
{
    #region Helpers


    public class ValidateCurrent
    {
        public double PrevCrnt = 0;
        public double Current = 0;
        public bool IsRiseTime = false;
        /// <summary>
        /// Copies the three arguments into the public fields without checks.
        /// </summary>
        public ValidateCurrent(double pCrnt, double Crnt, bool IsrTime)
        {
            PrevCrnt = pCrnt;
            Current = Crnt;
            IsRiseTime = IsrTime;
        }
    }

    #endregion
}
