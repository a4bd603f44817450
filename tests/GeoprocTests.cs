/*
 * Runs Geoproc.FindFlowAreas on the sample project's rasters and flowlines, then reopens the
 * written shapefile and checks each zone's attributes, geometry, area, slope and the .prj text.
 * Cells turns grid column and row ranges into a ground rectangle, so expected zones can be
 * compared topologically. The second test checks that an empty source path and a source too small
 * to cover any cell both fail, each logging an error and writing no output.
 */
using System;
using System.IO;
using System.Linq;
using BitFactory.Logging;
using MapWinGIS;
using NetTopologySuite.Geometries;
using org.renlarex.utility;
using org.renlarex.utility.mapwindow;
using Xunit;

namespace org.renlarex.tests
{
    /// <summary>
    /// Geoproc.FindFlowAreas on the sample project: a 20 x 20 grid of 30 m cells all flowing south,
    /// the source over columns 7-12 of rows 6-8, flowlines 1001 and 1002 across row 15
    /// </summary>
    public class GeoprocTests
    {
        string project = TestProject.Copy();
        Logger logger = new Logger(null);

        string InProject(string path)
        {
            return Path.Combine(project, path);
        }

        bool FindFlowAreas(string sourcePath)
        {
            // Every input comes from the test's project copy, and the output goes to the
            // LWSFlowAreas path there.
            return new Geoproc(logger).FindFlowAreas(InProject(threeMRAGlobals.D8FlowDirectionGrid), sourcePath, 0,
                InProject(threeMRAGlobals.ClipNHDFlowlinePath), InProject(threeMRAGlobals.ElevationGrid),
                InProject(threeMRAGlobals.LWSFlowAreas), threeMRAGlobals.ZFactor, threeMRAGlobals.DefaultProjection);
        }

        static Geometry Cells(int firstCol, int lastCol, int firstRow, int lastRow)
        {
            // The grid's lower-left corner is at (500000, 4000000) and rows count down from the
            // top. So row r spans y from 4000000 + (20 - r - 1) * 30 to 4000000 + (20 - r) * 30.
            // Example: columns 7-12 and rows 6-8 give x 500210 to 500390 and y 4000330 to 4000420.
            return new GeometryFactory().ToGeometry(new Envelope(500000 + firstCol * 30, 500000 + (lastCol + 1) * 30,
                4000000 + (20 - lastRow - 1) * 30, 4000000 + (20 - firstRow) * 30));
        }

        [Fact]
        public void FindFlowAreasWritesTheInitiationInflowAndOutflowZones()
        {
            Assert.True(FindFlowAreas(InProject(threeMRAGlobals.SourcePath)));

            Shapefile zones = new Shapefile();
            Assert.True(zones.Open(InProject(threeMRAGlobals.LWSFlowAreas), null));
            Table table = new Table(logger);
            Func<int, string, object> cell = (shape, field) => zones.get_CellValue(table.GetFieldIndex(zones, field), shape);
            // Four zones in file order. The outflow zone is split into one shape per flowline,
            // told apart by COMID.
            Assert.Equal(new[] { "1|INITIATION|", "3|INFLOW|", "2|OUTFLOW|1001", "2|OUTFLOW|1002" },
                Enumerable.Range(0, zones.NumShapes).Select(i => cell(i, "Value") + "|" + cell(i, "Zone") + "|" + cell(i, "COMID")));

            // the source's cells; the cells draining into it; the paths below it down to each flowline's cell
            Geometry[] expected = { Cells(7, 12, 6, 8), Cells(7, 12, 0, 5), Cells(7, 9, 9, 15), Cells(10, 12, 9, 15) };
            // The inflow zone's expected slope is the mean of six values, 59.1 / 6 = 9.85; the
            // others are single values.
            double[] slopes = { 7.2, (11.1 + 10.8 + 10.2 + 9.6 + 9.0 + 8.4) / 6, 4.2, 4.2 };
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.True(zones.get_Shape(i).Geometry.EqualsTopologically(expected[i]), "zone " + i);
                Assert.Equal(expected[i].Area, (double)cell(i, "Area"), 6);
                Assert.Equal(slopes[i], (double)cell(i, "AveSlope"), 6);
            }
            // The .prj must hold exactly the DefaultProjection text.
            Assert.Equal(threeMRAGlobals.DefaultProjection, File.ReadAllText(Path.ChangeExtension(InProject(threeMRAGlobals.LWSFlowAreas), ".prj")));
        }

        [Fact]
        public void FindFlowAreasWithoutASourceOrWithASourceOverNoCellFails()
        {
            // An empty source path must fail.
            Assert.False(FindFlowAreas(String.Empty));

            string smallSource = InProject("vector/SmallSource.shp");
            Shapefile sf = AddShapefileClass.CreateNewShapefile("POLYGON", smallSource);
            int shapeIndex = 0;
            // A 3 m square inside the cell at column 7, row 8 (x 500210 to 500240, y 4000330 to
            // 4000360), too small to cover a whole cell.
            sf.EditInsertShape(new Shape { Geometry = new GeometryFactory().ToGeometry(new Envelope(500211, 500214, 4000331, 4000334)) }, ref shapeIndex);
            sf.StopEditingShapes(true, true, null);
            Assert.False(FindFlowAreas(smallSource));

            // Each of the two failed calls logs exactly one error, and neither leaves an output
            // file behind.
            Assert.Equal(2, logger.Lines.Count(l => l.Contains(" ERROR ")));
            Assert.False(File.Exists(InProject(threeMRAGlobals.LWSFlowAreas)));
        }
    }
}
