using System;
using System.IO;
using MapWinGIS;

namespace org.renlarex.utility.mapwindow
{
    /// <summary>
    /// creates and deletes shapefiles on disk
    /// </summary>
    public static class AddShapefileClass
    {
        /// <summary>
        /// creates an empty shapefile of type "POLYGON", "POLYLINE" or "POINT" on disk
        /// </summary>
        public static Shapefile CreateNewShapefile(String shapeType, String shapefilePath)
        {
            Shapefile sf = new Shapefile();
            sf.CreateNew(shapefilePath, shapeType == "POLYGON" ? ShpfileType.SHP_POLYGON
                : shapeType == "POLYLINE" ? ShpfileType.SHP_POLYLINE : ShpfileType.SHP_POINT);
            return sf;
        }

        /// <summary>
        /// deletes a shapefile with its side files
        /// </summary>
        public static void DeleteShapefile(String shapefilePath)
        {
            foreach (String extension in new[] { ".shp", ".shx", ".dbf", ".prj", ".cpg" })
            {
                File.Delete(Path.ChangeExtension(shapefilePath, extension));
            }
        }

        /// <summary>
        /// writes the projection (WKT) beside the shapefile
        /// </summary>
        public static bool DefineShapefileProjection(Shapefile sf, String projection)
        {
            sf.Projection = projection;
            sf.StartEditingShapes(true, null);
            return sf.StopEditingShapes(true, true, null);
        }
    }
}
