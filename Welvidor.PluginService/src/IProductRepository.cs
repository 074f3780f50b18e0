/*
 * Exposes a product sequence together with a settable current manufacturer.
 */
using Welvidor.GlobalEntities;
using System.Collections.Generic;

namespace Welvidor.PluginService
{
    public interface IProductRepository
    {
        IEnumerable<ProductItem> Products { get; }

        ProductManufacturer CurrentManufacturer { get; set; }
    }
}
