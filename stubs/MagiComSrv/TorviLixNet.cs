/* Stand-in for the TorviLixNet namespace of the BelviLix host's .NET interop. The MagiCom files import
 * it but use none of its types, so it holds no public type; the one internal class only makes the
 * namespace exist in this assembly's metadata.
 */
namespace TorviLixNet
{
    internal static class NamespaceAnchor
    {
    }
}
