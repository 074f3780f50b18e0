/* Stand-in for the Welvidor units library (Welvidor.IRTParams): a pressure. The products only create
 * one (a device's pressure drop) and read no value from it, so it holds none.
 */
using System;
using System.Runtime.Serialization;

namespace Welvidor.IRTParams
{
    [Serializable]
    [DataContract]
    public class Pressure
    {
    }
}
