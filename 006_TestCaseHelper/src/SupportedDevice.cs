/*
 * Flags describing which device roles a test applies to, plus the TestGroup it belongs to. Every
 * constructor runs Init, which sets the six core role flags and resets TestGroup to NONE. Init
 * leaves the alternate-mode and Type-C flags untouched.
 */
using System;
using SelvaDex;

namespace TestCaseHelper
{
    [Serializable]
    public class SupportedDevice
    {
        public bool IsCable;
        public bool IsProv;
        public bool IsCons;
        public bool IsPC;
        public bool IsCP;
        public bool IsDRP;

        public bool IsAltModeUFP;
        public bool IsAltModeDFP;

        public bool IsType_C_SRC;
        public bool IsType_C_SNK;
        public bool IsType_C_DRP;
        public TestGroup
        TestGroup;

        public void Init(bool isCab, bool isProv, bool isCons, bool isPC, bool isCP, bool isDRP)
        {
            IsCable = isCab;
            IsProv = isProv;
            IsCons = isCons;
            IsPC = isPC;
            IsCP = isCP;
            IsDRP = isDRP;
            TestGroup = TestGroup.NONE;

        }

        public SupportedDevice()
        {
            Init(false, false, false, false, false, false);
        }
        public SupportedDevice(bool isCab, bool isProv, bool isCons, bool isPC, bool isCP, bool isDRP)
        {
            Init(isCab, isProv, isCons, isPC, isCP, isDRP);
        }
        /// <summary>
        /// Mind the order: the first argument sets the DFP flag and the second sets the UFP flag.
        /// </summary>
        public SupportedDevice(bool isDpDfp, bool isDpUfp)
        {
            Init(false, false, false, false, false, false);
            IsAltModeUFP = isDpUfp;
            IsAltModeDFP = isDpDfp;
        }
        public SupportedDevice(bool isType_C_Src, bool isType_C_SNK, bool istype_C_DRP)
        {
            // These can be set before Init because Init never writes the Type-C flags.
            this.IsType_C_SRC = isType_C_Src;
            this.IsType_C_SNK = isType_C_SNK;
            this.IsType_C_DRP = istype_C_DRP;
            Init(false, false, false, false, false, false);
        }
    }
}
