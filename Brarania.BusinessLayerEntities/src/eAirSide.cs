/*
 * Which air a device handles. Supply is also called SupplyAir.
 */
namespace Brarania.BusinessLayerEntities
{
    public enum eAirSide
    {
        SupplyAir = 0,
        Supply = SupplyAir,
        Extract = 1
    }
}
