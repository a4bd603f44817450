namespace org.renlarex.utility
{
    /// <summary>
    /// paths inside a project folder, relative to it, and the project's settings;
    /// grids are ESRI ASCII grids, vectors are shapefiles, tables are dBase files
    /// </summary>
    public static class threeMRAGlobals
    {
        public const string CatalogXMLPath = "catalog.xml";
        public const string DBPath = "threeMRA_DB.xml";

        public const string D8FlowDirectionGrid = "grid/d8flowdir.asc";
        public const string ElevationGrid = "grid/elevation.asc";
        public const string ClipElevByAOIPath = "grid/elevation_aoi.asc";

        public const string VectorPath = "vector";
        public const string ClipNHDFlowlinePath = "vector/NHDFlowlineClip.shp";
        public const string ClipNHDCatchmentPath = "vector/NHDCatchmentClip.shp";
        public const string SourcePath = "vector/Source.shp";
        public const string AOIPath = "vector/AOI.shp";
        public const string LWSFlowAreas = "vector/LWSFlowAreas.shp";

        public const string LWSResults = "results/LWSResults.dbf";
        public const string WatershedSubbasinResults = "results/WatershedSubbasinResults.dbf";
        public const string WaterNetworkResults = "results/WaterNetworkResults.dbf";

        public const string ShapeIndexField = "ShapeIndex";

        /// <summary>
        /// elevation units to ground units: both in meters
        /// </summary>
        public const double ZFactor = 1.0;

        /// <summary>
        /// NAD83 / UTM zone 17N: ground units are meters
        /// </summary>
        public const string DefaultProjection = "PROJCS[\"NAD_1983_UTM_Zone_17N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-81.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
    }
}
