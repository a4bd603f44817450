/*
 * Holds the session state for one workflow attached to a map window: drawing mode, drawing handle,
 * project path, database interface, two forms and a source flag. Each Update method builds the
 * catalog path by joining ProjectPath, the platform directory separator and the catalog XML path
 * from threeMRAGlobals. It then writes either a use-case tag or a datasource metadata entry
 * through the XML helpers. The use-case name under which tags are written is fixed in the
 * constructor, so ProjectPath and that name must be in place before any Update call.
 */
using System;

using MapWinGIS;

using org.renlarex.utility;
using org.renlarex.useCase;
using org.renlarex.watershed.spatial.forms;

using BitFactory.Logging;

namespace org.renlarex.watershed.spatial
{
    public class WelraVia
    {
        /// <summary>
        /// drawing mode of main Map View
        /// </summary>
        public string CurrentMode { get { return _currentMode; } set { _currentMode = value; } }
        /// <summary>
        /// Starts as an empty string rather than null, so callers can compare CurrentMode without a
        /// null check.
        /// </summary>
        string _currentMode = string.Empty;

        int _drawingHandle = -1;
        public int DrawingHandle { get { return _drawingHandle; } set { _drawingHandle = value; } }

        private MapWindow.Interfaces.IMapWin _myMapWinInstance = null;

        string _projectPath = string.Empty;
        public string ProjectPath { get { return _projectPath; } set { _projectPath = value; } }

        // DB Interface
        DB _myDB = null;
        public DB myDB { get { return _myDB; } set { _myDB = value; } }

        frmWatershed _frmWatershed = null;
        public frmWatershed Watershed { get { return _frmWatershed; } set { _frmWatershed = value; } }

         frmLocalWatershed _frmLocalWatershed = null;
         public frmLocalWatershed LocalWatershed { get { return _frmLocalWatershed; } set { _frmLocalWatershed = value; } }

         bool haveSource = false;      
         public bool HaveSource { get { return haveSource; } set { haveSource = value; } }
         /// <summary>
         /// Assigned once in the constructor; both UpdateUseCaseStatus and UpdateUseCaseAction
         /// write their tags under this name, so it stays empty until construction finishes.
         /// </summary>
         string myAssignedUCName = string.Empty;
        /// <summary>
        /// saves status of current datasource to catalog; typically called before StatusReady
        /// </summary>
        /// <param name="status"></param>
        /// <param name="aLogger"></param>
        public void UpdateUseCaseStatus(string status, BitFactory.Logging.Logger aLogger)
        {
            BitFactory.Logging.Logger myLogger = aLogger;

            // stat record
            string dbPath = ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.CatalogXMLPath;

            myLogger.LogStatus("GUI", "12 UUCS: " + dbPath);

            // The status tag is written with the final flag set to true, while UpdateUseCaseAction
            // passes false for its ACTION tag; the two calls differ only in tag name, value and
            // this flag.
            XML.writeUseCaseTag(dbPath, myAssignedUCName, "status", status, true, myLogger);         
          
        }

         /// <summary>
        /// saves the current processing step, prefixed with the local time, to catalog
        /// </summary>
        /// <param name="processingStep"></param>
        /// <param name="aLogger"></param>
        public void UpdateUseCaseAction(string processingStep, BitFactory.Logging.Logger aLogger)
        {
            BitFactory.Logging.Logger myLogger = aLogger;

            // DateTime.Now already has local kind, so ToLocalTime leaves it unchanged; the value
            // is formatted by the current culture, and two spaces separate it from the step text,
            // e.g. "Merging" becomes "<local date and time>  Merging".
            processingStep = System.DateTime.Now.ToLocalTime() + "  " + processingStep;
            myLogger.LogStatus("GUI", "12 UUCA: " + processingStep);
            // stat record
            string dbPath = ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.CatalogXMLPath;

            XML.writeUseCaseTag(dbPath, myAssignedUCName, "ACTION", processingStep, false, myLogger);
        }       
        
