/*
 * Plain data models. A simple entry holds a value, an enum and a unit. The complex and info models
 * each hold a list of simple entries and a list of complex models, which can nest into a tree.
 */
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NorveVo
{
    #region Old Code
    public class DpCdfSimpleModel
    {
        public uint Value;
        public DpCdfEnum Enum;
        public MeasurementUnit Units;
        public DpCdfSimpleModel()
        {
            // A new entry starts as INVALID with Unknown units until it is filled in.
            Enum = DpCdfEnum.INVALID;
            Units = MeasurementUnit.Unknown;
        }
        public override string ToString()
        {
            // ToString shows only the enum name, not the value or the unit.
            return String.Format("{0}", Enum);
        }
    }
    public class DpCdfComplexModel
    {
        public List<DpCdfSimpleModel> dpCdfSimpleList;
        public List<DpCdfComplexModel> dpCdfComplexList;
        public DpCdfComplexModel()
        {
            dpCdfSimpleList = new List<DpCdfSimpleModel>();
            dpCdfComplexList = new List<DpCdfComplexModel>();
        }
    }
    public class DpCdfInfoModel
    {
        public List<DpCdfSimpleModel> dpCdfSimpleList;
        public List<DpCdfComplexModel> dpCdfComplexList;
        public DpCdfInfoModel()
        {
            dpCdfSimpleList = new List<DpCdfSimpleModel>();
            dpCdfComplexList = new List<DpCdfComplexModel>();
        }
    }
    #endregion
}
