/*
 * Gives the plugin one entry point that forwards to QdbServerProductRepository. The constructor
 * resolves the manufacturer name and fills a static product-tree cache once per process, so every
 * later instance shares the tree built for whichever manufacturer the first instance named. Family
 * queries read that cache, while sizes, pictures, DXF files, parameters and attributes always go
 * to the server.
 */
using Welvidor.GlobalEntities;
using Welvidor.PluginService;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Welvidor.PluginService
{
    public class QpdProductManager 
    {
		#region Construction
	
		/// <summary>
		/// Shared by all instances and filled at most once; it is never cleared.
		/// </summary>
		private static List<ProductItem> cacheProducts = null;
		private static object cacheLock = new object();
		private QdbServerProductRepository repo;
		private string Manufacturer;
		public QpdProductManager(string pManufacturer)
		{
			repo = new QdbServerProductRepository(InstallationInfo.GetInstance().GetDatabaseFilePath() + "\\");
			// The manufacturers are listed before Products is read, so CurrentManufacturer is set
			// before the tree is built.
			var manufacturers = repo.Manufacturers.ToList();
			Manufacturer = pManufacturer;
			SetCurrentManufacturer(repo, manufacturers);
			// The lock keeps concurrent constructors from building the tree more than once.
			lock (cacheLock)
			{
				if (cacheProducts == null)
				{
					cacheProducts = repo.Products.ToList();
				}
			}
		}

		private void SetCurrentManufacturer(QdbServerProductRepository repo, List<ProductManufacturer> manufacturers)
		{
			// An unknown or null name matches nothing, which leaves CurrentManufacturer null and
			// the tree unfiltered.
			repo.CurrentManufacturer = manufacturers.Find((e) => e.Name == Manufacturer);
		}

        #endregion Construction

        #region Public methods

        /// <summary>
        /// Flattens the tree, keeps the categories that pass categoryPredicate, then keeps their
        /// descendant families that pass familyPredicate; a null predicate accepts everything. It
        /// falls back to a live server query only when the cache is null.
        /// </summary>
        public List<ProductItem> GetProductFamilies(Predicate<ProductItem> categoryPredicate, Predicate<ProductItem> familyPredicate)
        {
            return (cacheProducts == null? repo.Products : cacheProducts.AsEnumerable())
                .GetDescendants(item => item.SubProductItems)
                .Where(item => item is ProductCategory).ToList()
                .Where(item => categoryPredicate == null || categoryPredicate(item)).ToList()
                .GetDescendants(item => item.SubProductItems)
                .Where(item => item is ProductFamily)
                .Where(item => familyPredicate == null || familyPredicate(item)).ToList();
        }

        public List<ProductSize> GetProductSizes(ProductFamily family)
        {
            return repo.GetSizeNodes(family).ToList();
        }

		/// <summary>
		/// Only the ID is needed, so a bare ProductFamily is enough to query the sizes.
		/// </summary>
		public List<ProductSize> GetProductSizes(string QpdServerIDofProductFamily)
		{
			ProductFamily family = new ProductFamily
			{
				ID = QpdServerIDofProductFamily
			};

			return repo.GetSizeNodes(family).ToList();
		}

        /// <summary>
        /// All four picture methods pass IsPicture true and differ only in the result type and in
        /// whether the work runs on a task.
        /// </summary>
        public string GetPictureAsFile(string Id, string ApplicationTempFolder, string qpdParams, bool showDimLines)
        {
            return repo.GeneratePicOrCadDrawing<String>(Id, ApplicationTempFolder, qpdParams, true, showDimLines);
        }

       public MemoryStream GetPictureAsMemoryStream(string Id, string ApplicationTempFolder, string qpdParams, bool showDimLines)
        {
             return repo.GeneratePicOrCadDrawing<MemoryStream>(Id, ApplicationTempFolder, qpdParams, true, showDimLines);
        }

		public Task<string> GetPictureAsFileAsync(string Id, string ApplicationTempFolder, string qpdParams, bool showDimLines)
        {
            return repo.GeneratePicOrCadDrawingAsync<String>(Id, ApplicationTempFolder, qpdParams, true, showDimLines);
        }


        public Task<MemoryStream> GetPictureAsMemoryStreamAsync(string Id, string ApplicationTempFolder, string qpdParams, bool showDimLines)
        {
            return repo.GeneratePicOrCadDrawingAsync<MemoryStream>(Id, ApplicationTempFolder, qpdParams, true, showDimLines);
        }

		/// <summary>
		/// DXF output is always requested without dimension lines.
		/// </summary>
		public string GetDxfFile(string Id, string ApplicationTempFolder, string qpdParams)
		{
			return repo.GeneratePicOrCadDrawing<String>(Id, ApplicationTempFolder, qpdParams, false, false);
		}

		public Task<string> GetDxfFileAsync(string Id, string ApplicationTempFolder, string qpdParams)
		{
			return repo.GeneratePicOrCadDrawingAsync<String>(Id, ApplicationTempFolder, qpdParams, false, false);
		}

		public string GetQpdParams(string Id)
		{
			return repo.GetQModelParameters(Id);
		}
    
        public string GetQattribute(string pid,  string pCode, string desc)
        {
            return repo.GetQAttribute(pid, pCode, desc);
        }

        public MemoryStream GetQmodelAsStream(string pid, string qpdParams)
        { 
            return  repo.GetQmodelAsStream(pid, qpdParams);
        }

        #endregion Public methods
    }
}
