/*
 * Shape of an other part (obstacle): a box (height, width, length) or a cylinder (height, diameter).
 */
namespace Brarania.BusinessLayerEntities
{
    public enum eGeometryType
    {
        Box = 0,
        Cylinder = 1
    }
}
