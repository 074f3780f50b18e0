/*
 * Backs a WPF form where the user picks a light or a distribution box, previews it and passes it
 * to ExportQpdProductToAutocad. Choosing a product type moves CurrentElectricProduct to the first
 * item of the matching list. Choosing a mounting type filters Lights by QpdServerID, and that
 * filter can itself replace the current product. Each selection change re-announces the dependent
 * visibility properties and calls DrawPicture, which renders a preview from a deep clone of the
 * current product. A non-empty OldDeviceHandle puts the form into update mode, and exporting or
 * cancelling clears it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brarania.BusinessLayerEntities;
using Brarania.BusinessLayerLogic;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using Welvidor.GlobalEntities;

namespace Brarania.Application.ViewModels
{
    public class ElectricProductViewModel : ViewmodelBase
    {
        #region private members

        private LightService lightServ;
        private DistributionBoxService distributionBoxServ;

        ElectricProduct mCurrentElectricProduct;
        List<Light> mLights;
        List<DistributionBox> mDistributionBoxes;

        /// <summary>
        /// Undefined means nothing has been chosen yet; the visibility getters and CanDrawPicture
        /// branch on it.
        /// </summary>
        private eElectricProductType selectedProductType = eElectricProductType.Undefined;
        /// <summary>
        /// Kept in the view model rather than read from the product, so it survives switching
        /// between products and is pushed onto each light that becomes current.
        /// </summary>
        private eMountType selectedMountingType = eMountType.Undefined;

        /// <summary>
        /// Empty or null means export mode; any other value means an existing device is being
        /// updated, which drives ButtonText and CancelButtonsVisibility.
        /// </summary>
        private string oldDeviceHandle;

        private bool isAdditionalText;
        /// <summary>
        /// Only used at export time, when it is copied onto a distribution box.
        /// </summary>
        string selectedSign;


        #endregion

        #region constructor

        public ElectricProductViewModel()
        {
            // Both services share this one error handler instance.
            IErrorHandler err = new ErrorHandler();
            lightServ = new LightService(err);
            distributionBoxServ = new DistributionBoxService(err);

            // The place command can run only while a product with a non-null QpdServerID is
            // current.
            PlaceElectricProductInCadCommand = new RelayCommand(PlaceElectricProductInCad, CanExecutePlaceElectricProductInCadCommand);
            CancelUpdateCommand = new RelayCommand(CancelUpdate);

            // Goes through the property so that PropertyChanged is raised for the sign binding.
            SelectedSign = null;
        }
        

        #endregion

        #region properties

        public ElectricProduct CurrentElectricProduct
        {
            get
            {
                return mCurrentElectricProduct;
            }
            set
            {
                if (mCurrentElectricProduct != value)
                {
                    mCurrentElectricProduct = value;

                    if (mCurrentElectricProduct != null)
                    {
                        Light light = mCurrentElectricProduct as Light;
                        if (light != null)
                        {
                            // A newly selected light takes on the view model's mounting type, so
                            // the mounting choice carries over to whichever light is picked; this
                            // writes into the shared list item itself.
                            light.MountingType = SelectedMountingType;
                            OnPropertyChanged("SelectedMountingType");
                        }

                    }

                    OnPropertyChanged("CurrentElectricProduct");
                    OnPropertyChanged("visibilityForLight");
                    OnPropertyChanged("visibilityForLightSourceSelection");
                    OnPropertyChanged("SelectedSign");
                    OnPropertyChanged("visibilityForSign");
                    // With a null product, CanDrawPicture returns false and DrawPicture shows the
                    // no-image resource.
                    DrawPicture();
                }
            }
        }

        public Visibility CancelButtonsVisibility
        {
            get
            {
                if (string.IsNullOrEmpty(OldDeviceHandle))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            // The value is computed from OldDeviceHandle, so the setter ignores its input; the
            // OldDeviceHandle setter is what refreshes this binding.
            private set { }
        }

        public string Logo
        {
            get
            {
                // Built by plain string concatenation onto the installation directory with a
                // backslash separator.
                return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\brarania_logo.png";
            }
        }

        public string StaticImage
        {
            get
            {
                return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\light.png";
            }
        }

        public eElectricProductType SelectedProductType
        {
            get
            {
                return selectedProductType;
            }
            set
            {
                if (selectedProductType != value)
                {
                    selectedProductType = value;

                    // If the box list is empty, FirstOrDefault yields null and the form falls back
                    // to the no-image preview. Reading DistributionBoxes may trigger the first
                    // service load.
                    if (selectedProductType == eElectricProductType.DistributionBox && !(CurrentElectricProduct is DistributionBox))
                    {
                        CurrentElectricProduct = DistributionBoxes.FirstOrDefault<DistributionBox>();
                    }
                    if (selectedProductType == eElectricProductType.Light && !(CurrentElectricProduct is Light))
                    {
                        // Reads the Lights getter, so when a mounting type is already chosen the
                        // first light picked is the first one matching that mounting. The getter's
                        // own replacement branch does not fire here because the current product is
                        // not a Light.
                        CurrentElectricProduct = Lights.FirstOrDefault<Light>();
                    }


                    OnPropertyChanged("SelectedProductType");
                    OnPropertyChanged("CurrentElectricProduct");
                    OnPropertyChanged("visibilityForLight");
                    OnPropertyChanged("visibilityForMounting");
                    OnPropertyChanged("visibilityForMountingTypeSelection");
                    OnPropertyChanged("visibilityForLightSourceSelection");
                    OnPropertyChanged("SelectedSign");
                    OnPropertyChanged("visibilityForSign");

                    DrawPicture();
                }
            }

        }

        public eMountType SelectedMountingType
        {
            get
            {
                return selectedMountingType;
            }
            set
            {

                // Writes only on a real change, which keeps the notification chain and redraw from
                // repeating.
                if (selectedMountingType != value)
                {
                    selectedMountingType = value;
                    // The current light's MountingType is kept in step with the selection.
                    Light light = mCurrentElectricProduct as Light;
                    if (light != null)
                    {
                        light.MountingType = value;
                    }


                    // Raising Lights makes the bound list re-read the getter, which re-filters and
                    // may swap CurrentElectricProduct to the first matching light.
                    OnPropertyChanged("Lights");
                    OnPropertyChanged("CurrentElectricProduct");
                    OnPropertyChanged("SelectedMountingType");
                    OnPropertyChanged("visibilityForMountingTypeSelection");
                    OnPropertyChanged("visibilityForLight");
                    OnPropertyChanged("visibilityForLightSourceSelection");

                    DrawPicture();
                }
            }

        }

        public string SelectedSign
        {
            get
            {
                return selectedSign;
            }
            set
            {
                // Unlike the other setters there is no equality check, so every assignment raises
                // PropertyChanged.
                selectedSign = value;
                OnPropertyChanged("SelectedSign");
            }

        }

        #region "Visibilities"

        public Visibility visibilityForMounting
        {
            get
            {
                if (SelectedProductType != eElectricProductType.Light)
                {
                    // Hidden rather than Collapsed, so the control keeps its layout space.
                    return Visibility.Hidden;
                }
                else
                {
                       return Visibility.Visible;
                }

            }
        }

        public Visibility visibilityForLight
        {
            get
            {
                if (SelectedProductType != eElectricProductType.Light)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    // Light details stay hidden until a mounting type is chosen.
                    if (SelectedMountingType == eMountType.Undefined)
                    {
                        return Visibility.Hidden;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }                   
                }
            }
        }

        public Visibility visibilityForMountingTypeSelection
        {
            get
            {
                // The mounting selector appears only while Light is the product type and no
                // mounting has been picked yet; once chosen, it hides itself.
                if (visibilityForMounting == Visibility.Hidden)
                {
                    return visibilityForMounting;
                }
                else
                {
                    if (SelectedMountingType != eMountType.Undefined)
                    {
                        return Visibility.Hidden;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
            }
        }

        public Visibility visibilityForLightSourceSelection
        {
            get
            {
                if (visibilityForLight == Visibility.Hidden)
                {
                    return visibilityForLight;
                }
                else
                {
                    // Light-source selection is shown only when light details are visible but no
                    // light is current. For example, with mounting Recessed and no light whose
                    // QpdServerID matches, the filter sets the product to null and this returns
                    // Visible.
                    if ((mCurrentElectricProduct as Light) != null)
                    {
                        return Visibility.Hidden;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }               
                }
            }
        }

        public Visibility visibilityForSign
        {
            get
            {
                // A sign is offered only for distribution boxes that carry additional text.
                if (SelectedProductType != eElectricProductType.DistributionBox || !IsAdditionalText)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }

            }
        }

        #endregion

       


        public List<Light> Lights
        {
            get
            {
                if (mLights == null)
                {
                    // Lazy load on first read; GetAllLights assigns mLights through the Lights
                    // setter.
                    GetAllLights();
                }

                if (SelectedMountingType != eMountType.Undefined)
                {
                    // The mounting enum name is converted to display text and split on spaces. A
                    // light matches only if its QpdServerID contains every resulting word as a
                    // substring; for two-word text, both words must appear. Lights with a null
                    // QpdServerID never match.
                    String mounting = MountingConverter.ConvertMounting(SelectedMountingType.ToString(), false);
                    String[] splitted = mounting.Split(' ');
                    List<Light> mountedLights = mLights.Where(l => l.QpdServerID != null && splitted.All(l.QpdServerID.Contains)).ToList();
                    // The getter has a side effect. When a light is current but falls outside the
                    // filter, it is replaced by the first match, or null. That raises
                    // notifications and redraws from inside a property read.
                    if (SelectedProductType == eElectricProductType.Light && 
                        mCurrentElectricProduct is Light && 
                        !mountedLights.Contains<ElectricProduct>(CurrentElectricProduct))
                    {
                        CurrentElectricProduct = mountedLights.FirstOrDefault();
                    }

                    // When filtering, a new list is built on every read; otherwise the cached list
                    // itself is returned.
                    return mountedLights;
                }
                else
                {
                    return mLights;
                }

            }
            set
            {
                if (mLights != value)
                {
                    mLights = value;
                    OnPropertyChanged("Lights");
                }
            }
        }

        public List<DistributionBox> DistributionBoxes
        {
            get
            {
                // Lazy load on first read; no filtering applies to boxes.
                if (mDistributionBoxes == null)
                {
                    GetAllDistributionBoxes();
                }

                return mDistributionBoxes;
            }

            set
            {
                if (mDistributionBoxes != value)
                {
                    mDistributionBoxes = value;
                    OnPropertyChanged("DistributionBoxes");
                }
            }
        }

        public string OldDeviceHandle
        {
            get
            {
                return oldDeviceHandle;
            }

            set
            {
                // No equality check, so every assignment, including null, refreshes ButtonText and
                // CancelButtonsVisibility.
                oldDeviceHandle = value;

                OnPropertyChanged("ButtonText");
                OnPropertyChanged("CancelButtonsVisibility");
            }
        }

        public bool IsAdditionalText
        {
            get
            {
                return isAdditionalText;
            }
            set
            {
                // Copied onto the product at export. It also gates visibilityForSign, so both
                // bindings are refreshed here.
                isAdditionalText = value;
                OnPropertyChanged("SelectedSign");
                OnPropertyChanged("visibilityForSign");
            }
        }

        public string ButtonText
        {
            get
            {
                // Export when no device handle is held, Update when one is.
                if (string.IsNullOrEmpty(OldDeviceHandle))
                {
                    return "Export";
                }
                else
                {
                    return "Update";
                }

            }
            private set { }
        }
        #endregion properties

        #region methods

        public void GetAllLights()
        {
            // Assigns through the setter so bound views are notified. The ForEach then reads
            // mLights, which that setter has just filled.
            Lights = lightServ.GetAllLights();
            mLights.ForEach(l =>
            {
                // Each light gets its Q attribute loaded by the service right after listing.
                lightServ.GetQAttribute(l);
            });

         
        }

        public void GetAllDistributionBoxes()
        {
            DistributionBoxes = distributionBoxServ.GetAllDistributionBoxes();

           

        }

        public Array ProductTypes
        {
            get
            {
                Array types = Enum.GetValues(typeof(eElectricProductType));
                List<object> resultList = new List<object>();
                foreach (var type in types)
                {
                    // Undefined is left out, so the user can only pick real types.
                    if (!type.Equals(eElectricProductType.Undefined))
                    {
                        resultList.Add(type);
                    }
                }
                return resultList.ToArray();
            }
        }

        public Array MountingTypes
        {
            get
            {
                Array types = Enum.GetValues(typeof(eMountType));
                List<object> resultList = new List<object>();
                foreach (var type in types)
                {
                    if (!type.Equals(eMountType.Undefined))
                    {
                        // The list holds converted display strings rather than eMountType values.
                        resultList.Add(MountingConverter.ConvertMounting(type.ToString(), false));
                    }
                }
                return resultList.ToArray();
            }
        }

        public Array Signs
        {
            get
            {
                // A fixed set of ten letters, with a new array built on every read.
                List<string> signs = new List<string>() { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J" };
                return signs.ToArray();
            }
        }

        public override void DrawPicture()
        {
            if (CanDrawPicture())
            {
                var picture = new BitmapImage();

                // The preview is built from a deep clone, so whatever GetPicture writes into the
                // clone does not touch the selected product.
                ElectricProduct productClone = Utils.DeepClone(mCurrentElectricProduct);

                if (productClone != null)
                {
                    new ServiceUtils().GetPicture(productClone, true, true);
                    picture.BeginInit();
                    // The image bytes are copied into a fresh MemoryStream, so the clone's own
                    // stream can be closed afterwards.
                    picture.StreamSource = new MemoryStream(productClone.Image.ToArray());
                    picture.EndInit();
                    productClone.Image.Close();
                    // A frozen BitmapImage is immutable and can be used across threads in WPF.
                    picture.Freeze();
                }

                Image = picture;
            }
            else
            {
                Image = new BitmapImage(new Uri(InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\noImage.gif"));
            }
        }

        public void PlaceElectricProductInCad(object parameter)
        {
            Light light = mCurrentElectricProduct as Light;
            DistributionBox dBox = mCurrentElectricProduct as DistributionBox;
            if (light != null)
            {
                // Export-time options are written onto the product just before its Q attribute is
                // refreshed and it is exported. A light takes no sign; only a box does.
                light.IsAdditionalText = IsAdditionalText;
                lightServ.GetQAttribute(light);
                // OldDeviceHandle is passed through, so in update mode the existing device is
                // targeted. The serializer type matches the concrete product.
                lightServ.QpdServiceImpl.ExportQpdProductToAutocad(CurrentElectricProduct,
                    new BraraniaSerializer<Light>(), OldDeviceHandle);

            }
            else if (dBox != null)
            {
                dBox.IsAdditionalText = IsAdditionalText;
                dBox.Sign = SelectedSign;
                distributionBoxServ.GetQAttribute(dBox);
                distributionBoxServ.QpdServiceImpl.ExportQpdProductToAutocad(CurrentElectricProduct,
                    new BraraniaSerializer<DistributionBox>(), OldDeviceHandle);
            }

            // Clearing the handle returns the form to export mode, whichever branch ran.
            OldDeviceHandle = null;
           

           
        }

        public void CancelUpdate(object parameter)
        {
            // Leaves update mode without exporting anything.
            OldDeviceHandle = null;
        }

        private bool CanDrawPicture()
        {
            if (mCurrentElectricProduct != null)
            {
                // Only the current mounting selection is checked, not the product type. A box
                // therefore also draws when a mounting type is still selected.
                switch (SelectedMountingType)
                {
                    case eMountType.FlushSeiling:
                    case eMountType.Recessed:
                    case eMountType.RecessedVertical:
                    case eMountType.Suspended:
                    case eMountType.PendantEvacF:
                        {
                            return true;
                        }
                    // With no mounting chosen, only a distribution box gets a preview.
                    case eMountType.Undefined:
                        {
                            // Distribution boxes have no mounting type.
                            return mCurrentElectricProduct is DistributionBox;
                        }
                    default:
                        // Any eMountType value not listed above throws, so a new mounting type
                        // needs a case here or every redraw with it selected will fail.
                        throw new Exception("Mounting type not handled");
                }

            }

            return false;
        }

        #endregion


        public ICommand PlaceElectricProductInCadCommand { get; internal set; }

        public ICommand CancelUpdateCommand { get; internal set; }

        private bool CanExecutePlaceElectricProductInCadCommand(object parameter)
        {
            return mCurrentElectricProduct != null && mCurrentElectricProduct.QpdServerID != null;
        }

    }
}
