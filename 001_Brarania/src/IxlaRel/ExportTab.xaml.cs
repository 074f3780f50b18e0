/*
 * Loads the export panel's markup; it sets no data context and handles no events.
 */
using System.Windows.Controls;


namespace IxlaRel
{
    /// <summary>
    /// Interaction logic for FileTab.xaml
    /// </summary>
    public partial class ExportTab : UserControl
    {

        public ExportTab()
        {
            InitializeComponent();
        }

    }
}
