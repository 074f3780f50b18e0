/* Stand-in for the CAD host's .NET API: ApplicationServices.Application and ApplicationServices.Core.Application,
 * the host's entry point holding one document manager.
 */
using System;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager
        {
            get { return Core.Application.DocumentManager; }
        }

        // The version of the stand-in host, that is of this assembly.
        public static Version Version
        {
            get { return typeof(Application).Assembly.GetName().Version; }
        }
    }
}
