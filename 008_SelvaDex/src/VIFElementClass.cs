/*
 * Holds one VIF entry as a decoded double, a UInt32 spec value and a MeasurementUnit. The three
 * are read through getters and changed only through the three Update methods, which overwrite the
 * stored value in place. The two-argument constructor sets the unit to MeasurementUnit.NOT_SET.
 */
using System;

namespace SelvaDex
{
    public class VIFElementClass
    {

        public VIFElementClass(double DecodedVal, UInt32 SpecVal, MeasurementUnit unit)
        {
            _DecodedVal = DecodedVal;
            _SpecVal = SpecVal;
            _units = unit;
        }

        public VIFElementClass(double DecodedVal, UInt32 SpecVal)
        {
            _DecodedVal = DecodedVal;
            _SpecVal = SpecVal;
            _units = MeasurementUnit.NOT_SET;
        }

        /// <summary>
        /// Decoded Value Of VIF
        /// </summary>
        private double _DecodedVal;
        public double DecodedVal
        {
            get { return _DecodedVal; }
        }

        /// <summary>
        /// VIF Value defined in spce
        /// </summary>
        private UInt32 _SpecVal;
        public UInt32 SpecVal
        {
            get { return _SpecVal; }
        }

        /// <summary>
        /// Every holder of this instance sees the change, since the value lives in the shared
        /// object.
        /// </summary>
        public void UpdateDecodedVal(double din)
        {
            this._DecodedVal = din;
        }
        public void UpdateSpecValue(UInt32 uiInp)
        {
            this._SpecVal = uiInp;
        }

        private MeasurementUnit _units;
        public MeasurementUnit Units { get { return this._units; } }

        public void UpdateUnit(MeasurementUnit uni)
        {
            this._units = uni;
        }
    }
}
