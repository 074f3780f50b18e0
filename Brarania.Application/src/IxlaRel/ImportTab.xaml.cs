/*
 * Loads the import panel's markup, which creates its own ImportViewModel. A chosen system is written
 * into ImportInfo, which raises no change notice, so the Import button's state is read again then.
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

        private void OnSystemChanged(object sender, SelectionChangedEventArgs e)
        {
            importButton.GetBindingExpression(IsEnabledProperty).UpdateTarget();
        }
    }
}
