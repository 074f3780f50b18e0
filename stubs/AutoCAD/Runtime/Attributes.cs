/* Stand-in for the CAD host's .NET API: Runtime.IExtensionApplication and the attributes by which the host finds
 * a plug-in's entry class and its commands.
 */
using System;

namespace Autodesk.AutoCAD.Runtime
{
    // The host calls Initialize when it loads the plug-in and Terminate when it shuts down.
    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
        }
    }
}
