/*
 * Renders a Qdraw C3dGeometry either to a PNG, written to a file path or a memory stream, or to a
 * DXF file, after applying a parameter set. For a PNG, the parameters, view mode, colours and view
 * angle are set on the geometry in that order before drawing. A DXF write applies only the
 * parameters. Any failure reported by the drawing library is raised as an exception.
 */
using Welvidor.GlobalEntities;
using Qdraw;
using System;
using System.IO;

namespace Welvidor.PluginService
{
    public class QModelDraw
    {

        /// <summary>
        /// T selects the target: a string is used as a file path and a MemoryStream as the output
        /// stream. Any other type throws only after the geometry has been reconfigured. The
        /// background defaults to white (255, 255, 255), and the dimension text is always black.
        /// </summary>
        public T CreatePNGFile<T>(ViewDirection viewD, C3dGeometry geometry, T result, string qpdParams, short width, short height, bool showDimLines, short r = 255, short g = 255, short b = 255)
        {
            geometry.setQmodelParameterSetValues(qpdParams);

            if (showDimLines)
                geometry.setViewMode(viewMode.showByParam);
            else
                geometry.setViewMode(viewMode.onlyBounderies);

            geometry.setRenderBkgColor(r, g, b);
            geometry.setDimtextColor(0, 0, 0);
            setDirectionAndAdjustDimLines(geometry, viewD);

            bool success = true;
            // result is cast through object because T has no constraint that would allow a direct
            // cast.
            if(typeof(T) == typeof(string))
                success = geometry.drawPng((string)(object)result, width, height);

            if (typeof(T) == typeof(MemoryStream))
            {
                MemoryStream stream = (MemoryStream)(object)result;
                success = geometry.drawPng(ref stream, width, height);
            }
            else if (typeof(T) != typeof(MemoryStream) && typeof(T) != typeof(string))
                throw new Exception("Drawing allowed only to filepath or memorystream");
            

            if (!success)
                throw new Exception("Cannot create png.");

            
            return result;   
        }

        public string CreateDXFFile(C3dGeometry geometry, string filepath, string qpdParams)
        {
            geometry.setQmodelParameterSetValues(qpdParams);

            if(!geometry.writeDxf(filepath))
                throw new Exception("Cannot create dxf.");

            return filepath;
        }

        /// <summary>
        /// This only sets the view angle; any direction value without a case keeps the angle the
        /// geometry already had.
        /// </summary>
        private void setDirectionAndAdjustDimLines(C3dGeometry geometry, ViewDirection viewD)
        {
            switch (viewD.direction)
            {
                case eViewDirection.Top:
                    // Top first sets elevation 90 and then turns the view -90 horizontally; both
                    // steps are needed to get its final orientation.
                    geometry.setViewAngle(0, 90);
                    geometry.rotateViewAngleHorizontal(-90);
                    break;
                case eViewDirection.Left:
                    geometry.setViewAngle(180.0f, 0.0f);
                    break;
                case eViewDirection.Right:
                    geometry.setViewAngle(0.0f, 0.0f);
                    break;
                case eViewDirection.Front:
                    geometry.setViewAngle(270, 0);
                    break;
                case eViewDirection.TopLeft:
                    geometry.setViewAngle(225, 35);
                    break;
                default:
                    break;
            }

        }

    }
}
