/*
 * View model for a hood configuration screen. The user picks a hood from the list that HoodService
 * supplies, then enters dimensions in millimetres and material IDs. Each edit is written into the
 * one shared HoodBuildInfo, raises change notifications for every property derived from it, and
 * calls DrawPicture, which renders a preview on a background task from deep copies and shows only
 * the newest result. Visibility properties show or hide inputs according to the selected hood's
 * product code. The place command exports a snapshot of the hood, passing OldDeviceHandle, which
 * switches the screen between "Export" and "Update". It then resets the four holes and clears the
 * handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Brarania.BusinessLayerLogic;
using System.Windows.Automation;
using Brarania.BusinessLayerEntities;
using System.Windows;
using Welvidor.GlobalEntities;
using Welvidor.IRTParams;
namespace Brarania.Application.ViewModels
{
    public class HoodViewModel : ViewmodelBase
    {
        /// <summary>
        /// Data source for hoods and material lists, and the target of the export; it is assigned
        /// in the constructor after hoodBuildInfo, so the material getters check it for null.
        /// </summary>
        private HoodService serv;
        /// <summary>
        /// The single build-info object that every dimension and material property reads and
        /// writes; replacing it through the hoodBuildInfo setter re-notifies all of them.
        /// </summary>
        private HoodBuildInfo m_hoodBuildInfo;
        private Hood mCurrentHood
        {
            get;
            set;
        }
        /// <summary>
        /// Non-empty while an existing placed device is being edited; ButtonText and
        /// CancelButtonsVisibility are derived from it, and PlaceHoodInCad passes it to the export.
        /// </summary>
        private string oldDeviceHandle;
        /// <summary>
        /// Counts the pictures started, so only the latest one is shown.
        /// </summary>
        private int m_Drawings;
        public HoodViewModel()
        {
            // Assigning hoodBuildInfo through its setter already runs DrawPicture; with no hood
            // selected, that shows the placeholder image, which the next steps set again.
            IErrorHandler errorHandler = new ErrorHandler();
            hoodBuildInfo = new HoodBuildInfo();
            serv = new HoodService(errorHandler);
            // The command's CanExecute is CanExecutePlaceHoodInCadCommand, so export is only
            // offered when a hood and the required materials are set and a picture can be drawn.
            PlaceHoodInCadCommand = new RelayCommand(PlaceHoodInCad, CanExecutePlaceHoodInCadCommand);
            CancelUpdateCommand = new RelayCommand(CancelUpdate);
            Image = new BitmapImage(new Uri(InstallationInfo.GetInstance().GetInstallationDirectory() + @"\Resources\noImage.gif"));
        }

        private bool checkBoxChecked;


        /// <summary>
        /// Visible only while OldDeviceHandle holds a handle; the OldDeviceHandle setter raises the
        /// notification, and the empty setter exists only to satisfy the binding shape.
        /// </summary>
        public Visibility CancelButtonsVisibility
        {
            get
            {
                return string.IsNullOrEmpty(OldDeviceHandle) ? Visibility.Collapsed : Visibility.Visible;
            }
            private set
            {

            }
        }

        public string Logo
        {
            get
            {
                return InstallationInfo.GetInstance().GetInstallationDirectory() + @"\Resources\brarania_logo.png";
            }
        }

        /// <summary>
        /// Changing the hood resets dimensions when the shape changes and then refreshes every
        /// dependent binding and the preview.
        /// </summary>
        public Hood CurrentHood
        {
            get { return mCurrentHood; }
            set
            {
                if (mCurrentHood != value)
                {
                    // The reset only happens when switching between two non-null hoods whose
                    // left-handed, right-handed or T-shaped flags differ; for example, going from
                    // a left-handed hood to a T-shaped one zeroes all six dimensions, but
                    // JacketHeight is kept.
                    if (mCurrentHood != null && value != null)
                    {

                        if (mCurrentHood.IsLeftHanded() != value.IsLeftHanded() || mCurrentHood.IsRightHanded() != value.IsRightHanded() || mCurrentHood.IsTShaped() != value.IsTShaped())
                        {
                            hoodBuildInfo.Length.SetValue(0, LengthUnits.mm);
                            hoodBuildInfo.LengthExtra.SetValue(0, LengthUnits.mm);
                            hoodBuildInfo.Width.SetValue(0, LengthUnits.mm);
                            hoodBuildInfo.WidthLeft.SetValue(0, LengthUnits.mm);
                            hoodBuildInfo.WidthRight.SetValue(0, LengthUnits.mm);
                            hoodBuildInfo.Height.SetValue(0, LengthUnits.mm);
                        }
                    }
                    // When the new value is null, the field is cleared but no notification is
                    // raised and no picture is drawn.
                    mCurrentHood = value;
                    if (mCurrentHood != null)
                    {
                        // An "-L-LEFT" hood has no right width, so that width is zeroed; an
                        // "-L-RIGHT" hood zeroes the left width in the same way. The match ignores
                        // case.
                        if (mCurrentHood.ProductCode.ToUpper().Contains("-L-LEFT"))
                        {
                            hoodBuildInfo.WidthRight.SetValue(0, LengthUnits.mm);
                        }
                        if (mCurrentHood.ProductCode.ToUpper().Contains("-L-RIGHT"))
                        {
                            hoodBuildInfo.WidthLeft.SetValue(0, LengthUnits.mm);
                        }
                        OnPropertyChanged("CurrentHood");
                        OnPropertyChanged("HoodHeight");
                        OnPropertyChanged("HoodWidth");
                        OnPropertyChanged("HoodWidthExtra");
                        OnPropertyChanged("HoodWidthLeft");
                        OnPropertyChanged("HoodWidthRight");
                        OnPropertyChanged("HoodLength");
                        OnPropertyChanged("HoodLengthExtra");
                        OnPropertyChanged("ExtraVisibilityLength");
                        OnPropertyChanged("ExtraVisibilityRight");
                        OnPropertyChanged("ExtraVisibilityLeft");
                        OnPropertyChanged("ExtraRightVisibility");
                        OnPropertyChanged("ExtraLeftVisibility");
                        OnPropertyChanged("VisibilityMaterial");
                        OnPropertyChanged("VisibilityExtraMaterial");
                        // DrawPicture runs last so that it reads the hood and dimensions as they
                        // are after the resets above.
                        OnPropertyChanged("hoodBuildInfo");
                        this.DrawPicture();
                    }
                }
            }
        }

        /// <summary>
        /// Replacing the build info re-raises the dimension and material notifications and redraws,
        /// so the UI shows the new object's values; MaterialID here still reads the view model's
        /// own field, not the new object's.
        /// </summary>
        public HoodBuildInfo hoodBuildInfo
        {
            get
            {
                return m_hoodBuildInfo;
            }
            set
            {
                if (value != m_hoodBuildInfo)
                {
                    m_hoodBuildInfo = value;
                    OnPropertyChanged("hoodBuildInfo");
                    OnPropertyChanged("HoodHeight");
                    OnPropertyChanged("HoodWidth");
                    OnPropertyChanged("HoodWidthExtra");
                    OnPropertyChanged("HoodWidthLeft");
                    OnPropertyChanged("HoodWidthRight");
                    OnPropertyChanged("HoodLength");
                    OnPropertyChanged("HoodLengthExtra");

                    OnPropertyChanged("JacketHeight");
                    OnPropertyChanged("MaterialID");
                    OnPropertyChanged("MaterialForSidesID");
                    OnPropertyChanged("MaterialForRoofID");

                    this.DrawPicture();
                }
            }
        }

        /// <summary>
        /// Defaults shown before any material is chosen; they live in the view model and reach
        /// hoodBuildInfo only when the matching setter runs. The sides and roof defaults equal what
        /// ValidateMaterial maps "R" and "E" to.
        /// </summary>
        private string m_materialID = "1";
        private string m_materialForSidesID = "82";
        private string m_materialForRoofID = "69";

        /// <summary>
        /// Each read asks the service again, so every notification or rebinding gets a freshly
        /// built list; the empty setters only give bindings a property to attach to.
        /// </summary>
        public List<Material> Materials
        {
            get { return GetAllMaterials(); }
            private set { }
        }
        public List<Material> MaterialsForSides
        {
            get { return GetAllMaterialsForSides(); }
            private set { }
        }
        public List<Material> MaterialsForRoof
        {
            get { return GetAllMaterialsForRoof(); }
            private set { }
        }
        public ObservableCollection<Hood> Hoods
        {
            // A new collection is built on every read, so the returned instance is never updated
            // in place.
            get { return new ObservableCollection<Hood>(GetAllHoods()); }
            private set { }
        }



        /// <summary>
        /// Reads and writes in millimetres; the equality guard keeps an unchanged value from
        /// triggering another notification and redraw. The other plain dimension properties work
        /// the same way.
        /// </summary>
        public decimal HoodHeight
        {
            get { return m_hoodBuildInfo.Height.GetValue(LengthUnits.mm); }
            set
            {
                if (this.HoodHeight != value)
                {
                    m_hoodBuildInfo.Height.SetValue(value, LengthUnits.mm);
                    OnPropertyChanged("HoodHeight");
                    this.DrawPicture();
                }
            }
        }

        public decimal HoodWidth
        {
            get { return m_hoodBuildInfo.Width.GetValue(LengthUnits.mm); }
            set
            {
                if (this.HoodWidth != value)
                {
                    m_hoodBuildInfo.Width.SetValue(value, LengthUnits.mm);
                    OnPropertyChanged("HoodWidth");
                    this.DrawPicture();
                }
            }
        }

        /// <summary>
        /// Stores the flag without raising a change notification, so bindings that read it are not
        /// told of changes.
        /// </summary>
        public bool CheckBox_Checked
        {
            get
            {
                return checkBoxChecked;
            }
            set
            {
                if (checkBoxChecked != value)
                {
                    checkBoxChecked = value;
                }
            }
        }

        /// <summary>
        /// Extra width is derived, not stored: it is the part of Length not covered by the side
        /// widths.
        /// </summary>
        public decimal HoodWidthExtra
        {
            get
            {
                // L-left or L-right = h-width 
                // if left: 
                if (mCurrentHood != null)
                {
                    // Left-handed: extra = Length − WidthLeft, for example 2000 − 400 = 1600.
                    // Right-handed uses WidthRight instead. Any other hood subtracts both, for
                    // example 2000 − 500 − 400 = 1100.
                    if (mCurrentHood.IsLeftHanded())
                    {
                        return m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) - m_hoodBuildInfo.WidthLeft.GetValue(LengthUnits.mm);
                    }
                    else if (mCurrentHood.IsRightHanded())
                    {
                        return m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) - m_hoodBuildInfo.WidthRight.GetValue(LengthUnits.mm);
                    }
                    return m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) - m_hoodBuildInfo.WidthRight.GetValue(LengthUnits.mm) - m_hoodBuildInfo.WidthLeft.GetValue(LengthUnits.mm);
                }
                return decimal.Zero;
            }
            set
            {
                // Setting the extra width keeps Length fixed and moves the difference into a side
                // width; this path reads mCurrentHood without a null check, so a hood must be
                // selected.
                if (this.HoodWidthExtra != value)
                {
                    if (mCurrentHood.IsLeftHanded())
                    {
                        // Left-handed: WidthLeft = Length − value, for example 2000 − 1500 = 500,
                        // so the getter gives back 1500.
                        var leftValue = m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) - value;
                        m_hoodBuildInfo.WidthLeft.SetValue(leftValue, LengthUnits.mm);
                        OnPropertyChanged("HoodWidthExtra");
                        OnPropertyChanged("HoodWidthLeft");

                    }
                    else if (mCurrentHood.IsRightHanded())
                    {
                        var rightValue = m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) - value;
                        m_hoodBuildInfo.WidthRight.SetValue(rightValue, LengthUnits.mm);
                        OnPropertyChanged("HoodWidthExtra");
                        OnPropertyChanged("HoodWidthRight");
                    }
                    else
                    {
                        // Non-handed hoods keep WidthLeft and put the rest into WidthRight, for
                        // example 2000 − 1100 − 400 = 500, so Right + Left + extra still equals
                        // Length.
                        var extraValue = m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) - value - m_hoodBuildInfo.WidthLeft.GetValue(LengthUnits.mm);
                        m_hoodBuildInfo.WidthRight.SetValue(extraValue, LengthUnits.mm);
                        OnPropertyChanged("HoodWidthExtra");
                        OnPropertyChanged("HoodWidthRight");
                    }

                    this.DrawPicture();
                }
            }
        }

        /// <summary>
        /// Setting the right width shifts the difference into the left width, so Length and the
        /// extra width stay unchanged. The setter is ignored for "-L-LEFT" hoods.
        /// </summary>
        public decimal HoodWidthRight
        {
            get { return m_hoodBuildInfo.WidthRight.GetValue(LengthUnits.mm); }
            set
            {
                if (this.HoodWidthRight != value && !mCurrentHood.ProductCode.ToUpper().Contains("-L-LEFT"))
                {
                    // This reduces to WidthLeft = oldRight + oldLeft − value. With Length 2000,
                    // Right 500 and Left 400 (extra 1100), setting Right to 700 gives Left 200,
                    // and the extra width stays 1100.
                    var widthLeft = m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) - value - (m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) - m_hoodBuildInfo.WidthRight.GetValue(LengthUnits.mm) - m_hoodBuildInfo.WidthLeft.GetValue(LengthUnits.mm));
                    m_hoodBuildInfo.WidthRight.SetValue(value, LengthUnits.mm);
                    m_hoodBuildInfo.WidthLeft.SetValue(widthLeft, LengthUnits.mm);
                    OnPropertyChanged("HoodWidthRight");
                    OnPropertyChanged("HoodWidthLeft");
                    this.DrawPicture();
                }
            }
        }
        /// <summary>
        /// Setting the left width keeps WidthRight and the extra width and grows or shrinks Length
        /// by the change. The setter is ignored for "-L-RIGHT" hoods.
        /// </summary>
        public decimal HoodWidthLeft
        {
            get { return m_hoodBuildInfo.WidthLeft.GetValue(LengthUnits.mm); }
            set
            {
                if (this.HoodWidthLeft != value && !mCurrentHood.ProductCode.ToUpper().Contains("-L-RIGHT"))
                {
                    // This reduces to Length = oldLength + value − oldLeft. With Length 2000,
                    // Right 500 and Left 400, setting Left to 600 gives Length 2200, and the extra
                    // width stays 1100.
                    var length = m_hoodBuildInfo.WidthRight.GetValue(LengthUnits.mm) + value + (m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) - m_hoodBuildInfo.WidthRight.GetValue(LengthUnits.mm) - m_hoodBuildInfo.WidthLeft.GetValue(LengthUnits.mm));
                    m_hoodBuildInfo.WidthLeft.SetValue(value, LengthUnits.mm);
                    m_hoodBuildInfo.Length.SetValue(length, LengthUnits.mm);
                    OnPropertyChanged("HoodWidthLeft");
                    OnPropertyChanged("HoodLength");
                    this.DrawPicture();
                }
            }
        }
        /// <summary>
        /// HoodWidthExtra is derived from Length, so it is re-notified here as well.
        /// </summary>
        public decimal HoodLength
        {
            get { return m_hoodBuildInfo.Length.GetValue(LengthUnits.mm); }
            set
            {
                if (this.HoodLength != value)
                {
                    m_hoodBuildInfo.Length.SetValue(value, LengthUnits.mm);
                    OnPropertyChanged("HoodLength");
                    OnPropertyChanged("HoodWidthExtra");
                    this.DrawPicture();
                }
            }
        }

        public decimal HoodLengthExtra
        {
            get { return m_hoodBuildInfo.LengthExtra.GetValue(LengthUnits.mm); }
            set
            {
                if (this.HoodLengthExtra != value)
                {
                    m_hoodBuildInfo.LengthExtra.SetValue(value, LengthUnits.mm);
                    OnPropertyChanged("HoodLengthExtra");
                    this.DrawPicture();
                }
            }
        }
        public decimal JacketHeight
        {
            get { return m_hoodBuildInfo.JacketHeight.GetValue(LengthUnits.mm); }
            set
            {
                if (this.JacketHeight != value)
                {
                    m_hoodBuildInfo.JacketHeight.SetValue(value, LengthUnits.mm);
                    OnPropertyChanged("JacketHeight");
                    this.DrawPicture();
                }
            }
        }

        /// <summary>
        /// Writes both the view model's field and hoodBuildInfo.MaterialID, so CanDrawPicture,
        /// which checks the build info, sees the choice.
        /// </summary>
        public string MaterialID
        {
            get
            {
                return this.m_materialID;
            }
            set
            {
                if (this.MaterialID != value)
                {
                    this.m_materialID = hoodBuildInfo.MaterialID = value;
                    OnPropertyChanged("MaterialID");
                    this.DrawPicture();
                }
            }
        }

        public string MaterialForSidesID
        {
            get
            {
                return this.m_materialForSidesID;
            }
            set
            {

                // The incoming value is mapped before the comparison, so setting "R" while the
                // field already holds "82" counts as no change and does not redraw.
                var materialID = this.ValidateMaterial(value);
                if (this.MaterialForSidesID != materialID)
                {
                    this.m_materialForSidesID = hoodBuildInfo.MaterialForSidesID = materialID;
                    OnPropertyChanged("MaterialForSidesID");
                    this.DrawPicture();
                }
            }
        }

        /// <summary>
        /// Only the exact strings "R" and "E" are replaced, by "82" and "69"; any other value,
        /// including null, is returned as given.
        /// </summary>
        private string ValidateMaterial(string value)
        {
            var materialID = value;
            switch (materialID)
            {
                case "R":
                    materialID = "82";
                    break;
                case "E":
                    materialID = "69";
                    break;
            }
            return materialID;
        }


        public string MaterialForRoofID
        {
            get
            {
                return this.m_materialForRoofID;
            }
            set
            {
                var materialID = this.ValidateMaterial(value);
                if (this.MaterialForRoofID != materialID)
                {
                    this.m_materialForRoofID = hoodBuildInfo.MaterialForRoofID = materialID;
                    OnPropertyChanged("MaterialForRoofID");
                    this.DrawPicture();
                }
            }
        }

        /// <summary>
        /// Has no equality guard: every assignment, even of the same value, refreshes the button
        /// text and visibility and redraws.
        /// </summary>
        public string OldDeviceHandle
        {
            get { return oldDeviceHandle; }
            set
            {
                oldDeviceHandle = value;
                OnPropertyChanged("ButtonText");
                OnPropertyChanged("CancelButtonsVisibility");
                DrawPicture();
            }
        }

        /// <summary>
        /// An empty or null handle means a new placement ("Export"); a handle means the existing
        /// device is replaced ("Update").
        /// </summary>
        public string ButtonText
        {
            get { return string.IsNullOrEmpty(OldDeviceHandle) ? "Export" : "Update"; }
            private set { }
        }

        public Visibility ExtraVisibilityLength
        {
            get
            {
                // Visible for product codes containing "-L-", or ending in "-T" except exactly
                // "EVAC-T". Case is ignored, so "ab-t" is visible and "evac-t" is collapsed.
                return CurrentHood != null && !string.IsNullOrEmpty(CurrentHood.ProductCode) && (CurrentHood.ProductCode.ToUpper().Contains("-L-") ||
                    (CurrentHood.ProductCode.ToUpper().EndsWith("-T") && !CurrentHood.ProductCode.ToUpper().Equals("EVAC-T")))
                    ? Visibility.Visible : Visibility.Collapsed;
            }
            private set { }
        }
        public Visibility ExtraVisibilityRight
        {
            get
            {
                // Same rule as the left input: only codes ending in "-T" other than "EVAC-T".
                return CurrentHood != null && !string.IsNullOrEmpty(CurrentHood.ProductCode) && CurrentHood.ProductCode.ToUpper().EndsWith("-T") && !CurrentHood.ProductCode.ToUpper().Equals("EVAC-T")
                    ? Visibility.Visible : Visibility.Collapsed;
            }
            private set { }
        }
        public Visibility ExtraVisibilityLeft
        {
            get
            {
                return CurrentHood != null && !string.IsNullOrEmpty(CurrentHood.ProductCode) && CurrentHood.ProductCode.ToUpper().EndsWith("-T") && !CurrentHood.ProductCode.ToUpper().Equals("EVAC-T")
                    ? Visibility.Visible : Visibility.Collapsed;
            }
            private set { }
        }
        public Visibility ExtraRightVisibility
        {
            get
            {
                // Also shown for left-handed hoods, which have no T-shaped code but need this
                // input.
                var visible = this.ExtraVisibilityRight;
                if (visible != Visibility.Visible)
                {
                    if (CurrentHood != null && CurrentHood.IsLeftHanded())
                    {
                        visible = Visibility.Visible;
                    }
                }
                return visible;
            }
        }
        public Visibility ExtraLeftVisibility
        {
            get
            {
                // Mirrors ExtraRightVisibility: also shown for right-handed hoods.
                var visible = this.ExtraVisibilityLeft;
                if (visible != Visibility.Visible)
                {
                    if (CurrentHood != null && CurrentHood.IsRightHanded())
                    {
                        visible = Visibility.Visible;
                    }
                }
                return visible;
            }
        }
        public Visibility VisibilityMaterial
        {
            get
            {
                // Inverts VisibilityExtraMaterial, which returns only Visible or Collapsed, so
                // exactly one of the single-material input and the sides/roof material inputs is
                // shown.
                switch (VisibilityExtraMaterial)
                {
                    case Visibility.Visible:
                        return Visibility.Collapsed;
                    case Visibility.Collapsed:
                        return Visibility.Visible;
                    case Visibility.Hidden:
                        return Visibility.Hidden;
                    default:
                        return Visibility.Visible;
                }
            }
            private set { }
        }
        public Visibility VisibilityExtraMaterial
        {
            get
            {
                // Visible when the code contains "EVAC-T" or "EVAC-F", ignoring case; those hoods
                // use separate side and roof materials.
                return CurrentHood != null && !string.IsNullOrEmpty(CurrentHood.ProductCode) && (CurrentHood.ProductCode.ToUpper().Contains("EVAC-T") || CurrentHood.ProductCode.ToUpper().Contains("EVAC-F")) ? Visibility.Visible : Visibility.Collapsed;
            }
            private set { }
        }

        /// <summary>
        /// Overrides base method. Each task draws its own copy of the hood and its build info,
        /// taken on the calling (UI) thread, and only the latest call's picture is shown.
        /// </summary>
        public override void DrawPicture()
        {
            // Every call claims a new number, including calls that show the placeholder, so any
            // task still running becomes stale and its result is dropped.
            int drawing = ++m_Drawings;
            if (this.CanDrawPicture())
            {
                // Deep copies are taken on the calling thread, so the background task never
                // touches objects the UI may edit while it runs.
                Hood hood = Utils.DeepClone<Hood>(mCurrentHood);
                HoodBuildInfo buildInfo = Utils.DeepClone<HoodBuildInfo>(m_hoodBuildInfo);
                Task<BitmapImage>.Factory.StartNew(() =>
                {
                    var image = new BitmapImage();
                    if (hood != null)
                    {
                        hood.hoodBuildInfo = buildInfo;
                        ServiceUtils serviceUtils = new ServiceUtils();
                        // The picture is read from hood.Image after this call, so the service is
                        // expected to fill it on the copy.
                        serviceUtils.GetPicture<Hood>(hood, true, true);

                        image.BeginInit();
                        image.StreamSource = new System.IO.MemoryStream(hood.Image.ToArray());
                        image.EndInit();
                        hood.Image.Close();
                        // Freezing lets the bitmap, created on a worker thread, be used by the UI
                        // thread that receives it.
                        image.Freeze();
                    }
                    return image;
                }).ContinueWith((task) =>
                {
                    if (task.Exception == null)
                    {
                        // Only the result of the most recent request is applied; for example, if
                        // requests 3 and 4 overlap, request 3's finished image is discarded.
                        // Errors are reported whether or not the request is stale.
                        if (drawing == m_Drawings)
                        {
                            Image = task.Result;
                        }
                    }
                    else
                    {
                        foreach (var ex in task.Exception.InnerExceptions)
                        {
                            m_ErrorHandler.AddError(ex);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // If the hood or dimensions are not ready, the placeholder is shown at once and no
                // task is started.
                Image = new BitmapImage(new Uri(InstallationInfo.GetInstance().GetInstallationDirectory() + @"\Resources\noImage.gif"));
            }
        }

        /// <returns>returns bool</returns>
        private bool CanDrawPicture()
        {
            // Drawing is refused when no hood is selected, when Height, Width or Length equals
            // exactly 0.1 mm, or when the build info's MaterialID is an empty string.
            var can = true;
            if (mCurrentHood == null || m_hoodBuildInfo.Height.GetValue(LengthUnits.mm) == 0.1m || m_hoodBuildInfo.Width.GetValue(LengthUnits.mm) == 0.1m || m_hoodBuildInfo.Length.GetValue(LengthUnits.mm) == 0.1m)
            {
                can = false;
            }
            if (m_hoodBuildInfo.MaterialID == string.Empty)
            {
                can = false;
            }
            return can;
        }

        private List<Hood> GetAllHoods()
        {
            return serv.GetAllHoods();
        }

        public List<Material> GetAllMaterials()
        {
            // Returns an empty list while serv is still unset, so bindings read during
            // construction get no items.
            return serv != null ? serv.GetAllMaterials() : new List<Material>();
        }

        public List<Material> GetAllMaterialsForSides()
        {
            return serv != null ? serv.GetAllMaterialsForSides() : new List<Material>();
        }

        public List<Material> GetAllMaterialsForRoof()
        {
            return serv != null ? serv.GetAllMaterialsForRoof() : new List<Material>();
        }

        /// <summary>
        /// Exports a snapshot of the current hood, then returns the view model to plain export
        /// mode.
        /// </summary>
        public void PlaceHoodInCad(object parameter)
        {
            // Krav med holen på midten behöver undantas
            if (mCurrentHood.ProductCode.ToUpper().StartsWith("AK"))
            {
                m_hoodBuildInfo.Hole1 = new Hole();
                m_hoodBuildInfo.Hole2 = new Hole();
                m_hoodBuildInfo.Hole3 = new Hole();
                m_hoodBuildInfo.Hole4 = new Hole();
            }
            // The hood gets a deep copy, so later edits to the shared build info do not change
            // what was handed to the export.
            mCurrentHood.hoodBuildInfo = Utils.DeepClone<HoodBuildInfo>(hoodBuildInfo);
            serv.QpdServiceImpl.ExportQpdProductToAutocad<Hood, Hood>(mCurrentHood, new BraraniaSerializer<Hood>(), this.OldDeviceHandle);
            // Holes and the handle are cleared after every export, so the next placement starts
            // without holes and in "Export" mode; if the export throws, these steps are not
            // reached.
            m_hoodBuildInfo.Hole1 = new Hole();
            m_hoodBuildInfo.Hole2 = new Hole();
            m_hoodBuildInfo.Hole3 = new Hole();
            m_hoodBuildInfo.Hole4 = new Hole();
            OldDeviceHandle = null;
        }

        /// <summary>
        /// Leaves "Update" mode without exporting: it clears the holes and the handle, which hides
        /// the cancel buttons and redraws.
        /// </summary>
        public void CancelUpdate(object parameter)
        {
            m_hoodBuildInfo.Hole1 = new Hole();
            m_hoodBuildInfo.Hole2 = new Hole();
            m_hoodBuildInfo.Hole3 = new Hole();
            m_hoodBuildInfo.Hole4 = new Hole();
            OldDeviceHandle = null;
        }

        public ICommand PlaceHoodInCadCommand
        {
            get;
            internal set;
        }

        public ICommand CancelUpdateCommand
        {
            get;
            internal set;
        }

        /// <summary>
        /// Hoods with separate sides and roof materials need both IDs, and the others need
        /// MaterialID. The hood must also pass CanDrawPicture.
        /// </summary>
        private bool CanExecutePlaceHoodInCadCommand(object parameter)
        {
            if (VisibilityExtraMaterial == Visibility.Visible)
            {
                if (MaterialForRoofID == null || MaterialForSidesID == null)
                {
                    return false;
                }
            }
            if (VisibilityMaterial == Visibility.Visible && MaterialID == null)
            {
                return false;
            }
            if (CurrentHood != null && CanDrawPicture())
            {
                return true;
            }
            return false;
        }
    }
}
