/*
 * Adds a host-loaded extension that puts a "Brarania" split button on a "BelviLix Plugins" ribbon
 * tab and registers commands that open a shared palette on a chosen tab. Initialize subscribes to
 * document and ribbon events; the ribbon is built immediately if it exists, or later from the
 * ItemInitialized handler until a build succeeds. Most commands first ask the updater's Check and
 * stop on a positive result. The edit command reads the selected drawing object into the palette's
 * view models before showing the matching tab. The static palette and the static ribbonLoaded flag
 * are shared by all commands and handlers.
 */
using Brarania.AddinApplication.Properties;
using System;
using System.Windows.Media;
using BraraniaBusinessLayerEntities = Brarania.BusinessLayerEntities;
using BraraniaBusinessLayerLogic = Brarania.BusinessLayerLogic;
using BraraniaApplicationEditViewModel = Brarania.Application.ViewModels.EditViewModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.ComponentModel;
using Autodesk.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.AutoCAD;
using System.Threading.Tasks;
using Welvidor.PluginService;
using Welvidor.GlobalEntities;
using System.Windows.Controls;

[assembly: ExtensionApplication(typeof(Brarania.AddinApplication.BraraniaAddinApplication))]

namespace Brarania.AddinApplication
{
    /// <summary>
    /// The assembly-level ExtensionApplication attribute points AutoCAD at this class, so its
    /// Initialize runs when the add-in loads and its Terminate runs on shutdown.
    /// </summary>
    public class BraraniaAddinApplication : IExtensionApplication
    {
        private const string PluginName = "Brarania BelviLix plugin";
        /// <summary>
        /// Becomes true only after UpdateRibbon has added every button without an exception; while
        /// it stays false, each ItemInitialized event triggers another build attempt.
        /// </summary>
        private static bool ribbonLoaded = false;
        /// <summary>
        /// Static, so every command and document handler works on the same palette and view models,
        /// whichever instance of this class runs them.
        /// </summary>
        private static BraraniaPalette braraniaPalette = new BraraniaPalette();
        /// <summary>
        /// Re-entry guard: while UpdateRibbon runs from the ItemInitialized handler, any nested
        /// ItemInitialized event raised during that call skips the rebuild.
        /// </summary>
        private bool HandlingItemInitializedEvent = false;
        /// <summary>
        /// The updater executable is expected in the same folder as this assembly; commands consult
        /// Check before they do any work.
        /// </summary>
        private global::BelviLix.Plugins.Updater updater = new global::BelviLix.Plugins.Updater(
            System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\PluginUpdater.exe",
            "mcaca", PluginName, PluginName, false);

        /// <summary>
        /// Frees the GDI bitmap handle that ToImageSource gets from GetHbitmap; SetLastError lets a
        /// failure be reported through Win32Exception.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        public void Initialize()
        {
            // Hooked first, because UpdateRibbon below reads the embedded ribbon bitmaps and needs
            // the resource reader to resolve.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveResourceReader;
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            docs.DocumentActivated += DocumentActivated;
            docs.DocumentCreated += DocumentCreated;
            // The ribbon may not exist yet while the add-in loads; in that case the
            // ItemInitialized handler builds it later.
            if (ComponentManager.Ribbon != null)
            {
                UpdateRibbon();
            }
            ComponentManager.ItemInitialized += ComponentManagerItemInitialized;
        }

