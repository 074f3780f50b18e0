/*
 * Lists hoods and supplies fixed choice lists for hood setup. Hoods are found as families in the
 * hood part class whose code contains "HOOD", expanded into their sizes, converted to Hood objects
 * and sorted by shape. The material and system methods return fixed, newly built lists on each
 * call.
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
    public class HoodService
    {

        public readonly QpdService QpdServiceImpl;
        public IErrorHandler m_ErrorHandler;

        public HoodService(IErrorHandler errHandler)
        {
            m_ErrorHandler = errHandler;

            QpdServiceImpl = new QpdService(m_ErrorHandler,
                "Brarania",
                "BelviLix plugin for Brarania",
                "BelviLix plugin for BraraniaTemps");
        }

        public List<Hood> GetAllHoods()
        {
            var prodSizes = GetAllHoodProductSizes();
            List<Hood> hoodsList =  QpdServiceImpl.GetAllOfType<Hood, ProductSize>(prodSizes, false, true);
                
            // False sorts before true. Plain hoods come first, then left-handed, then
            // right-handed, then T-shaped, each group by product code. Example: keys (T-shaped,
            // right, left) of (F,F,F), (F,F,T) and (F,T,F) give plain, left, right.
            return hoodsList
                .OrderBy(h => h.IsTShaped())
                .ThenBy(h => h.IsRightHanded())
                .ThenBy(h => h.IsLeftHanded())               
                .ThenBy(h => h.ProductCode)
                .ToList();
        }

        public List<ProductSize> GetAllHoodProductSizes()
        {
            QpdProductManager m_coreImpl = new QpdProductManager("Brarania");
            // The code test is case-sensitive, so "hood" in lower case does not match.
            var items = m_coreImpl.GetProductFamilies(citem => citem.PartClassID == partClassId.PCC_HOODS,
                                                      fitem => (fitem as ProductFamily).ProductCode.Contains("HOOD"));


            List<ProductSize> res = new List<ProductSize>();
            foreach (var i in items)
                res.AddRange(m_coreImpl.GetProductSizes(i as ProductFamily));

            return res;
        }

        public List<Material> GetAllMaterials() 
        {          
            // IDs here differ from the side and roof lists; rust proof steel is 1 here but 82 in
            // both others.
            return new List<Material>
                {
                    new Material {ID = 1, MaterialUIstring = "rust proof steel"},
                    new Material {ID = 2, MaterialUIstring = "glass"}
                };
        }

		public List<Material> GetAllMaterialsForSides()
		{
			return new List<Material>
			{
				new Material {ID = 82, MaterialUIstring = "rust proof steel"},
				new Material {ID = 71, MaterialUIstring = "glass"}
			};
		}

		public List<Material> GetAllMaterialsForRoof()
		{
			return new List<Material>
			{
				new Material {ID = 69, MaterialUIstring = "aluminum"},
				new Material {ID = 82, MaterialUIstring = "rust proof steel"}
			};
		}

		/// <summary>
		/// Always the same three names, in this order.
		/// </summary>
		public List<string> GetAllSystems()
        {
            List<string> systems = new List<string>();

            systems.Add("Test system 1");
            systems.Add("Test system 2");
            systems.Add("Test system 3");
            return systems;
        }
    }
}
