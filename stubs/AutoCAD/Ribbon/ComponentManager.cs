/* Stand-in for the CAD host's ribbon API (Autodesk.Windows): the component manager, the ribbon, its tabs and panels,
 * kept as plain containers.
 */
using System;
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItem Item { get; }
    }

    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();

        // The host raises this as it builds its own ribbon items; the stand-in builds none.
#pragma warning disable CS0067
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
#pragma warning restore CS0067
    }

    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();

        public RibbonTab ActiveTab { get; set; }
    }

    public class RibbonTab
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string Id { get; set; }

        public bool IsActive { get; set; }

        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }

        public bool IsVisible { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }

        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }
}
