/*
 * Loads a product's picture into its Image property, using the product's server id and its own
 * generated parameters.
 */
using Brarania.BusinessLayerEntities;
using Welvidor.GlobalEntities;
using Welvidor.PluginService;

namespace Brarania.BusinessLayerLogic
{
    public class ServiceUtils
    {
        public void GetPicture<T>(T product, bool showDimLines, bool GetAsMemoryStream = true) where T : QPDProduct
        {
            QpdProductManager m_coreImpl = new QpdProductManager("Brarania");

            // With GetAsMemoryStream false nothing is loaded and Image is left as it was.
            if (GetAsMemoryStream)
                product.Image = m_coreImpl.GetPictureAsMemoryStream(product.QpdServerID,
                        "BelviLix plugin for BraraniaTemps",
                        product.GenerateQPDParams(), showDimLines);
        }
    }
}
