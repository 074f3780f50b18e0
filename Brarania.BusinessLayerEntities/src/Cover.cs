/*
 * Serializable pair of flags for one side, saying whether the side and its jacket are present;
 * both start false.
 */
using System.Runtime.Serialization;

namespace Brarania.BusinessLayerEntities
{
    [System.Serializable]
    [DataContract]
    public class Cover
    {
        [DataMember]
        public bool hasSide { get; set; }
        [DataMember]
        public bool hasJackect { get; set; }

        public Cover()
        {
            hasSide = false;
            hasJackect = false;
        }
    }
}
