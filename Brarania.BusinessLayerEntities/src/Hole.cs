/*
 * Serializable hole record holding a position and either a diameter or a length and width, all as
 * plain doubles.
 */
using System.Runtime.Serialization;

namespace Brarania.BusinessLayerEntities
{
    [System.Serializable]
    [DataContract]
    public class Hole
    {
        [DataMember]
        public double PosX { get; set; }
        [DataMember]
        public double PosY { get; set; }
        [DataMember]
        public double Diameter { get; set; }
        [DataMember]
        public double Length { get; set; }
        [DataMember]
        public double Width { get; set; }

        public Hole()
        {
        }

        public bool IsValid()
        {
           // A hole needs a round or a full rectangular size, so Diameter 0 with Length 100 and
           // Width 0 fails and Diameter 0.02 passes.
           if (Diameter > 0.01 || (Length > 0.01 && Width > 0.01)) return true;
           else return false;
        }
    }
}
