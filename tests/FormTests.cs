/*
 * Drives the local watershed form end to end as Program.Start builds it. Each test shows the form,
 * pumps messages with Application.DoEvents and usually clicks Calculate. It then checks the logger
 * lines, the catalog status, the map stub's layers and selection, the results grid, the sub-area
 * shapefile, the DB variables and the results table. Private controls are read by reflection on
 * their field names, so renaming a field in frmLocalWatershed breaks these tests. Some tests
 * delete an input from the project copy first, to check how a failure is handled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using BitFactory.Logging;
using MapWindow.Interfaces;
using MapWinGIS;
using org.renlarex.examples;
using org.renlarex.utility;
using org.renlarex.watershed.spatial.forms;
using Xunit;

namespace org.renlarex.tests
{
    /// <summary>
    /// the form as the start joins it, shown under Xvfb, Calculate clicked
    /// </summary>
    public class FormTests
    {
        string project = TestProject.Copy();
        MapWin mapWin = new MapWin();
        Logger logger = new Logger(null);

        T Control<T>(frmLocalWatershed form, string name)
        {
            // GetField returns null for an unknown name, so a mistyped control name fails here
            // with a NullReferenceException, not a clear assertion.
            return (T)typeof(frmLocalWatershed).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        frmLocalWatershed Open()
        {
            // Show followed by DoEvents lets the form's load-time handlers run before anything is
            // inspected; the missing-input test relies on this to find the form already hidden.
            frmLocalWatershed form = Program.Start(project, mapWin, logger);
            form.Show();
            Application.DoEvents();
            return form;
        }

        frmLocalWatershed Calculate()
        {
            frmLocalWatershed form = Open();
            // PerformClick raises Click, and DoEvents then pumps whatever messages the click left
            // queued.
            Control<Button>(form, "btnCalculate").PerformClick();
            Application.DoEvents();
            return form;
        }

        string CatalogStatus()
        {
            return XDocument.Load(Path.Combine(project, threeMRAGlobals.CatalogXMLPath)).Root.Element("usecase").Element("status").Value;
        }

        [Fact]
        public void CalculateRunsTheWholeUseCase()
        {
            frmLocalWatershed form = Calculate();

            // Any log line carrying the ERROR level marker fails the test.
            Assert.DoesNotContain(logger.Lines, l => l.Contains(" ERROR "));
            Assert.Equal("Completed", CatalogStatus());
            foreach (string label in new[] { "lblLocalWatershed", "lblSubAreas", "lblCalculateVariables", "lblSaveToDB" })
            {
                Assert.Equal(Color.LimeGreen, Control<Label>(form, label).BackColor);
            }

            // one sub-area per zone and catchment, indexed within each catchment's LWS
            Shapefile subAreas = new Shapefile();
            Assert.True(subAreas.Open(Path.Combine(project, "vector", "ModelLWSSubAreas.shp"), null));
            Table table = new Table(logger);
            // Builds one "SrcNumLWS|LWSubIndex|Zone|COMID|Area" string per shape, in file order. A
            // null cell becomes an empty segment through Convert.ToString, which is why COMID is
            // blank outside OUTFLOW.
            var rows = Enumerable.Range(0, subAreas.NumShapes).Select(i => String.Join("|", new[] { "SrcNumLWS", "LWSubIndex", "Zone", "COMID", "Area" }
                .Select(f => Convert.ToString(subAreas.get_CellValue(table.GetFieldIndex(subAreas, f), i))))).ToList();
            // The cells are 30 m (900 m²) and each catchment is three columns wide. So 8100 is the
            // 3 source rows (9 cells), 16200 the 6 rows above them (18 cells) and 18900 the 7 rows
            // down to the flowline (21 cells).
            Assert.Equal(new[] { "1|1|INITIATION||8100", "1|2|INFLOW||16200", "1|3|OUTFLOW|1001|18900",
                "2|1|INITIATION||8100", "2|2|INFLOW||16200", "2|3|OUTFLOW|1002|18900" }, rows);

            // the map: the flow-area layer removed, the sub areas coloured by Value in three breaks
            Assert.Null(mapWin.Layers.Find("Local Watershed"));
            // The layer's ColoringScheme is typed object on the stub, so the cast fails if the
            // form stored any other scheme type.
            Layer layer = mapWin.Layers.Find("LWS Sub Areas");
            ShapefileColorScheme scheme = (ShapefileColorScheme)layer.ColoringScheme;
            Assert.Equal(table.GetFieldIndex(layer.Shapefile, "Value"), scheme.FieldIndex);
            // Break start values are expected in the order 1, 3, 2 (INITIATION, INFLOW, OUTFLOW),
            // not sorted.
            Assert.Equal(new[] { "1", "3", "2" }, scheme.Breaks.Select(b => (string)b.StartValue));

            // the grid: sorted by Value, headers renamed and hidden
            DataGridView grid = Control<DataGridView>(form, "dgvResults");
            Assert.Equal(6, grid.Rows.Count);
            // Six rows, one per sub-area, in ascending Value order.
            Assert.Equal(new[] { "1", "1", "2", "2", "3", "3" }, grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells["Value"].Value)));
            Assert.Equal("Area (square meters)", grid.Columns["Area"].HeaderText);
            Assert.Equal("Related Network ID", grid.Columns["COMID"].HeaderText);
            Assert.False(grid.Columns["Value"].Visible);
            Assert.False(grid.Columns["ShapeIndex"].Visible);

            // the variables in the DB, read back as a later run does
            DB db = new DB(project, logger);
            // "0" is the key of a single-valued variable. Key "2" gives sub-area count 3 for LWS
            // 2, and "1,2" is LWS 1 sub-area 2, matching the row "1|2|INFLOW||16200" above.
            Assert.Equal("2", db.getStdVariableValues("site layout", "SL-AutoGen", "std_SrcNumLWS")["0"]);
            Assert.Equal("3", db.getStdVariableValues("site layout", "SL-AutoGen", "std_SrcLWSNumSubArea")["2"]);
            Assert.Equal("16200", db.getStdVariableValues("site layout", "SL-AutoGen", "std_SrcLWSSubAreaArea")["1,2"]);
            Assert.Equal(new Dictionary<string, string> { { "1,1", "1" }, { "2,1", "2" } },
                db.getStdVariableValues("site layout", "SL-AutoGen", "std_WBNRchSrcLWSIndex"));
            Assert.Equal(new Dictionary<string, string> { { "1", "1" }, { "2", "1" } },
                db.getStdVariableValues("site layout", "SL-AutoGen", "std_SrcLWSSubAreaIndex"));
            Assert.Equal(new Dictionary<string, string> { { "1,1", "1" }, { "2,1", "1" } },
                db.getStdVariableValues("site layout", "SL-AutoGen", "std_WBNRchSrcLWSFrac"));
            // Mean of the arctangents of the three zone slopes as fractions (7.2%, 9.85% and 4.2%
            // in GeoprocTests), converted to degrees and compared to 6 decimal places.
            double theta = (Math.Atan(0.072) + Math.Atan(0.0985) + Math.Atan(0.042)) / 3 * 180 / Math.PI;
            Assert.Equal(theta, Double.Parse(db.getStdVariableValues("LAU", "LAU-AutoGen", "std_Theta")["2"]), 6);

            // the results .dbf and its catalog entry
            Table results = table.OpenTable(Path.Combine(project, threeMRAGlobals.LWSResults));
            // One results row per sub-area, six in all.
            Assert.Equal(6, results.NumRows);
            // Only checks that the name appears somewhere in the catalog text, not where.
            Assert.Contains("LocalWatershedResults", File.ReadAllText(Path.Combine(project, threeMRAGlobals.CatalogXMLPath)));
            form.Close();
        }

        [Fact]
        public void SelectingARowSelectsItsShape()
        {
            // Each row is selected alone in turn. The stub's AddByIndex only appends, so the
            // single-element check also proves the previous selection was cleared before each new
            // one.
            frmLocalWatershed form = Calculate();
            DataGridView grid = Control<DataGridView>(form, "dgvResults");

            foreach (DataGridViewRow row in grid.Rows)
            {
                grid.ClearSelection();
                row.Selected = true;
                Application.DoEvents();
                Assert.Equal(mapWin.Layers.Find("LWS Sub Areas").Handle, mapWin.Layers.CurrentLayer);
                Assert.Equal(new[] { Convert.ToInt32(row.Cells["ShapeIndex"].Value) }, mapWin.View.SelectedShapes.Indices);
            }
            form.Close();
        }

        [Fact]
        public void MissingInputIsLoggedAndClosesTheForm()
        {
            // The flow direction grid is removed before the form opens, so the check must fail
            // during Open and leave the form hidden.
            File.Delete(Path.Combine(project, threeMRAGlobals.D8FlowDirectionGrid));

            frmLocalWatershed form = Open();

            Assert.Contains(logger.Lines, l => l.Contains(" ERROR ") && l.Contains("flow direction grid cannot be found"));
            Assert.False(form.Visible);
        }

        [Fact]
        public void MissingConnectivityDataLeavesTheUseCaseIncomplete()
        {
            // Without the subbasin results, Calculate still runs, but the status stays Incomplete
            // and no flow-areas shapefile is written.
            File.Delete(Path.Combine(project, threeMRAGlobals.WatershedSubbasinResults));

            frmLocalWatershed form = Calculate();

            Assert.Equal("Incomplete", CatalogStatus());
            Assert.False(File.Exists(Path.Combine(project, threeMRAGlobals.LWSFlowAreas)));
            form.Close();
        }

        [Fact]
        public void ConnectivityDataWithADateFieldIsLoaded()
        {
            string subbasins = Path.Combine(project, threeMRAGlobals.WatershedSubbasinResults);
            Table table = new Table(logger);
            System.Data.DataTable dt = table.GetMapWindowTableAsDataTable(table.OpenTable(subbasins));
            // Adds a DateTime column to the subbasin table and saves it; the use case must still
            // complete, and the date must read back unchanged afterwards.
            dt.Columns.Add("UPDATED", typeof(DateTime));
            dt.Rows[0]["UPDATED"] = new DateTime(2020, 5, 1);
            table.SaveDataTableAsDBF(dt, subbasins);

            frmLocalWatershed form = Calculate();

            Assert.Equal("Completed", CatalogStatus());
            Assert.Equal(new DateTime(2020, 5, 1), table.GetMapWindowTableAsDataTable(table.OpenTable(subbasins)).Rows[0]["UPDATED"]);
            form.Close();
        }

        [Fact]
        public void PreviousAndNextListenersFire()
        {
            frmLocalWatershed form = Open();
            // OnMouseClick is protected on Control, so it is called by reflection to raise
            // MouseClick; PerformClick raises only Click, which these listeners are not checked
            // against.
            MethodInfo onMouseClick = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);

            onMouseClick.Invoke(Control<Button>(form, "btnPrevious"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            onMouseClick.Invoke(Control<Button>(form, "btnNext"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });

            Assert.Contains(logger.Lines, l => l.Contains("Previous"));
            Assert.Contains(logger.Lines, l => l.Contains("Next"));
            form.Close();
        }
    }
}
