/*
 * Lets the user pick an existing object in the drawing, keeps the package the service returns, and
 * reports which kinds of parts it contains. SelectObjectFromCAD must return true before any
 * Contains method is called, since they all read the stored package.
 */
using Brarania.BusinessLayerEntities;
using Brarania.BusinessLayerLogic;
using Welvidor.GlobalEntities;
using System;
using System.Threading.Tasks;

namespace Brarania.Application.ViewModels
{
    public class EditViewModel
    {
        private ProductPackage m_ProductPackage;

        public EditViewModel()
        {
        }

        public ProductPackage ProductPackage
        {
            get
            {
                return m_ProductPackage;
            }
            set
            {
                m_ProductPackage = value;
            }
        }

        /// <summary>
        /// Clears the previous package first, so a failed selection leaves null rather than the old
        /// package. The current synchronization context's scheduler is captured and passed to the
        /// service, so this must run on a thread that has one, such as the UI thread. A package
        /// without a product code gets one generated before true is returned.
        /// </summary>
        public Boolean SelectObjectFromCAD()
        {
            ProductPackageService productPackageService = new ProductPackageService(new ErrorHandler());
            m_ProductPackage = null;
            TaskScheduler parentScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            m_ProductPackage = productPackageService.SelectObjectFromCAD(parentScheduler);
            if (m_ProductPackage != null)
            {
                if (String.IsNullOrEmpty(m_ProductPackage.ProductCode))
                {
                    m_ProductPackage.GenerateProductKey();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each of these checks is true when the package holds at least one entry of that kind, and
        /// each needs a non-null package.
        /// </summary>
        public Boolean ContainsHood()
        {
            return m_ProductPackage.GetAllHoods().Count > 0;
        }

        public Boolean ContainsSupplyDevice()
        {
            return m_ProductPackage.GetAllDevicesOfAirside(eAirSide.SupplyAir).Count > 0;
        }

        public Boolean ContainsExtractDevice()
        {
            return m_ProductPackage.GetAllDevicesOfAirside(eAirSide.Extract).Count > 0;
        }

        public Boolean ContainsLight()
        {
            return m_ProductPackage.GetAllLights().Count > 0;
        }

        public Boolean ContainsDistributionBox()
        {
            return m_ProductPackage.GetAllDistributionBoxes().Count > 0;
        }

        public Boolean ContainsOtherPart()
        {
            return m_ProductPackage.GetAllOtherParts().Count > 0;
        }
    }
}
