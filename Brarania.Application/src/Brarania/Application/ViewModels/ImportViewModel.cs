/*
 * Drives the hood import window. When BelviLix is loaded, construction lists the exhaust and supply
 * duct systems, restores the last settings from the registry into one shared ImportInfo, and loads
 * a package file named on the command line. Choosing a file loads the ProductPackage and derives
 * the installation height from the hood's H parameter plus the lowest edge. The import command
 * writes the settings back to the registry and passes ImportInfo and the package to
 * BelviLixImporter. IsImporting drives both the busy indicator and the enabled state of the import
 * button.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Brarania.Application.Model;
using Brarania.BusinessLayerEntities;
using Brarania.BusinessLayerLogic;
using Brarania.BelviLix.Importer;
using log4net;
using Microsoft.Win32;
using Welvidor.GlobalEntities;
using Welvidor.PluginService;

namespace Brarania.Application.ViewModels
{
	public class ImportViewModel : ViewmodelBase
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(ImportViewModel));
		private ProductPackage m_Package;
		private string m_FilenamePath = string.Empty;
		private string m_ProductCode = string.Empty;
		private string m_UserCode = string.Empty;
		/// <summary>
		/// Holds the settings the importer receives. It stays null when BelviLix was not loaded at
		/// construction, and the setters of UserCode, InstallationHeight and LowestEdgeOfTheHood
		/// assume it is set.
		/// </summary>
		private ImportInfo m_ImportInfo;
		private List<BelviLixSystem> m_SupplySystems;
		private List<BelviLixSystem> m_ExtractSystems;

		/// <summary>
		/// True only while ImportPackage runs; it blocks the import check and makes BusyIndVis
		/// return Visible.
		/// </summary>
		private bool IsImporting { get; set; }

		public ImportViewModel()
		{
			this.IsImporting = false;
            try 
            { 
			    // All set-up below, including both commands, happens only when BelviLix is loaded;
			    // otherwise the view model has no ImportInfo and no commands.
			    if (MagiComCommonUtils.IsBelviLixLoaded(0))
			    {
				    ExtractSystems = MagiComCommonUtils.GetBelviLixSystems("DuctWork", (system) => system.SystemTypeID == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT);
				    SupplySystems = MagiComCommonUtils.GetBelviLixSystems("DuctWork", (system) => system.SystemTypeID == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY);
				    ImportInfo = new ImportInfo();
				    // Both system lists must be fetched first, because the saved system titles are
				    // matched against them.
				    ImportInfo.GetDefaultsFromRegistry(m_SupplySystems, m_ExtractSystems);
				    // Assigning UserCode also writes it back into ImportInfo, so this must come
				    // after ImportInfo is created.
				    this.UserCode = ImportInfo.UserCode;
				    this.ImportPackageCommand = new RelayCommand(this.ImportPackage);
				    this.OpenFileCommand = new RelayCommand(this.OpenfileDialog, this.CanOpenFile);

					string[] args = Environment.GetCommandLineArgs();
					// Launching with exactly one argument containing "brarania", such as a package
					// file path, loads that package straight away.
					if(args.Length == 2 && args[1].Contains("brarania"))
					{
						GetPackageFromFile(args[1]);
					}
			    }
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Gathers every loader message into one error, adding the assembly binding log
                // whenever a file was not found.
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    FileNotFoundException exFileNotFound = exSub as FileNotFoundException;
                    if (exFileNotFound != null)
                    {
                        if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                m_ErrorHandler.AddError(new Exception(sb.ToString()));
            }
            catch (Exception ex)
            {
                // Any other start-up failure is reported and then the whole application is shut
                // down.
                this.HandleErrors(ex);
                System.Windows.Application.Current.Shutdown();
            }
		}

		public string Logo
		{
			get
			{
				return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\brarania_logo.png";
			}
		}
        public string WaitImage
        {
            get
            {
                return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\busynotTrans.gif";
            }
        }
		public ImportInfo ImportInfo
		{
			get
			{
				this.OnPropertyChanged("EnableAddHoodButton");
				return m_ImportInfo;
			}
			set
			{
				if (value != this.m_ImportInfo)
				{
					this.m_ImportInfo = value;
					this.OnPropertyChanged("ImportInfo");
				}
			}
		}

		public Visibility BusyIndVis
		{
			get
			{
				if (this.IsImporting == false)
				{
					return Visibility.Hidden;
				}
				return Visibility.Visible;
			}
		}

		public double InstallationHeight
		{
			get
			{
				// Returns 0 when ImportInfo was never created.
				if (this.m_ImportInfo != null)
				{
					return this.m_ImportInfo.InstallationHeight_mm;
				}
				return 0.0;
			}

			set
			{
				this.m_ImportInfo.InstallationHeight_mm = value;
				this.OnPropertyChanged("InstallationHeight");
			}
		}

		public double LowestEdgeOfTheHood
		{
			get
			{
				if (this.m_ImportInfo != null)
				{
					return this.m_ImportInfo.LowestEdge_mm;
				}
				return 0.0;
			}

			set
			{
				// Changing the lowest edge recomputes InstallationHeight from the loaded hood's H
				// value.
				m_ImportInfo.LowestEdge_mm    = value;
				CalculateInstallationHeight();
			}
		}

		public string FileNamePath
		{
			get
			{
				return this.m_FilenamePath;
			}

			set
			{
				if (value != this.m_FilenamePath)
				{
					this.m_FilenamePath = value;
					this.OnPropertyChanged("FileNamePath");
					this.OnPropertyChanged("FileName");
					this.OnPropertyChanged("EnableAddHoodButton");
				}
			}
		}

		public string FileName
		{
			get
			{
				// For example, a path ending in "kitchen.brarania" gives "kitchen".
				return Path.GetFileNameWithoutExtension(m_FilenamePath);
			}
		}

		public string ProductCode
		{
			get
			{
				return this.m_ProductCode;
			}
			set
			{
				if (value != m_ProductCode)
				{
					this.m_ProductCode = value;
					this.OnPropertyChanged("ProductCode");
					this.OnPropertyChanged("EnableAddHoodButton");
				}
			}
		}
		public string UserCode
		{
			get
			{
				return this.m_UserCode;
			}
			set
			{
				if (value != m_UserCode)
				{
					this.m_UserCode = value;
					// Mirrored into ImportInfo, so the importer and SaveToRegistry see the edited
					// code.
					m_ImportInfo.UserCode = value;
					this.OnPropertyChanged("UserCode");
					this.OnPropertyChanged("EnableAddHoodButton");
				}
			}
		}

		public List<BelviLixSystem> SupplySystems
		{
			get { return m_SupplySystems; }
			set
			{
				if (value != m_SupplySystems)
				{
					m_SupplySystems = value;
					OnPropertyChanged("SupplySystems");
					OnPropertyChanged("EnableAddHoodButton");
				}
			}
		}

		public List<BelviLixSystem> ExtractSystems
		{
			get { return m_ExtractSystems; }
			set
			{
				if (value != m_ExtractSystems)
				{
					m_ExtractSystems = value;
					OnPropertyChanged("ExtractSystems");
					OnPropertyChanged("EnableAddHoodButton");
				}
			}
		}

		/// <summary>
		/// Empty names and names without "brarania" are ignored. Otherwise the current package is
		/// replaced and its product code is copied into ImportInfo and ProductCode. FileNamePath is
		/// set last, and setting it refreshes FileName and the button state.
		/// </summary>
		private void GetPackageFromFile(string filename)
		{
			var productService = new ProductPackageService(new ErrorHandler());
			if(filename != string.Empty && filename.Contains("brarania"))
			{
				m_Package = productService.GetPackageFromFile(filename);
				if(ImportInfo != null)
				{
					ImportInfo.ProductCode = m_Package.ProductCode;
					this.ProductCode = ImportInfo.ProductCode;
				}

				FileNamePath = filename;
			}
		}

		/// <summary>
		/// Settings are saved before the import, so they persist even if the import fails. The
		/// importer runs on the calling thread. PackageImportFinished runs on both the success and
		/// failure paths, so IsImporting is reset either way.
		/// </summary>
		public void ImportPackage(object parameter)
		{
			try
			{
				//save user values to registry
				ImportInfo.SaveToRegistry();

				var importer = new BelviLixImporter();
				this.IsImporting = true;
				this.OnPropertyChanged("BusyIndVis");
				this.OnPropertyChanged("EnableAddHoodButton");

				importer.ImportPackageToBelviLix(ImportInfo, m_Package);

				PackageImportFinished();
			}
			catch (Exception ex)
			{
				HandleErrors(ex);
				PackageImportFinished();
			}
		}

		public ICommand ImportPackageCommand { get; internal set; }
		/// <summary>
		/// Import is allowed only when no import is running, a package is loaded, both systems are
		/// chosen, and UserCode has 1 to 10 characters and does not parse as a double. For example,
		/// "A12" passes, while "123" and "1.5" fail.
		/// </summary>
		private bool CanExecuteImportPackageCommand(object parameter)
		{
			if (this.IsImporting == true || m_Package == null
				|| m_ImportInfo.supplySystem == null
				|| m_ImportInfo.extractSystem == null
				|| string.IsNullOrEmpty(m_ImportInfo.UserCode)
				|| IsNumeric(m_ImportInfo.UserCode)
				|| m_ImportInfo.UserCode.Length > 10)
			{
				return false;
			}

			return true;
		}

		private void PackageImportFinished()
		{
			this.IsImporting = false;
			this.OnPropertyChanged("BusyIndVis");
			this.OnPropertyChanged("EnableAddHoodButton");
		}

		private bool IsNumeric(string str)
		{
			Double result;
			return Double.TryParse(m_ImportInfo.UserCode, out result);
		}

		/// <summary>
		/// Bindable form of the import check; every property that feeds the check raises a change
		/// notification for this name.
		/// </summary>
		public bool EnableAddHoodButton
		{
			get
			{
				return CanExecuteImportPackageCommand(null);
			}
		}

		public ICommand OpenFileCommand { get; internal set; }
		private bool CanOpenFile(object param)
		{
			return true;
		}

		public void OpenfileDialog(object param)
		{
			// Configure open file dialog box
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Brarania Hoods (.brarania)|*.brarania"; // Filter files by extension
			dlg.Multiselect = false;

			// Show open file dialog box
			Nullable<bool> result = dlg.ShowDialog();

			// After a file is chosen, the height is recalculated using the current lowest edge.
			if (result == true && dlg.FileName.Contains("brarania"))
			{
				GetPackageFromFile(dlg.FileName);

				CalculateInstallationHeight();
			}
		}
		
		/// <summary>
		/// Takes the first product whose exact type is Hood and reads the text between "H=" and the
		/// next ';' in its QpdParams. For "W=800;H=450;" with a lowest edge of 2100, hood_H is 450
		/// and InstallationHeight becomes 2550. A missing hood or package, no ';' after the value,
		/// or an unparsable number all land in the catch, which reports one message and leaves the
		/// height unchanged.
		/// </summary>
		private void CalculateInstallationHeight()
		{
			Hood hood = null;
			try
			{
				foreach(QPDProduct product in m_Package.products)
				{
					if(product.GetType() == typeof(Hood))
					{
						hood = (Hood) product;
						break;
					}
				}

				string qpdParams = hood.QpdParams;
				int startIndex = qpdParams.IndexOf("H=");
				startIndex += "H=".Length;
				int endIndex = qpdParams.IndexOf(';', startIndex);
				double hood_H = Convert.ToDouble(qpdParams.Substring(startIndex,endIndex-startIndex));
				this.InstallationHeight = m_ImportInfo.LowestEdge_mm + hood_H;
			}
			catch(Exception)
			{
				var eh = new ErrorHandler();
				eh.AddError(new CustomException("Failed to read lowest edge of the hood information."));
			}
		}

			/// <summary>
			/// Custom exceptions are shown to the user as they are. Any other exception is logged
			/// and reported together with a message that BelviLix, its project or its drawing is not
			/// available.
			/// </summary>
			private void HandleErrors(Exception e)
			{
				ErrorHandler eh = new ErrorHandler();
				if (!(e is CustomException))
				{
					eh.AddError(e);
					Log.Error("ImportViewModel::HandlerErrors", e);
					eh.AddError(new CustomException("BelviLix is not running, BelviLix project not loaded\nor BelviLix drawing not active in AutoCAD."));
				}
				else
				{
					eh.ShowErrorToUser(e);
				}
			}

		public override void DrawPicture()
		{

		}
	}
}
