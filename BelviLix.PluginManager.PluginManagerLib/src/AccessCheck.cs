/*
 * Demands file-system permission on a path through code access security; Demand throws a
 * SecurityException when callers lack all or write access.
 */
using System.Security.Permissions;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class AccessCheck
    {
        public static void CheckAllAccess(string path)
        {
            var access = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
            access.Demand();
        }

        public static void CheckWriteAccess(string path)
        {
            var access = new FileIOPermission(FileIOPermissionAccess.Write, path);
            access.Demand();
        }
    }
}
