/*
 * Kind of electric product on the electric tab. Undefined means none is chosen yet.
 */
namespace Brarania.BusinessLayerEntities
{
    public enum eElectricProductType
    {
        Undefined = 0,
        Light = 1,
        DistributionBox = 2
    }
}
