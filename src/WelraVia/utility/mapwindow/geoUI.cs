using System.Drawing;
using System.Windows.Forms;
using MapWinGIS;
using MapWindow.Interfaces;

namespace org.renlarex.utility.mapwindow
{
    /// <summary>
    /// cursors of the host's map and of the forms, and the drawing settings
    /// </summary>
    public class geoUI
    {
        BitFactory.Logging.Logger myLogger = null;
        IMapWin _mapWin = null;

        public geoUI(IMapWin mapWin, BitFactory.Logging.Logger aLogger)
        {
            _mapWin = mapWin;
            myLogger = aLogger;
        }

        public int LineSize { get; set; } = 1;

        public Color DrawingColor { get; set; } = Color.Black;

        /// <summary>
        /// default cursors on the map and the forms
        /// </summary>
        public void SetCursor()
        {
            _mapWin.View.MapCursor = tkCursor.crsrMapDefault;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// wait cursors on the map and the forms
        /// </summary>
        public void SetCursorHourglass()
        {
            _mapWin.View.MapCursor = tkCursor.crsrWait;
            Cursor.Current = Cursors.WaitCursor;
        }
    }
}
