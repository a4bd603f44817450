/*
 * Drives one wizard step that traces the area draining from the source to the clipped flowlines,
 * splits that area by regional catchment into initiation, in-flow and out-flow zones, shows the
 * zone attributes in a grid and saves derived variables to the project database and a DBF. The
 * Load handler builds the helper objects and resolves input paths, so every other method depends
 * on it having run and on setPaths having succeeded. The Calculate button runs the steps in a
 * fixed order, each feeding the next through shared fields: connectivity tables, the watershed
 * shapefile, the subarea shapefile, the results table and the running count totalLWS. Each step
 * colours its status label red while running and green when done, and any failing step marks the
 * use case Incomplete.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using System.IO;
using System.Collections;
using MapWinGIS;
using BitFactory.Logging;

using org.renlarex.utility;
using org.renlarex.utility.mapwindow;

using org.renlarex.useCase;

namespace org.renlarex.watershed.spatial.forms
{
    public partial class frmLocalWatershed: Form
    {
        #region Variables
        /// <summary>
        /// Host window that supplies the project path, the map instance, the database and the use
        /// case status and action updates.
        /// </summary>
        private WelraVia gui = null;
        private Utils utils = null;

        private Geoproc geoproc = null;
        private Table table = null;

        /// <summary>
        /// Both are handed in by the constructor; every other helper field stays null until
        /// frmLocalWatershed_Load creates it.
        /// </summary>
        private Logger myLogger = null;
        private DB myDB = null;

        private GeoUtility myGeoUtility = null;
        private geoUI myGeoUI = null;

        /// <summary>
        /// aoiLWS holds the subarea attributes shown in the grid and saved by SaveWSVarsToDB;
        /// aoiCatchments maps catchment shape indexes to WSSubIndex values; aoiReaches maps COMIDs
        /// to reach indexes.
        /// </summary>
        private DataTable aoiLWS = null;
        private DataTable aoiCatchments = null;
        private DataTable aoiReaches = null;

        /// <summary>
        /// Filled by setPaths from the project path; the ones that are inputs are checked for
        /// existence there, while pathToLWS and pathToLWSResults are outputs and are not.
        /// </summary>
        private String pathToCatchmentInAOI = String.Empty;
        private String pathToFlowlineInAOI = String.Empty;
        private String pathToSourceShapefile = String.Empty;
        private String pathToAOIShapefile = String.Empty;
        private String pathToD8Grid = String.Empty;
        private String pathToElevationGrid = String.Empty;
        private String pathToLWS = String.Empty;
        private String pathToLWSResults = String.Empty;

        /// <summary>
        /// Map layer names used to add, find, symbolize and remove layers, so they must match
        /// between the add and remove calls.
        /// </summary>
        private String layerCatchmentClipped = "NHD Catchment Clipped";
        private String layerLWS = "Local Watershed";
        private String layerLWSSubAreas = "LWS Sub Areas";

        /// <summary>
        /// Cached map-layer shapefiles; createLWSSubAreas fetches them only when they are still
        /// null.
        /// </summary>
        private Shapefile catchmentInAOIShpFile = null;
        private Shapefile lwsShapefile = null;

        /// <summary>
        /// Output shapefile that collects the merged zone polygons of every catchment; rebuilt from
        /// scratch on each run.
        /// </summary>
        private String pathToLWSSubareas = String.Empty;
        private Shapefile shpModelLWSSubAreas = null;

        /// <summary>
        /// Counter of processed catchment subareas: reset to 1, raised once by each
        /// determineSubAreaZones call that finds shapes, then lowered by one, so after a run it
        /// equals that number of calls (three calls give 1, 2, 3, 4, then 3).
        /// </summary>
        private int totalLWS = 1;
        #endregion

        /// <summary>
        /// Only the designer layout and the injected collaborators are set here; the geoprocessing
        /// helpers need the map instance and are made in the Load handler.
        /// </summary>
        public frmLocalWatershed(WelraVia GUI, DB aDB, Logger aLogger)
        {
            InitializeComponent();

            myLogger = aLogger;
            myDB = aDB;
            gui = GUI;
        }

        #region Set paths

        /// <summary>
        /// Resolves every input and output path under the project folder and returns false, after
        /// logging which file is absent, at the first missing input, so the form can be closed
        /// before any processing starts.
        /// </summary>
        private bool setPaths()
        {
            // The elevation grid clipped to the area of interest is preferred; the full project
            // elevation grid is only used when the clipped one does not exist.
            String elevByAOIPath = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.ClipElevByAOIPath;
            pathToD8Grid = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.D8FlowDirectionGrid;
            if (!File.Exists(pathToD8Grid))
            {
                myLogger.LogError("GUI", "The local watershed could not be created.\nThe flow direction grid cannot be found." +
                    "\nPlease make sure the grid location is as follows:\n" + pathToD8Grid);
                return false;
            }

            if (File.Exists(elevByAOIPath))
            {
                pathToElevationGrid = elevByAOIPath;
            }
            else
            {
                pathToElevationGrid = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.ElevationGrid;
                if (!File.Exists(pathToElevationGrid))
                {
                    myLogger.LogError("GUI", "The local watershed could not be created.\nThe elevation grid cannot be found." +
                        "\nPlease make sure the grid location is as follows:\n" + pathToElevationGrid);
                    return false;
                }
            }

            // pathToLWS is where FindFlowAreas writes its result, so it is built here but not
            // checked.
            pathToLWS = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.LWSFlowAreas;
            pathToFlowlineInAOI = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.ClipNHDFlowlinePath;
            if (!File.Exists(pathToFlowlineInAOI))
            {
                myLogger.LogError("GUI", "The local watershed could not be created.\nThe clipped NHD Flowlines cannot be found." +
                    "\nPlease make sure the location is as follows:\n" + pathToFlowlineInAOI);
                return false;
            }

            // The source shapefile is required only when the host reports a source; otherwise
            // pathToSourceShapefile keeps its empty value and that is what createLocalWatershed
            // passes on.
            if (gui.HaveSource)
            {
                pathToSourceShapefile = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.SourcePath;
                if (!File.Exists(pathToSourceShapefile))
                {
                    myLogger.LogError("GUI", "The local watershed could not be created.\nThe source shapefile cannot be found for an existing source." +
                        "\nPlease make sure the location is as follows:\n" + pathToSourceShapefile);
                    return false;
                }
            }

            pathToAOIShapefile = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.AOIPath;
            if (!File.Exists(pathToAOIShapefile))
            {
                myLogger.LogError("GUI", "The local watershed could not be created.\nThe AOI cannot be found." +
                    "\nPlease make sure the location is as follows:\n" + pathToAOIShapefile);
                return false;
            }

            pathToCatchmentInAOI = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.ClipNHDCatchmentPath;
            if (!File.Exists(pathToCatchmentInAOI))
            {
                myLogger.LogError("GUI", "The local watershed could not be created.\nThe clipped NHD catchments cannot be found." +
                    "\nPlease make sure the location is as follows:\n" + pathToCatchmentInAOI);
                return false;
            }

            // Destination of WriteLWSResultsToDBF; unlike the inputs it may not exist yet.
            pathToLWSResults = this.gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.LWSResults;

            return true;
        }
        #endregion

        #region Calculate Variables

        /// <summary>
        /// Loads the attribute table of the subarea shapefile into aoiLWS and binds it to the grid;
        /// if the DBF is absent it returns quietly, leaving aoiLWS as it was.
        /// </summary>
        private void calculateLocalWatershedVariables()
        {
            // This local name hides the field of the same name: it points at the DBF beside
            // ModelLWSSubAreas.shp, while the field is the separate results file written later.
            string pathToLWSResults = System.IO.Path.ChangeExtension(pathToLWSSubareas, ".dbf");
            if (!File.Exists(pathToLWSResults))
            {
                return;
            }

            // A missing or row-less table is only logged; the grid and aoiLWS are then left
            // unchanged.
            Table tblLWSResults = table.OpenTable(pathToLWSResults);
            if (tblLWSResults == null || tblLWSResults.NumRows < 1)
            {
                myLogger.LogError("GUI", "DBF file for local watershed variables was empty or not found: " + pathToLWSResults);
            }
            else
            {
                // Binding fires dgvResults_DataBindingComplete, which hides and renames columns by
                // header text.
                this.aoiLWS = table.GetMapWindowTableAsDataTable(tblLWSResults);
                dgvResults.DataSource = this.aoiLWS;

                // Sorting by the Value column groups the rows by zone code; this needs a column
                // named Value in the table, which CreateModelSubAreaShapefile adds.
                dgvResults.Sort(dgvResults.Columns["Value"], ListSortDirection.Ascending);

                UpdateProcessingMessage("Successfully loaded LWS results.");
            }
        }

        #endregion

        #region Complete Use Case
        /// <summary>
        /// Reports the final state of this use case to the host as Completed or Incomplete, then
        /// restores the normal cursor set to hourglass at the start of the Calculate click.
        /// </summary>
        private void completeUseCase(bool bSuccess)
        {
            // Advance Use Case status
            if (bSuccess)
            {
                gui.UpdateUseCaseStatus("Completed", myLogger);
            }
            else
            {
                gui.UpdateUseCaseStatus("Incomplete", myLogger);
            }

            myGeoUI.SetCursor();
        }
        #endregion

        #region Subarea methods
        /// <summary>
        /// Adds five columns to aoiLWS when it is loaded; Columns.Add with only a name creates
        /// string columns and throws if a column of that name already exists.
        /// </summary>
        private void addLWSVariableFields()
        {
            if (this.aoiLWS != null)
            {
                this.aoiLWS.Columns.Add("SrcNumLWS");
                this.aoiLWS.Columns.Add("LWSSubArea");
                this.aoiLWS.Columns.Add("Slope_Deg");

                this.aoiLWS.Columns.Add("WSSubIndex");
                this.aoiLWS.Columns.Add(threeMRAGlobals.ShapeIndexField);
            }
        }

        /// <summary>
        /// Builds an empty polygon shapefile for the merged subareas with the fixed set of
        /// attribute fields, adds it to the map and keeps the layer's shapefile in
        /// shpModelLWSSubAreas; returns false when the layer cannot be read back.
        /// </summary>
        private bool CreateModelSubAreaShapefile()
        {
            this.pathToLWSSubareas = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.VectorPath + System.IO.Path.DirectorySeparatorChar + "ModelLWSSubAreas.shp";
            // The old layer is taken off the map before the files are deleted, so each run starts
            // from an empty shapefile.
            if (File.Exists(this.pathToLWSSubareas))
            {
                this.myGeoUtility.removeMapLayer(this.layerLWSSubAreas);
                AddShapefileClass.DeleteShapefile(this.pathToLWSSubareas);
            }

            // The shapefile is created and given the default projection before it is added as a
            // layer.
            this.shpModelLWSSubAreas = AddShapefileClass.CreateNewShapefile("POLYGON", this.pathToLWSSubareas);
            AddShapefileClass.DefineShapefileProjection(this.shpModelLWSSubAreas, threeMRAGlobals.DefaultProjection);

            this.myGeoUtility.addMapLayer(this.pathToLWSSubareas, this.layerLWSSubAreas, true);
            // The shapefile object is fetched again from the map layer, so the fields below and
            // the polygons written later go to the instance the map shows.
            this.shpModelLWSSubAreas = myGeoUtility.GetShapefileFromLayer(this.layerLWSSubAreas, true);
            if (this.shpModelLWSSubAreas != null)
            {
                // These field names are read back later: Value by the colour scheme and grid sort,
                // SrcNumLWS and LWSubIndex by indexLocalWatershedSubAreas, and Zone, COMID, Area
                // and DEG_SLOPE by SaveWSVarsToDB.
                table.AddField(this.shpModelLWSSubAreas, threeMRAGlobals.ShapeIndexField, "DOUBLE", 10, 10);
                table.AddField(this.shpModelLWSSubAreas, "WSSubIndex", "STRING", 10, 0);
                table.AddField(this.shpModelLWSSubAreas, "SrcNumLWS", "STRING", 10, 0);
                table.AddField(this.shpModelLWSSubAreas, "LWSubIndex", "STRING", 10, 0);
                table.AddField(this.shpModelLWSSubAreas, "COMID", "STRING", 20, 0);
                table.AddField(this.shpModelLWSSubAreas, "Zone", "STRING", 30, 0);
                table.AddField(this.shpModelLWSSubAreas, "Value", "STRING", 3, 0);
                table.AddField(this.shpModelLWSSubAreas, "Area", "DOUBLE", 30, 30);
                table.AddField(this.shpModelLWSSubAreas, "PCT_SLOPE", "DOUBLE", 30, 30);
                table.AddField(this.shpModelLWSSubAreas, "DEG_SLOPE", "DOUBLE", 30, 30);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reloads the subarea layer so the map shows the written polygons, then colours them by
        /// their Value zone code.
        /// </summary>
        private void symbolizeModelSubAreaShapefile()
        {
            // Removing and re-adding the layer makes the map pick up the shapes and attributes
            // written during the run.
            this.myGeoUtility.removeMapLayer(this.layerLWSSubAreas);
            this.myGeoUtility.addMapLayer(this.pathToLWSSubareas, this.layerLWSSubAreas, false);
            this.shpModelLWSSubAreas = myGeoUtility.GetShapefileFromLayer(this.layerLWSSubAreas, true);
            int layerHandle = this.myGeoUtility.GetLayerHandleFromLayerName(this.layerLWSSubAreas);

            // Symbology is applied only when the Value field is found; otherwise the layer keeps
            // its default look and the user is asked to change it by hand.
            ShapefileColorScheme shapeCS = new ShapefileColorScheme();
            int flowCSFieldIdx = table.GetFieldIndex(this.shpModelLWSSubAreas, "Value");
            if (flowCSFieldIdx > -1)
            {
                shapeCS = getFlowShapeColorScheme(shapeCS, flowCSFieldIdx);
                this.gui.MyMapWinInstance.Layers[layerHandle].ColoringScheme = shapeCS;
            }
            else
            {
                myLogger.LogError("GUI", "There was a problem symbolizing the " +
                    this.layerLWSSubAreas + ". Please manually change the symbology.");
            }
        }

        /// <summary>
        /// For each catchment shape it looks up its WSSubIndex, clips the local watershed polygons
        /// with that catchment into a per-catchment shapefile and merges the zones of that clip
        /// into the model subarea shapefile, then numbers, symbolizes and cleans up.
        /// </summary>
        private bool createLWSSubAreas()
        {
            // Reset so that SrcNumLWS numbering restarts at 1 on every run.
            totalLWS = 1;

            // The watershed layer is normally set by createLocalWatershed; this lookup covers a
            // missing reference.
            if (this.lwsShapefile == null)
            {
                this.lwsShapefile = this.myGeoUtility.GetShapefileFromLayer(this.layerLWS, true);
            }

            // The clipped catchments are added to the map once and reused while the field stays
            // set.
            if (this.catchmentInAOIShpFile == null)
            {
                this.myGeoUtility.addMapLayer(this.pathToCatchmentInAOI, this.layerCatchmentClipped, true);
                this.catchmentInAOIShpFile = this.myGeoUtility.GetShapefileFromLayer(this.layerCatchmentClipped, true);
            }

            if (!CreateModelSubAreaShapefile())
            {
                this.UpdateProcessingMessage("The Local Watershed SubAreas Shapefile could not be completed: " + this.pathToLWSSubareas);
                return false;
            }

            int idxShape = 0;
            int currentWSSubIndex;
            // Catchment shapes are visited by index; that index is matched against the shape index
            // column of the connectivity table.
            for (int catchShapeIdx = 0; catchShapeIdx < this.catchmentInAOIShpFile.NumShapes; catchShapeIdx++)
            {
                currentWSSubIndex = 0;

                idxShape = 0;
                // Linear search for the row whose shape index equals the current catchment; when
                // none matches, currentWSSubIndex stays 0 and the catchment is skipped. Example:
                // catchment 4 with a row holding shape index 4 and WSSubIndex 7 gives 7.
                foreach (DataRow dtrow in aoiCatchments.Rows)
                {
                    idxShape = Convert.ToInt32(dtrow[threeMRAGlobals.ShapeIndexField]);
                    if (idxShape == catchShapeIdx)
                    {
                        currentWSSubIndex = Convert.ToInt32(dtrow["WSSubIndex"]);
                        break;
                    }
                }

                // Only positive WSSubIndex values produce a subarea, so a catchment with no row or
                // a zero index adds nothing.
                if (currentWSSubIndex > 0)
                {
                    Shape shpclip = this.catchmentInAOIShpFile.get_Shape(catchShapeIdx);
                    String pathToLWSSubarea = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.VectorPath + System.IO.Path.DirectorySeparatorChar + "LWSSubArea" + currentWSSubIndex + ".shp";
                    // Each catchment gets its own output file named by its WSSubIndex, so
                    // WSSubIndex 7 writes LWSSubArea7.shp in the vector folder.
                    this.geoproc.ClipShapesWithPolygon(this.pathToLWS, shpclip, pathToLWSSubarea);

                    determineSubAreaZones(pathToLWSSubarea, currentWSSubIndex, shpModelLWSSubAreas);
                }
            }

            // Undoes the extra step left by the last increment in determineSubAreaZones, making
            // totalLWS the number of processed subareas.
            totalLWS--;
            // Numbering must follow all merges so every SrcNumLWS group is complete; symbolizing
            // follows because it reloads the finished layer.
            indexLocalWatershedSubAreas();
            symbolizeModelSubAreaShapefile();
            this.myGeoUtility.removeMapLayer(this.layerLWS);

            return true;
        }
        /// <summary>
        /// Gives each shape an LWSubIndex counting from 1 within its SrcNumLWS group, in shape
        /// order. Example: SrcNumLWS values 1, 1, 2, 1, 2 receive LWSubIndex 1, 2, 1, 3, 2.
        /// </summary>
        private void indexLocalWatershedSubAreas()
        {
            if (this.shpModelLWSSubAreas == null) this.shpModelLWSSubAreas = this.myGeoUtility.GetShapefileFromLayer(this.layerLWSSubAreas, false);

            int flowCSFieldIdx = table.GetFieldIndex(this.shpModelLWSSubAreas, "Value");
            int numSrcLWSFieldIdx = table.GetFieldIndex(this.shpModelLWSSubAreas, "SrcNumLWS");
            int oldNumLWS;
            // One pass over all shapes for each group number 1 to totalLWS, so the work grows with
            // groups times shapes.
            for (int i = 1; i < (this.totalLWS + 1); i++)
            {
                int idx = 1;
                for (int j = 0; j < this.shpModelLWSSubAreas.NumShapes; j++)
                {
                    // Shapes whose SrcNumLWS is not positive are never numbered and keep whatever
                    // LWSubIndex they had.
                    oldNumLWS = Convert.ToInt32(this.shpModelLWSSubAreas.get_CellValue(numSrcLWSFieldIdx, j));
                    if (oldNumLWS > 0)
                    {
                        if (oldNumLWS == i)
                        {
                            table.InsertStringValueIntoField(this.shpModelLWSSubAreas, j, "LWSubIndex", Convert.ToString(idx));
                            idx++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the clipped watershed polygons of one catchment, sorts them by zone code and
        /// passes each non-empty group to the merge routine that writes into resultShapefile, then
        /// raises totalLWS for the next catchment.
        /// </summary>
        private void determineSubAreaZones(String pathToLWSSubareas, int currentWSSubIndex, Shapefile resultShapefile)
        {
            // A missing clip output or an empty shapefile returns before totalLWS is raised, so
            // that catchment takes no SrcNumLWS number.
            if (!File.Exists(pathToLWSSubareas))
            {
                return;
            }

            Shapefile shp = new Shapefile();
            shp.Open(pathToLWSSubareas, null);
            if (shp.NumShapes < 1)
            {
                myLogger.LogInfo("GUI", "DetermineSubAreaZones: The Local Watershed shapefile is empty; no further processing.");
                return;
            }

            // Initiation, Outlet, and Inflow Hashtables
            Hashtable initSubsTable = new Hashtable();
            Hashtable inflowSubsTable = new Hashtable();
            Hashtable outflowSubsTable = new Hashtable();

            // Each array is sized for the worst case of all shapes in one group; only the first
            // Idx entries are filled and the remaining slots stay null.
            SubLWS[] initHRUs = new SubLWS[shp.NumShapes];
            SubLWS[] inFlowHRUs = new SubLWS[shp.NumShapes];
            SubLWS[] outFlowHRUs = new SubLWS[shp.NumShapes];

            int initHRUIdx = 0;
            int inFlowHRUIdx = 0;
            int outFlowHRUIdx = 0;

            // Field positions are looked up by name in the clip output; AveSlope is read into
            // SlopeInPercent.
            int valueFieldIndex = table.GetFieldIndex(shp, "Value");
            int areaFieldIndex = table.GetFieldIndex(shp, "Area");
            int slopeFieldIndex = table.GetFieldIndex(shp, "AveSlope");
            int comidFieldIndex = table.GetFieldIndex(shp, "COMID");
            int zoneFieldIndex = table.GetFieldIndex(shp, "Zone");
            String valueStr = String.Empty;

            for (int shpIdx = 0; shpIdx < shp.NumShapes; shpIdx++)
            {
                valueStr = Convert.ToString(shp.get_CellValue(valueFieldIndex, shpIdx));

                SubLWS sub = new SubLWS( this.myLogger );
                sub.WSSubIndex = currentWSSubIndex;
                sub.SubLWSShape = shp.get_Shape(shpIdx);
                sub.ShapeIndex = shpIdx;
                sub.COMID = Convert.ToString(shp.get_CellValue( comidFieldIndex, shpIdx ));
                sub.Value = valueStr;
                sub.Zone = Convert.ToString(shp.get_CellValue( zoneFieldIndex, shpIdx ));
                sub.NumLWS = Convert.ToString( this.totalLWS );
                sub.AreaSqKM = Convert.ToDouble( shp.get_CellValue( areaFieldIndex, shpIdx ) );
                sub.SlopeInPercent = Convert.ToDouble( shp.get_CellValue( slopeFieldIndex, shpIdx ) );

                // Codes 1, 2 and 3 are the initiation, out-flow and in-flow zones matching the
                // captions in getFlowShapeColorScheme; any other Value is left out of every group.
                switch (valueStr)
                {
                    case "1":
                        initHRUs[initHRUIdx] = sub;
                        initHRUIdx++;
                        break;
                    case "3":
                        inFlowHRUs[inFlowHRUIdx] = sub;
                        inFlowHRUIdx++;
                        break;
                    case "2":
                        outFlowHRUs[outFlowHRUIdx] = sub;
                        outFlowHRUIdx++;
                        break;
                }
            }

            // Each zone group is merged separately, in the order initiation, in-flow, out-flow,
            // and a group with no members is skipped.
            if (initHRUIdx > 0) SubLWSFunctions.mergeAndSaveNewSubLWS(initHRUs, resultShapefile, this.myLogger);
            if (inFlowHRUIdx > 0) SubLWSFunctions.mergeAndSaveNewSubLWS(inFlowHRUs, resultShapefile, this.myLogger);
            if (outFlowHRUIdx > 0) SubLWSFunctions.mergeAndSaveNewSubLWS(outFlowHRUs, resultShapefile, this.myLogger);

            shp.Close();

            // The next processed catchment receives the following SrcNumLWS number.
            this.totalLWS++;
        }
        #endregion

        #region Local Watershed creation
        /// <summary>
        /// Runs the flow-area tool from the source over the D8 flow directions to the clipped
        /// flowlines, checks the output file and adds it to the map as the local watershed layer;
        /// any exception is logged and returns false.
        /// </summary>
        private bool createLocalWatershed()
        {
            try
            {
                this.UpdateProcessingMessage("Begin calculating local watershed..");

                // The wait cursor is set before the long geoprocessing call and reset only on the
                // success path.
                this.gui.MyMapWinInstance.View.MapCursor = tkCursor.crsrWait;

                this.myGeoUtility.removeMapLayer(this.layerLWS);
                double zFactor = threeMRAGlobals.ZFactor;
                // The previous watershed layer is removed first so the tool can rewrite pathToLWS;
                // the tool's false result ends the step without another message here.
                if (!this.geoproc.FindFlowAreas(pathToD8Grid, pathToSourceShapefile, 0, pathToFlowlineInAOI, pathToElevationGrid, pathToLWS, zFactor, threeMRAGlobals.DefaultProjection))
                {
                    return false;
                }

                // The tool can return true without writing a file, so the output is checked
                // separately.
                if (!File.Exists(pathToLWS))
                {
                    String errmsg = "There was an error creating the local watershed. Your Source polygon may be too small. The Use Case could not be completed.";
                    myLogger.LogError("GUI", errmsg);
                    this.UpdateProcessingMessage(errmsg);
                    return false;
                }

                // Records the new file and its time stamp with the host under the
                // LocalWatershedSubbasin key.
                this.gui.UpdateDataSourceMetadata(pathToLWS, "LocalWatershedSubbasin", myLogger);
                this.gui.UpdateDataSourceTimeStamp("LocalWatershedSubbasin", true, myLogger);

                this.myGeoUtility.addMapLayer(this.pathToLWS, this.layerLWS, true);
                this.lwsShapefile = this.myGeoUtility.GetShapefileFromLayer(this.layerLWS, true);

                this.gui.MyMapWinInstance.View.MapCursor = tkCursor.crsrMapDefault;
                this.UpdateProcessingMessage("Local watershed creation complete.");
                return true;
            }
            catch (Exception ex)
            {
                myLogger.LogError("GUI", "There was an error creating the Local Watershed: " + ex.Message + ". The Use Case cannot be completed.");
                return false;
            }
        }
        #endregion

        #region Symbolizers
        /// <summary>
        /// Fills shapeCS with three single-value breaks on the Value field: 1 black for initiation,
        /// 3 green for in-flow and 2 red for out-flow; other values get no break.
        /// </summary>
        private ShapefileColorScheme getFlowShapeColorScheme(ShapefileColorScheme shapeCS, int valueFieldIndex)
        {
            shapeCS.FieldIndex = valueFieldIndex;

            ShapefileColorBreak breaker;

            breaker = new ShapefileColorBreak();
            breaker.Caption = "Initiation Zone";
            breaker.StartValue = "1";
            breaker.EndValue = "1";
            // Colours are converted to OLE colour integers and then to unsigned values for the
            // colour break, with equal start and end so each break is one solid colour.
            breaker.StartColor = Convert.ToUInt32(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black));
            breaker.EndColor = Convert.ToUInt32(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black));
            shapeCS.Add(breaker);

            breaker = new ShapefileColorBreak();
            breaker.Caption = "In-Flow Zone";
            breaker.StartValue = "3";
            breaker.EndValue = "3";
            breaker.StartColor = Convert.ToUInt32(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Green));
            breaker.EndColor = Convert.ToUInt32(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Green));
            shapeCS.Add(breaker);

            breaker = new ShapefileColorBreak();
            breaker.Caption = "Out-Flow Zone";
            breaker.StartValue = "2";
            breaker.EndValue = "2";
            breaker.StartColor = Convert.ToUInt32(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red));
            breaker.EndColor = Convert.ToUInt32(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red));
            shapeCS.Add(breaker);

            return shapeCS;
        }
        #endregion

        #region Form miscellaneous methods

        /// <summary>
        /// Stamps a progress message with the local time, sends it to the host and appends it to
        /// the process log list.
        /// </summary>
        private void UpdateProcessingMessage(String processingStep)
        {
            processingStep = System.DateTime.Now.ToLocalTime() + "  " + processingStep;

            this.gui.UpdateUseCaseAction(processingStep, this.myLogger);

            // Selecting the new last item keeps the latest message in view.
            lbxProcess.Items.Add(processingStep);
            lbxProcess.SelectedIndex = lbxProcess.Items.Count - 1;

            // Repaints at once because the steps run on the UI thread and would otherwise show
            // nothing until the click handler returns.
            this.Refresh();
        }
        /// <summary>
        /// Maps a status word, in any case, to the legend colours: START red, COMPLETE lime green,
        /// NOTRUN yellow; any other word leaves the colour unchanged but still repaints.
        /// </summary>
        private void ChangeLabelColor(Label lbl, String status)
        {
            switch (status.ToUpper())
            {
                case "START":
                    lbl.BackColor = Color.Red;
                    break;
                case "COMPLETE":
                    lbl.BackColor = Color.LimeGreen;
                    break;
                case "NOTRUN":
                    lbl.BackColor = Color.Yellow;
                    break;
            }
            this.Refresh();
        }

        /// <summary>
        /// Saves aoiLWS to the results DBF under the project folder and records it with the host
        /// under the LocalWatershedResults key.
        /// </summary>
        private void WriteLWSResultsToDBF()
        {
            table.SaveDataTableAsDBF(aoiLWS, this.pathToLWSResults);
            this.gui.UpdateDataSourceMetadata(this.pathToLWSResults, "LocalWatershedResults", myLogger);
            this.gui.UpdateDataSourceTimeStamp("LocalWatershedResults", true, myLogger);
        }

        /// <summary>
        /// Builds the value arrays from the rows of aoiLWS and writes seven standard variables to
        /// the database; a failed write is logged and the rest continue, so only an exception makes
        /// this return false.
        /// </summary>
        private bool SaveWSVarsToDB()
        {
            int idx = -1;

            try
            {
                int numVarRows = 0;
                int numVarCols = this.totalLWS;

                int numRows = aoiLWS.Rows.Count;

                // Most arrays have one row per aoiLWS row, in row order; the columns hold LWS
                // number, subarea index and the value.
                String[,] aLWSNumSubAreavals = new String[numRows, 2];
                String[,] aLWSSubAreaAreavals = new String[numRows, 3];

                String[,] aSrcLWSIndexvals = new String[numRows, 2];
                String[,] aSrcLWSSlopevals = new String[numRows, 2];

                // Reach arrays have room for every row but are filled only from the top for rows
                // whose COMID maps to a reach, counted by numVarRows; later rows stay null.
                String[,] aRchSrcLWSIndexvals = new String[numRows, 3];
                String[,] aRchSrcLWSFracvals = new String[numRows, 3];

                for (int i = 0; i < numRows; i++)
                {
                    DataRow dr = aoiLWS.Rows[i];
                    aLWSNumSubAreavals[i,0] = Convert.ToString(dr["SrcNumLWS"]);
                    aLWSNumSubAreavals[i,1] = Convert.ToString(dr["LWSubIndex"]);

                    aLWSSubAreaAreavals[i, 0] = Convert.ToString(dr["SrcNumLWS"]);
                    aLWSSubAreaAreavals[i, 1] = Convert.ToString(dr["LWSubIndex"]);
                    aLWSSubAreaAreavals[i, 2] = Convert.ToString(dr["Area"]);

                    aSrcLWSSlopevals[i, 0] = Convert.ToString(dr["SrcNumLWS"]);
                    aSrcLWSSlopevals[i, 1] = Convert.ToString(dr["DEG_SLOPE"]);

                    // The subarea index is recorded only for rows whose Zone is INITIATION,
                    // compared without case; other rows leave their slots null.
                    if (String.Compare(Convert.ToString(dr["Zone"]), "INITIATION", true) == 0)
                    {
                        aSrcLWSIndexvals[i, 0] = Convert.ToString(dr["SrcNumLWS"]);
                        aSrcLWSIndexvals[i, 1] = Convert.ToString(dr["LWSubIndex"]);
                    }

                    String comid = Convert.ToString(dr["COMID"]);
                    if (!String.IsNullOrEmpty(comid))
                    {
                        // Looks up the reach index for the COMID in the reaches table loaded by
                        // LoadConnectivityData; an empty result skips the row.
                        String rchindex = NHDPlus.GetUseCaseReachIndexFromCOMID( this.aoiReaches, "COMID", "RchIndex", comid );
                        if (!String.IsNullOrEmpty(rchindex))
                        {
                            // The reach index is split at its first comma into reach and segment,
                            // so "12,3" gives reach "12" and segment "3"; a value with no comma is
                            // skipped.
                            idx = rchindex.IndexOf(',');
                            if (idx > -1)
                            {
                                String reachIndex = rchindex.Substring(0, idx);
                                String segmentIndex = rchindex.Substring(idx + 1);

                                aRchSrcLWSIndexvals[numVarRows, 0] = reachIndex;
                                aRchSrcLWSIndexvals[numVarRows, 1] = segmentIndex;
                                aRchSrcLWSIndexvals[numVarRows, 2] = Convert.ToString(dr["SrcNumLWS"]);

                                aRchSrcLWSFracvals[numVarRows, 0] = reachIndex;
                                aRchSrcLWSFracvals[numVarRows, 1] = segmentIndex;
                                aRchSrcLWSFracvals[numVarRows, 2] = "1";

                                numVarRows++;
                            }
                        }
                    }
                }

                // One theta row per LWS number, holding the number and the mean of its non-zero
                // degree slopes.
                String[,] aThetavals = new String[numVarCols, 2];
                idx = 0;
                // For each LWS number every row is checked, so a DEG_SLOPE of 0 is treated as no
                // value. Example: slopes 2.0, 0 and 4.0 for LWS 1 give (2.0 + 4.0) / 2 = 3.
                for (int i = 1; i < this.totalLWS + 1; i++)
                {
                    int cnt = 0;
                    double val = 0;
                    aThetavals[i - 1, 0] = Convert.ToString(i);

                    for (int j = 0; j <= (aSrcLWSSlopevals.GetUpperBound(0)); j++)
                    {
                        int lwsIdx = Convert.ToInt32(aSrcLWSSlopevals[j, 0]);
                        if (lwsIdx > 0)
                        {
                            if (lwsIdx == i)
                            {
                                double lwsval = Convert.ToDouble(aSrcLWSSlopevals[j, 1]);
                                // SrcNumLWS and DEG_SLOPE are parsed here; a value that does not
                                // convert throws and ends in the catch below, returning false.
                                if (lwsval != 0)
                                {
                                    val = lwsval + val;
                                    cnt++;
                                }
                            }
                        }
                    }

                    // With no non-zero slope the mean is left null instead of dividing by zero.
                    if (cnt > 0)
                    {
                        val = val / cnt;
                        aThetavals[i - 1, 1] = Convert.ToString(val);
                    }
                }

                // The single-value variable stores the number of LWS subareas, taken from
                // totalLWS.
                String[] aSL_Tablevals = new String[3];
                aSL_Tablevals[0] = "SL-AutoGen";
                aSL_Tablevals[1] = "std_SrcNumLWS";
                aSL_Tablevals[2] = Convert.ToString(numVarCols);
                UpdateProcessingMessage("Saving std_SrcNumLWS...");
                // Each save below follows the same pattern: call the host's database, and on false
                // log and show the message but keep going.
                if (!this.gui.myDB.addOrUpdateSingleDimStdVariable("site layout", aSL_Tablevals[0], aSL_Tablevals[1], "0", aSL_Tablevals[2]))
                {
                    String errMsg = "Error inserting 'std_SrcNumLWS' into DB, " +
                                    "Category: " + aSL_Tablevals[0] + ", " +
                                    "Variable: " + aSL_Tablevals[1] + ".";

                    myLogger.LogError("DB", errMsg);
                    UpdateProcessingMessage(errMsg);
                }

                UpdateProcessingMessage("Saving std_SrcLWSNumSubArea...");
                if (!this.gui.myDB.addOrUpdateMulitDimStdVariable("site layout", "SL-AutoGen", "std_SrcLWSNumSubArea", String.Empty, aLWSNumSubAreavals))
                {
                    String errMsg = "Error inserting 'std_SrcLWSNumSubArea' into DB, " +
                                    "Category: " + "SL-AutoGen" + ", " +
                                    "Variable: " + "std_SrcLWSNumSubArea" + ".";

                    myLogger.LogError("DB", errMsg);
                    UpdateProcessingMessage(errMsg);
                }

                UpdateProcessingMessage("Saving std_SrcLWSSubAreaArea...");
                if (!this.gui.myDB.addOrUpdateMulitDimStdVariable("site layout", "SL-AutoGen", "std_SrcLWSSubAreaArea", String.Empty, aLWSSubAreaAreavals))
                {
                    String errMsg = "Error inserting 'std_SrcLWSSubAreaArea' into DB, " +
                                    "Category: " + "SL-AutoGen" + ", " +
                                    "Variable: " + "std_SrcLWSSubAreaArea" + ".";

                    myLogger.LogError("DB", errMsg);
                    UpdateProcessingMessage(errMsg);
                }
                UpdateProcessingMessage("Saving std_Theta...");
                if (!this.gui.myDB.addOrUpdateMulitDimStdVariable("LAU", "LAU-AutoGen", "std_Theta", String.Empty, aThetavals))
                {
                    String errMsg = "Error inserting 'std_Theta' into DB, " +
                                    "Category: " + "SL-AutoGen" + ", " +
                                    "Variable: " + "std_Theta" + ".";

                    myLogger.LogError("DB", errMsg);
                    UpdateProcessingMessage(errMsg);
                }

                UpdateProcessingMessage("Saving std_SrcLWSSubAreaIndex...");
                if (!this.gui.myDB.addOrUpdateMulitDimStdVariable("site layout", "SL-AutoGen", "std_SrcLWSSubAreaIndex", String.Empty, aSrcLWSIndexvals))
                {
                    String errMsg = "Error inserting 'std_SrcLWSSubAreaIndex' into DB, " +
                                    "Category: " + "SL-AutoGen" + ", " +
                                    "Variable: " + "std_SrcLWSSubAreaIndex" + ".";

                    myLogger.LogError("DB", errMsg);
                    UpdateProcessingMessage(errMsg);
                }

                UpdateProcessingMessage("Saving WBNRchSrcLWSIndex...");
                if (!this.gui.myDB.addOrUpdateMulitDimStdVariable("site layout", "SL-AutoGen", "std_WBNRchSrcLWSIndex", String.Empty, aRchSrcLWSIndexvals))
                {
                    String errMsg = "Error inserting 'std_WBNRchSrcLWSIndex' into DB, " +
                                    "Category: " + "SL-AutoGen" + ", " +
                                    "Variable: " + "std_WBNRchSrcLWSIndex" + ".";

                    myLogger.LogError("DB", errMsg);
                    UpdateProcessingMessage(errMsg);
                }

                UpdateProcessingMessage("Saving WBNRchSrcLWSFrac...");
                if (!this.gui.myDB.addOrUpdateMulitDimStdVariable("site layout", "SL-AutoGen", "std_WBNRchSrcLWSFrac", String.Empty, aRchSrcLWSFracvals))
                {
                    String errMsg = "Error inserting 'std_WBNRchSrcLWSFrac' into DB, " +
                                    "Category: " + "SL-AutoGen" + ", " +
                                    "Variable: " + "std_WBNRchSrcLWSFrac" + ".";

                    myLogger.LogError("DB", errMsg);
                    UpdateProcessingMessage(errMsg);
                }

                // Reached even when some of the saves above failed, since those failures are only
                // reported.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as aoiLWS being null because the results table never loaded,
                // ends here with false.
                String errMsg = "Error saving values to database:" + ex.Message + "  The Use Case did not complete successfully.";
                myLogger.LogError("DB", errMsg);
                UpdateProcessingMessage(errMsg);
                return false;
            }
        }

        /// <summary>
        /// Sets all four step labels to the same status, used to reset them to NOTRUN before a run.
        /// </summary>
        private void ChangeAllLabelColors(String step)
        {
            ChangeLabelColor(this.lblCalculateVariables, step);
            ChangeLabelColor(this.lblLocalWatershed, step);
            ChangeLabelColor(this.lblSaveToDB, step);
            ChangeLabelColor(this.lblSubAreas, step);
        }
        #endregion

        /// <summary>
        /// Loads the two tables written by earlier use cases into aoiCatchments and aoiReaches; a
        /// missing or empty table, or any exception, returns false and leaves the following steps
        /// unrun.
        /// </summary>
        private bool LoadConnectivityData()
        {
            try
            {
                string pathToTable = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.WatershedSubbasinResults;

                Table dt = table.OpenTable(pathToTable);
                if (dt == null || dt.NumRows < 1)
                {
                    myLogger.LogError("GUI", "Connectivity data file was not found or contains no records: " + pathToTable);
                    return false;
                }
                // Used by createLWSSubAreas to find the WSSubIndex of each catchment shape.
                this.aoiCatchments = table.GetMapWindowTableAsDataTable(dt);

                pathToTable = gui.ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.WaterNetworkResults;
                dt = table.OpenTable(pathToTable);
                if (dt == null || dt.NumRows < 1)
                {
                    myLogger.LogError("GUI", "Connectivity data file was not found or contains no records: " + pathToTable);
                    return false;
                }
                // Used by SaveWSVarsToDB to turn a COMID into a reach and segment index.
                this.aoiReaches = table.GetMapWindowTableAsDataTable(dt);

                return true;
            }
            catch(Exception e)
            {
                UpdateProcessingMessage("Load Connectivity Data failed: " + e.Message + ". The Use Case cannot be completed.");
                return false;
            }
        }
         
        #region Events

        /// <summary>
        /// Runs the whole use case in order: connectivity, local watershed, subareas, loading the
        /// results table, database save and DBF save, stopping at the first step that reports
        /// failure.
        /// </summary>
        private void btnCalculate_Click(object sender, EventArgs e)
        {
            myGeoUI.SetCursorHourglass();
            // All step labels are reset first so colours left over from an earlier run do not
            // show.
            ChangeAllLabelColors("NOTRUN");

            //  Local Watershed
            ChangeLabelColor(this.lblLocalWatershed, "START");
            //  Load Connectivity Data
            if (!this.LoadConnectivityData())
            {
                this.UpdateProcessingMessage("Could not find connectivity data from previous use cases.  The Use Case could not be completed.");
                completeUseCase(false);
                return;
            }

            // Must follow LoadConnectivityData because createLWSSubAreas needs aoiCatchments, and
            // must come before the subareas because it writes pathToLWS.
            if (!createLocalWatershed())
            {
                this.UpdateProcessingMessage("An error occurred during the Local watershed creation.  The Use Case could not be completed.");
                completeUseCase(false);
                return;
            }
            ChangeLabelColor(this.lblLocalWatershed, "COMPLETE");

            // Local Subareas
            ChangeLabelColor(this.lblSubAreas, "START");
            // The failure message here repeats the watershed creation text.
            if (!createLWSSubAreas())
            {
                this.UpdateProcessingMessage("An error occurred during the Local watershed creation.  The Use Case could not be completed.");
                completeUseCase(false);
                return;
            }
            ChangeLabelColor(this.lblSubAreas, "COMPLETE");

            // Desired Aggregation
            ChangeLabelColor(this.lblCalculateVariables, "START");
            // Has no failure result, so its label turns green even when the DBF was missing and
            // aoiLWS stays null.
            this.calculateLocalWatershedVariables();
            ChangeLabelColor(this.lblCalculateVariables, "COMPLETE");

            // SaveWatershedVarsToDB
            ChangeLabelColor(this.lblSaveToDB, "START");
            // SaveWSVarsToDB writes its own error messages, so only the status is updated on
            // failure.
            if (!SaveWSVarsToDB())
            {
                completeUseCase(false);
                return;
            }
            ChangeLabelColor(this.lblSaveToDB, "COMPLETE");
            String msg = "Successfully saved Local Watershed results to database.";

            UpdateProcessingMessage(msg);
            this.gui.UpdateUseCaseAction(msg, myLogger);

                // The DBF is written only after the database save returned true.
                this.WriteLWSResultsToDBF();
                this.UpdateProcessingMessage("Local Watershed results saved: " + pathToLWSResults);

            completeUseCase(true);
        }

        #endregion

        #region Base Methods

        /// <summary>
        /// Creates the geoprocessing, table and map helpers tied to the host's map instance, then
        /// resolves all paths.
        /// </summary>
        private void frmLocalWatershed_Load(object sender, EventArgs e)
        {
            utils = new Utils(myLogger);

            geoproc = new Geoproc(myLogger);
            table = new Table( myLogger );

            myGeoUtility = new GeoUtility(this.gui.MyMapWinInstance, myLogger);
            myGeoUI = new geoUI(this.gui.MyMapWinInstance, myLogger);
            myGeoUI.LineSize = 3;
            myGeoUI.DrawingColor = System.Drawing.Color.Black;

            // If a required input is missing the form closes at once, so Calculate never runs with
            // unset paths.
            if ( !setPaths() ) { this.Close(); }
        }
        #endregion

        private void btnNext_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Makes the subarea layer current and, when exactly one grid row is selected, highlights
        /// the map shape whose index is stored in that row.
        /// </summary>
        private void dgvResults_SelectionChanged(object sender, EventArgs e)
        {
            this.gui.MyMapWinInstance.Layers.CurrentLayer = this.myGeoUtility.GetLayerHandleFromLayerName(this.layerLWSSubAreas);
            if (this.dgvResults.SelectedRows.Count == 1)
            {
                this.gui.MyMapWinInstance.View.SelectedShapes.ClearSelectedShapes();

                DataGridViewRow dgvr = this.dgvResults.SelectedRows[0];
                // The shape index column value of the row selects the shape; a value below zero
                // selects nothing.
                int idx = Convert.ToInt32(dgvr.Cells[threeMRAGlobals.ShapeIndexField].Value);

                if (idx > -1)
                {
                    this.gui.MyMapWinInstance.View.SelectedShapes.AddByIndex(idx, this.gui.MyMapWinInstance.View.SelectColor);
                }
            }
        }

        /// <summary>
        /// Lets the host attach its own wizard navigation; handlers use MouseClick, separate from
        /// the designer Click handler.
        /// </summary>
        public void addPrevListener(MouseEventHandler m)
        {
            this.btnPrevious.MouseClick += m;
        }

        public void addNextListener(MouseEventHandler m)
        {
            this.btnNext.MouseClick += m;
        }

        /// <summary>
        /// Runs after each binding and adjusts columns by upper-cased header text: ID, VALUE,
        /// PCT_SLOPE and SHAPEINDEX are hidden, AREA, SRCNUMLWS, LWSUBINDEX, DEG_SLOPE, COMID and
        /// WSSUBINDEX get readable titles, and any other column stays as bound.
        /// </summary>
        private void dgvResults_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            for (int i = 0; i < dgvResults.Columns.Count; i++)
            {
                switch (dgvResults.Columns[i].HeaderText.ToUpper())
                {
                    case "ID":
                        dgvResults.Columns[i].Visible = false;
                        break;
                    case "VALUE":
                        dgvResults.Columns[i].Visible = false;
                        break;
                    case "AREA":
                        dgvResults.Columns[i].HeaderText = "Area (square meters)";
                        break;
                    case "SRCNUMLWS":
                        dgvResults.Columns[i].HeaderText = "LWS Index";
                        break;
                    case "LWSUBINDEX":
                        dgvResults.Columns[i].HeaderText = "LWS Sub Area Index";
                        break;
                    case "DEG_SLOPE":
                        dgvResults.Columns[i].HeaderText = "Slope (Degrees)";
                        break;
                    case "PCT_SLOPE":
                        dgvResults.Columns[i].Visible = false;
                        break;
                    case "SHAPEINDEX":
                        dgvResults.Columns[i].Visible = false;
                        break;
                    case "COMID":
                        dgvResults.Columns[i].HeaderText = "Related Network ID";
                        break;
                    case "WSSUBINDEX":
                        dgvResults.Columns[i].HeaderText = "Regional Watershed Index";
                        break; 
                }
            }
        }
    }
}
