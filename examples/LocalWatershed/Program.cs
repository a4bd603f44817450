// The start: plays the part of MapWindow, the host program that loads the plug-in, and no more.
// It opens the Local Watershed form (use case 12) on the project folder given on the command line,
// with the stand-in map from stubs/, which draws nothing.
using System;
using System.IO;
using System.Windows.Forms;
using BitFactory.Logging;
using MapWindow.Interfaces;
using org.renlarex.useCase.events;
using org.renlarex.utility;
using org.renlarex.watershed.spatial;
using org.renlarex.watershed.spatial.forms;

namespace org.renlarex.examples
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string projectPath = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
            Logger myLogger = new Logger(projectPath + Path.DirectorySeparatorChar + "LocalWatershed.log");
            Application.Run(Start(projectPath, new MapWin(), myLogger));
        }

        /// <summary>
        /// makes the plug-in's state and the form on a project, as the host does
        /// </summary>
        public static frmLocalWatershed Start(string projectPath, IMapWin mapWin, Logger myLogger)
        {
            DB db = new DB(projectPath, myLogger);
            bool haveSource = File.Exists(projectPath + Path.DirectorySeparatorChar + threeMRAGlobals.SourcePath);
            WelraVia gui = new WelraVia(mapWin, new Events(), projectPath, db, haveSource);

            frmLocalWatershed form = new frmLocalWatershed(gui, db, myLogger);
            gui.LocalWatershed = form;
            form.addPrevListener((sender, e) => myLogger.LogStatus("GUI", "Previous: back to the previous use case."));
            form.addNextListener((sender, e) => myLogger.LogStatus("GUI", "Next: on to the next use case."));
            return form;
        }
    }
}