        /// <summary>
        /// The ribbon's bitmaps are embedded with the reader of System.Resources.Extensions, named at
        /// version 4.0.0.0; the host has no binding redirect, so the copy beside the add-in is given.
        /// </summary>
        private static System.Reflection.Assembly ResolveResourceReader(object sender, ResolveEventArgs args)
        {
            // Any other failed lookup returns null, leaving resolution to the runtime and any
            // other handlers.
            if (new System.Reflection.AssemblyName(args.Name).Name != "System.Resources.Extensions")
            {
                return null;
            }
            // Loads the DLL from the folder that holds this add-in's assembly.
            return System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(typeof(BraraniaAddinApplication).Assembly.Location), "System.Resources.Extensions.dll"));
        }

        /// <summary>
        /// Removes the same document and ribbon handlers that Initialize added; the AssemblyResolve
        /// handler stays attached.
        /// </summary>
        public void Terminate()
        {
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            docs.DocumentActivated -= DocumentActivated;
            docs.DocumentCreated -= DocumentCreated;
            ComponentManager.ItemInitialized -= ComponentManagerItemInitialized;
        }

        #region Commands

        [CommandMethod("Brarania")]
        public void CommandGeneral()
        {
            // A result greater than zero ends the command; zero or a negative value lets the
            // palette open.
            if (updater.Check() > 0)
                return;

            // The other insert, export and import commands follow this pattern and differ only in
            // the tab they open.
            braraniaPalette.Show(BraraniaPalette.Tabs.Hoods);
        }

        [CommandMethod("Brarania_Insert_Supply_Device")]
        public void CommandInsertSupplyDevice()
        {
            if (updater.Check() > 0) return;
            braraniaPalette.Show(BraraniaPalette.Tabs.SupplyAir);
        }

        [CommandMethod("Brarania_Insert_Extract_Device")]
        public void CommandInsertExtractDevice()
        {
            if (updater.Check() > 0) return;
            braraniaPalette.Show(BraraniaPalette.Tabs.ExtractAir);
        }

        [CommandMethod("Brarania_Insert_Electrical_Device")]
        public void CommandInsertElectricalDevice()
        {
            if (updater.Check() > 0) return;
            braraniaPalette.Show(BraraniaPalette.Tabs.ElectricProducts);
        }

        [CommandMethod("Brarania_Insert_Other_Parts")]
        public void CommandInsertOtherParts()
        {
            if (updater.Check() > 0) return;
            braraniaPalette.Show(BraraniaPalette.Tabs.OtherParts);
        }

        [CommandMethod("Brarania_Export")]
        public void CommandExport()
        {
            if (updater.Check() > 0)
                return;
            braraniaPalette.Show(BraraniaPalette.Tabs.Export);
        }

        [CommandMethod("Brarania_Import")]
        public void CommandImport()
        {
            if (updater.Check() > 0)
                return;
            braraniaPalette.Show(BraraniaPalette.Tabs.Import);
        }

        [CommandMethod("Brarania_Edit")]
        public void CommandEdit()
        {
            // Staff membership is checked before the updater, so users outside the staff only see
            // the not-available message and the updater never runs.
            if (!braraniaPalette.IsUserBraraniasStaff())
            {
                BraraniaPalette.ShowFeatureNotAvailableMessage();
                return;
            }
            if (updater.Check() > 0) return;
            BraraniaApplicationEditViewModel editVm = new BraraniaApplicationEditViewModel();
            // Selection fills ProductPackage; the Contains checks below run in order (hood,
            // supply, extract, light, distribution box, other part), only the first match is
            // loaded, and with no match nothing is shown.
            editVm.SelectObjectFromCAD();
            if (editVm.ContainsHood())
            {
                // Cleared first, so the assignment below always moves the property from null to
                // the selected hood.
                braraniaPalette.HoodVM.CurrentHood = null;
                // Only the first hood in the package is edited.
                braraniaPalette.HoodVM.CurrentHood = editVm.ProductPackage.GetAllHoods().First();
                braraniaPalette.HoodVM.hoodBuildInfo = braraniaPalette.HoodVM.CurrentHood.hoodBuildInfo;
                // Keeps the handle of the drawn object being edited.
                braraniaPalette.HoodVM.OldDeviceHandle = braraniaPalette.HoodVM.CurrentHood.Handle;
                braraniaPalette.HoodVM.MaterialID = braraniaPalette.HoodVM.CurrentHood.hoodBuildInfo.MaterialID;
                braraniaPalette.HoodVM.MaterialForSidesID = braraniaPalette.HoodVM.CurrentHood.hoodBuildInfo.MaterialForSidesID;
                braraniaPalette.HoodVM.MaterialForRoofID = braraniaPalette.HoodVM.CurrentHood.hoodBuildInfo.MaterialForRoofID;
                // All four hood dimensions are read in millimetres.
                braraniaPalette.HoodVM.HoodWidth = braraniaPalette.HoodVM.CurrentHood.hoodBuildInfo.Width.GetValue(Welvidor.IRTParams.LengthUnits.Millimeter);
                braraniaPalette.HoodVM.HoodLength = braraniaPalette.HoodVM.CurrentHood.hoodBuildInfo.Length.GetValue(Welvidor.IRTParams.LengthUnits.Millimeter);
                braraniaPalette.HoodVM.HoodHeight = braraniaPalette.HoodVM.CurrentHood.hoodBuildInfo.Height.GetValue(Welvidor.IRTParams.LengthUnits.Millimeter);
                braraniaPalette.HoodVM.JacketHeight = braraniaPalette.HoodVM.CurrentHood.hoodBuildInfo.JacketHeight.GetValue(Welvidor.IRTParams.LengthUnits.Millimeter);
                braraniaPalette.Show(BraraniaPalette.Tabs.Hoods);
            }
            else if (editVm.ContainsSupplyDevice())
            {
                BraraniaBusinessLayerEntities.DeviceInfo supplyDevice = editVm.ProductPackage.GetAllDevicesOfAirside(BraraniaBusinessLayerEntities.eAirSide.Supply).First();
                braraniaPalette.SupplyDeviceVM.IsLockedDp = supplyDevice.IsLockedDp;
                braraniaPalette.SupplyDeviceVM.OldDeviceHandle = supplyDevice.Handle;
                braraniaPalette.SupplyDeviceVM.RequiredAirflow = supplyDevice.UserGivenReqAirFlow.GetValue(Welvidor.IRTParams.AirFlowUnits.LiterPerSecond);
                // The family is matched by product-code prefix and the size by suffix; if nothing
                // matches, FirstOrDefault leaves the property null. For a code "AB-200", a family
                // coded "AB" and a size coded "200" would be chosen.
                braraniaPalette.SupplyDeviceVM.CurrentDeviceFamily = braraniaPalette.SupplyDeviceVM.DeviceFamilies.FirstOrDefault(f => supplyDevice.ProductCode.StartsWith(f.ProductCode));
                braraniaPalette.SupplyDeviceVM.CurrentDeviceSize = braraniaPalette.SupplyDeviceVM.DeviceSizes.FirstOrDefault(s => supplyDevice.ProductCode.EndsWith(s.ProductCode));
                braraniaPalette.Show(BraraniaPalette.Tabs.SupplyAir);
            }
            else if (editVm.ContainsExtractDevice())
            {
                BraraniaBusinessLayerEntities.DeviceInfo extractDevice = editVm.ProductPackage.GetAllDevicesOfAirside(BraraniaBusinessLayerEntities.eAirSide.Extract).First();
                braraniaPalette.ExtractDeviceVM.OldDeviceHandle = extractDevice.Handle;
                braraniaPalette.ExtractDeviceVM.RequiredAirflow = extractDevice.UserGivenReqAirFlow.GetValue(Welvidor.IRTParams.AirFlowUnits.LiterPerSecond);
                // Unlike the supply path, the family comes from FindDeviceFamily, while the size
                // still uses the suffix match; the connection count is also copied.
                braraniaPalette.ExtractDeviceVM.CurrentDeviceFamily = braraniaPalette.ExtractDeviceVM.FindDeviceFamily(extractDevice.ProductCode);
                braraniaPalette.ExtractDeviceVM.CurrentDeviceSize = braraniaPalette.ExtractDeviceVM.DeviceSizes.FirstOrDefault(e => extractDevice.ProductCode.EndsWith(e.ProductCode));
                braraniaPalette.ExtractDeviceVM.NumOfConnections = extractDevice.NumberOfConnections;
                braraniaPalette.Show(BraraniaPalette.Tabs.ExtractAir);
            }
            else if (editVm.ContainsLight())
            {
                BraraniaBusinessLayerEntities.Light editedLight = editVm.ProductPackage.GetAllLights().First();
                braraniaPalette.LightVM.OldDeviceHandle = editedLight.Handle;
                braraniaPalette.LightVM.SelectedMountingType = editedLight.MountingType;
                // The product type is set to Light before the product is looked up by an exact
                // code match in the Lights list.
                braraniaPalette.LightVM.SelectedProductType = BraraniaBusinessLayerEntities.eElectricProductType.Light;
                braraniaPalette.LightVM.CurrentElectricProduct = braraniaPalette.LightVM.Lights.FirstOrDefault(l => l.ProductCode.Equals(editedLight.ProductCode));
                braraniaPalette.Show(BraraniaPalette.Tabs.ElectricProducts);
            }
            else if (editVm.ContainsDistributionBox())
            {
                BraraniaBusinessLayerEntities.DistributionBox editedDistBox = editVm.ProductPackage.GetAllDistributionBoxes().First();
                // Distribution boxes share LightVM with lights but are looked up in its
                // DistributionBoxes list.
                braraniaPalette.LightVM.CurrentElectricProduct = braraniaPalette.LightVM.DistributionBoxes.FirstOrDefault(l => l.ProductCode.Equals(editedDistBox.ProductCode));
                braraniaPalette.LightVM.OldDeviceHandle = editedDistBox.Handle;
                braraniaPalette.LightVM.SelectedProductType = BraraniaBusinessLayerEntities.eElectricProductType.DistributionBox;
                braraniaPalette.Show(BraraniaPalette.Tabs.ElectricProducts);
            }
            else if (editVm.ContainsOtherPart())
            {
                BraraniaBusinessLayerEntities.Obstacle editPart = editVm.ProductPackage.GetAllOtherParts().First();
                // Geometry type and the three dimensions are copied as stored, with no unit
                // conversion.
                braraniaPalette.OtherPartVM.Geometry = editPart.GeometryType;
                braraniaPalette.OtherPartVM.Dim1 = editPart.dim1;
                braraniaPalette.OtherPartVM.Dim2 = editPart.dim2;
                braraniaPalette.OtherPartVM.Dim3 = editPart.dim3;
                braraniaPalette.OtherPartVM.OldDeviceHandle = editPart.Handle;
                braraniaPalette.Show(BraraniaPalette.Tabs.OtherParts);
            }

        }

        [CommandMethod("Brarania_AddHole")]
        public void CommandAddHole()
        {
            if (!braraniaPalette.IsUserBraraniasStaff())
            {
                BraraniaPalette.ShowFeatureNotAvailableMessage();
                return;
            }
            if (updater.Check() > 0) return;

            // A new service and error handler are created for each call.
            QpdService hoodService = new QpdService(new BraraniaBusinessLayerEntities.ErrorHandler(), "Brarania", "BelviLix plugin for Brarania", "BelviLix plugin for BraraniaTemps");

            // FromCurrentSynchronizationContext captures the scheduler of the thread running the
            // command; it throws InvalidOperationException if that thread has no synchronization
            // context.
            hoodService.CreateHole(new BraraniaBusinessLayerLogic.BraraniaSerializer<BraraniaBusinessLayerEntities.Hood>(), TaskScheduler.FromCurrentSynchronizationContext());
        }

        [CommandMethod("Brarania_RemoveHoles")]
        public void CommandRemoveHoles()
        {
            if (!braraniaPalette.IsUserBraraniasStaff())
            {
                BraraniaPalette.ShowFeatureNotAvailableMessage();
                return;
            }
            if (updater.Check() > 0) return;
            QpdService hoodService = new QpdService(new BraraniaBusinessLayerEntities.ErrorHandler(), "Brarania", "BelviLix plugin for Brarania", "BelviLix plugin for BraraniaTemps");
            hoodService.RemoveHoles(new BraraniaBusinessLayerLogic.BraraniaSerializer<BraraniaBusinessLayerEntities.Hood>(), TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion

        private void ComponentManagerItemInitialized(object sender, RibbonItemEventArgs e)
        {
            // Rebuilds when the item's Name or Text contains "plugin" or "Magi" (case-sensitive),
            // or whenever the ribbon has not yet loaded; once loaded, an item named "Home" with
            // text "Home" triggers nothing.
            if ((!string.IsNullOrEmpty(e.Item.Name)
                && (e.Item.Name.Contains("plugin") || e.Item.Name.Contains("Magi")))
                ||
                (!string.IsNullOrEmpty(e.Item.Text)
                && (e.Item.Text.Contains("plugin") || e.Item.Text.Contains("Magi")))
                || !ribbonLoaded)
            {
                if (!HandlingItemInitializedEvent)
                {
                    HandlingItemInitializedEvent = true;
                    if (ComponentManager.Ribbon != null)
                    {
                        UpdateRibbon();
                    }
                    HandlingItemInitializedEvent = false;
                }
            }
        }

        #region Event handlers

        private void DocumentCreated(object sender, DocumentCollectionEventArgs events)
        {
            if (events.Document == null) return;
            // Both document events make the same call: the palette's Activated with the result of
            // Get and null event arguments.
            braraniaPalette.Activated(braraniaPalette.Get(), null);
        }

        private void DocumentActivated(object sender, DocumentCollectionEventArgs events)
        {
            if (events.Document == null) return;
            braraniaPalette.Activated(braraniaPalette.Get(), null);
        }

        #endregion

        #region Ribbon

        /// <summary>
        /// Builds in order: tab and panel, then split button, then buttons. Staff get nine buttons
        /// plus Import, others get only Import. Any exception is swallowed and leaves ribbonLoaded
        /// false, so the next ItemInitialized event tries again.
        /// </summary>
        private void UpdateRibbon()
        {
            if (ComponentManager.Ribbon != null)
            {
                try
                {
                    RibbonPanel ribbonPanel = GetPluginRibbonPanel("Brarania");
                    RibbonSplitButton ribbonSplitButton = GetPluginRibbonSplitButton(ribbonPanel, "Brarania");
                    if (braraniaPalette.IsUserBraraniasStaff())
                    {
                        // Each button uses the same logo as its large image, small image and
                        // tooltip image, with an empty long description.
                        AddPluginButton(ribbonSplitButton.Items, "Brarania", "Insert hood", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Insert Brarania hood", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                        AddPluginButton(ribbonSplitButton.Items, "Brarania_Insert_Supply_Device", "Insert supply device", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Insert Brarania supply device", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                        AddPluginButton(ribbonSplitButton.Items, "Brarania_Insert_Extract_Device", "Insert extract device", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Insert Brarania extract device", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                        AddPluginButton(ribbonSplitButton.Items, "Brarania_Insert_Electrical_Device", "Insert electrical device", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Insert Brarania electric device", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                        AddPluginButton(ribbonSplitButton.Items, "Brarania_Insert_Other_Parts", "Insert other parts", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Insert Brarania other parts", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                        AddPluginButton(ribbonSplitButton.Items, "Brarania_Edit", "Edit product", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Edit Brarania object", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                        AddPluginButton(ribbonSplitButton.Items, "Brarania_AddHole", "Add hole to hood", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Add hole to Brarania's hood", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                        AddPluginButton(ribbonSplitButton.Items, "Brarania_RemoveHoles", "Remove all holes from hood", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Remove all holes from Brarania's hood", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                        AddPluginButton(ribbonSplitButton.Items, "Brarania_Export", "Export to a file", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Export Brarania's devices to a file", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                    }
                    // Import is added for every user, outside the staff check.
                    AddPluginButton(ribbonSplitButton.Items, "Brarania_Import", "Import from file", ToImageSource(Resources.brarania_logo_desktop), ToImageSource(Resources.brarania_logo_desktop), "Import Brarania's devices from file", string.Empty, ToImageSource(Resources.brarania_logo_desktop));
                    ribbonLoaded = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Finds the plugin tab by Title, or adds a new one, then finds or adds the named panel;
        /// the tab that was active beforehand is restored before returning.
        /// </summary>
        private RibbonPanel GetPluginRibbonPanel(string panelTitle)
        {
            string pluginTabTitle = "BelviLix Plugins";

            RibbonControl ribbonControl = ComponentManager.Ribbon;

            // GET OR CREATE RIBBON TAB
            RibbonTab pluginTab = new RibbonTab()
            {
                Name = pluginTabTitle,
                Title = pluginTabTitle,
                Id = pluginTabTitle
            };
            bool containsPluginTab = false;

            // Save active tab
            RibbonTab activeTab = ribbonControl.ActiveTab;
            foreach (RibbonTab tab in ribbonControl.Tabs)
            {
                if (tab.Title == pluginTabTitle)
                {
                    pluginTab = tab;
                    containsPluginTab = true;
                    break;
                }
            }
            if (!containsPluginTab)
            {
                ribbonControl.Tabs.Add(pluginTab);
                containsPluginTab = true;
            }
            // The plugin tab is activated only while the panel is set up; the saved tab is made
            // active again at the end.
            pluginTab.IsActive = true;

            // GET OR CREATE RIBBON PANEL
            RibbonPanelSource panelSource = new RibbonPanelSource() { Title = panelTitle };
            RibbonPanel ribbonPanel = new RibbonPanel();
            ribbonPanel.Source = panelSource;

            bool containsPanel = false;
            // Panels are matched by their Source's Title; when a match is found, the new panel
            // built above is discarded.
            foreach (RibbonPanel panel in pluginTab.Panels)
            {
                if (panel.Source.Title == panelTitle)
                {
                    ribbonPanel = panel;
                    containsPanel = true;
                    break;
                }
            }
            if (!containsPanel)
            {
                pluginTab.Panels.Add(ribbonPanel);
                containsPanel = true;
            }
            ribbonPanel.IsVisible = true;

            // Return active tab
            ribbonControl.ActiveTab = activeTab;
            return ribbonPanel;
        }

        /// <summary>
        /// Returns the panel's existing split button with matching Text, or adds a new one; the
        /// size and display settings below apply only to a newly created button.
        /// </summary>
        private RibbonSplitButton GetPluginRibbonSplitButton(RibbonPanel parent, string SplitButtonText)
        {
            RibbonSplitButton ribbonSplitButton = new RibbonSplitButton();
            ribbonSplitButton.Text = SplitButtonText;
            ribbonSplitButton.ShowText = true;
            ribbonSplitButton.ShowImage = true;
            ribbonSplitButton.IsSplit = true;
            ribbonSplitButton.Size = RibbonItemSize.Large;
            foreach (RibbonItem item in parent.Source.Items)
            {
                // Both Text and type must match, so a plain button with the same text is not
                // reused.
                if (item.Text.Equals(ribbonSplitButton.Text) && item is RibbonSplitButton)
                {
                    return item as RibbonSplitButton;
                }
            }
            parent.Source.Items.Add(ribbonSplitButton);
            return ribbonSplitButton;
        }

        private void AddPluginButton(
            RibbonItemCollection items, string commandName, string buttonName, ImageSource largeImage = null, ImageSource image = null, string toolTip = null,
            string longDescription = null, ImageSource toolTipImage = null)
        {
            // A button is added only if no item's Name equals the command name and, in the loop
            // below, no item's Name equals the display name assigned to the button.
            if (!items.Any(r => r.Name == commandName))
            {
                RibbonButton button = new RibbonButton();
                button.Text = buttonName;
                button.Name = buttonName;
                // The command name travels in CommandParameter for the AutoCADCommandHandler set
                // below.
                button.CommandParameter = commandName;
                button.Description = longDescription;
                button.ShowText = true;
                button.ShowImage = true;
                button.LargeImage = largeImage;
                button.Image = image;
                button.KeyTip = buttonName;
                button.Size = RibbonItemSize.Large;
                button.Orientation = Orientation.Vertical;
                button.CommandHandler = new AutoCADCommandHandler();
                RibbonToolTip ribbonToolTip = new RibbonToolTip();
                ribbonToolTip.Title = buttonName;
                ribbonToolTip.Content = toolTip;
                ribbonToolTip.ExpandedContent = longDescription;
                ribbonToolTip.ExpandedImage = toolTipImage;
                ribbonToolTip.IsHelpEnabled = false;
                button.ToolTip = ribbonToolTip;
                button.IsToolTipEnabled = true;
                bool isFound = false;
                foreach (RibbonItem item in items)
                {
                    if (item.Name.Equals(button.Name))
                    {
                        isFound = true;
                    }
                }
                if (!isFound)
                {
                    items.Add(button);
                }
            }
        }

        /// <summary>
        /// GetHbitmap creates a GDI handle, CreateBitmapSourceFromHBitmap copies its pixels into a
        /// WPF image, and the handle is then deleted; if deletion fails, a Win32Exception carries
        /// the last error. Each call converts the bitmap again, so a button costs three
        /// conversions.
        /// </summary>
        private ImageSource ToImageSource(Bitmap bitmap)
        {
            IntPtr ptr = bitmap.GetHbitmap();
            ImageSource retval = Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            if (!DeleteObject(ptr))
            {
                throw new Win32Exception();
            }
            return retval;
        }

        #endregion
    }
}
