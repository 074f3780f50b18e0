/*
 * Loads the import panel's markup, which creates its own ImportViewModel; it handles no events.
 */
using System.Windows.Controls;

namespace IxlaRel
{
    public partial class ImportTab : UserControl
    {
        public ImportTab()
        {
            InitializeComponent();
        }
    }
}
