/*
 * Catalogue size entry whose constructor replaces the base constructor's Unknown with
 * ItemType.ProductSize.
 */
using System;

namespace Welvidor.GlobalEntities
{
    public class ProductSize : ProductItem
    {
        /// <summary>
        /// 치수 정보
        /// </summary>
        public string Description { get; set; }
        public ProductSize()
        {
            Type = ItemType.ProductSize;
        }
    }
}
