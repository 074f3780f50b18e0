/*
 * Category entry with a description; its Type stays at ItemType.Unknown.
 */
namespace Welvidor.GlobalEntities
{
    /// <summary>
    /// 품목군
    /// </summary>
    public class ProductCategory : ProductItem
    {
        public string Description { get; set; }
    }
}
