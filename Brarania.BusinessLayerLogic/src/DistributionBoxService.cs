/*
 * Lists distribution boxes. It selects main categories described as other ductwork parts and
 * families whose product code contains "Distribution Box". The sizes of all matching families are
 * gathered into one list, which is then converted into DistributionBox objects.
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
    public class DistributionBoxService
    {

        public readonly QpdService QpdServiceImpl;
        public IErrorHandler m_ErrorHandler;

        public DistributionBoxService(IErrorHandler errHandler)
        {
            m_ErrorHandler = errHandler;

            QpdServiceImpl = new QpdService(m_ErrorHandler,
                "Brarania",
                "BelviLix plugin for Brarania",
                "BelviLix plugin for BraraniaTemps");
        }

        public List<DistributionBox> GetAllDistributionBoxes()
        {
            var prodSizes = GetAllDistributionBoxSizes();
            // Each size becomes one DistributionBox, in the order the sizes were gathered.
            return QpdServiceImpl.GetAllOfType<DistributionBox, ProductSize>(prodSizes, false, true);
        }

        public List<ProductSize> GetAllDistributionBoxSizes()
        {
            QpdProductManager m_coreImpl = new QpdProductManager("Brarania");
            // Both tests use case-sensitive Contains. Only MainCategory items are cast, so the
            // description is read only from main categories.
            var items = m_coreImpl.GetProductFamilies(citem => citem.Type == ItemType.MainCategory && (citem as ProductCategory).Description.Contains("Other ductwork part"),
                                                    fitem => ((ProductFamily)fitem).ProductCode.Contains("Distribution Box"));

            List<ProductSize> res = new List<ProductSize>();
            // Sizes are appended family by family, so the result keeps family order. No matching
            // families gives an empty list.
            foreach (var i in items)
                res.AddRange(m_coreImpl.GetProductSizes(i as ProductFamily));

            return res;
        }

        public void GetQAttribute(DistributionBox distributionBox)
        {
        }
    }
}
