/* Stand-in for the Welvidor units library (Welvidor.IRTParams): the text parameter that a Length is
 * created with. The products pass an empty one and read nothing from it.
 */
namespace Welvidor.IRTParams
{
    public class Text
    {
    }
}
