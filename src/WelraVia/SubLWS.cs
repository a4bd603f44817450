using System;

using MapWinGIS;

using org.renlarex.utility;
using org.renlarex.useCase;

using BitFactory.Logging;

namespace org.renlarex.watershed.spatial
{
    /// <summary>
    /// Subject Local Watershed
    /// </summary>
    public class SubLWS
    {
        int _wsSubIndex;
        Shape _subLWSShape = null;


        string _cOMID;

        /// <summary>
        /// A negative slope means no slope is known. merge2SubLWS leaves such values out of the
        /// average, so the default has to stay below zero.
        /// </summary>
        double _slopeInPercent = -1.0;

        string _zone;

        double _areaSqKM;

        int _shapeIndex;

        string _value;

        string _numLWS;

        string _lWSubIndex;


        BitFactory.Logging.Logger myLogger = null;
        public SubLWS(BitFactory.Logging.Logger aLogger)
        {
            myLogger = aLogger;
        }
        /// <summary>
        /// main attribute of instance
        /// </summary>
        public Shape SubLWSShape
        {
            get { return _subLWSShape; }
            set {  _subLWSShape = value; }
        }
        /// <summary>
        /// unique index for instance into a subset of subLWS instances from the same watershed source
        /// This index is distinct from the unique index generate when initially adding a
        /// shape to a shapefile
        /// </summary>
        public int WSSubIndex
        {
            get { return _wsSubIndex; }
            set { _wsSubIndex = value; }
        }
        public String NumLWS
        {
            get { return _numLWS; }
            set { _numLWS = value; }
        }
        public String LWSubIndex
        {
            get { return _lWSubIndex; }
            set { _lWSubIndex = value; }
        }
        public string COMID
        {
            get { return _cOMID; }
            set {  _cOMID = value; }
        }
        public double SlopeInPercent
        {
            get { return _slopeInPercent; }
            set { _slopeInPercent = value; }
        }
        public double AreaSqKM
        {
            get { return _areaSqKM; }
            set { _areaSqKM = value; }
        }
        public string Zone
        {
            get { return _zone; }
            set { _zone = value; }
        }

