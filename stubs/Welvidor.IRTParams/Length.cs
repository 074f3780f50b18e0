/* Stand-in for the Welvidor units library (Welvidor.IRTParams): a length, base unit the metre. */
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
        [DataMember(Name = "Text", EmitDefaultValue = false)]
        private Text mText;

        public Length()
        {
        }

        public Length(decimal value, LengthUnits unit, Text text) : base(value, unit)
        {
            mText = text;
        }

        protected override decimal ToBaseFactor(LengthUnits unit)
        {
            switch (unit)
            {
                case LengthUnits.mm:
                    return 0.001m;
                default:
                    throw new ArgumentOutOfRangeException("unit", unit, "Unknown length unit");
            }
        }
    }
}
