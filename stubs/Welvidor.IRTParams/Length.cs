/* Stand-in for the Welvidor units library (Welvidor.IRTParams): a length. */
using System;
using System.Runtime.Serialization;

namespace Welvidor.IRTParams
{
    public enum LengthUnits
    {
        mm = 0,
        Millimeter = mm
    }

    [Serializable]
    [DataContract]
    public class Length : Quantity<LengthUnits>
    {
        public Length()
        {
        }

        public Length(decimal value, LengthUnits unit, Text text) : base(value, unit)
        {
        }
    }
}
