/*
 * Declares two attributes that can mark any code element. One carries a public flag, and the other
 * carries a setting's name, description, unit and type. Both set version to 1.0.
 */
using System;
using System.Linq;

namespace AppFramworkComponents
{
    [AttributeUsage(AttributeTargets.All)]
    public class RunScriptAttribute : System.Attribute
    {
        public bool IsPublic;
        public double version;
        public RunScriptAttribute(bool isPublic)
        {
            this.IsPublic = isPublic;
            this.version = 1.0;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class RxCalParamAttribute : System.Attribute
    {
        public string SettingName;
        public string SettingUnit;
        public string SettingDescription;
        public string SettingType;
        public double version;
        /// <summary>
        /// The parameters come in name, description, unit, type order, unlike the field order. All
        /// four are strings, so swapped arguments still compile.
        /// </summary>
        public RxCalParamAttribute(string strSettingName, string strDescription, string strUnit, string strSettingType)
        {
            SettingUnit = strUnit;            
            SettingName = strSettingName;
            SettingDescription = strDescription;
            SettingType = strSettingType;
            this.version = 1.0;
        }
    }
}
