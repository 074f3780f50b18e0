/*
 * Catalogue manufacturer entry whose identity is its Name rather than the inherited ID; its Type
 * is left at Unknown.
 */
namespace Welvidor.GlobalEntities
{
    /// <summary>
    /// 제조사 정보
    /// </summary>
    public class ProductManufacturer : ProductItem
    {
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is ProductManufacturer)
            {
                ProductManufacturer parsedObj = obj as ProductManufacturer;
                return this.Name == parsedObj.Name;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.Name == null ? 0 : this.Name.GetHashCode();
        }
    }
}
