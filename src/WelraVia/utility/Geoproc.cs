/*
 * Works on polygon shapes as NetTopologySuite geometries held in MapWinGIS shapefiles, and on ESRI
 * ASCII grids read by the nested AsciiGrid. ClipShapesWithPolygon copies a shapefile's fields and
 * writes each shape's polygonal intersection with a clip polygon. FindFlowAreas marks the
 * flow-direction cells whose centres fall in a source polygon. It then walks the D8 directions
 * upstream and downstream of them, using FlowlineCells to learn where a downstream path meets a
 * flowline. Finally it unions each zone's cell squares into one polygon that carries its area and
 * mean slope. Both shapefile writers log problems through the constructor's logger and report
 * failure by returning false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MapWinGIS;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Prepared;
using NetTopologySuite.Geometries.Utilities;
using org.renlarex.utility.mapwindow;

namespace org.renlarex.utility
{
    /// <summary>
    /// geoprocessing of shapes, shapefiles and grids
    /// </summary>
    public class Geoproc
    {
        BitFactory.Logging.Logger myLogger = null;
        /// <summary>
        /// the points, cell squares and geometry collections built in this class all come from this
        /// one factory
        /// </summary>
        GeometryFactory factory = new GeometryFactory();

        public Geoproc(BitFactory.Logging.Logger aLogger)
        {
            myLogger = aLogger;
        }

        /// <summary>
        /// the union of two polygon shapes, as a new shape
        /// </summary>
        public Shape MergePolygons(Shape shape1, Shape shape2)
        {
            Shape merged = new Shape();
            // shapes that do not touch give a multipart union rather than an error
            merged.Geometry = shape1.Geometry.Union(shape2.Geometry);
            return merged;
        }

        /// <summary>
        /// cuts each shape of a polygon shapefile by a polygon and writes the pieces, with the shapes' fields,
        /// to a new shapefile; where there is an "Area" field, each piece carries its own area
        /// </summary>
        public bool ClipShapesWithPolygon(String shapefilePath, Shape clipPolygon, String resultPath)
        {
            Shapefile input = new Shapefile();
            // nothing is created on disk when the input cannot be opened
            if (!input.Open(shapefilePath, null))
            {
                myLogger.LogError("Geoproc", "ClipShapesWithPolygon: cannot open " + shapefilePath);
                return false;
            }

            Shapefile result = AddShapefileClass.CreateNewShapefile("POLYGON", resultPath);
            result.StartEditingShapes(true, null);
            for (int i = 0; i < input.NumFields; i++)
            {
                // the copy is needed because the index is passed by ref; inserting at i keeps
                // field i of the result equal to field i of the input, which the cell copy below
                // relies on
                int fieldIndex = i;
                result.EditInsertField(input.get_Field(i), ref fieldIndex, null);
            }
            // looked up on the result, but since the fields were copied in order it is also the
            // input's index of "Area"
            int areaIndex = new Table(myLogger).GetFieldIndex(result, "Area");

            // prepared once so the intersects test is quick for every shape in the loop
            IPreparedGeometry clip = PreparedGeometryFactory.Prepare(clipPolygon.Geometry);
            for (int shapeIndex = 0; shapeIndex < input.NumShapes; shapeIndex++)
            {
                Geometry geometry = input.get_Shape(shapeIndex).Geometry;
                if (!clip.Intersects(geometry))
                {
                    continue;
                }
                // an intersection can hold points or lines where boundaries only touch; only its
                // polygons are kept, so a shape sharing just an edge with the clip gives an empty
                // piece and is skipped
                Geometry piece = factory.BuildGeometry(PolygonExtracter.GetPolygons(geometry.Intersection(clipPolygon.Geometry)));
                if (piece.IsEmpty)
                {
                    continue;
                }
                // the piece goes at the end, so its index is the count before insertion
                int pieceIndex = result.NumShapes;
                result.EditInsertShape(new Shape { Geometry = piece }, ref pieceIndex);
                for (int i = 0; i < input.NumFields; i++)
                {
                    // a shape of Area 100 that is cut in half gets 50 here, while every other
                    // field is copied unchanged
                    result.EditCellValue(i, pieceIndex, i == areaIndex ? piece.Area : input.get_CellValue(i, shapeIndex));
                }
            }
            // copied before the input is closed; the result is saved by StopEditingShapes, whose
            // outcome is the method's result
            result.Projection = input.Projection;
            input.Close();
            return result.StopEditingShapes(true, true, null);
        }

        /// <summary>
        /// the flow areas of the local watershed of the source polygon at sourceIndex, from the D8 flow directions:
        /// Value 1 / INITIATION, the source's cells; Value 3 / INFLOW, the cells whose path runs into the source;
        /// Value 2 / OUTFLOW, the cells on the paths from the source down to the first flowline cell they meet,
        /// one polygon for each reach so met, with its COMID. Each carries its Area (square ground units) and
        /// AveSlope (mean slope in percent). Written as a polygon shapefile with the projection given.
        /// </summary>
        public bool FindFlowAreas(String d8GridPath, String sourcePath, int sourceIndex, String flowlinePath,
            String elevationGridPath, String resultPath, double zFactor, String projection)
        {
            if (String.IsNullOrEmpty(sourcePath) || !File.Exists(sourcePath))
            {
                myLogger.LogError("Geoproc", "FindFlowAreas: there is no source shapefile: " + sourcePath);
                return false;
            }
            Shapefile source = new Shapefile();
            // the return of Open is not checked here; a failed open shows up as a null shape below
            source.Open(sourcePath, null);
            Shape sourceShape = source.get_Shape(sourceIndex);
            // the shape is taken before the file is closed
            source.Close();
            if (sourceShape == null)
            {
                myLogger.LogError("Geoproc", "FindFlowAreas: the source shapefile has no shape " + sourceIndex + ": " + sourcePath);
                return false;
            }

            // slopes are later indexed by the d8 grid's rows and columns, so the elevation grid
            // must be at least as large
            AsciiGrid d8 = AsciiGrid.Read(d8GridPath);
            AsciiGrid elevation = AsciiGrid.Read(elevationGridPath);

            // zone of each cell: 0 none, 1 initiation, 2 out-flow, 3 in-flow
            int[,] zone = new int[d8.Rows, d8.Cols];
            var sourceCells = new List<int[]>();
            IPreparedGeometry sourceArea = PreparedGeometryFactory.Prepare(sourceShape.Geometry);
            for (int row = 0; row < d8.Rows; row++)
            {
                for (int col = 0; col < d8.Cols; col++)
                {
                    // a cell counts as source only when its centre lies strictly inside the
                    // polygon; a centre on the boundary does not
                    if (sourceArea.Contains(factory.CreatePoint(d8.CellCenter(row, col))))
                    {
                        zone[row, col] = 1;
                        sourceCells.Add(new[] { row, col });
                    }
                }
            }
            // e.g. a polygon smaller than a cell that lies between cell centres
            if (sourceCells.Count == 0)
            {
                myLogger.LogError("Geoproc", "FindFlowAreas: the source covers no cell of the flow direction grid.");
                return false;
            }

            // in-flow: upstream of the source, cell by cell
            var upstream = new Queue<int[]>(sourceCells);
            // breadth-first search: for each cell it checks the 3x3 block around it, and an
            // unzoned cell whose direction points at this cell joins in-flow. Zoning a cell before
            // queueing it means each cell is queued at most once, so the loop ends. E.g. with
            // (5,5) in the source, (4,4) coded 2 (south-east) flows into it and becomes zone 3
            while (upstream.Count > 0)
            {
                int[] cell = upstream.Dequeue();
                for (int row = cell[0] - 1; row <= cell[0] + 1; row++)
                {
                    for (int col = cell[1] - 1; col <= cell[1] + 1; col++)
                    {
                        int[] next = d8.Inside(row, col) ? d8.Downstream(row, col) : null;
                        if (next != null && zone[row, col] == 0 && next[0] == cell[0] && next[1] == cell[1])
                        {
                            zone[row, col] = 3;
                            upstream.Enqueue(new[] { row, col });
                        }
                    }
                }
            }

            // out-flow: down from each source cell to the first flowline cell
            string[,] flowlineCOMID = FlowlineCells(flowlinePath, d8);
            string[,] outflowCOMID = new string[d8.Rows, d8.Cols];
            foreach (int[] start in sourceCells)
            {
                var path = new List<int[]>();
                string comid = null;
                int[] cell = d8.Downstream(start[0], start[1]);
                // the step cap equals the cell count, so a path caught in a loop of directions
                // stops
                while (cell != null && path.Count < d8.Rows * d8.Cols)
                {
                    int row = cell[0], col = cell[1];
                    // a path that runs back into the source or its in-flow stops here with comid
                    // still null and is dropped below
                    if (zone[row, col] == 1 || zone[row, col] == 3)
                    {
                        break;
                    }
                    // a path that meets an earlier path's out-flow takes that path's COMID and
                    // stops, so two source cells draining into one reach share a polygon; the
                    // flowline cell itself is included in the path
                    comid = outflowCOMID[row, col] ?? flowlineCOMID[row, col];
                    path.Add(cell);
                    if (comid != null)
                    {
                        break;
                    }
                    cell = d8.Downstream(row, col);
                }
                // paths ending off the grid, at a cell without a direction, or at the cap, leave
                // their cells unzoned
                if (comid == null)
                {
                    continue;
                }
                foreach (int[] onPath in path)
                {
                    zone[onPath[0], onPath[1]] = 2;
                    outflowCOMID[onPath[0], onPath[1]] = comid;
                }
            }

            // each zone's cells under "Value|Zone|COMID", in the order they are written
            var zoneCells = new Dictionary<string, List<Geometry>>();
            // sum of cell slopes per key; divided by the key's cell count when written, e.g.
            // slopes 2, 4 and 6 give AveSlope 4
            var zoneSlopes = new Dictionary<string, double>();
            double[,] slope = elevation.SlopeInPercent(zFactor);
            // initiation and in-flow come first, then one out-flow key per COMID sorted as
            // strings, so "12" precedes "9"; a key such as "2|OUTFLOW|123" later splits into
            // Value, Zone and COMID, and the first two keys have an empty COMID
            var keys = new List<string> { "1|INITIATION|", "3|INFLOW|" };
            keys.AddRange(outflowCOMID.Cast<string>().Where(c => c != null).Distinct().OrderBy(c => c).Select(c => "2|OUTFLOW|" + c));
            for (int row = 0; row < d8.Rows; row++)
            {
                for (int col = 0; col < d8.Cols; col++)
                {
                    string key = zone[row, col] == 1 ? keys[0] : zone[row, col] == 3 ? keys[1]
                        : zone[row, col] == 2 ? "2|OUTFLOW|" + outflowCOMID[row, col] : null;
                    if (key == null)
                    {
                        continue;
                    }
                    // the first cell of a key starts both its list and its slope sum
                    if (!zoneCells.ContainsKey(key))
                    {
                        zoneCells[key] = new List<Geometry>();
                        zoneSlopes[key] = 0;
                    }
                    // each cell adds its full square, so the zone's area is a whole number of
                    // cells
                    zoneCells[key].Add(factory.ToGeometry(d8.CellEnvelope(row, col)));
                    zoneSlopes[key] += slope[row, col];
                }
            }

            Shapefile result = AddShapefileClass.CreateNewShapefile("POLYGON", resultPath);
            Table table = new Table(myLogger);
            // fields are added in the order 0 to 4 that the EditCellValue calls below use
            table.AddField(result, "Value", "STRING", 3, 0);
            table.AddField(result, "Area", "DOUBLE", 30, 10);
            table.AddField(result, "AveSlope", "DOUBLE", 30, 10);
            table.AddField(result, "COMID", "STRING", 20, 0);
            table.AddField(result, "Zone", "STRING", 30, 0);
            result.StartEditingShapes(true, null);
            // keys that collected no cells, such as in-flow when nothing drains into the source,
            // write no shape
            foreach (string key in keys.Where(k => zoneCells.ContainsKey(k)))
            {
                string[] attributes = key.Split('|');
                // the union merges adjacent squares, so four 30-unit cells in a block give one
                // square of Area 3600; zone cells that are not connected give a multipart shape
                Geometry area = factory.BuildGeometry(zoneCells[key]).Union();
                int shapeIndex = result.NumShapes;
                result.EditInsertShape(new Shape { Geometry = area }, ref shapeIndex);
                result.EditCellValue(0, shapeIndex, attributes[0]);
                result.EditCellValue(1, shapeIndex, area.Area);
                result.EditCellValue(2, shapeIndex, zoneSlopes[key] / zoneCells[key].Count);
                result.EditCellValue(3, shapeIndex, attributes[2]);
                result.EditCellValue(4, shapeIndex, attributes[1]);
            }
            // the projection comes from the caller, not from the input files
            result.Projection = projection;
            return result.StopEditingShapes(true, true, null);
        }

        /// <summary>
        /// the COMID of the first flowline crossing each cell; null where none does
        /// </summary>
        string[,] FlowlineCells(String flowlinePath, AsciiGrid grid)
        {
            string[,] comids = new string[grid.Rows, grid.Cols];
            Shapefile flowlines = new Shapefile();
            // on failure every cell stays null, so no out-flow path finds a COMID, but
            // FindFlowAreas still writes its other zones
            if (!flowlines.Open(flowlinePath, null))
            {
                myLogger.LogError("Geoproc", "FindFlowAreas: cannot open the flowlines " + flowlinePath);
                return comids;
            }
            int comidIndex = new Table(myLogger).GetFieldIndex(flowlines, "COMID");
            for (int i = 0; i < flowlines.NumShapes; i++)
            {
                // every flowline is tested against every cell square, so the cost grows with
                // flowlines times cells
                IPreparedGeometry line = PreparedGeometryFactory.Prepare(flowlines.get_Shape(i).Geometry);
                for (int row = 0; row < grid.Rows; row++)
                {
                    for (int col = 0; col < grid.Cols; col++)
                    {
                        // where several flowlines cross a cell, the first in shapefile order keeps
                        // it; a line touching only a cell's edge also counts
                        if (comids[row, col] == null && line.Intersects(factory.ToGeometry(grid.CellEnvelope(row, col))))
                        {
                            // invariant culture keeps numeric COMIDs in the same text form
                            // wherever they are compared or written
                            comids[row, col] = Convert.ToString(flowlines.get_CellValue(comidIndex, i), CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            flowlines.Close();
            return comids;
        }

        /// <summary>
        /// an ESRI ASCII grid; row 0 is the northern row. A D8 flow direction grid uses the ESRI coding:
        /// 1 east, 2 south-east, 4 south, 8 south-west, 16 west, 32 north-west, 64 north, 128 north-east;
        /// any other value, or NODATA, has no direction.
        /// </summary>
        class AsciiGrid
        {
            public int Cols;
            public int Rows;
            public double XLLCorner;
            public double YLLCorner;
            public double CellSize;
            /// <summary>
            /// used when the header has no nodata_value
            /// </summary>
            public double NoData = -9999;
            public double[,] Values;

            /// <summary>
            /// the three arrays line up by position: a direction code at index d moves by
            /// rowOffsets[d] and colOffsets[d], with rows growing southward, e.g. code 8 at index 3
            /// gives row+1, col-1
            /// </summary>
            static readonly int[] directions = { 1, 2, 4, 8, 16, 32, 64, 128 };
            static readonly int[] rowOffsets = { 0, 1, 1, 1, 0, -1, -1, -1 };
            static readonly int[] colOffsets = { 1, 1, 0, -1, -1, -1, 0, 1 };

            public static AsciiGrid Read(String path)
            {
                AsciiGrid grid = new AsciiGrid();
                // null separators split on any whitespace, so line breaks in the file do not
                // matter
                string[] tokens = File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                int t = 0;
                bool center = false;
                // header pairs are read while a token starts with a letter; the first number after
                // them begins the cell values, and a leading minus sign is not a letter
                while (Char.IsLetter(tokens[t][0]))
                {
                    string key = tokens[t].ToLowerInvariant();
                    double value = Double.Parse(tokens[t + 1], CultureInfo.InvariantCulture);
                    if (key == "ncols") grid.Cols = (int)value;
                    if (key == "nrows") grid.Rows = (int)value;
                    // the prefix match accepts both xllcorner and xllcenter, and likewise for y
                    if (key.StartsWith("xll")) grid.XLLCorner = value;
                    if (key.StartsWith("yll")) grid.YLLCorner = value;
                    if (key == "cellsize") grid.CellSize = value;
                    if (key == "nodata_value") grid.NoData = value;
                    center |= key == "xllcenter";
                    t += 2;
                }
                // a centre origin is moved to the corner, e.g. xllcenter 100 with cellsize 30
                // gives XLLCorner 85
                if (center)
                {
                    grid.XLLCorner -= grid.CellSize / 2;
                    grid.YLLCorner -= grid.CellSize / 2;
                }
                // values are read row by row, northern row first
                grid.Values = new double[grid.Rows, grid.Cols];
                for (int row = 0; row < grid.Rows; row++)
                {
                    for (int col = 0; col < grid.Cols; col++)
                    {
                        grid.Values[row, col] = Double.Parse(tokens[t++], CultureInfo.InvariantCulture);
                    }
                }
                return grid;
            }

            public bool Inside(int row, int col)
            {
                return row >= 0 && row < Rows && col >= 0 && col < Cols;
            }

            public Envelope CellEnvelope(int row, int col)
            {
                double x = XLLCorner + col * CellSize;
                // rows count from the north, so with Rows 10, YLLCorner 0 and CellSize 30, row 0
                // spans y 270 to 300
                double y = YLLCorner + (Rows - row - 1) * CellSize;
                return new Envelope(x, x + CellSize, y, y + CellSize);
            }

            public Coordinate CellCenter(int row, int col)
            {
                return CellEnvelope(row, col).Centre;
            }

            /// <summary>
            /// the cell this cell flows into; null when it has no direction or flows off the grid
            /// </summary>
            public int[] Downstream(int row, int col)
            {
                // the value is cast to int, and any code not in the list gives -1
                int d = Array.IndexOf(directions, (int)Values[row, col]);
                if (d < 0 || Values[row, col] == NoData || !Inside(row + rowOffsets[d], col + colOffsets[d]))
                {
                    return null;
                }
                return new[] { row + rowOffsets[d], col + colOffsets[d] };
            }

            /// <summary>
            /// slope of each cell in percent, elevations times zFactor: central differences,
            /// one-sided at the edge of the data, 0 for a cell without data
            /// </summary>
            public double[,] SlopeInPercent(double zFactor)
            {
                // cells without data keep slope 0
                double[,] slope = new double[Rows, Cols];
                for (int row = 0; row < Rows; row++)
                {
                    for (int col = 0; col < Cols; col++)
                    {
                        if (Values[row, col] == NoData)
                        {
                            continue;
                        }
                        // the step (0,1) moves along a row, giving the east-west gradient, and
                        // (1,0) the north-south one; signs do not matter once squared
                        double dx = Gradient(row, col, 0, 1) * zFactor;
                        double dy = Gradient(row, col, 1, 0) * zFactor;
                        // e.g. gradients 0.03 and 0.04 give 0.05, which is a slope of 5 percent
                        slope[row, col] = Math.Sqrt(dx * dx + dy * dy) * 100.0;
                    }
                }
                return slope;
            }

            double Gradient(int row, int col, int rowStep, int colStep)
            {
                // a neighbour is used only when it is on the grid and has data
                bool before = Inside(row - rowStep, col - colStep) && Values[row - rowStep, col - colStep] != NoData;
                bool after = Inside(row + rowStep, col + colStep) && Values[row + rowStep, col + colStep] != NoData;
                double z0 = before ? Values[row - rowStep, col - colStep] : Values[row, col];
                double z1 = after ? Values[row + rowStep, col + colStep] : Values[row, col];
                int steps = (before ? 1 : 0) + (after ? 1 : 0);
                // central differences span two cells and one-sided ones span one, e.g. 100 before
                // and 106 after with CellSize 30 give 6/60 = 0.1; a cell with neither neighbour
                // gets 0
                return steps == 0 ? 0 : (z1 - z0) / (steps * CellSize);
            }
        }
    }
}
