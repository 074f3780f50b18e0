/* Stand-in for the Welvidor units library (Welvidor.IRTParams): the quantity behind Length and AirFlow.
 * A value is kept in the unit it was set in and read in any unit of its kind, converted through
 * each unit's factor to the kind's base unit. Serializable by BinaryFormatter and by the data-contract
 * serializers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Welvidor.IRTParams
{
    [Serializable]
    [DataContract]
    public abstract class Quantity<TUnits> where TUnits : struct
    {
        [DataMember(Name = "Value")]
        private decimal mValue;
        [DataMember(Name = "Unit")]
        private TUnits mUnit;

        protected Quantity()
        {
        }

        protected Quantity(decimal value, TUnits unit)
        {
            SetValue(value, unit);
        }

        public decimal GetValue(TUnits unit)
        {
            if (EqualityComparer<TUnits>.Default.Equals(unit, mUnit))
            {
                return mValue;
            }
            return mValue * ToBaseFactor(mUnit) / ToBaseFactor(unit);
        }

        public void SetValue(decimal value, TUnits unit)
        {
            ToBaseFactor(unit);
            mValue = value;
            mUnit = unit;
        }

        /// <summary>How many base units one of the given unit is.</summary>
        protected abstract decimal ToBaseFactor(TUnits unit);
    }
}
