/*
 * Checks that WelraVia's catalog calls write the project's catalog XML, and that DB saves standard
 * variables so a fresh DB over the same folder reads them back. Each test gets its own copy of the
 * sample project, and all assertions read from disk after the calls, never from in-memory state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BitFactory.Logging;
using MapWindow.Interfaces;
using org.renlarex.useCase.events;
using org.renlarex.utility;
using org.renlarex.watershed.spatial;
using Xunit;

namespace org.renlarex.tests
{
    /// <summary>
    /// WelraVia's catalog calls, and the project's DB
    /// </summary>
    public class CatalogAndDBTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test method, so this initializer gives every test
        /// its own project folder and no test sees another's writes.
        /// </summary>
        string project = TestProject.Copy();
        Logger logger = new Logger(null);

        WelraVia Gui()
        {
            // Built over the map stub, which keeps state and draws nothing, with a DB on the same
            // project folder the catalog lives in.
            return new WelraVia(new MapWin(), new Events(), project, new DB(project, logger), true);
        }

        XElement CatalogEntry(string element)
        {
            // Reloads the catalog from disk on every call and returns the first child of the root
            // with that name.
            return XDocument.Load(Path.Combine(project, threeMRAGlobals.CatalogXMLPath)).Root.Element(element);
        }

        [Fact]
        public void StatusIsReplacedAndActionsAccumulate()
        {
            WelraVia gui = Gui();

            // Status and action calls are interleaved: the asserts expect a single status element
            // holding only the last value, and both actions in call order, each ending in two
            // spaces and the step text.
            gui.UpdateUseCaseStatus("Incomplete", logger);
            gui.UpdateUseCaseAction("first step", logger);
            gui.UpdateUseCaseStatus("Completed", logger);
            gui.UpdateUseCaseAction("second step", logger);

            XElement useCase = CatalogEntry("usecase");
            Assert.Equal("UC12", useCase.Attribute("name").Value);
            Assert.Equal(new[] { "Completed" }, useCase.Elements("status").Select(e => e.Value));
            Assert.Collection(useCase.Elements("ACTION"), a => Assert.EndsWith("  first step", a.Value), a => Assert.EndsWith("  second step", a.Value));
        }

        [Fact]
        public void DataSourceMetadataIsReplacedAndTimeStampsAdded()
        {
            WelraVia gui = Gui();

            // The relpath and shapesize calls each run twice, and only the second value may
            // remain; the two timestamp calls, one with true and one with false, must leave one
            // creation stamp and two modification stamps.
            gui.UpdateDataSourceMetadata("vector/old.shp", "LocalWatershedSubbasin", logger);
            gui.UpdateDataSourceMetadata("vector/LWSFlowAreas.shp", "LocalWatershedSubbasin", logger);
            gui.UpdateDataSourceShapeSize(1.5, "LocalWatershedSubbasin", logger);
            gui.UpdateDataSourceShapeSize(2.5, "LocalWatershedSubbasin", logger);
            gui.UpdateDataSourceTimeStamp("LocalWatershedSubbasin", true, logger);
            gui.UpdateDataSourceTimeStamp("LocalWatershedSubbasin", false, logger);

            XElement source = CatalogEntry("datasource");
            Assert.Equal("LocalWatershedSubbasin", source.Attribute("name").Value);
            Assert.Equal(new[] { "vector/LWSFlowAreas.shp" }, source.Elements("relpath").Select(e => e.Value));
            Assert.Equal(new[] { "2.5" }, source.Elements("shapesize").Select(e => e.Value));
            Assert.Single(source.Elements("CreaDate"));
            Assert.Single(source.Elements("CreaTime"));
            Assert.Equal(2, source.Elements("ModDate").Count());
            Assert.Equal(2, source.Elements("ModTime").Count());
        }

        [Fact]
        public void SavingAVariableAgainReplacesItAndALaterRunReadsItBack()
        {
            DB db = new DB(project, logger);

            // Saving the single-value variable again replaces "1" with "2". The second
            // multi-dimensional save replaces the whole variable, so the "1,1" and "1,2" entries
            // vanish. Its all-null row leaves no entry, and of the two "2,1" rows the later value,
            // 31, wins. Keys are the index columns joined with a comma.
            db.addOrUpdateSingleDimStdVariable("site layout", "SL-AutoGen", "std_SrcNumLWS", "0", "1");
            db.addOrUpdateSingleDimStdVariable("site layout", "SL-AutoGen", "std_SrcNumLWS", "0", "2");
            db.addOrUpdateMulitDimStdVariable("site layout", "SL-AutoGen", "std_SrcLWSSubAreaArea", "",
                new string[,] { { "1", "1", "10" }, { "1", "2", "20" } });
            db.addOrUpdateMulitDimStdVariable("site layout", "SL-AutoGen", "std_SrcLWSSubAreaArea", "",
                new string[,] { { "2", "1", "30" }, { null, null, null }, { "2", "1", "31" }, { "2", "2", "32" } });

            // A second DB instance over the same folder shows that the values were written out,
            // not just held in memory.
            DB later = new DB(project, logger);
            Assert.Equal(new Dictionary<string, string> { { "0", "2" } }, later.getStdVariableValues("site layout", "SL-AutoGen", "std_SrcNumLWS"));
            Assert.Equal(new Dictionary<string, string> { { "2,1", "31" }, { "2,2", "32" } },
                later.getStdVariableValues("site layout", "SL-AutoGen", "std_SrcLWSSubAreaArea"));
            // The same variable name under the "LAU" group is a separate entry, and it is empty
            // here.
            Assert.Empty(later.getStdVariableValues("LAU", "SL-AutoGen", "std_SrcNumLWS"));
        }
    }
}
