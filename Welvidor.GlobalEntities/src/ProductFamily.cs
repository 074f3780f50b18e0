/*
 * Catalogue product-family entry with a description; the constructor sets Type to
 * ItemType.ProductFamily.
 */
using System;

namespace Welvidor.GlobalEntities
{
    /// <summary>
    /// 제품군명
    /// </summary>
    public class ProductFamily : ProductItem
    {        
        public string Description { get; set; }

        public ProductFamily()
        {
            Type = ItemType.ProductFamily;
        }
    }
}
