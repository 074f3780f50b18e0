/* Stand-in for the native product-data server's record structures, Magiqpd (not rebuilt: a small replacement).
 * The air-device technical data that the record database keeps as structure and structure-array
 * attributes (aid.ADPCURVES, aid.QVDPLWPOINTS, aid.AIRDEVICEDIMDATA), laid out for marshalling.
 */
using System.Runtime.InteropServices;

namespace Magiqpd
{
    /// <summary>
    /// One pressure-drop curve of an air device: dp = k * qv ^ n.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CaDpCurves
    {
        public float k;
        public float n;
    }

    /// <summary>
    /// One measured point: airflow, pressure drop and sound power level.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CQvDpLwPoints
    {
        public float qv;
        public float dp;
        public float lw;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CAirDeviceDimData
    {
        public float width;
        public float height;
        public float diameter;
    }
}
