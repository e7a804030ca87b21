using System;
using static System.Reflection.MethodBase;
using AppFrameWork;
using Newtonsoft.Json;

namespace SelvaDex
{
    /// <summary>
    /// Constants
    /// </summary>
    public class VIFDescConstants
    {
        /// <summary>
        /// Contants String. Used for naming objects VIFElementClass
        /// </summary>
        public static string strVIFElementClass = typeof(VIFElementClass).ToString();
        /// <summary>
        /// Constant string. Used for naming objects VIFELementtype
        /// </summary>
        public static string strVIFElementType = typeof(VIFElementType).ToString();
    }
}
