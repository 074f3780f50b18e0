/*
 * Lists luminaires. It selects main categories whose description contains "Luminaire" and families
 * whose code contains "Lamp". The sizes of those families are converted into Light objects.
 * GetQAttribute then fills in a light's source from the product data, one light at a time.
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
    public class LightService
    {

        public readonly QpdService QpdServiceImpl;
        public IErrorHandler m_ErrorHandler;

        public LightService(IErrorHandler errHandler)
        {
            m_ErrorHandler = errHandler;

            QpdServiceImpl = new QpdService(m_ErrorHandler,
                "Brarania",
                "BelviLix plugin for Brarania",
                "BelviLix plugin for BraraniaTemps");
        }

        public List<Light> GetAllLights()
        {
            var prodSizes = GetAllLightProductSizes();
            // Each gathered size becomes one Light, in family order.
            return QpdServiceImpl.GetAllOfType<Light, ProductSize>(prodSizes, false, true);
        }

        public List<ProductSize> GetAllLightProductSizes()
        {
            QpdProductManager m_coreImpl = new QpdProductManager("Brarania");
            // Only MainCategory items are cast and tested, and both Contains tests are
            // case-sensitive.
            var items = m_coreImpl.GetProductFamilies(citem => citem.Type == ItemType.MainCategory && (citem as ProductCategory).Description.Contains("Luminaire"),
                                       fitem => ((ProductFamily)fitem).ProductCode.Contains("Lamp"));

            List<ProductSize> res = new List<ProductSize>();
            // Sizes of all matching families are merged into one list; none matching gives an
            // empty list.
            foreach (var i in items)
                res.AddRange(m_coreImpl.GetProductSizes(i as ProductFamily));

            return res;
        }

        /// <summary>
        /// Changes the light passed in and returns nothing. It needs QpdServerID and ProductCode to
        /// be set already, as they are on lights from GetAllLights.
        /// </summary>
        public void GetQAttribute(Light light)
        {
            QpdProductManager m_coreImpl = new QpdProductManager("Brarania");
            // Looks up the attribute named "Light source" for this product and stores the returned
            // value as the light's LightSource.
            light.LightSource = m_coreImpl.GetQattribute(light.QpdServerID,
                light.ProductCode, "Light source");
        }
    }
}
