/* Stand-in for the native product-data server's renderer, Qdraw C3dGeometry (not rebuilt: a plain stand-in).
 * It holds a product's qmodel parameter set and the background colour, and produces plain outputs: a
 * blank PNG of the asked size in that colour, a DXF with empty sections, and qmodel bytes that carry
 * the product id, the version cap and the parameters as set. It draws no view, so it keeps no view settings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace Qdraw
{
    public class C3dGeometry
    {
        private string productId;
        private short qmodelVersionId;
        private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
        private Color background = Color.White;

        internal void load(string id, string parameterSet, short versionId)
        {
            productId = id;
            qmodelVersionId = versionId;
            parameters.Clear();
            setQmodelParameterSetValues(parameterSet);
        }

        public bool getQmodelParameterSetValues(ref string values)
        {
            values = string.Concat(parameters.Select(p => p.Key + "=" + p.Value + ";"));
            return productId != null;
        }

        /// <summary>
        /// Takes "K=V;" pairs: a known parameter gets the new value, a new one is appended.
        /// </summary>
        public bool setQmodelParameterSetValues(string values)
        {
            foreach (string[] pair in (values ?? "").Split(';').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2 && p[0].Trim() != ""))
            {
                int i = parameters.FindIndex(p => p.Key == pair[0].Trim());
                var value = new KeyValuePair<string, string>(pair[0].Trim(), pair[1].Trim());
                if (i < 0)
                    parameters.Add(value);
                else
                    parameters[i] = value;
            }
            return productId != null;
        }

        public bool getQModel(ref MemoryStream stream)
        {
            if (productId == null)
                return false;
            string values = "";
            getQmodelParameterSetValues(ref values);
            byte[] bytes = Encoding.UTF8.GetBytes("QMODEL " + qmodelVersionId + "\n" + productId + "\n" + values + "\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
            return true;
        }

        public void setViewMode(viewMode viewMode) { }
        public void setRenderBkgColor(short r, short g, short b) { background = Color.FromArgb(r, g, b); }
        public void setDimtextColor(short r, short g, short b) { }
        public void setViewAngle(float horizontal, float vertical) { }
        public void rotateViewAngleHorizontal(float degrees) { }

        public bool drawPng(string filePath, short width, short height)
        {
            using (FileStream file = File.Create(filePath.Replace('\\', Path.DirectorySeparatorChar)))
                return drawPng(file, width, height);
        }

        public bool drawPng(ref MemoryStream stream, short width, short height)
        {
            bool drawn = drawPng(stream, width, height);
            stream.Position = 0;
            return drawn;
        }

        private bool drawPng(Stream stream, short width, short height)
        {
            if (productId == null || width <= 0 || height <= 0)
                return false;
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(background);
                bitmap.Save(stream, ImageFormat.Png);
            }
            return true;
        }

        public bool writeDxf(string filePath)
        {
            if (productId == null)
                return false;
            File.WriteAllText(filePath.Replace('\\', Path.DirectorySeparatorChar),
                "999\n" + productId + "\n0\nSECTION\n2\nHEADER\n0\nENDSEC\n0\nSECTION\n2\nENTITIES\n0\nENDSEC\n0\nEOF\n");
            return true;
        }
    }
}
