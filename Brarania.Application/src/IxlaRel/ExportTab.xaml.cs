/*
 * Loads the export panel's markup, which creates its own FileTabViewModel; it handles no events.
 */
using System.Windows.Controls;


namespace IxlaRel
{
    /// <summary>
    /// Interaction logic for ExportTab.xaml
    /// </summary>
    public partial class ExportTab : UserControl
    {

        public ExportTab()
        {
            InitializeComponent();
        }

    }
}
