/*
 * Lists obstacles that can be placed near hoods. These come from families in the hood part class
 * whose code contains "BOX" or "CYLINDER". Their sizes are converted into Obstacle objects, and
 * each object's geometry type is set from its product code.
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
    public class OtherPartService
    {

        public readonly QpdService QpdServiceImpl;
        public IErrorHandler m_ErrorHandler;

        public OtherPartService(IErrorHandler errHandler)
        {
            m_ErrorHandler = errHandler;

            QpdServiceImpl = new QpdService(m_ErrorHandler,
                "Brarania",
                "BelviLix plugin for Brarania",
                "BelviLix plugin for BraraniaTemps");
        }

        public List<Obstacle> GetAllOtherParts()
        {
            var prodSizes = GetAllOtherPartSizes();
            List<Obstacle> otherPartsList = QpdServiceImpl.GetAllOfType<Obstacle, ProductSize>(prodSizes, false, true);
            // Uses StartsWith while the family filter uses Contains. A code with "BOX" anywhere
            // but the start, such as "XBOX", is set to Cylinder. Any code not starting with "BOX"
            // is set to Cylinder.
            otherPartsList.ForEach(o => o.GeometryType = o.ProductCode.StartsWith("BOX") ? eGeometryType.Box : eGeometryType.Cylinder);

            return otherPartsList;
        }
        

        private List<ProductSize> GetAllOtherPartSizes()
        {
            QpdProductManager m_coreImpl = new QpdProductManager("Brarania");
            // Box and cylinder families are queried separately from the same hood part class.
            var boxes = m_coreImpl.GetProductFamilies(citem => citem.PartClassID == partClassId.PCC_HOODS,
                                                    fitem => ((ProductFamily)fitem).ProductCode.Contains("BOX"));
            var cylinders = m_coreImpl.GetProductFamilies(citem => citem.PartClassID == partClassId.PCC_HOODS,
                                                    fitem => ((ProductFamily)fitem).ProductCode.Contains("CYLINDER"));

            List<ProductSize> res = new List<ProductSize>();
            // Box sizes come before cylinder sizes. A family whose code contains both "BOX" and
            // "CYLINDER" is in both lists, so its sizes are added twice.
            foreach (var i in boxes)
                res.AddRange(m_coreImpl.GetProductSizes(i as ProductFamily));
            foreach (var i in cylinders)
                res.AddRange(m_coreImpl.GetProductSizes(i as ProductFamily));

            return res;
        }

    }
}
