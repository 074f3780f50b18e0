/*
 * Wraps the TorviLix product search in a repository that turns server nodes into the plugin's
 * product tree, manufacturer list, size lists and geometry outputs. The constructor first runs the
 * shared server initialization. Each public call then builds its own CProductSearch, either
 * through QdpServerProductSearch.Create or directly with only the version cap set. The tree is
 * built by LoadProductData, which recurses from the discipline nodes down and keeps only the
 * database nodes that match CurrentManufacturer. The geometry methods all load a C3dGeometry for a
 * product id and then render it, read its parameters, or export it as a stream.
 */
using log4net;
using TorviLix;
using Welvidor.GlobalEntities;
using Qdraw;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Welvidor.PluginService
{
	public class QdbServerProductRepository : IProductRepository, IManufacturerRepository
	{
		#region Construction

		private readonly QdpServerInitializer init = new QdpServerInitializer();

		/// <summary>
		/// Runs the lock-guarded, process-wide initialization for this database folder; once the
		/// server reports itself initialized, later constructions skip init and the index check.
		/// </summary>
		public QdbServerProductRepository(string DatabaseDirectoryPath)
		{
			QdpServerInitializer.Initialize(DatabaseDirectoryPath);
		}

		#endregion Construction

		#region Public methods

		/// <summary>
		/// Read by LoadProductTree on every tree build; null means database nodes are not filtered
		/// by name, so every manufacturer's content is merged into the tree.
		/// </summary>
		public ProductManufacturer CurrentManufacturer { get; set; }

		public IEnumerable<ProductItem> Products
		{
			get
			{
				// Rebuilds the whole tree from the server on every get, so callers that read it
				// repeatedly keep their own copy, as QpdProductManager does.
				return LoadProductTree().AsEnumerable();
			}
		}

		/// <summary>
		/// Uses only family.ID; returns an empty list when getSizeNodesOf reports false, because
		/// the size array is only read on success.
		/// </summary>
		public IEnumerable<ProductSize> GetSizeNodes(ProductFamily family)
		{
			CProductSearch ProductSearch = QdpServerProductSearch.Create();

			CProductSearchItem ProductFamilyNode = new CProductSearchItem { id = family.ID };
			CProductSearchItem[] ProductSizeNodes = null;

			List<ProductSize> productSizes = new List<ProductSize>();
			if (ProductSearch.getSizeNodesOf(ref ProductFamilyNode, ref ProductSizeNodes) == true)
			{
				foreach (var productSizeNode in ProductSizeNodes)
				{
					ProductSize size = new ProductSize
					{
						ID = productSizeNode.id,
						ProductCode = productSizeNode.code,
						Description = productSizeNode.desc
					};
					productSizes.Add(size);
				}
			}

			return productSizes.AsEnumerable();
		}

		/**
		* @brief  Create dxf file or picture file.
		* @param  [in] pid                     Product id
		*         [in] ApplicationTempFolder   Folder under the system temp path
		*         [in] qpdParams               Geometry parameters
		*         [in] IsPicture               true - picture,  false dxf-file
		*         [in] showDimLines
		* @return                              File name with path or memory stream
		*/

		public Task<T> GeneratePicOrCadDrawingAsync<T>(string pid, string ApplicationTempFolder, string qpdParams, bool IsPicture, bool showDimLines)
		{
			return Task<T>.Factory.StartNew(() =>
			{
				return CreateDxfOrPng<T>(pid, ApplicationTempFolder, qpdParams, IsPicture, showDimLines);
			});
		}

		public T GeneratePicOrCadDrawing<T>(string pid, string ApplicationTempFolder, string qpdParams, bool IsPicture, bool showDimLines)
		{
			return CreateDxfOrPng<T>(pid, ApplicationTempFolder, qpdParams, IsPicture, showDimLines);
		}

		/// <summary>
		/// Builds a unique target path, loads the geometry for pid, then renders a PNG or writes a
		/// DXF. For example, with ApplicationTempFolder "Plugin" the path is the temp path plus
		/// "Plugin\pic_&lt;guid&gt;.png"; Path.GetTempPath ends in a separator, so the folder name
		/// is appended directly.
		/// </summary>
		private T CreateDxfOrPng<T>(string pid, string ApplicationTempFolder, string qpdParams, bool IsPicture, bool showDimLines)
		{
			// Make sure temp folder exists
			string FolderPath = Path.GetTempPath() + ApplicationTempFolder;
			if (!Directory.Exists(FolderPath)) Directory.CreateDirectory(FolderPath);

			// Add unique guid file name to tmp folder
            string uniqueFileName = FolderPath + @"\" + "pic_" + Guid.NewGuid();
            uniqueFileName = IsPicture ? uniqueFileName + ".png" : uniqueFileName + ".dxf";

			// Set parameters
			CProductSearch ProductSearch = QdpServerProductSearch.Create();
			ProductSearch.setQmodelMaxVersionId((short)1306);
			CProductSearchItem selectedItem = new CProductSearchItem { id = pid };

			// Create
			var geom = new C3dGeometry();
			ProductSearch.getProductGeometry(ref selectedItem, ref geom);
            // For MemoryStream, T starts as a new empty stream that is handed to CreatePNGFile;
            // for string, it is the generated file path; any other T stays default.
            T returnItem = default(T);

            // T can be memorystream or string
            if (typeof(T) == typeof(MemoryStream)) returnItem = (T) Activator.CreateInstance(typeof(T));
            if (typeof(T) == typeof(String)) returnItem = (T)(object)uniqueFileName;

            var newQdraw = new QModelDraw();
            if (IsPicture)
            {
                var viewDirection = new ViewDirection();

			    // The image is rendered at 800 by 600 with a default ViewDirection.
			    return newQdraw.CreatePNGFile<T>(viewDirection, geom, returnItem, qpdParams, 800, 600, showDimLines, 255, 255, 255);
            }
            else
            {
			    // The result is cast through object, so T must be the runtime type that
			    // CreateDXFFile returns, or the cast throws InvalidCastException; the manager only
			    // asks for string here.
			    return (T) (object) newQdraw.CreateDXFFile(geom, uniqueFileName, qpdParams);
            }
		}
       
        /// <summary>
        /// Builds its search object directly, so only the version cap is set, not the data source,
        /// language or part class. Returns the geometry's parameter set string, which stays "" if
        /// nothing is written into it.
        /// </summary>
        public string GetQModelParameters(string pid)
		{
			CProductSearch ProductSearch = new CProductSearch();
			ProductSearch.setQmodelMaxVersionId((short)1306);
			CProductSearchItem selectedItem = new CProductSearchItem { id = pid };
			C3dGeometry geom = new C3dGeometry();
			string parameterValues = "";
			ProductSearch.getProductGeometry(ref selectedItem, ref geom);

			// get the QM params
			geom.getQmodelParameterSetValues(ref parameterValues);
			return parameterValues;
		}

		/// <summary>
		/// Picks the first property whose desc contains whatToGet as a case-sensitive substring, so
		/// "Width" also matches "Width max". Throws if no property matches or if the match has an
		/// empty txtValue.
		/// </summary>
		public string GetQAttribute(string pid, string pCode, string whatToGet)
		{
			CProductSearch ProductSearch = new CProductSearch();
			ProductSearch.setQmodelMaxVersionId((short)1306);

			CProductSearchItem selectedItem = new CProductSearchItem { id = pid, code = pCode };
			CPropertyItem[] propertyItems = new CPropertyItem[0];
			ProductSearch.getProductPropertiesInfo(ref selectedItem, ref propertyItems);

			var qattributeItem = propertyItems.FirstOrDefault(i => i.desc.Contains(whatToGet));
			if (qattributeItem == null)
				throw new Exception("Cannot find property with that desc.");

			if (qattributeItem.txtValue != string.Empty)
				return qattributeItem.txtValue;
			
			throw new Exception("Cannot determine property type.");
		}

		/// <summary>
		/// Applies qmodelParam to the geometry before exporting it, so the returned stream reflects
		/// those parameter values; the caller owns and disposes the stream.
		/// </summary>
		public MemoryStream GetQmodelAsStream(string pid, string qmodelParam)
		{
			CProductSearch ProductSearch = new CProductSearch();
			ProductSearch.setQmodelMaxVersionId((short)1306);
			CProductSearchItem selectedItem = new CProductSearchItem { id = pid };
			C3dGeometry geom = new C3dGeometry();
			ProductSearch.getProductGeometry(ref selectedItem, ref geom);
			geom.setQmodelParameterSetValues(qmodelParam);
			MemoryStream qmodelMemorystream = new MemoryStream();
			geom.getQModel(ref qmodelMemorystream);
			return qmodelMemorystream;
		}

		/// <summary>
		/// Walks down from the discipline nodes, and the selector returns null for database nodes
		/// so their contents are never expanded. The database nodes are then grouped by desc, and
		/// the first of each group supplies the ID; for example, descriptions "A", "A", "B" give
		/// two manufacturers. Each enumeration of the deferred Where/GroupBy/Select chain queries
		/// the server again.
		/// </summary>
		public IEnumerable<ProductManufacturer> Manufacturers
		{
			get
			{
				CProductSearch productSearch = QdpServerProductSearch.Create();
				productSearch.setQmodelMaxVersionId((short)1306);
				var productSearchItemsCascaded = TopLevelNodes(productSearch).GetDescendants(node => node.isDatabase() ? null : GetSubNodes(node, productSearch) );
				var productSearchItems = productSearchItemsCascaded.Where(node => node.isDatabase())
				.GroupBy
				(
					node => node.desc, // Select desc as Group criteria
					node => node,
					(key, group) => group.First()
				)
				.Select(node => 
				{
										 
					ProductManufacturer manufacturer = new ProductManufacturer
					{
						ID = node.id,
						Name = node.desc,
					};
					return manufacturer;
				});

				return productSearchItems.AsEnumerable();
			}
		}

		#endregion Public methods

		#region Private methods

		/**
		* @brief  Get all sub nodes of Node
		* @param  Node   Parent CProductSearchItem object
		* @return        IEnumerable<CProductSearchItem> sub nodes of Node
		*/
		private IEnumerable<CProductSearchItem> GetSubNodes(CProductSearchItem Node, CProductSearch ProductSearch)
		{
			// Starts from an empty array, so callers get an empty sequence if the server writes
			// nothing back.
			CProductSearchItem[] subNodes = new CProductSearchItem[0];

			ProductSearch.getSubNodesOf(ref Node, ref subNodes);

			return subNodes.AsEnumerable();
		}

		/**
		* @brief  Return top level nodes, all the disciplines
		* @param   void
		* @return        IEnumerable<CProductSearchItem> sub nodes
		*/
		private IEnumerable<CProductSearchItem> TopLevelNodes(CProductSearch ProductSearch)
		{
			CProductSearchItem[] subNodes = new CProductSearchItem[0];

			ProductSearch.getDisciplineNodes(ref subNodes);

			return subNodes.AsEnumerable();
		}

		/**
		* @brief  Load complete product tree from QpdServer
		* @param   void
		* @return        List<ProductItem> product tree loaded from mquoter database
		*/
		private List<ProductItem> LoadProductTree()
		{
			// One search object serves the whole recursive walk. Disciplines for which
			// LoadProductData returns null, because they hold no family for the current
			// manufacturer, are left out.
			List<ProductItem> productTree = new List<ProductItem>();
			
			CProductSearch productSearch = QdpServerProductSearch.Create();
			productSearch.setQmodelMaxVersionId((short)1306);
			foreach (var productTopLevelNode in TopLevelNodes(productSearch))
			{
				ProductItem item = LoadProductData(productTopLevelNode, productSearch, CurrentManufacturer);
				if (item != null)
				{
					productTree.Add(item);
				}
			}

			return productTree;
		}

		/**
		* @brief       Load complete product tree from QpdServer
		* @param [in]  Node                All of the items in the database
		*        [in]  ProductSearch       Database object (handle)
		* @return      ProductItem         Product tree loaded from MquoterServer.
		*/
		private ProductItem LoadProductData(CProductSearchItem Node, CProductSearch ProductSearch, ProductManufacturer CurrentManufacturer)
		{
			// Discipline, group, class and database nodes become ProductCategory with recursively
			// loaded children. Family and subfamily nodes become ProductFamily, size nodes become
			// ProductSize, and any other node type returns null so the parent skips it.
			if (Node == null || ProductSearch == null)
			{
				return null;
			}

			if (Node.isDiscipline() || Node.isProductGroup() || Node.isProductClass() || Node.isDatabase())
			{
				ProductCategory item = new ProductCategory
				{
					ID = Node.id,
					Description = Node.desc,
					Type = Node.isDiscipline() ? ItemType.Discipline : Node.isDatabase() ? ItemType.Database :
					Node.isProductGroup() ? ItemType.ProductGroup :
					Node.isProductClass() ? ItemType.ProductClass : ItemType.Undefined,
					PartClassID = (Welvidor.GlobalEntities.partClassId)Node.pcId()
				};

				List<ProductItem> subNodes = new List<ProductItem>();

				foreach (var subNode in GetSubNodes(Node, ProductSearch))
				{
					// A database node is never added as a child. When its exact, case-sensitive
					// desc matches the manufacturer name, its children are lifted into this
					// category; otherwise its whole subtree is dropped.
					if (subNode.isDatabase())
					{
						if (CurrentManufacturer == null || subNode.desc == CurrentManufacturer.Name)
						{
							foreach (var databaseChild in GetSubNodes(subNode, ProductSearch))
							{
								ProductItem subCategoryOrFamily = LoadProductData(databaseChild, ProductSearch, CurrentManufacturer);

								if (subCategoryOrFamily != null)
									subNodes.Add(subCategoryOrFamily);
							}
						}
					}
					else
					{
						ProductItem child = LoadProductData(subNode, ProductSearch , CurrentManufacturer);
						if (child != null)
						{
							subNodes.Add(child);
						}
					}
				}

				// Remove empty product category or product class
				if (!subNodes.GetDescendants(descendant => descendant is ProductCategory ? (descendant as ProductCategory).SubProductItems : null).Any(descendant => descendant is ProductFamily))
					return null;

				// Reached only when some descendant is a ProductFamily; otherwise null was
				// returned above, so a branch emptied by the manufacturer filter disappears all
				// the way up.
				item.SubProductItems = subNodes.AsEnumerable();

				return item;
			}
			else if (Node.isProductFamily() || Node.isProductSubFamily())
			{
				ProductFamily item = new ProductFamily
				{
					ID = Node.id,
					Description = Node.desc,
					ProductCode = Node.code,
					PartClassID = (Welvidor.GlobalEntities.partClassId)Node.pcId()
				};

				List<ProductItem> subNodes = new List<ProductItem>();

				// Subfamilies and sizes nest under the family, and a family with no children is
				// still returned, unlike an empty category.
				foreach (var subNode in GetSubNodes(Node, ProductSearch))
				{
					ProductItem subFamily = LoadProductData(subNode, ProductSearch, CurrentManufacturer);

					if (subFamily != null)
						subNodes.Add(subFamily);
				}

				item.SubProductItems = subNodes.AsEnumerable();

				return item;
			}
			else if (Node.isProductSize())
			{
				ProductSize item = new ProductSize
				{
					ID = Node.id,
					ProductCode = Node.code,
					Description = Node.desc
				};

				return item;
			}

			return null;
		}

		#endregion Private methods
	}
}
