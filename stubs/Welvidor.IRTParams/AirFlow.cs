/* Stand-in for the Welvidor units library (Welvidor.IRTParams): an air flow, base unit m3/s. */
using System;
using System.Runtime.Serialization;

namespace Welvidor.IRTParams
{
    public enum AirFlowUnits
    {
        l_s = 0,
        l_per_s_ = l_s,
        LiterPerSecond = l_s,
        m3_s = 1
    }

    [Serializable]
    [DataContract]
    public class AirFlow : Quantity<AirFlowUnits>
    {
        public AirFlow()
        {
        }

        public AirFlow(decimal value, AirFlowUnits unit) : base(value, unit)
        {
        }

        protected override decimal ToBaseFactor(AirFlowUnits unit)
        {
            switch (unit)
            {
                case AirFlowUnits.l_s:
                    return 0.001m;
                case AirFlowUnits.m3_s:
                    return 1m;
                default:
                    throw new ArgumentOutOfRangeException("unit", unit, "Unknown air flow unit");
            }
        }
    }
}
