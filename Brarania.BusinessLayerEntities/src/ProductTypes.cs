/*
 * Kind of product that a serialized product line names in its header, one per product class.
 */
namespace Brarania.BusinessLayerEntities
{
    public enum ProductTypes
    {
        Hood,
        Device,
        Light,
        DistributionBox,
        Obstacle
    }
}
