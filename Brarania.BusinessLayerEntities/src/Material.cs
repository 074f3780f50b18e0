/*
 * Pairs a numeric ID, serialized as a data member, with a string that the data contract leaves
 * out.
 */
using Welvidor.IRTParams;
using System;
using System.Runtime.Serialization;

namespace Brarania.BusinessLayerEntities
{
    [DataContract]
    public class Material
    {
        [DataMember]
        public uint ID { get; set; }

        public String MaterialUIstring { get; set; }

    }
}
