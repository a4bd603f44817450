/*
 * Tests SubLWSFunctions.merge2SubLWS and the writing of sub-areas into a shapefile. Sub builds a
 * 30 m square at a given x and sets its area and slope independently of that geometry, so the
 * tests can tell summed attributes apart from the geometry's own area. The save test reopens the
 * file from disk to check what was written.
 */
using System;
using System.IO;
using BitFactory.Logging;
using MapWinGIS;
using NetTopologySuite.Geometries;
using org.renlarex.utility;
using org.renlarex.utility.mapwindow;
using org.renlarex.watershed.spatial;
using Xunit;

namespace org.renlarex.tests
{
    /// <summary>
    /// SubLWSFunctions: merging sub-areas and saving them to a shapefile
    /// </summary>
    public class SubLWSTests
    {
        Logger logger = new Logger(null);

        SubLWS Sub(double west, double area, double slope, string zone, string comid)
        {
            SubLWS sub = new SubLWS(logger);
            // Always a 30 x 30 square from y 0 to 30, so its geometry area is 900 whatever area is
            // passed; subs at west 0 and west 30 share an edge.
            sub.SubLWSShape = new Shape { Geometry = new GeometryFactory().ToGeometry(new Envelope(west, west + 30, 0, 30)) };
            sub.AreaSqKM = area;
            sub.SlopeInPercent = slope;
            sub.WSSubIndex = 2;
            sub.Zone = zone;
            // Value follows the zone: "1" for INITIATION, "2" otherwise.
            sub.Value = zone == "INITIATION" ? "1" : "2";
            sub.COMID = comid;
            sub.NumLWS = "1";
            return sub;
        }

        [Fact]
        public void MergeUnitesShapesSumsAreasAndKeepsTheFirstSubsAttributes()
        {
            // Two adjacent squares unite to 1800. AreaSqKM is summed (900 + 1800 = 2700), and the
            // slope is the plain mean (4 + 8) / 2 = 6, not area-weighted. Zone, Value and COMID
            // come from the first sub.
            SubLWS merged = SubLWSFunctions.merge2SubLWS(Sub(0, 900, 4, "INITIATION", ""), Sub(30, 1800, 8, "OUTFLOW", "1001"), logger);

            Assert.Equal(1800, merged.SubLWSShape.Geometry.Area, 6);
            Assert.Equal(2700, merged.AreaSqKM);
            Assert.Equal(6, merged.SlopeInPercent);
            Assert.Equal("INITIATION", merged.Zone);
            Assert.Equal("1", merged.Value);
            Assert.Equal("", merged.COMID);
            Assert.Equal(2, merged.WSSubIndex);
        }

        [Fact]
        public void MergeAveragesOnlyKnownSlopes()
        {
            // A slope of -1 counts as unknown: when one side is unknown the other side's value is
            // kept, and when both are unknown the result stays -1.
            Assert.Equal(8, SubLWSFunctions.merge2SubLWS(Sub(0, 1, -1, "OUTFLOW", ""), Sub(30, 1, 8, "OUTFLOW", ""), logger).SlopeInPercent);
            Assert.Equal(4, SubLWSFunctions.merge2SubLWS(Sub(0, 1, 4, "OUTFLOW", ""), Sub(30, 1, -1, "OUTFLOW", ""), logger).SlopeInPercent);
            Assert.Equal(-1, SubLWSFunctions.merge2SubLWS(Sub(0, 1, -1, "OUTFLOW", ""), Sub(30, 1, -1, "OUTFLOW", ""), logger).SlopeInPercent);
        }

        [Fact]
        public void MergeWithAShapeMissingReturnsTheOtherSub()
        {
            SubLWS withShape = Sub(0, 1, 4, "INITIATION", "");
            SubLWS withoutShape = Sub(30, 1, 8, "OUTFLOW", "");
            withoutShape.SubLWSShape = null;

            // Assert.Same requires the very instance that has a shape, not a copy, whatever the
            // argument order.
            Assert.Same(withShape, SubLWSFunctions.merge2SubLWS(withShape, withoutShape, logger));
            Assert.Same(withShape, SubLWSFunctions.merge2SubLWS(withoutShape, withShape, logger));
        }

        [Fact]
        public void SubsAreSavedToTheShapefileMergedAndReadBackFromDisk()
        {
            string path = Path.Combine(TestProject.Copy(), "vector", "Subs.shp");
            Shapefile sf = AddShapefileClass.CreateNewShapefile("POLYGON", path);
            Table table = new Table(logger);
            // Sets up the fields the save writes: a shape-index double, five string fields and
            // three double fields.
            table.AddField(sf, threeMRAGlobals.ShapeIndexField, "DOUBLE", 10, 10);
            foreach (string field in new[] { "WSSubIndex", "SrcNumLWS", "COMID", "Zone", "Value" })
            {
                table.AddField(sf, field, "STRING", 20, 0);
            }
            foreach (string field in new[] { "Area", "PCT_SLOPE", "DEG_SLOPE" })
            {
                table.AddField(sf, field, "DOUBLE", 30, 30);
            }

            // Saved directly, this sub becomes shape 0.
            Assert.True(SubLWSFunctions.addSubLWSToShapefile(Sub(0, 900, 4, "INITIATION", ""), sf, logger));
            SubLWS shapeless = Sub(90, 5000, 1, "OUTFLOW", "1002");
            shapeless.SubLWSShape = null;
            // The null entry and the shapeless sub add nothing, so the subs at west 30 and 60
            // merge into one shape. Its area is 1800 + 900 = 2700, its slope (8 + 2) / 2 = 5, and
            // its COMID 1001 comes from the first of them.
            Assert.True(SubLWSFunctions.mergeAndSaveNewSubLWS(new[] { null, Sub(30, 1800, 8, "OUTFLOW", "1001"), shapeless, Sub(60, 900, 2, "OUTFLOW", "1002") }, sf, logger));

            Shapefile saved = new Shapefile();
            Assert.True(saved.Open(path, null));
            Assert.Equal(2, saved.NumShapes);
            Func<int, string, object> cell = (shape, field) => saved.get_CellValue(table.GetFieldIndex(saved, field), shape);
            // The shape-index field holds the shape's position in the file.
            Assert.Equal(1.0, cell(1, threeMRAGlobals.ShapeIndexField));
            Assert.Equal(2700.0, cell(1, "Area"));
            Assert.Equal(5.0, cell(1, "PCT_SLOPE"));
            // DEG_SLOPE is the arctangent of PCT_SLOPE / 100, in degrees: atan(0.05).
            Assert.Equal(Math.Atan(0.05) * 180 / Math.PI, (double)cell(1, "DEG_SLOPE"), 9);
            Assert.Equal("2", cell(1, "WSSubIndex"));
            Assert.Equal("OUTFLOW", cell(1, "Zone"));
            Assert.Equal("2", cell(1, "Value"));
            Assert.Equal("1001", cell(1, "COMID"));
            Assert.Equal("1", cell(1, "SrcNumLWS"));
            Assert.Equal(1800, saved.get_Shape(1).Geometry.Area, 6);
            Assert.Equal(0.0, cell(0, threeMRAGlobals.ShapeIndexField));
            Assert.Equal("INITIATION", cell(0, "Zone"));
        }
    }
}
