/* Stand-in for the native product-data server's record structures, Magiqpd (not rebuilt: a small replacement).
 * The air-device technical data that the record database keeps as structure and structure-array
 * attributes (aid.ADPCURVES, aid.QVDPLWPOINTS, aid.AIRDEVICEDIMDATA). QbaseHandler only copies them
 * between records and reads none of their fields, so they hold none.
 */
namespace Magiqpd
{
    public struct CaDpCurves
    {
    }

    public struct CQvDpLwPoints
    {
    }

    public struct CAirDeviceDimData
    {
    }
}
