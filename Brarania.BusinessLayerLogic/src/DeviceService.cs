/*
 * Lists air terminal devices for one air side. It first lists the product families in the matching
 * part class, then can list the sizes of a chosen family. Each family and each size is converted
 * into a DeviceInfo and tagged with the air side. Families come back in a fixed preferred order by
 * product code, so callers can show the list without sorting it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Brarania.BusinessLayerEntities;
using Welvidor.GlobalEntities;
using Welvidor.PluginService;
using Brarania.BusinessLayerLogic;

namespace Brarania.BusinessLayerLogic
{
    public class DeviceService
    {

        public readonly QpdService QpdServiceImpl;
        public IErrorHandler m_ErrorHandler;

        public DeviceService(IErrorHandler errHandler)
        {
            m_ErrorHandler = errHandler;

            // One QpdService per instance, built with the error handler and fixed plugin names;
            // both public list methods convert through it.
            QpdServiceImpl = new QpdService(m_ErrorHandler,
                "Brarania",
                "BelviLix plugin for Brarania",
                "BelviLix plugin for BraraniaTemps");
        }

        /// <summary>
        /// Example: with families coded Cyklotec, X and RV, the result is RV, Cyklotec, X.
        /// </summary>
        public List<DeviceInfo> GetAllDeviceFamilies(eAirSide airside)
        {
            var devicesFamiliesList = QpdServiceImpl.GetAllOfType<DeviceInfo, ProductItem>(GetAllDeviceQpdFamilies(airside), false, true);
            // The air side is not read from the product data, so it is set here from the argument.
            devicesFamiliesList.ForEach(item => item.Airside = airside);

            // Each key is true for one product code, and OrderByDescending puts true first, so the
            // chain follows the listed code order. LINQ ordering is stable, so codes not listed
            // keep their original relative order after all listed ones.
            return devicesFamiliesList
                .OrderByDescending(d => d.ProductCode == "RV")
                .ThenByDescending(d => d.ProductCode == "RH")
                .ThenByDescending(d => d.ProductCode == "FHC-5025-Circular")
                .ThenByDescending(d => d.ProductCode == "FHC-5025-Rect")
                .ThenByDescending(d => d.ProductCode == "FHC-5050-Circular")
                .ThenByDescending(d => d.ProductCode == "FHC-5050-Rect")
                .ThenByDescending(d => d.ProductCode == "FHV-5025-Circular")
                .ThenByDescending(d => d.ProductCode == "FHV-5025-Rect")
                .ThenByDescending(d => d.ProductCode == "FHV-5050-Circular")
                .ThenByDescending(d => d.ProductCode == "FHV-5050-Rect")
                .ThenByDescending(d => d.ProductCode == "Exhaust spigot")
                .ThenByDescending(d => d.ProductCode == "UV Safe Cyklotec")
                .ThenByDescending(d => d.ProductCode == "Cyklotec")
                .ThenByDescending(d => d.ProductCode == "Extract air grille")
                .ToList();
        }

        public List<DeviceInfo> GetAllDeviceSizesForFamily(DeviceInfo family)
        {           

            // The family's QpdServerID is used as the family id for the size lookup.
            var prodSizes = GetAllQpdProductSizes(family.QpdServerID);

            List<DeviceInfo> devicesSizesList = QpdServiceImpl.GetAllOfType<DeviceInfo, ProductSize>(prodSizes, false, true);
            // Copied from the family so each size carries the same air side the family was listed
            // under.
            devicesSizesList.ForEach(item => item.Airside = family.Airside);

            return devicesSizesList;
        }

        private List<ProductItem> GetAllDeviceQpdFamilies(eAirSide airside)
        {
            QpdProductManager m_coreImpl = new QpdProductManager("Brarania");
            // Supply air maps to air terminals; every other eAirSide value maps to exhaust air
            // terminals.
            partClassId neededPartClassID = airside == eAirSide.SupplyAir ? partClassId.PCC_AIRTERMINALS : partClassId.PCC_EXHAUSTAIRTERMINALS;

            // The category filter assumes each category is a ProductCategory. No family filter is
            // passed.
            return m_coreImpl.GetProductFamilies
                                    (cat => (cat as ProductCategory).PartClassID == neededPartClassID,
                                        null).Where(product => !product.ID.Contains("Exhaust spigot *+*-*"))
                                    .ToList();
        }

        public List<ProductSize> GetAllQpdProductSizes(string pFamilyId)
        {
            QpdProductManager m_coreImpl = new QpdProductManager("Brarania");
            return m_coreImpl.GetProductSizes(pFamilyId);
        }

        public void GetQAttribute(DeviceInfo device, string desc)
        {
        }
    }
}