        /// <summary>
        /// update the path to the datasource
        /// </summary>
        /// <param name="datasourcefilepath"></param>
        /// <param name="datasourcename"></param>
        /// <param name="aLogger"></param>
        public void UpdateDataSourceMetadata(string datasourcefilepath, string datasourcename, BitFactory.Logging.Logger aLogger)
        {
            BitFactory.Logging.Logger myLogger = aLogger;

            // stat record
            string dbPath = ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.CatalogXMLPath;

            XML.writeDatasourceMetadata(dbPath, datasourcename, "relpath", datasourcefilepath,
                true, myLogger);
        }

        /// <summary>
        /// update the attribute metadata of a datasource
        /// </summary>
        /// <param name="shapeSize"></param>
        /// <param name="datasourcename"></param>
        /// <param name="aLogger"></param>
        public void UpdateDataSourceShapeSize(double shapeSize,
        string datasourcename,BitFactory.Logging.Logger aLogger)
        {
            BitFactory.Logging.Logger myLogger = aLogger;

            // dbpath
            string dbPath = ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.CatalogXMLPath;

            // Convert.ToString formats the double with the current culture, so the stored
            // shapesize may use a comma as decimal separator on some systems.
            XML.writeDatasourceMetadata(dbPath, datasourcename, "shapesize", System.Convert.ToString(shapeSize),
                    true, myLogger);
        }
        /// <summary>
        /// update the CrDateTime of a shapefile datasource
        /// </summary>
        /// <param name="datasource"></param>
        /// <param name="isNewShapefile"></param>
        /// <param name="aLogger"></param>
        public void UpdateDataSourceTimeStamp(string datasource, bool isNewShapefile, BitFactory.Logging.Logger aLogger)
        {
            BitFactory.Logging.Logger myLogger = aLogger;

            // dbpath
            string dbPath = ProjectPath + System.IO.Path.DirectorySeparatorChar + threeMRAGlobals.CatalogXMLPath;

            // save all of current instance metadata to the database - use local time            
            string _LocalTime = System.DateTime.Now.ToLongTimeString();
            // The same date and time strings are reused for the creation and modification entries,
            // so a new shapefile gets identical Crea and Mod values.
            string _LocalDate = System.DateTime.Now.ToShortDateString();
            // Creation stamps are written only for a new shapefile; for an existing one the
            // earlier CreaDate and CreaTime are left as they were, while ModDate and ModTime are
            // always overwritten.
            if (isNewShapefile)
            {               
                XML.writeDatasourceMetadata(dbPath, datasource, "CreaDate", _LocalDate,
                    false, myLogger);
                XML.writeDatasourceMetadata(dbPath, datasource, "CreaTime", _LocalTime,
                    false, myLogger);
            }
            
            XML.writeDatasourceMetadata(dbPath, datasource, "ModDate", _LocalDate,
                    false, myLogger);

            XML.writeDatasourceMetadata(dbPath, datasource, "ModTime", _LocalTime,
                    false, myLogger);
        }

        public MapWindow.Interfaces.IMapWin MyMapWinInstance
        {
            get { return this._myMapWinInstance; }
            set { this._myMapWinInstance = value; }
        }


        /// <summary>
        /// Stores the supplied references as given and then derives the use-case name from the
        /// database interface.
        /// </summary>
        public WelraVia(MapWindow.Interfaces.IMapWin MapWin, useCase.events.Events events, string projectPath, 
            DB DB, bool source_yn)
        {
            this._myMapWinInstance = MapWin;
            this._events = events;
            this._projectPath = projectPath;
            this._myDB = DB;
            this.haveSource = source_yn;
            // Runs after _myDB is assigned because it reads through the myDB property; a null DB
            // argument makes this line throw a NullReferenceException.
            myAssignedUCName = myDB.getConstructedUCName("12");
        }

        useCase.events.Events _events;
    }
}
