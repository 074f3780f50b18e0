/* Stand-in for the Welvidor units library (Welvidor.IRTParams): an air flow. */
using System;
using System.Runtime.Serialization;

namespace Welvidor.IRTParams
{
    public enum AirFlowUnits
    {
        l_s = 0,
        l_per_s_ = l_s,
        LiterPerSecond = l_s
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
    }
}
