/*
 * Defines a plain value type that pairs two name strings with a set of independent boolean flags,
 * with no methods, no validation and no rule linking the flags.
 */
using Newtonsoft.Json;
using System.IO.Compression;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using C2BrowserApp.LogParsers;
using SelvaDex;
using AppFrmWrk;

using C2BrowserApp.Handler;

namespace C2BrowserApp.Controllers
{
    public struct Test_Auto_Data
    {
        /// <summary>
        /// Default construction leaves both strings null and every flag false, and assignment
        /// copies all fields.
        /// </summary>
        public string Test_Name;
        public string MOI_Name;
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
    }
}
