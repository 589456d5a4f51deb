/*
 * Runs the program end to end through WindowRun: each test fills the window's rows and options,
 * starts a run against the sample model, and reads the written drawing fields back with
 * WindowRun.Field. The tests cover the window's controls, each family of sources, counters, joined
 * ADVANCED_INPUT entries, the target fields and value types, and the two-pass progress display.
 * They also cover which drawings a run changes, the drawing type filter, the original-part option
 * and cancellation. Two small tests call ToUnixSeconds directly and implement IConnectionWeld
 * outside the library.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using cs_net_lib;
using Xunit;

namespace CS_Part_UDA_Into_Drawing_List_ML018.Tests
{
    public class JobTests
    {
        // The sample's selected drawings, in list order: assembly 1 (main part beam 11), assembly
        // 2 (beam 21), cast unit 3 (contour plate 31), single part 11, a GA drawing.
        private static readonly string[] selected = { "101", "102", "103", "104", "106" };

        /// <summary>
        /// Gives one value per name, in the order of names, for one drawing of the written model.
        /// </summary>
        private static IEnumerable<string> fields(XDocument model, string drawingId, IEnumerable<string> names)
        {
            return names.Select(n => WindowRun.Field(model, drawingId, n));
        }

        /// <summary>
        /// The timer ticks on the message loop that Main's Application.Run starts. Closing the
        /// window there ends Run, so the Invoke call returns and the test goes on.
        /// </summary>
        [Fact]
        public void StartOpensTheWindow()
        {
            List<string> found = new List<string>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                Form window = Application.OpenForms.OfType<MainDialog>().Single();
                found.AddRange(window.Controls.Cast<Control>().Where(c => c.Visible).Select(c => c.Name));
                window.Close();
            };
            timer.Start();
            // Calls Program.Main as the program's own start would.
            typeof(MainDialog).Assembly.EntryPoint.Invoke(null, null);

            // Assert.Subset checks that the second set lies within the first, so every listed
            // control must have been found visible.
            Assert.Subset(new HashSet<string>(found), new HashSet<string> { "rowsGrid", "entriesGrid", "drawingTypeBox",
                "fromOriginalPartBox", "progressBar", "countLabel", "drawingNameLabel", "startButton", "cancelButton" });
        }

        [Fact]
        public void PartSourcesComeFromThePartOrMainPart()
        {
            string[] sources = { "PART_NAME", "PART_PROFILE", "PART_MATERIAL", "PART_PREFIX", "PART_START_NUMBER",
                "PART_POSITION_NUMBER", "PART_CLASS", "PART_FINISH", "PART_TEMPLATE", "PART_UDA" };
            using (WindowRun run = new WindowRun())
            {
                foreach (string source in sources)
                    run.AddRow(source, source == "PART_UDA" ? "COMMENT" : "LENGTH", "UDA", "STRING", source);
                XDocument model = run.Start();

                string[] beam = { "COLUMN", "HEA300", "S355J2", "P", "1", "P1", "3", "PAINT", "6000", "Fire coating" };
                // The assembly drawing and the single-part drawing both give beam 11's values,
                // because beam 11 is the main part of assembly 1.
                Assert.Equal(beam, fields(model, "101", sources));
                Assert.Equal(beam, fields(model, "104", sources));
                // The panel has no LENGTH (the template gives 0) and no COMMENT; a GA drawing no part.
                Assert.Equal(new[] { "PANEL", "200*3000", "C30/37", "WP", "1", "WP1", "8", "SMOOTH", "0", null },
                    fields(model, "103", sources));
                // A null field means no UDA was written to the GA drawing.
                Assert.All(fields(model, "106", sources), Assert.Null);
            }
        }

        [Fact]
        public void AssemblySourcesComeFromTheAssembly()
        {
            string[] sources = { "ASSEMBLY_NAME", "ASSEMBLY_TYPE", "ASSEMBLY_PREFIX", "ASSEMBLY_START_NUMBER",
                "ASSEMBLY_POSITON_NUMBER", "ASSEMBLY_TEMPLATE", "ASSEMBLY_UDA" };
            using (WindowRun run = new WindowRun())
            {
                foreach (string source in sources)
                    run.AddRow(source, source == "ASSEMBLY_UDA" ? "ERECTION" : "WEIGHT", "UDA", "STRING", source);
                XDocument model = run.Start();

                string[] column = { "COLUMN", "STEEL_ASSEMBLY", "C", "1", "C1", "412.5", "Stage A" };
                Assert.Equal(column, fields(model, "101", sources));
                Assert.Equal(column, fields(model, "104", sources));
                // Assembly 2 has no ERECTION UDA, so nothing is written, and its template WEIGHT
                // gives 0.
                Assert.Equal(new[] { "RAFTER", "STEEL_ASSEMBLY", "R", "10", "R10", "0", null }, fields(model, "102", sources));
            }
        }

        [Fact]
        public void ProjectSourcesAndProjectUdasOfEachType()
        {
            string[] sources = { "PROJECT_NUMBER", "PROJECT_NAME", "PROJECT_BUILDER", "PROJECT_OBJECT", "PROJECT_ADDRESS",
                "PROJECT_DESIGNER", "PROJECT_START_DATE", "PROJECT_END_DATE", "PROJECT_INFO1", "PROJECT_INFO2" };
            string[] udas = { "SNOW_LOAD", "LOAD_CLASS", "CLIENT", "MISSING" };
            using (WindowRun run = new WindowRun())
            {
                // Project sources take no From text; each PROJECT_UDA row names the project UDA in
                // From and writes it to a drawing UDA of the same name.
                foreach (string source in sources)
                    run.AddRow(source, "", "UDA", "STRING", source);
                foreach (string uda in udas)
                    run.AddRow("PROJECT_UDA", uda, "UDA", "STRING", uda);
                XDocument model = run.Start();

                Assert.Equal(new[] { "P-2026-07", "Harbour hall", "North Build", "Warehouse", "Quay 4", "J. Doe",
                    "01.03.2026", "30.11.2026", "Phase 1", "Steel" }, fields(model, "106", sources));
                // The double, integer and string project UDAs all arrive as text; MISSING is not
                // in the project, so nothing is written.
                Assert.Equal(new[] { "1.25", "3", "Port Authority", null }, fields(model, "106", udas));
            }
        }

        [Fact]
        public void UserInputAndCounters()
        {
            using (WindowRun run = new WindowRun())
            {
                run.AddRow("USER_INPUT", "Rev A", "TITLE1", "STRING", "");
                run.AddRow("DRAWING_COUNTER", "1", "TITLE2", "STRING", "");
                // The counter starts at the From value 1 and goes up by one per selected drawing
                // in list order. The last number is the same for all: 1 + 5 drawings - 1 = 5.
                run.AddRow("DRAWING_COUNTER_LAST_NUMBER", "1", "TITLE3", "STRING", "");
                XDocument model = run.Start();

                Assert.Equal(new[] { "Rev A", "Rev A", "Rev A", "Rev A", "Rev A" }, selected.Select(d => WindowRun.Field(model, d, "Title1")));
                Assert.Equal(new[] { "1", "2", "3", "4", "5" }, selected.Select(d => WindowRun.Field(model, d, "Title2")));
                Assert.Equal(new[] { "5", "5", "5", "5", "5" }, selected.Select(d => WindowRun.Field(model, d, "Title3")));
                // Drawing 105 is not selected, so it keeps its empty title.
                Assert.Equal("", WindowRun.Field(model, "105", "Title1"));
            }
        }

        [Fact]
        public void AdvancedInputJoinsItsEntries()
        {
            using (WindowRun run = new WindowRun())
            {
                // The arguments after the five row fields are the entries as source-and-text
                // pairs, here the assembly prefix, "-" and a counter from 1. Drawing 102 of
                // assembly 2 (prefix R) becomes "R-2"; the GA drawing has no assembly, so only
                // "-5" remains.
                run.AddRow("ADVANCED_INPUT", "", "NAME", "STRING", "",
                    "ASSEMBLY_PREFIX", "", "USER_INPUT", "-", "DRAWING_COUNTER", "1");
                // "7x" is no whole number: the entries' own values are not written either.
                run.AddRow("ADVANCED_INPUT", "", "TITLE1", "INTEGER", "", "USER_INPUT", "7", "USER_INPUT", "x");
                XDocument model = run.Start();

                Assert.Equal(new[] { "C-1", "R-2", "W-3", "C-4", "-5" }, selected.Select(d => WindowRun.Field(model, d, "Name")));
                Assert.All(selected, d => Assert.Equal("", WindowRun.Field(model, d, "Title1")));
            }
        }

        [Fact]
        public void TargetFieldsAndTypes()
        {
            using (WindowRun run = new WindowRun())
            {
                // Neither "4x" as an integer nor "n/a" as a float converts, so Name keeps its
                // earlier value, C1.
                run.AddRow("USER_INPUT", "4x", "NAME", "INTEGER", "");
                run.AddRow("USER_INPUT", "n/a", "NAME", "FLOAT", "");
                run.AddRow("USER_INPUT", "7", "TITLE1", "OPTION", "");
                run.AddRow("USER_INPUT", "2.5", "TITLE2", "FLOAT", "");
                run.AddRow("USER_INPUT", "text", "TITLE3", "STRING", "");
                run.AddRow("USER_INPUT", "12", "UDA", "INTEGER", "LEVEL");
                run.AddRow("USER_INPUT", "2.5", "UDA", "FLOAT", "RATIO");
                // A DATE text in date form becomes seconds since 1970, one day being 86400; "300"
                // is kept as the number it already is.
                run.AddRow("USER_INPUT", "1970-01-02", "UDA", "DATE", "BUILT");
                run.AddRow("USER_INPUT", "300", "UDA", "DATE", "SECONDS");
                XDocument model = run.Start();

                Assert.Equal(new[] { "C1", "7", "2.5", "text", "12", "2.5", "86400", "300" },
                    fields(model, "101", new[] { "Name", "Title1", "Title2", "Title3", "LEVEL", "RATIO", "BUILT", "SECONDS" }));
                XElement drawing = model.Root.Elements().Single(e => (string)e.Attribute("Id") == "101");
                // The UDAs in the order written: LEVEL int, RATIO double, and both DATE targets as
                // int.
                Assert.Equal(new[] { "int", "double", "int", "int" }, drawing.Elements("Uda").Select(u => (string)u.Attribute("Type")));
            }
        }

        [Fact]
        public void SeveralRowsAreCommittedInASecondPass()
        {
            using (WindowRun run = new WindowRun())
            {
                run.AddRow("PART_NAME", "", "TITLE1", "STRING", "");
                run.AddRow("ASSEMBLY_NAME", "", "TITLE2", "STRING", "");
                List<string> counts = new List<string>();
                // Records every text the count label takes during the run, including repeats.
                run.Find<Label>("countLabel").TextChanged += (sender, e) => counts.Add(run.Find<Label>("countLabel").Text);
                XDocument model = run.Start();

                Assert.Equal(new[] { "COLUMN", "RAFTER", "PANEL", "COLUMN", "" }, selected.Select(d => WindowRun.Field(model, d, "Title1")));
                Assert.Equal(new[] { "COLUMN", "RAFTER", "WALL PANEL", "COLUMN", "" }, selected.Select(d => WindowRun.Field(model, d, "Title2")));
                // The count advances per drawing, then again in the second pass, which leaves its own
                // label and full progress behind.
                Assert.Equal(new[] { "1 / 5", "2 / 5", "3 / 5", "4 / 5", "5 / 5", "0 / 5", "1 / 5", "2 / 5", "3 / 5", "4 / 5", "5 / 5" },
                    counts.Where((c, i) => i == 0 || c != counts[i - 1]));
                // ResourceStrings gives a text as its number, so the label holds the number 7719
                // as text.
                Assert.Equal("7719", run.Find<Label>("drawingNameLabel").Text);
                Assert.Equal("5 / 5", run.Find<Label>("countLabel").Text);
                Assert.Equal(100, run.Find<ProgressBar>("progressBar").Value);
                Assert.Empty(run.Messages);
            }
        }

        /// <summary>
        /// Marks drawing 102 as open, drops every Selected mark unless selection is true, and gives
        /// answer to the program's question; each such run must leave exactly one message.
        /// </summary>
        private static XDocument runOnOpenDrawing(DialogResult answer, bool selection)
        {
            using (WindowRun run = new WindowRun())
            {
                run.Answer = answer;
                run.Model.Root.Elements().Single(e => (string)e.Attribute("Id") == "102").SetAttributeValue("Open", true);
                if (!selection)
                    run.Model.Root.Elements().Attributes("Selected").Remove();
                run.AddRow("USER_INPUT", "changed", "TITLE1", "STRING", "");
                XDocument model = run.Start();
                Assert.Single(run.Messages);
                return model;
            }
        }

        [Fact]
        public void WhichDrawingsAreChanged()
        {
            string[] all = { "101", "102", "103", "104", "105", "106" };

            // With Yes only the open drawing 102 is changed; with No every selected drawing is
            // changed, and the unselected 105 is not.
            XDocument model = runOnOpenDrawing(DialogResult.Yes, true);
            Assert.Equal(new[] { "", "changed", "", "", "", "" }, all.Select(d => WindowRun.Field(model, d, "Title1")));

            model = runOnOpenDrawing(DialogResult.No, true);
            Assert.Equal(new[] { "changed", "changed", "changed", "changed", "", "changed" }, all.Select(d => WindowRun.Field(model, d, "Title1")));

            using (WindowRun run = new WindowRun())
            {
                // With neither a selection nor an open drawing, the run reports message 7748,
                // changes nothing and enables Start again.
                run.Model.Root.Elements().Attributes("Selected").Remove();
                run.AddRow("USER_INPUT", "changed", "TITLE1", "STRING", "");
                model = run.Start();
                Assert.Contains("7748", Assert.Single(run.Messages));
                Assert.All(all, d => Assert.Equal("", WindowRun.Field(model, d, "Title1")));
                Assert.True(run.Find<Button>("startButton").Enabled);
            }
        }

        [Fact]
        public void DrawingTypeFilterSkipsAndListsOtherTypes()
        {
            using (WindowRun run = new WindowRun())
            {
                // Only assembly drawings pass the filter, so 101 and 102 change and the other
                // selected drawings are skipped.
                run.Find<ComboBox>("drawingTypeBox").SelectedItem = DrawingTypes.ASSEMBLY_DRAWINGS;
                run.AddRow("USER_INPUT", "changed", "TITLE1", "STRING", "");
                XDocument model = run.Start();

                Assert.Equal(new[] { "changed", "changed", "", "", "" }, selected.Select(d => WindowRun.Field(model, d, "Title1")));
                string message = Assert.Single(run.Messages);
                // The single message names each skipped drawing by its mark and position or name,
                // and leaves out the changed assembly drawings.
                Assert.All(new[] { "[C.1]", "W1", "[W.1]", "P1", "[G.1]", "Plan" }, t => Assert.Contains(t, message));
                Assert.DoesNotContain("[A.1]", message);
            }
        }

        [Fact]
        public void FromOriginalPartTakesThePartWithTheSmallestUda()
        {
            using (WindowRun run = new WindowRun())
            {
                // With this box ticked, each drawing takes its value from the assembly's part with
                // the smallest value of the UDA, not from the main part.
                run.Find<CheckBox>("fromOriginalPartBox").Checked = true;
                run.AddRow("PART_NAME", "", "TITLE1", "STRING", "");
                XDocument model = run.Start();

                // Each assembly's part with the smallest value: the haunch in the rafter's assembly;
                // the panel of cast unit 3 lacks the UDA.
                Assert.Equal(new[] { "COLUMN", "HAUNCH", "PANEL", "COLUMN", "" }, selected.Select(d => WindowRun.Field(model, d, "Title1")));
                string message = Assert.Single(run.Messages);
                // The cast unit drawing is reported with its mark, the text number 12842 and its
                // panel's position W1.
                Assert.Contains("[C.1]12842W1", message);
                Assert.Contains("WP1", message);
            }
        }

        [Fact]
        public void CancelLeavesEveryDrawingUnchanged()
        {
            using (WindowRun run = new WindowRun())
            {
                // Cancel is clicked as soon as the run shows its first count.
                run.Find<Label>("countLabel").TextChanged += (sender, e) => run.Find<Button>("cancelButton").PerformClick();
                run.AddRow("USER_INPUT", "changed", "TITLE1", "STRING", "");
                XDocument model = run.Start();

                // The written model equals the prepared one, so no drawing was modified.
                Assert.Equal(run.Model.ToString(), model.ToString());
            }
        }

        [Fact]
        public void ToUnixSecondsCountsFrom1970()
        {
            // 1970-01-02 is one day after 1970-01-01, which is 86400 seconds.
            Assert.Equal(86400, DrawingAttributeUpdater.ToUnixSeconds("1970-01-02"));
        }

        /// <summary>
        /// A minimal IConnectionWeld outside the library that returns one weld.
        /// </summary>
        private class Weld : IConnectionWeld
        {
            public List<Connection.weldStructureData> GetWeldStructureList()
            {
                return new List<Connection.weldStructureData> { new Connection.weldStructureData() };
            }
        }

        [Fact]
        public void ConnectionWeldIsImplementedByCallers()
        {
            // Calls the method through the interface, which shows that code outside the library
            // can implement it.
            Assert.Single(((IConnectionWeld)new Weld()).GetWeldStructureList());
        }
    }
}
