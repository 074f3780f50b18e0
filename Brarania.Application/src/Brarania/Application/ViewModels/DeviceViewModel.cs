/*
 * Backs the device panel for one air side. The user picks a family, then a size, and enters
 * airflow. Each edited value is written straight into the chosen size object, which is later
 * exported to the drawing. Choosing a family reloads the sizes through the device service and
 * clears the size. Choosing a size copies the panel's current values into it and redraws the
 * preview on a background task. For exhaust spigots, hood airflow and hood length give a rounded
 * specific airflow and a recommended perforation. OldDeviceHandle decides whether export places a
 * new device or updates an existing one.
 */
using Brarania.BusinessLayerEntities;
using Brarania.BusinessLayerLogic;
using Welvidor.GlobalEntities;
using Welvidor.IRTParams;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Brarania.Application.ViewModels
{
    public class DeviceViewModel : ViewmodelBase
    {
        private DeviceService serv; 
        /// <summary>
        /// Set by the constructor; it picks which families the service returns and gates the
        /// supply-only lockable Dp option and the extract-only cassette handling.
        /// </summary>
        public eAirSide airside;
        private Boolean isLockedDp;
        /// <summary>
        /// The selected size object. Setters write user values into it whenever it is non-null, so
        /// it carries the panel's values at export time.
        /// </summary>
        private DeviceInfo m_CurrentDeviceSize;
        /// <summary>
        /// Labels picked by CalculateExhaustSpigotSpecificFlow according to the band the rounded
        /// specific airflow falls in.
        /// </summary>
        private const String PERFORATION_10 = "1+0";
        private const String PERFORATION_11 = "1+1";
        private const String PERFORATION_21 = "2+1";
        /// <summary>
        /// Handle of a drawing object being edited. Null or empty means export places a new device;
        /// otherwise export updates that object.
        /// </summary>
        private string oldDeviceHandle;
        
        private DeviceInfo mCurrentDeviceFamily;
        private decimal mRequiredAirflow;
        private decimal mTotalAirflowInHood;
        private decimal mHoodLength;
        private decimal mSpecificAirFlow;
        private string mRecommendedPerforation;
        /// <summary>
        /// True only while the exhaust spigot family is selected. It also switches
        /// CanExecutePlaceDeviceInCadCommand to its stricter checks.
        /// </summary>
        public bool m_specificFlowVisibility = false;
        public bool m_ExhaustSpigotExpanderEnabled;
        public Visibility m_exhaustSpigotExpander;

        private List<string> m_numConnectionsOptions;
        private string m_numOfConnections;
        private List<DeviceInfo> m_deviceFamilies;
        private List<DeviceInfo> m_deviceSizes;
        private Boolean can_set_cassettes;
        private int mNumberOfCassettes;
        private List<int> m_CassetteQuantities;
        /// <summary>
        /// Counts the previews started, so only the latest one's picture is shown.
        /// </summary>
        private int m_Drawings;

        /// <summary>
        /// The service gets m_ErrorHandler, the same handler the preview task reports to. The place
        /// command stays disabled until CanExecutePlaceDeviceInCadCommand allows it.
        /// </summary>
        public DeviceViewModel(eAirSide airside)
        {
            serv = new DeviceService(m_ErrorHandler);
            PlaceDeviceInCadCommand = new RelayCommand(PlaceDeviceInCad, CanExecutePlaceDeviceInCadCommand);
            CancelUpdateCommand = new RelayCommand(CancelUpdate);
            this.airside = airside;
            ExhaustSpigotExpander = Visibility.Collapsed;
            IsLockedDp = false;
        }

        /// <summary>
        /// Copied onto the size only at export, in PlaceDeviceInCad.
        /// </summary>
        public Boolean IsAdditionalText { get; set; }

        /// <summary>
        /// Derived from OldDeviceHandle. The setter stores nothing; OldDeviceHandle raises the
        /// change notification for it.
        /// </summary>
        public Visibility CancelButtonsVisibility
        {
            get
            {
                if (String.IsNullOrEmpty(OldDeviceHandle))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            private set { }

        }

        /// <summary>
        /// The getter combines the stored flag with VisibilityForLockableDp, so a flag set while
        /// the option is hidden reads false. The size setter re-raises this property when the size
        /// changes.
        /// </summary>
        public Boolean IsLockedDp
        {
            get
            {
                return VisibilityForLockableDp == Visibility.Visible && isLockedDp;
            }
            set
            {
                isLockedDp = value;
            }
        }

        /// <summary>
        /// Visible only on the supply side when the selected size's product code contains "Supply
        /// air unit"; a null size or null code gives Collapsed.
        /// </summary>
        public Visibility VisibilityForLockableDp
        {
            get
            {
                if (airside == eAirSide.SupplyAir && m_CurrentDeviceSize != null && m_CurrentDeviceSize.ProductCode != null &&
                    m_CurrentDeviceSize.ProductCode.Contains("Supply air unit"))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            private set { }
        }

        public string StaticExtractImage
        {
            get
            {
                return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\cyklotec-cyklonfilter.jpg";
            }
        }
        public string StaticSupplyImage
        {
            get
            {
                return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\supply2.jpg";
            }
        }

        /// <summary>
        /// The new size is stored first so that IsCassettesComboEnabled and the copy steps read it.
        /// The panel's required airflow is then written into it, and for exhaust-spigot families
        /// also the specific airflow and the connection count, so a freshly chosen size matches the
        /// inputs. Notifications go out before DrawPicture. Setting null, as CurrentDeviceFamily
        /// does, skips the copying, and the preview falls back to the no-image picture.
        /// </summary>
        public DeviceInfo CurrentDeviceSize
        {
            get
            {
                return m_CurrentDeviceSize;
            }
            set
            {
                if (value != m_CurrentDeviceSize)
                {
                    m_CurrentDeviceSize = value;

                    CanSetCassettes = IsCassettesComboEnabled();

                    if (m_CurrentDeviceSize != null)
                    {
                        m_CurrentDeviceSize.UserGivenReqAirFlow = new AirFlow(RequiredAirflow, AirFlowUnits.l_s);

                        // Reads the family's product code, so a non-null size can only be set
                        // after a family has been chosen.
                        if (CurrentDeviceFamily.ProductCode.Contains("Exhaust spigot"))
                        {
                            m_CurrentDeviceSize.SpecificAirFlow = new AirFlow(SpecificAirFlow, AirFlowUnits.l_s);
                            m_CurrentDeviceSize.NumberOfConnections = NumOfConnections;
                        }

                        if (airside == eAirSide.Extract)
                        {
                            // On the extract side, a numeric "NF" parameter of the size supplies
                            // both the list of cassette choices and the default count. For
                            // example, NF = "3" gives choices 1 to 3 and a count of 3.
                            if (CanSetCassettes)
                            {
                                CassetteQuantities = GetCassetteQuantities();
                                int cassetteCount = 1;
                                if (Int32.TryParse(m_CurrentDeviceSize.GenerateQpdParamsDic()["NF"], out cassetteCount))
                                {
                                    NumberOfCassettes = cassetteCount;
                                }
                            }

                            // Runs whether or not the cassette branch ran, so every extract-side
                            // size gets the panel's current cassette count.
                            m_CurrentDeviceSize.NumberOfCassettes = NumberOfCassettes;
                        }

                    }

                    OnPropertyChanged("CurrentDeviceSize");
                    OnPropertyChanged("IsLockedDp");
                    OnPropertyChanged("VisibilityForLockableDp");

                    DrawPicture();
                }
            }
        }

        /// <summary>
        /// Sizes are reloaded for the new family and the size is cleared before notification, so no
        /// size from another family stays selected. An exact product-code match on "Exhaust spigot"
        /// shows the spigot inputs. Any other family hides them and zeroes the hood inputs and the
        /// connection count, so old spigot values can't reach a later size.
        /// </summary>
        public DeviceInfo CurrentDeviceFamily
        {
            get
            {
                return mCurrentDeviceFamily;
            }
            set
            {
                if (value != mCurrentDeviceFamily)
                {
                    mCurrentDeviceFamily = value;
                    GetAllDeviceSizes();
                    CurrentDeviceSize = null;
                    OnPropertyChanged("CurrentDeviceFamily");
                    if (mCurrentDeviceFamily.ProductCode == "Exhaust spigot")
                    {
                        SpecificFlowVisibility = true;
                        ExhaustSpigotExpanderEnabled = true;
                        ExhaustSpigotExpander = Visibility.Visible;
                    }
                    else
                    {
                        SpecificFlowVisibility = false;
                        ExhaustSpigotExpanderEnabled = false;
                        ExhaustSpigotExpander = Visibility.Collapsed;

                        // Zeroing hood airflow or hood length reruns
                        // CalculateExhaustSpigotSpecificFlow, which also empties
                        // RecommendedPerforation.
                        SpecificAirFlow = 0;
                        TotalAirflowInHood = 0;
                        HoodLength = 0;
                        NumOfConnections = "";
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the value into the size's UserGivenReqAirFlow in l/s, so edits made after a size
        /// is chosen reach the export without choosing the size again. A negative value raises
        /// ApplicationException.
        /// </summary>
        public decimal RequiredAirflow
        {
            get
            {
                return mRequiredAirflow;
            }
            set
            {
                if (mRequiredAirflow != value)
                {
                    if (value < 0)
                    {
                        throw new ApplicationException("Airflow can't be negative");
                    }

                    mRequiredAirflow = value;

                    if (m_CurrentDeviceSize != null)
                    {
                        m_CurrentDeviceSize.UserGivenReqAirFlow.SetValue(value, AirFlowUnits.l_s);
                    }
                    OnPropertyChanged("RequiredAirflow");
                }
            }
        }

        public decimal TotalAirflowInHood
        {
            get
            {
                return mTotalAirflowInHood;
            }
            set
            {
                if (mTotalAirflowInHood != value)
                {
                    if (value < 0)
                    {
                        throw new ApplicationException("Airflow can't be negative");
                    }

                    mTotalAirflowInHood = value;
                    // Negatives are rejected before the value is stored. Each change to hood
                    // airflow or hood length recomputes the specific airflow and the perforation.
                    CalculateExhaustSpigotSpecificFlow();
                    OnPropertyChanged("TotalAirflowInHood");
                }
            }
        }

        public decimal HoodLength
        {
            get
            {
                return mHoodLength;
            }
            set
            {
                if (mHoodLength != value)
                {
                    if (value < 0)
                    {
                        throw new ApplicationException("Hood length can't be negative");
                    }

                    mHoodLength = value;
                    CalculateExhaustSpigotSpecificFlow();
                    OnPropertyChanged("HoodLength");
                }
            }
        }

        /// <summary>
        /// Set either by the user or by CalculateExhaustSpigotSpecificFlow, and pushed into the
        /// size's SpecificAirFlow in l/s. Setting it directly does not recompute
        /// RecommendedPerforation.
        /// </summary>
        public decimal SpecificAirFlow
        {
            get
            {
                return mSpecificAirFlow;
            }
            set
            {
                if (mSpecificAirFlow != value)
                {
                    if (value < 0)
                    {
                        throw new ApplicationException("Airflow can't be negative");
                    }

                    mSpecificAirFlow = value;

                    if (m_CurrentDeviceSize != null)
                    {
                        m_CurrentDeviceSize.SpecificAirFlow.SetValue(value, AirFlowUnits.l_s);
                    }
                    OnPropertyChanged("SpecificAirFlow");
                }
            }
        }

        /// <summary>
        /// Asks the service for each family's sizes in turn and returns the first family that holds
        /// a size whose product code matches exactly; returns null if none matches. This makes one
        /// service call per family, and reading DeviceFamilies may load the family list first.
        /// </summary>
        public DeviceInfo FindDeviceFamily(String productCode)
        {
            foreach (DeviceInfo family in DeviceFamilies)
            {
                List<DeviceInfo> sizes = serv.GetAllDeviceSizesForFamily(family);
                foreach (DeviceInfo size in sizes)
                {
                    if (size.ProductCode.Equals(productCode))
                    {
                        return family;
                    }
                }
            }
            return null;
        }

        public string RecommendedPerforation
        {
            get
            {
                return mRecommendedPerforation;
            }
            set
            {
                if (mRecommendedPerforation != value)
                {
                    mRecommendedPerforation = value;
                    OnPropertyChanged("RecommendedPerforation");
                }
            }
        }

        public bool SpecificFlowVisibility
        {
            get
            {
                return m_specificFlowVisibility;
            }
            set
            {
                if (m_specificFlowVisibility != value)
                {
                    m_specificFlowVisibility = value;
                    OnPropertyChanged("SpecificFlowVisibility");
                }
            }
        }

        public bool ExhaustSpigotExpanderEnabled
        {
            get
            {
                return m_ExhaustSpigotExpanderEnabled;
            }
            set
            {
                if (m_ExhaustSpigotExpanderEnabled != value)
                {
                    m_ExhaustSpigotExpanderEnabled = value;
                    OnPropertyChanged("ExhaustSpigotExpanderEnabled");
                }
            }
        }

        public Visibility ExhaustSpigotExpander
        {
            get
            {
                return m_exhaustSpigotExpander;
            }
            set
            {
                if (m_exhaustSpigotExpander != value)
                {
                    m_exhaustSpigotExpander = value;
                    OnPropertyChanged("ExhaustSpigotExpander");
                }
            }
        }

        /// <summary>
        /// Built on first read. The leading empty entry means no count has been chosen, which
        /// CanExecutePlaceDeviceInCadCommand treats as incomplete for spigots.
        /// </summary>
        public List<string> NumConnectionsOptions
        {
            get
            {
                if (m_numConnectionsOptions == null)
                {
                    m_numConnectionsOptions = new List<string>();
                    m_numConnectionsOptions.Add("");
                    m_numConnectionsOptions.Add("1");
                    m_numConnectionsOptions.Add("2");
                    m_numConnectionsOptions.Add("3");
                    m_numConnectionsOptions.Add("4");
                }
                return m_numConnectionsOptions;
            }
            set
            {
                if (m_numConnectionsOptions != value)
                {
                    m_numConnectionsOptions = value;
                    OnPropertyChanged("NumConnectionsOptions");
                }
            }
        }

        /// <summary>
        /// Kept as text and copied unchanged into the size's NumberOfConnections. The family setter
        /// resets it to empty for non-spigot families.
        /// </summary>
        public string NumOfConnections
        {
            get
            {
                return m_numOfConnections;
            }
            set
            {
                if (m_numOfConnections != value)
                {
                    m_numOfConnections = value;

                    if (m_CurrentDeviceSize != null)
                    {
                        m_CurrentDeviceSize.NumberOfConnections = value;
                    }
                    OnPropertyChanged("NumOfConnections");
                }
            }
        }

        /// <summary>
        /// Loaded through the service for this instance's air side the first time it is read.
        /// </summary>
        public List<DeviceInfo> DeviceFamilies
        {
            get
            {
                if (m_deviceFamilies == null)
                {
                    GetAllDeviceFamilies();
                }
                return m_deviceFamilies;
            }
            set
            {
                if (m_deviceFamilies != value)
                {
                    m_deviceFamilies = value;
                    OnPropertyChanged("DeviceFamilies");
                }
                
            }
        }

        /// <summary>
        /// Stays null on first read when no family is chosen, because GetAllDeviceSizes does
        /// nothing without a family.
        /// </summary>
        public List<DeviceInfo> DeviceSizes
        {
            get
            {
                if (m_deviceSizes == null)
                {
                    GetAllDeviceSizes();
                }
                return m_deviceSizes;
            }
            set
            {
                if (m_deviceSizes != value)
                {
                    m_deviceSizes = value;
                    OnPropertyChanged("DeviceSizes");
                }
            }
        }

        public Boolean CanSetCassettes
        {
            get
            {
                return false;
            }

            // Switching it off resets the cassette count to 0, which also clears the count on the
            // size and redraws the preview.
            set
            {
                if (can_set_cassettes != value)
                {
                    can_set_cassettes = value;
                    OnPropertyChanged("CanSetCassettes");

                    if (!can_set_cassettes)
                    {
                        NumberOfCassettes = 0;
                    }
                }
            }
        }

        public int NumberOfCassettes
        {
            get
            {
                return mNumberOfCassettes;
            }
            // Each change is written into the size and triggers a preview redraw, so choosing a
            // count updates the image.
            set
            {
                if (mNumberOfCassettes != value)
                {
                    mNumberOfCassettes = value;

                    if (m_CurrentDeviceSize != null)
                    {
                        m_CurrentDeviceSize.NumberOfCassettes = mNumberOfCassettes;
                    }

                    OnPropertyChanged("NumberOfCassettes");
                    DrawPicture();
                }
            }
        }

        /// <summary>
        /// Raises notifications for ButtonText and CancelButtonsVisibility instead of for itself,
        /// because both are derived from it. It is cleared by CancelUpdate and after every export.
        /// </summary>
        public string OldDeviceHandle
        {
            get
            {
                return oldDeviceHandle;
            }
            set
            {
                oldDeviceHandle = value;
                OnPropertyChanged("ButtonText");
                OnPropertyChanged("CancelButtonsVisibility");
            }
        }

        public string ButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(OldDeviceHandle))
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

        /// <summary>
        /// True only when the selected size's product code contains one fixed product text; a null
        /// size or null code gives false.
        /// </summary>
        private Boolean IsCassettesComboEnabled()
        {
            if (m_CurrentDeviceSize != null && m_CurrentDeviceSize.ProductCode != null &&
                m_CurrentDeviceSize.ProductCode.Contains("Cyklotec"))
                return true;
            else
                return false;
        }

        public void GetAllDeviceFamilies()
        {
            DeviceFamilies = serv.GetAllDeviceFamilies(airside);
        }

        /// <summary>
        /// Does nothing without a family, which leaves the previous size list in place.
        /// </summary>
        public void GetAllDeviceSizes()
        {
            if (mCurrentDeviceFamily != null)
                DeviceSizes = serv.GetAllDeviceSizesForFamily(mCurrentDeviceFamily);
        }

        public List<int> CassetteQuantities
        {
            get
            {
                if (m_CassetteQuantities == null)
                    m_CassetteQuantities = GetCassetteQuantities();
                return m_CassetteQuantities;
            }
            set
            {
                if (m_CassetteQuantities != value)
                {
                    m_CassetteQuantities = value;
                    OnPropertyChanged("CassetteQuantities");
                }
            }
        }

        /// <summary>
        /// Returns 1 to N, where N is the size's numeric "NF" parameter. A missing size, a missing
        /// key or a non-numeric value gives [1]. For example, "4" gives [1, 2, 3, 4], while "0"
        /// gives an empty list because Enumerable.Range(1, 0) is empty.
        /// </summary>
        public List<int> GetCassetteQuantities()
        {
            int numCassettes = 1;
            string numCassettesText = "1";

            if (m_CurrentDeviceSize != null &&
                m_CurrentDeviceSize.GenerateQpdParamsDic().TryGetValue("NF", out numCassettesText))
            {
                int parsedCount = 1;

                if (Int32.TryParse(numCassettesText, out parsedCount))
                {
                    numCassettes = parsedCount;
                }
            }

            return Enumerable.Range(1, numCassettes).ToList();
        }

        /// <summary>
        /// Dropping the handle makes the next export place a new device instead of updating one.
        /// </summary>
        public void CancelUpdate(object parameter)
        {
            OldDeviceHandle = null;
        }

        public ICommand PlaceDeviceInCadCommand { get; internal set; }
        public ICommand CancelUpdateCommand { get; internal set; }

        /// <summary>
        /// Requires a size with a server ID. For the exhaust spigot it also requires a positive
        /// specific airflow and a chosen connection count; for example, 300 with connections ""
        /// stays disabled until a count is picked. Required airflow is checked with &gt;= 0, so 0
        /// is accepted.
        /// </summary>
        private bool CanExecutePlaceDeviceInCadCommand(Object parameter)
        {
            if (m_CurrentDeviceSize != null && mRequiredAirflow >= 0)
            {
                if (m_specificFlowVisibility)
                {
                    return mSpecificAirFlow > 0 && !String.IsNullOrEmpty(m_numOfConnections) && m_CurrentDeviceSize.QpdServerID != null;
                }
                else
                {
                    return m_CurrentDeviceSize.QpdServerID != null;
                }
            }
            return false;
        }

        public void CalculateDevice(DeviceInfo device)
        {
            
        }

        /// <summary>
        /// Computes a rounded specific airflow from the hood inputs, or 0 when either input is not
        /// positive, and maps it to a perforation label.
        /// </summary>
        private void CalculateExhaustSpigotSpecificFlow()
        {
            if (mTotalAirflowInHood > 0 && mHoodLength > 0)
            {
                // Hood length is divided by 1000 first, so the result is airflow per 1000 length
                // units. For example, airflow 600 over length 2000 gives 600 / 2 = 300. Decimal
                // Math.Round rounds halves to even, so 102.5 becomes 102.
                decimal specificAirFlow = mTotalAirflowInHood / (mHoodLength / 1000);
                SpecificAirFlow = Math.Round(specificAirFlow, 0);
            }
            else
            {
                SpecificAirFlow = 0;
            }

            // Bands on the rounded value: 1 to 102 gives "1+0", 103 to 260 gives "1+1", and 261 to
            // 350 gives "2+1". A value of 0 or above 350 gives an empty recommendation. Rounding
            // first leaves no value between bands; the 300 from the example gives "2+1".
            if ((SpecificAirFlow > 0) && (SpecificAirFlow < 103))
            {
                RecommendedPerforation = PERFORATION_10;
                return;
            }
            if ((SpecificAirFlow > 102) && (SpecificAirFlow < 261))
            {
                RecommendedPerforation = PERFORATION_11;
                return;
            }
            if ((SpecificAirFlow > 260) && (SpecificAirFlow <= 350))
            {
                RecommendedPerforation = PERFORATION_21;
                return;
            }

            RecommendedPerforation = "";
        }

        public Boolean CanDrawPicture()
        {
            return m_CurrentDeviceSize != null && mCurrentDeviceFamily != null;
        }

        /// <summary>
        /// Builds the preview off the UI thread. A deep clone of the size, taken on the calling
        /// thread, goes to GetPicture, its image bytes are copied into a BitmapImage, and Freeze lets
        /// that image cross to the UI thread. The continuation runs on the synchronization context
        /// current when DrawPicture was called, so it must be called from the UI thread. On success
        /// it sets Image unless DrawPicture has been called again since; otherwise it passes each
        /// inner exception to m_ErrorHandler. Without both a size and a family, the no-image file
        /// is shown at once.
        /// </summary>
        public override void DrawPicture()
        {
            int drawing = ++m_Drawings;
            if(CanDrawPicture())
            {
                DeviceInfo deviceClone = Utils.DeepClone(m_CurrentDeviceSize);
                Task.Factory.StartNew(() =>
                    {
                        BitmapImage picture = new BitmapImage();
                        if (deviceClone != null)
                        {
                            ServiceUtils serviceUtils = new ServiceUtils();
                            serviceUtils.GetPicture(deviceClone, true, true);
                            picture.BeginInit();
                            picture.StreamSource = new System.IO.MemoryStream(deviceClone.Image.ToArray());
                            picture.EndInit();
                            deviceClone.Image.Close();
                            picture.Freeze();
                        }
                        return picture;
                    }).ContinueWith((earlierTask) =>
                    {
                        if (earlierTask.Exception == null)
                        {
                            if (drawing == m_Drawings)
                            {
                                Image = earlierTask.Result;
                            }
                        }
                        else
                        {
                            foreach (var ex in earlierTask.Exception.InnerExceptions)
                            {
                                m_ErrorHandler.AddError(ex);
                            }
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                Image = new BitmapImage(new Uri(InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\noImage.gif"));
            }
        }

        /// <summary>
        /// Copies the text and locked-Dp flags into the size and sets CATMode0 for product codes
        /// containing "spigot" for the duration of the export only. It passes OldDeviceHandle so
        /// that the service updates that object when a handle is set. Afterwards the handle is
        /// cleared, which returns the button to Export, and CATMode0 is reset on the selected size.
        /// </summary>
        public void PlaceDeviceInCad(object parameter)
        {
            m_CurrentDeviceSize.IsAdditionalText = IsAdditionalText;
            m_CurrentDeviceSize.IsLockedDp = IsLockedDp;
            if (m_CurrentDeviceSize.ProductCode.Contains("spigot"))
            {
                m_CurrentDeviceSize.CATMode0 = true;
            }

            if (m_CurrentDeviceSize != null)
            {
                serv.QpdServiceImpl.ExportQpdProductToAutocad<DeviceInfo, DeviceInfo>(m_CurrentDeviceSize, new BraraniaSerializer<DeviceInfo>(), OldDeviceHandle);
            }

            OldDeviceHandle = null;
            m_CurrentDeviceSize.CATMode0 = false;
        }
    }
}
