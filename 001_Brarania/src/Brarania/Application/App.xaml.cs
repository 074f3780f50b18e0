/*
 * Starts the import program: registers MessageFilter as this thread's COM message filter, so calls
 * to and from BelviLix in another process are answered, shows the import panel in a window, and
 * revokes the filter when the program exits. A .brarania file named on the command line is read
 * by the panel's ImportViewModel.
 */
using System.Runtime.InteropServices;
using System.Windows;
using IxlaRel;

namespace Brarania.Application
{
    public partial class App : System.Windows.Application
    {
        [DllImport("ole32.dll")]
        private static extern int CoRegisterMessageFilter(IMessageFilter newFilter, out IMessageFilter oldFilter);

        private void OnStartup(object sender, StartupEventArgs e)
        {
            IMessageFilter oldFilter;
            CoRegisterMessageFilter(new MessageFilter(), out oldFilter);
            // The window is shown before the panel is made, because ImportViewModel shuts the
            // program down when its start fails.
            Window window = new Window();
            window.Title = "Brarania import";
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Show();
            window.Content = new ImportTab();
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            IMessageFilter oldFilter;
            CoRegisterMessageFilter(null, out oldFilter);
        }
    }
}
