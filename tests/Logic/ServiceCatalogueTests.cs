/*
 * The catalogue lists that the tabs' services build over the product-data server stand-in and the
 * sample data beside the test assembly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brarania.BusinessLayerLogic;
using Welvidor.GlobalEntities;
using Welvidor.PluginService;
using Xunit;

namespace Brarania.Tests.Logic
{
    public class ServiceCatalogueTests
    {
        public ServiceCatalogueTests()
        {
            // The product tree is cached once per process for the manufacturer the first manager
            // names; the services name "Brarania", so the tree is built again for it.
            typeof(QpdProductManager).GetField("cacheProducts", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private static string[] Codes(List<ProductSize> sizes)
        {
            return sizes.Select(s => s.ProductCode).ToArray();
        }

        [Fact]
        public void ServicesListTheSampleProductsOfTheirTabs()
        {
            Assert.Equal(new[] { "AK", "AKT", "AK-L-LEFT", "AK-L-RIGHT", "AK-T", "EVAC-T", "EVAC-F" }, Codes(new HoodService(null).GetAllHoodProductSizes()));
            Assert.Equal(new[] { "LR-600", "LR-1200 vertical", "LS-1500", "LF-300", "LP-1200" }, Codes(new LightService(null).GetAllLightProductSizes()));
            Assert.Equal(new[] { "DB-600" }, Codes(new DistributionBoxService(null).GetAllDistributionBoxSizes()));
            Assert.Equal(new[] { "Exhaust spigot 125", "Exhaust spigot 160" },
                Codes(new DeviceService(null).GetAllQpdProductSizes("Ventilation;Air terminals;Extract air devices;Brarania;Exhaust spigot")));
        }
    }
}
