/* Stand-in for the Welvidor units library (Welvidor.IRTParams): the quantity behind Length and AirFlow.
 * The files name one unit of each kind (under several names), so a value reads back as it was set.
 * Serializable by BinaryFormatter and by the data-contract serializers.
 */
using System;
using System.Runtime.Serialization;

namespace Welvidor.IRTParams
{
    [Serializable]
    [DataContract]
    public abstract class Quantity<TUnits> where TUnits : struct
    {
        [DataMember(Name = "Value")]
        private decimal mValue;

        protected Quantity()
        {
        }

        protected Quantity(decimal value, TUnits unit)
        {
            SetValue(value, unit);
        }

        public decimal GetValue(TUnits unit)
        {
            return mValue;
        }

        public void SetValue(decimal value, TUnits unit)
        {
            mValue = value;
        }
    }
}
