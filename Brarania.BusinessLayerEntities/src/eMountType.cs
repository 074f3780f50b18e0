/*
 * How a light is mounted; a light's qmodel gets the number as its MT parameter. Undefined means
 * no mounting type is chosen yet.
 */
namespace Brarania.BusinessLayerEntities
{
    public enum eMountType
    {
        Undefined = 0,
        FlushSeiling = 1,
        Recessed = 2,
        RecessedVertical = 3,
        Suspended = 4,
        PendantEvacF = 5
    }
}
