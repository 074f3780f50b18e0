/*
 * Declares a read-only sequence of product manufacturers for plugin code.
 */
using Welvidor.GlobalEntities;
using System.Collections.Generic;

namespace Welvidor.PluginService
{
    public interface IManufacturerRepository
    {
        IEnumerable<ProductManufacturer> Manufacturers { get; }
    }
}
