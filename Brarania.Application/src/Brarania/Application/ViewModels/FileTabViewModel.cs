/*
 * Backs a file tab that imports a product package from CAD and saves it to a .brarania file.
 * ImportObjectsFromCAD replaces the package, generates a product code when one is missing, and
 * shows the error when the package holds no hoods. IsSaveAsEnabled is derived from the hood count
 * and is re-announced around each import. SaveAs asks for a target path and passes the package to
 * the service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Win32;
using Brarania.BusinessLayerEntities;
using System.Windows;
using System.Windows.Input;
using Brarania.BusinessLayerLogic;

namespace Brarania.Application.ViewModels
{
    public class FileTabViewModel : ViewmodelBase
    {

        private ProductPackage m_ProductPackage;
        private Visibility mErrorVisibility;

        public FileTabViewModel()
        {          
            GetObjectsFromCad = new RelayCommand(ImportObjectsFromCAD, CanImport);
            SaveAsCommand = new RelayCommand(SaveAs);
            // Goes through the property; the value differs from the field's default, so
            // PropertyChanged is raised.
            ErrorVisibility = Visibility.Hidden;
        }

        public ProductPackage ProductPackage
        {
            get
            {
                return m_ProductPackage;
            }
            set
            {
                // No change notification is raised here, so bindings learn of a new package only
                // through the explicit OnPropertyChanged calls in ImportObjectsFromCAD.
                m_ProductPackage = value;
            }
        }

        public bool IsSaveAsEnabled
        {
            get
            {
                // Save needs a package with at least one hood.
                return m_ProductPackage != null && m_ProductPackage.GetAllHoods().Count > 0; 
            }
        }

        public Visibility ErrorVisibility
        {
            get
            {
                return mErrorVisibility;
            }
            set
            {
                if (value != mErrorVisibility)
                {
                    mErrorVisibility = value;
                    OnPropertyChanged("ErrorVisibility");
                }
            }
        }

        #region methods

        public void ImportObjectsFromCAD(object parameter)
        {
            ProductPackageService service = new ProductPackageService(new ErrorHandler());
            // The old package is cleared and announced first, so Save stays disabled while the
            // import runs.
            m_ProductPackage = null;
            OnPropertyChanged("IsSaveAsEnabled");
            // Captures the UI scheduler for the service.
            // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException
            // when no synchronization context is present, so this must be called on the UI thread.
            var context = TaskScheduler.FromCurrentSynchronizationContext();
            
            m_ProductPackage = service.ImportObjectsFromCAD(context);
            // A null import result leaves ErrorVisibility as it was.
            if (m_ProductPackage != null)
            {
                if (String.IsNullOrEmpty(m_ProductPackage.ProductCode))
                {
                    m_ProductPackage.GenerateProductKey();
                }

                if (m_ProductPackage.GetAllHoods().Count == 0)
                {
                    ErrorVisibility = Visibility.Visible;
                }
                else
                {
                    ErrorVisibility = Visibility.Hidden;
                }
            }

            OnPropertyChanged("ProductPackage");
            OnPropertyChanged("IsSaveAsEnabled");
        }

        public void SaveAs(object parameter)
        {
            ProductPackageService service = new ProductPackageService(new ErrorHandler());

            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.FileName = "BraraniaHood"; // Default file name
            fileDialog.DefaultExt = ".brarania"; // Default file extension
            fileDialog.Filter = "Brarania Hoods (.brarania)|*.brarania"; // Filter files by extension
            bool? result = fileDialog.ShowDialog();


            // ShowDialog returns a nullable bool, and only an explicit true, meaning a confirmed
            // path, leads to a save.
            if (result==true)
            {                             
                service.SaveToFile(m_ProductPackage, fileDialog.FileName);
            }

        }

        #endregion

        #region commands

        public ICommand GetObjectsFromCad { get; internal set; }

        public ICommand SaveAsCommand { get; internal set; }

        private bool CanImport(object parameter)
        {
            // Import is always allowed.
            return true;
        } 

        #endregion


        /// <summary>
        /// This tab shows no preview, so there is nothing to draw.
        /// </summary>
        public override void DrawPicture()
        {
        }
    }
}
