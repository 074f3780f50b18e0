/*
 * Builds and shows a single AutoCAD palette whose tabs are backed by view models held in each
 * instance. The palette set is static, so InitializePalette creates it once per process and later
 * Show calls reuse it. If creation throws, the palette is reset to null so the next Show tries
 * again. A registry value decides access: staff get six editing tabs plus Import, while other
 * users get only Import. Show sets keepSettings while it activates a tab, so the Activated
 * handler, which otherwise clears every view model's OldDeviceHandle, leaves them alone during
 * that activation.
 */
using Brarania.Application.ViewModels;
using IxlaRel;
using Autodesk.AutoCAD.Windows;
using Microsoft.Win32;
using System;
using System.Windows;

namespace Brarania.AddinApplication
{
    public class BraraniaPalette
    {
        /// <summary>
        /// Shared by all instances, so the tabs stay bound to the view models of whichever instance
        /// built the palette first.
        /// </summary>
        private static PaletteSet paletteSet = null;
        private HoodViewModel hoodVM = new HoodViewModel();
        public HoodViewModel HoodVM
        {
            get { return hoodVM; }
            private set { hoodVM = value; }
        }
        private DeviceViewModel supplyDeviceVM = new DeviceViewModel(Brarania.BusinessLayerEntities.eAirSide.Supply);
        public DeviceViewModel SupplyDeviceVM
        {
            get { return supplyDeviceVM; }
            private set { supplyDeviceVM = value; }
        }
        private DeviceViewModel extractDeviceVM = new DeviceViewModel(Brarania.BusinessLayerEntities.eAirSide.Extract);
        public DeviceViewModel ExtractDeviceVM
        {
            get { return extractDeviceVM; }
            private set { extractDeviceVM = value; }
        }

        private ElectricProductViewModel electricProductVM = new ElectricProductViewModel();
        public ElectricProductViewModel LightVM
        {
            get { return electricProductVM; }
            private set { electricProductVM = value; }
        }

        private OtherPartViewModel otherPartVM = new OtherPartViewModel();

        public OtherPartViewModel OtherPartVM
        {
            get { return otherPartVM; }
            set { otherPartVM = value; }
        }

        /// <summary>
        /// Returns null until a Show call has built the palette.
        /// </summary>
        public PaletteSet Get()
        {
            return paletteSet;
        }

        private bool InitializePalette()
        {
            if (paletteSet != null)
                return true;

            try
            {
                paletteSet = new PaletteSet("Brarania Hoods Designer");
                // Tabs are added in the order of the Tabs enum because Show activates them by that
                // numeric value, giving Hoods index 0 through Export index 5.
                if (IsUserBraraniasStaff())
                {
                    HoodsTab hoods = new HoodsTab(HoodVM);
                    paletteSet.AddVisual("Hoods", hoods);
                    SupplyAirTab supplyAir = new SupplyAirTab(SupplyDeviceVM);
                    paletteSet.AddVisual("Supply air", supplyAir);
                    ExtractAirTab extractAir = new ExtractAirTab(ExtractDeviceVM);
                    paletteSet.AddVisual("Extract air", extractAir);
                    ElectricProductsTab lights = new ElectricProductsTab(LightVM);
                    paletteSet.AddVisual("Electric device", lights);
                    OtherPartTab otherPart = new OtherPartTab(OtherPartVM);
                    paletteSet.AddVisual("Other Parts", otherPart);
                    ExportTab exportTab = new ExportTab();
                    paletteSet.AddVisual("Export", exportTab);
                }
                // Import is added for every user and added last, so it sits at index 6 for staff
                // and at index 0 for everyone else.
                ImportTab importTab = new ImportTab();
                paletteSet.AddVisual("Import", importTab);

                paletteSet.PaletteActivated += Activated;
                paletteSet.Visible = true;
                paletteSet.Size = new System.Drawing.Size(850, 600);
                paletteSet.DockEnabled = DockSides.Left | DockSides.Right;
                paletteSet.Dock = DockSides.Left;
            }
            catch (Exception)
            {
                // Drops the partly built palette so a failed attempt is not reused, and Show then
                // returns false.
                paletteSet = null;
                return false;
            }
            return true;
        }

        public bool Show(Tabs index)
        {
            // Non-staff users who ask for Hoods are sent to Import, and any other request except
            // Import is refused with a message.
            if (!IsUserBraraniasStaff() && index == Tabs.Hoods)
            {
                index = Tabs.Import;
            }

            if (!IsUserBraraniasStaff() && index != Tabs.Import)
            {
                ShowFeatureNotAvailableMessage();
                return false;
            }

            bool init = true;
            // When the palette already exists, init stays true and only activation happens.
            if (paletteSet == null)
            {
                init = InitializePalette();
            }

            if (paletteSet != null && init)
            {
                // Suppresses the Activated handler so showing a tab from code keeps the view
                // models' OldDeviceHandle values.
                keepSettings = true;
                paletteSet.Visible = true;
                // Clamps the index to the last tab: for non-staff, Import (6) is greater than
                // Count (1), so index 0 is activated, which is their only tab.
                paletteSet.Activate((int)((int)index > paletteSet.Count ? (Tabs)(paletteSet.Count - 1) : index));
                paletteSet.KeepFocus = false;
                keepSettings = false;
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void ShowFeatureNotAvailableMessage()
        {
            MessageBox.Show("This feature is available only for Brarania's personnel. If you need to change hood please contact to Brarania.", "Brarania BelviLix plugin");
        }

        private bool keepSettings = false;
        /// <summary>
        /// Runs on palette activation and clears the remembered device handle in all five view
        /// models, unless Show is driving the activation.
        /// </summary>
        public void Activated(object sender, PaletteActivatedEventArgs events)
        {
            if (keepSettings)
            {
                return;
            }
            HoodVM.OldDeviceHandle = null;
            SupplyDeviceVM.OldDeviceHandle = null;
            ExtractDeviceVM.OldDeviceHandle = null;
            OtherPartVM.OldDeviceHandle = null;
            LightVM.OldDeviceHandle = null;
        }

        public enum Tabs
        {
            Hoods,
            SupplyAir,
            ExtractAir,
            ElectricProducts,
            OtherParts,
            Export,
            Import
        }

        public bool IsUserBraraniasStaff()
        {
            string braraniasUserType;
            try
            {
                // A missing key gives null, a missing value gives the empty default, and a
                // non-string value makes the cast throw, which the catch turns into false.
                braraniasUserType = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brarania\Brarania BelviLix plugin", "UserType", string.Empty);
            }
            catch
            {
                return false;
            }

            if (braraniasUserType != null)
            {
                // Access is granted only when the stored text exactly equals this fixed value.
                return braraniasUserType.Equals("783158345");
            }
            return false;
        }
    }
}
