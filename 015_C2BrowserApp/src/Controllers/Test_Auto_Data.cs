/*
 * Holds a test name, a MOI_Name string and independent boolean flags, with no code linking the
 * flags, so any combination is allowed.
 */
using System.Linq.Expressions;
using System.Runtime;
using C2BrowserApp.Helpers;
using IxneRio;
using SelvaDex;
using SelvaDex;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Brivatra.Report.SignLib;

namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// As a struct it copies on assignment; a default instance has null strings and every flag
    /// false.
    /// </summary>
    public struct Test_Auto_Data
    {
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
