using System;
using MapWinGIS;
using MapWindow.Interfaces;

namespace org.renlarex.utility.mapwindow
{
    /// <summary>
    /// layers of the host's map, by name
    /// </summary>
    public class GeoUtility
    {
        BitFactory.Logging.Logger myLogger = null;
        IMapWin _mapWin = null;

        public GeoUtility(IMapWin mapWin, BitFactory.Logging.Logger aLogger)
        {
            _mapWin = mapWin;
            myLogger = aLogger;
        }

        /// <summary>
        /// adds a shapefile to the map as a layer of that name; returns its handle, -1 when it cannot be added
        /// </summary>
        public int addMapLayer(String shapefilePath, String layerName, bool visible)
        {
            Layer layer = _mapWin.Layers.Add(shapefilePath, layerName, visible);
            if (layer == null)
            {
                myLogger.LogError("GeoUtility", "Could not add layer " + layerName + " from " + shapefilePath);
                return -1;
            }
            return layer.Handle;
        }

        /// <summary>
        /// removes every layer of that name from the map
        /// </summary>
        public void removeMapLayer(String layerName)
        {
            int handle;
            while ((handle = GetLayerHandleFromLayerName(layerName)) > -1)
            {
                _mapWin.Layers.Remove(handle);
            }
        }

        /// <summary>
        /// handle of the layer of that name; -1 when there is none
        /// </summary>
        public int GetLayerHandleFromLayerName(String layerName)
        {
            Layer layer = _mapWin.Layers.Find(layerName);
            return layer == null ? -1 : layer.Handle;
        }

        /// <summary>
        /// the shapefile of the layer of that name; null (logged when bLogIfMissing) when there is none
        /// </summary>
        public Shapefile GetShapefileFromLayer(String layerName, bool bLogIfMissing)
        {
            Layer layer = _mapWin.Layers.Find(layerName);
            if (layer == null && bLogIfMissing)
            {
                myLogger.LogError("GeoUtility", "No layer named " + layerName + " on the map.");
            }
            return layer == null ? null : layer.Shapefile;
        }
    }
}
