// Stand-in for MapWindow.Interfaces.IMapWin, the map of the MapWindow host program that loads the plug-in.
// A plain stand-in written from its callers here: it keeps layers, the current layer, the cursor,
// the coloring schemes and the selected shapes so a run can read them back; it draws nothing.
using System.Collections.Generic;
using System.Drawing;
using MapWinGIS;

namespace MapWindow.Interfaces
{
    /// <summary>
    /// the host's map
    /// </summary>
    public interface IMapWin
    {
        Layers Layers { get; }
        View View { get; }
    }

    /// <summary>
    /// a map that keeps its state and draws nothing
    /// </summary>
    public class MapWin : IMapWin
    {
        public Layers Layers { get; } = new Layers();
        public View View { get; } = new View();
    }

    /// <summary>
    /// one layer of the map, made from a shapefile
    /// </summary>
    public class Layer
    {
        public int Handle { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public bool Visible { get; set; }
        public Shapefile Shapefile { get; set; }
        public object ColoringScheme { get; set; }
    }

    /// <summary>
    /// the map's layers, by handle
    /// </summary>
    public class Layers
    {
        readonly List<Layer> _layers = new List<Layer>();
        int _nextHandle = 0;

        public int CurrentLayer { get; set; } = -1;

        public Layer this[int handle]
        {
            get { return _layers.Find(l => l.Handle == handle); }
        }

        /// <summary>
        /// opens the shapefile and adds it as a new layer; null when it cannot be opened
        /// </summary>
        public Layer Add(string fileName, string layerName, bool visible)
        {
            Shapefile sf = new Shapefile();
            if (!sf.Open(fileName, null))
            {
                return null;
            }
            Layer layer = new Layer { Handle = _nextHandle++, Name = layerName, FileName = fileName, Visible = visible, Shapefile = sf };
            _layers.Add(layer);
            return layer;
        }

        public void Remove(int handle)
        {
            _layers.RemoveAll(l => l.Handle == handle);
        }

        /// <summary>
        /// the first layer of that name; null when none
        /// </summary>
        public Layer Find(string layerName)
        {
            return _layers.Find(l => l.Name == layerName);
        }
    }

    /// <summary>
    /// the map's view: cursor and selection
    /// </summary>
    public class View
    {
        public tkCursor MapCursor { get; set; } = tkCursor.crsrMapDefault;
        public Color SelectColor { get; set; } = Color.Yellow;
        public SelectedShapes SelectedShapes { get; } = new SelectedShapes();
    }

    /// <summary>
    /// the shapes selected in the current layer, by shape index
    /// </summary>
    public class SelectedShapes
    {
        public List<int> Indices { get; } = new List<int>();

        public void ClearSelectedShapes()
        {
            Indices.Clear();
        }

        public void AddByIndex(int index, Color selectColor)
        {
            Indices.Add(index);
        }
    }
}
