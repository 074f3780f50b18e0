/* Stand-in for the CAD host's ribbon API (Autodesk.Windows): ribbon items, buttons, split buttons and tool tips,
 * kept as plain containers.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public enum RibbonItemSize
    {
        Large
    }

    public class RibbonItemCollection : Collection<RibbonItem>
    {
    }

    public class RibbonItem
    {
        public string Name { get; set; }

        public string Text { get; set; }

        public string Description { get; set; }

        public bool ShowText { get; set; }

        public bool ShowImage { get; set; }

        public RibbonItemSize Size { get; set; }

        public ImageSource LargeImage { get; set; }

        public ImageSource Image { get; set; }

        public string KeyTip { get; set; }

        public object ToolTip { get; set; }

        public bool IsToolTipEnabled { get; set; }
    }

    // An item that runs a command: the host hands the item to CommandHandler.Execute when it is clicked.
    public abstract class RibbonCommandItem : RibbonItem
    {
        public object CommandParameter { get; set; }

        public ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        public Orientation Orientation { get; set; }
    }

    public class RibbonSplitButton : RibbonButton
    {
        public bool IsSplit { get; set; }

        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }

        public object Content { get; set; }

        public object ExpandedContent { get; set; }

        public ImageSource ExpandedImage { get; set; }

        public bool IsHelpEnabled { get; set; }
    }
}