        /// <summary>
        /// typically used for area-weighted source values in specialized LWS shapefiles
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// unique index for this instance while into a shapefile - see WSSubIndex for alternative
        /// </summary>
        public int ShapeIndex
        {
            get { return _shapeIndex; }
            set { _shapeIndex = value; }
        }
    }
    /// <summary>
    /// holds functions to act on SubLWS instances
    /// </summary>
    public static class SubLWSFunctions
    { 
        /// <summary>
        /// merge 2 sub instances into a new one
        /// </summary>
        public static SubLWS merge2SubLWS(SubLWS sub1, SubLWS sub2, BitFactory.Logging.Logger aLogger)
        {
            BitFactory.Logging.Logger myLogger = aLogger;

            Geoproc gp = new Geoproc(myLogger);

            SubLWS sub = new SubLWS(myLogger); 

            Shape sh1 = sub1.SubLWSShape;
            Shape sh2 = sub2.SubLWSShape;
            // A new merged instance is built only when both shapes exist. If just one has a shape,
            // that input instance itself is returned, not a copy. If neither has one, a fresh
            // instance with a null shape and default attributes is returned.
            if ((sh1 != null) && (sh2 != null))
            {
                sub.SubLWSShape = gp.MergePolygons(sh1, sh2);

                // area is sum of the 2 subs
                sub.AreaSqKM = sub1.AreaSqKM + sub2.AreaSqKM;

                // index, zone and unindexed values are taken from 1st sub
                sub.WSSubIndex = sub1.WSSubIndex;
                sub.Zone = sub1.Zone;
                sub.Value = sub1.Value;
                // LWSubIndex and ShapeIndex are not carried over, so the merged instance keeps
                // their defaults.
                sub.COMID = sub1.COMID;
                sub.NumLWS = sub1.NumLWS;

                // the slope becomes the un-weighted average of the 2 slopes
                Boolean bSub1 = false;
                Boolean bSub2 = false;
                // Zero counts as a valid slope. With 4 and 6 the result is 5, and with -1 and 6 it
                // is 6. When only sub1 is valid, or neither is, sub1's value is kept, which may be
                // -1.
                if (sub1.SlopeInPercent >= 0.0) bSub1 = true;
                if (sub2.SlopeInPercent >= 0.0) bSub2 = true;

                if (bSub1 == true && bSub2 == true)
                {
                    sub.SlopeInPercent = (sub1.SlopeInPercent + sub2.SlopeInPercent) / 2.0;
                }
                else if (!bSub1 && bSub2)
                {
                    sub.SlopeInPercent = sub2.SlopeInPercent;
                }
                else
                {
                    sub.SlopeInPercent = sub1.SlopeInPercent;
                }
            }
            else
            {
                if ((sh1 != null) && (sh2 == null))
                {
                    return sub1;
                }
                else if ((sh1 == null) && (sh2 != null))
                {
                    return sub2;
                }
            }

            return sub;
        }
        /// <summary>
        /// add subLWS instance to shapefile
        /// Precond: shapefile is open for editing -- this cannot be asserted reliably
        /// but watch out for crashes
        /// </summary>
        public static Boolean addSubLWSToShapefile(SubLWS sub, Shapefile sf, BitFactory.Logging.Logger aLogger)
        {
            BitFactory.Logging.Logger myLogger = aLogger;

            try
            {
                org.renlarex.utility.Table tab = new org.renlarex.utility.Table(myLogger);

                // create attributes around the shape
                int areaIndx = tab.GetFieldIndex(sf, "Area");
                int pctSlopeIndx = tab.GetFieldIndex(sf, "PCT_SLOPE");
                int degSlopeIndx = tab.GetFieldIndex(sf, "DEG_SLOPE");

                int wsSubIdIndx = tab.GetFieldIndex(sf, "WSSubIndex");
                int valueIndx = tab.GetFieldIndex(sf, "Value");
                int zoneIndx = tab.GetFieldIndex(sf, "Zone");
                int comidIndx = tab.GetFieldIndex(sf, "COMID");
                int numLWSIndx = tab.GetFieldIndex(sf, "SrcNumLWS");

                int shapeIndexIndx = tab.GetFieldIndex(sf, threeMRAGlobals.ShapeIndexField);

                // Editing is started here and stopped below on every call, so each added sub is
                // committed on its own.
                sf.StartEditingShapes(true, null);
                
                // must index before adding attributes
                int ndx = sf.NumShapes;
                // Inserting at NumShapes appends the shape. ndx is passed by ref and is the row
                // used for every cell edit below.
                sf.EditInsertShape(sub.SubLWSShape, ref ndx);

                // The shape-index field gets the row position, not sub.ShapeIndex.
                sf.EditCellValue(shapeIndexIndx, ndx, ndx);               

                sf.EditCellValue(areaIndx, ndx, sub.AreaSqKM);
                sf.EditCellValue(pctSlopeIndx, ndx, sub.SlopeInPercent);

                double DegSlope = Helper.getDegreesSlopeFromPercent(sub.SlopeInPercent, false);
                sf.EditCellValue(degSlopeIndx, ndx, DegSlope);

                sf.EditCellValue(wsSubIdIndx, ndx, sub.WSSubIndex);
                sf.EditCellValue(valueIndx, ndx, sub.Value);
                sf.EditCellValue(zoneIndx, ndx, sub.Zone);
                sf.EditCellValue(comidIndx, ndx, sub.COMID);
                sf.EditCellValue(numLWSIndx, ndx, sub.NumLWS);

                // Applies the pending edits and ends table editing as well as shape editing.
                sf.StopEditingShapes(true, true, null);

                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure comes out as a SystemException wrapping the cause, so the method
                // never returns false.
                throw new System.SystemException("addSubLWSToShapefile failed: ", ex);
            }
        }
        /// <summary>
        /// given an array of SubLWS instances; iteratively merge them and save add the results
        /// to the shapefile as a new shape
        /// </summary>
        public static Boolean mergeAndSaveNewSubLWS(SubLWS[] subArray, Shapefile sf, BitFactory.Logging.Logger aLogger)
        {
            BitFactory.Logging.Logger myLogger = aLogger;
         
            // This starts as an empty instance whose shape is null. The first entry with a shape
            // is taken as is, and later ones are merged into it.
            SubLWS sub1 = new SubLWS(myLogger);

            // get initialized instance with a shape
            foreach (SubLWS sub2 in subArray)
            {
                // Null entries and entries without a shape are skipped. Attributes other than area
                // and slope come from the first entry that has a shape.
                if (sub2 != null)
                {
                    if (sub2.SubLWSShape != null)
                    {
                        if (sub1.SubLWSShape == null)
                        {
                            sub1 = sub2;
                        }
                        else
                        {
                            sub1 = merge2SubLWS(sub1, sub2, myLogger);
                        }
                    }
                }
            }
            
            // Nothing is written when no entry had a shape, and the result is true either way.
            if (sub1.SubLWSShape != null) addSubLWSToShapefile(sub1, sf, myLogger);
            
            return true;
        }
    }
}
