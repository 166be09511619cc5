/*
 * UI tests for HotEdit, one per job: each test builds a Pendant (optionally editing its program or
 * controller files first), opens a TpsCtrlHotEdit on it, drives the tree, choice list, tune
 * window, menus and dialogs, and checks the rows, message texts and target values stored on the
 * controller. Edits to files must come before Open, so the control starts from the changed setup.
 * Message boxes are answered through Answer, and tests that expect a dialog to appear later poll
 * for it with WaitFor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;
using static HotEdit.Tests.Pendant;

namespace HotEdit.Tests
{
    /// <summary>One test for each job of HotEdit, through TpsCtrlHotEdit as the example joins it.</summary>
    public class JobTests
    {
        /// <summary>
        /// The robtarget of pPick before any change, translation [100,50,20]; tests compare against
        /// it to show that a restore put the value back or that a refused apply wrote nothing.
        /// </summary>
        private const string PickOriginal = "[[100,50,20],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]]";

        /// <summary>
        /// With the default grants all three menus carry text, and no message box is left open
        /// after Open.
        /// </summary>
        [Fact]
        public void Open_lists_the_program_modules_sorted_and_the_menus_of_the_grants()
        {
            using (Pendant p = new Pendant().Open())
            {
                object bar = Get<object>(p.HotEdit, "_cmdBar");
                Assert.Equal(new[] { "ArcWeld", "MainModule", "Station2" }, p.TreeRows());
                Assert.Equal(new[] { "File", "Baseline", "Apply" }, MenuTexts(bar));
                Assert.Equal(new[] { "New selection", "-", "Open selection...", "Save selection as..." }, MenuTexts(bar, "File"));
                Assert.Equal(new[] { "Restore selection to original", "Restore all to original", "Commit selection to current", "Commit all to current" }, MenuTexts(bar, "Baseline"));
                Assert.Null(MessageBox());
            }
        }

        [Fact]
        public void Browse_shows_the_routines_that_match_the_filter_and_their_targets_with_tool_and_work_object()
        {
            // The filter "Pick|Track" keeps only routines matching it, so ArcWeld and Station2
            // disappear from the tree and only PickPlace and TrackMove show under MainModule.
            using (Pendant p = new Pendant().Open(c => new TpsCtrlHotEdit(c, "T_ROB1", true, "Pick|Track")))
            {
                Assert.Equal(new[] { "MainModule" }, p.TreeRows());
                p.TapTree("MainModule");
                Assert.Equal(new[] { "MainModule", "PickPlace", "TrackMove" }, p.TreeRows());
                // Both routines are expanded; PickPlace's targets show tool and work object, while
                // TrackMove's targets show only tool0.
                p.TapTree("PickPlace", "TrackMove");
                Assert.Equal(new[] { "MainModule", "PickPlace", "pHome (tGripper, wTable)", "pPick (tGripper, wTable)", "pPlace (tGripper, wTable)",
                    "TrackMove", "pTrack10 (tool0)", "pTrack20 (tool0)" }, p.TreeRows());
                // Tapping an expanded routine again collapses it and leaves TrackMove open.
                p.TapTree("PickPlace");
                Assert.Equal(new[] { "MainModule", "PickPlace", "TrackMove", "pTrack10 (tool0)", "pTrack20 (tool0)" }, p.TreeRows());
            }
        }

        [Fact]
        public void Select_a_target_or_a_routine_into_the_choice_list_and_remove_one()
        {
            using (Pendant p = new Pendant())
            {
                // a routine that moves through a procedure of its own: its targets show no tool, so the choice list finds their neighbours
                p.Edit(Path.Combine("RAPID", "T_ROB1", "MainModule.mod"), "ENDMODULE", "    PROC Approach()\n        MoveSafe pHome;\n        MoveSafe pPick;\n    ENDPROC\n\n"
                    + "    PROC MoveSafe(robtarget target)\n        MoveJ target, v1000, z50, tool0;\n    ENDPROC\nENDMODULE");
                // Open comes after the edit so the tree contains Approach and MoveSafe.
                p.Open();
                p.Select("MainModule", "PickPlace", "pPick (tGripper, wTable)");
                // A choice row is the target name followed by its offset, which is 0.0 until
                // something is applied.
                Assert.Equal(new[] { "pPick 0.0" }, p.ChoiceRows());
                p.Select("Approach", "pPick");
                p.Select("pHome");
                // pPick, selected once with PickPlace, once through Approach and once by name,
                // still gives a single row.
                Assert.Equal(new[] { "pHome 0.0", "pPick 0.0" }, p.ChoiceRows());
                p.Select("PickPlace", "TrackMove");
                // After selecting PickPlace and TrackMove, only the TrackMove targets remain;
                // pHome and pPick are no longer rows.
                Assert.Equal(new[] { "pTrack10 0.0", "pTrack20 0.0" }, p.ChoiceRows());
                Tap(p.Choice, "pTrack10");
                // Tapping a row and pressing its row button removes only that target.
                PressRowButton(p.Choice);
                Assert.Equal(new[] { "pTrack20 0.0" }, p.ChoiceRows());

                // a repaint leaves the caller's Graphics usable
                using (Bitmap image = new Bitmap(480, 320))
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    Call(p.Choice, "OnPaint", new PaintEventArgs(graphics, Rectangle.Empty));
                    Call(p.Tree, "OnPaint", new PaintEventArgs(graphics, Rectangle.Empty));
                    // Clear throws on a disposed Graphics, so this line fails if either OnPaint
                    // disposed the Graphics it was given.
                    graphics.Clear(Color.White);
                }
            }
        }

        [Fact]
        public void Tune_in_the_three_modes_both_coordinate_systems_and_every_increment()
        {
            using (Pendant p = new Pendant().Open())
            {
                p.Select("MainModule", "TrackMove");
                var tune = (TpsCtrlHotEditTune)p.Tune;
                Get<Button>(p.HotEdit, "_tuneWindowButton").PerformClick();
                // The tune button is enabled once a routine is selected, and opening the window
                // changes its text to "Tune >>".
                Assert.True(tune.Visible);
                Assert.Equal("Tune >>", Get<Button>(p.HotEdit, "_tuneWindowButton").Text);

                Action<string> press = name => Get<Button>(tune, name).PerformClick();
                // Setting SelectedIndex raises the ComboBox's SelectedIndexChanged, so each choose
                // acts like a user pick.
                Action<string, int> choose = (name, index) => Get<ComboBox>(tune, name).SelectedIndex = index;
                press("_tuneXPositive");
                press("_tuneXPositive");
                // Two presses at the starting increment give 2.0 mm, so that increment is 1 mm.
                Assert.Equal("2.0 mm", Get<Label>(tune, "_tuneXVal").Text);
                // Apply becomes enabled as soon as a delta is not zero.
                Assert.True(Find(Get<object>(p.HotEdit, "_cmdBar"), "Apply").Enabled);
                choose("_tuneIncrCB", 3);
                // One Y- press at increment index 3 ends as -5 in deltaTrans, and the Z+ press at
                // index 0 ends as 0.1.
                press("_tuneYNegative");
                choose("_tuneIncrCB", 0);
                press("_tuneZPositive");
                choose("_tuneModeCB", 1);
                press("_tuneXPositive");
                choose("_tuneIncrCB", 1);
                press("_tuneYNegative");
                // Mode 1 tunes rotation in degrees; one Y- press at increment index 1 gives -0.5
                // deg.
                Assert.Equal("-0.5 deg", Get<Label>(tune, "_tuneYVal").Text);
                choose("_tuneCoordSysCB", 1);
                choose("_tuneModeCB", 2);
                // Mode 2 tunes external axes; the axis combo offers axes 1 and 2, which map to
                // Eax_a and Eax_b below.
                Assert.Equal(new object[] { 1, 2 }, Get<ComboBox>(tune, "_tuneExtCB").Items.Cast<object>().ToArray());
                press("_tuneAxisPositive");
                choose("_tuneExtCB", 1);
                press("_tuneAxisNegative");
                Assert.Equal("-0.5 deg", Get<Label>(tune, "_tuneAxisVal").Text);

                // The totals are kept separately per mode, so the translation sums (2, -5, 0.1)
                // survive the later rotation and axis presses.
                Assert.Equal(new[] { 2f, -5f, 0.1f }, new[] { tune.deltaTrans.X, tune.deltaTrans.Y, tune.deltaTrans.Z });
                Assert.Equal(new[] { 1f, -0.5f, 0f }, new[] { tune.deltaRot.X, tune.deltaRot.Y, tune.deltaRot.Z });
                Assert.Equal(new[] { 0.1f, -0.5f }, new[] { tune.deltaExtAxis.Eax_a, tune.deltaExtAxis.Eax_b });
                // Coordinate system index 1 is Tool.
                Assert.Equal(DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType.Tool, tune.CoordSys);
            }
        }

        [Fact]
        public void Apply_offsets_the_targets_on_the_controller_and_shows_their_offsets()
        {
            using (Pendant p = new Pendant().Open())
            {
                p.Select("MainModule", "PickPlace", "pPick (tGripper, wTable)");
                Get<Button>(p.HotEdit, "_tuneWindowButton").PerformClick();
                Get<Button>(p.Tune, "_tuneXPositive").PerformClick();
                Get<Button>(p.Tune, "_tuneZPositive").PerformClick();
                // One X+ and one Z+ press at 1 mm each give the delta named in the confirmation.
                p.Menu("Apply");
                Assert.Contains("ΔX 1.0 mm, ΔY 0.0 mm, ΔZ 1.0 mm", Answer("Yes"));
                // Answering Yes writes the offset to the controller: [100,50,20] plus (1,0,1) is
                // [101,50,21], with orientation and axes unchanged.
                Assert.Equal("[[101,50,21],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]]", Read("MainModule/pPick"));
                // The row shows the length of the offset: sqrt(1² + 0² + 1²) = 1.414, shown as
                // 1.4.
                Assert.Equal(new[] { "pPick 1.4" }, p.ChoiceRows());
                Assert.Null(p.HotEdit.OffsetExecuteInstance);
                // After an apply the offset execute instance is cleared and Apply is disabled
                // until the next tune.
                Assert.False(Find(Get<object>(p.HotEdit, "_cmdBar"), "Apply").Enabled);

                p.Choice.Items[0].SubItems[1].Text = "";
                // UpdateDeltaValues rewrites the offset cell, so a blanked cell comes back as 1.4.
                p.HotEdit.UpdateDeltaValues();
                Assert.Equal(new[] { "pPick 1.4" }, p.ChoiceRows());
            }
        }

        [Fact]
        public void Baseline_restores_and_commits_the_selection_or_all_targets()
        {
            using (Pendant p = new Pendant().Open())
            {
                p.Select("MainModule", "PickPlace", "pPick (tGripper, wTable)");
                p.TuneAndApply("_tuneXPositive", 1);
                p.Menu("Baseline", "Restore selection to original");
                Answer("Yes");
                // Restoring the selection to its original puts back PickOriginal and resets the
                // shown offset to 0.0.
                Assert.Equal(PickOriginal, Read("MainModule/pPick"));
                Assert.Equal(new[] { "pPick 0.0" }, p.ChoiceRows());

                p.TuneAndApply("_tuneXPositive", 1);
                p.Menu("Baseline", "Commit selection to current");
                Answer("Yes");
                Assert.StartsWith("[[101,50,20]", Read("MainModule/pPick"));
                // After a commit, 101 becomes the new baseline, so the offset is again shown as
                // 0.0 although the value stays changed.
                Assert.Equal(new[] { "pPick 0.0" }, p.ChoiceRows());

                p.Select("TrackMove");
                p.TuneAndApply("_tuneXPositive", 1);
                p.Menu("Baseline", "Restore all to original");
                Answer("Yes");
                Assert.StartsWith("[[500,0,600]", Read("MainModule/pTrack10"));
                // Restore all sends pTrack10 back from 501 to 500, but pPick keeps its committed
                // 101, because its original is now the committed value.
                Assert.StartsWith("[[101,50,20]", Read("MainModule/pPick"));

                p.TuneAndApply("_tuneXPositive", 1);
                p.Menu("Baseline", "Commit all to current");
                Answer("Yes");
                Assert.StartsWith("[[501,0,600]", Read("MainModule/pTrack10"));
                // A commit after a further +1 keeps 501 for pTrack10 and zeroes the shown offsets.
                Assert.Equal(new[] { "pTrack10 0.0", "pTrack20 0.0" }, p.ChoiceRows());
            }
        }

        [Fact]
        public void New_selection_asks_first_and_clears_the_choice_list()
        {
            using (Pendant p = new Pendant().Open())
            {
                p.Select("MainModule", "PickPlace", "pPick (tGripper, wTable)");
                p.Menu("File", "New selection");
                // Answering No keeps the selection, and the question must mention that it would be
                // cleared.
                Assert.Contains("cleared", Answer("No"));
                Assert.Equal(new[] { "pPick 0.0" }, p.ChoiceRows());
                p.Menu("File", "New selection");
                Answer("Yes");
                Assert.Empty(p.ChoiceRows());
                // A cleared selection disables the tune button and collapses the tree back to the
                // module list.
                Assert.False(Get<Button>(p.HotEdit, "_tuneWindowButton").Enabled);
                Assert.Equal(new[] { "ArcWeld", "MainModule", "Station2" }, p.TreeRows());
            }
        }

        [Fact]
        public void Save_selection_takes_a_name_and_description_from_the_keyboard_and_refuses_a_bad_name()
        {
            using (Pendant p = new Pendant().Open())
            {
                p.Select("MainModule", "PickPlace");
                p.Menu("File", "Save selection as...");
                object fileManager = Get<object>(p.HotEdit, "_fileManager");

                Get<Button>(fileManager, "_nameButton").PerformClick();
                Keyboard().SelectedText = "1st pick";
                Press(Keyboard(), "OK");
                // "1st pick" is refused with a message naming it, and the keyboard stays available
                // for a second try.
                Assert.Contains("'1st pick' is not a valid name", Answer("OK"));
                Keyboard().SelectedText = "Pick_Place";
                Press(Keyboard(), "OK");
                Get<Button>(fileManager, "_descriptionButton").PerformClick();
                Keyboard().SelectedText = "Pick -- place";
                Press(Keyboard(), "OK");
                // The description is saved inside an XML comment, as the check on the saved file
                // shows, and XML forbids "--" in a comment, so OK must fail with this text.
                Assert.ThrowsAny<Exception>(() => Find(Get<object>(fileManager, "_cmdBar"), "OK").PerformClick());
                Get<Button>(fileManager, "_descriptionButton").PerformClick();
                Keyboard().SelectedText = "Pick and place";
                Press(Keyboard(), "OK");
                Get<Button>(fileManager, "_descriptionButton").PerformClick();
                Keyboard().SelectedText = "Cancelled";
                // A cancelled keyboard leaves the earlier description "Pick and place" in place.
                Press(Keyboard(), "Cancel");
                Find(Get<object>(fileManager, "_cmdBar"), "OK").PerformClick();

                string saved = File.ReadAllText(Path.Combine(p.Folder, "HOME", "Pick_Place.sel"));
                Assert.Contains("<!--Pick and place-->", saved);
                Assert.Contains("<Module Name=\"MainModule\">", saved);
                Assert.Contains("<Routine Name=\"PickPlace\">", saved);
                // The file lists the targets of the selected routine in the order pHome, pPick,
                // pPlace.
                Assert.Equal(new[] { "pHome", "pPick", "pPlace" }, saved.Split(new[] { "<Target Name=\"" }, StringSplitOptions.None).Skip(1).Select(t => t.Substring(0, t.IndexOf('"'))));
            }
        }

        [Fact]
        public void Open_selection_lists_the_files_of_the_task_with_descriptions_and_loads_the_targets()
        {
            using (Pendant p = new Pendant())
            {
                WriteSelection(Path.Combine(p.Folder, "HOME", "Weld.sel"), "T_ROB1", "Seam A of part 1", "pSeamA10", "pSeamA20");
                WriteSelection(Path.Combine(p.Folder, "HOME", "Other.sel"), "T_ROB2", "Another robot", "pSeamA10");
                p.Open();
                p.Menu("File", "Open selection...");
                object fileManager = Get<object>(p.HotEdit, "_fileManager");
                var names = Get<DRAVEVIO.Robotics.Tps.Windows.Forms.ListView>(fileManager, "_nameList");
                // Only selections for this control's task are listed, so Other.sel, written for
                // T_ROB2, is left out.
                Assert.Equal(new[] { "Weld" }, Rows(names));
                Tap(names, "Weld");
                Assert.Equal("Description: Seam A of part 1", Get<Label>(fileManager, "_lblDescription").Text);
                Find(Get<object>(fileManager, "_cmdBar"), "OK").PerformClick();
                Pump();
                // The two targets of Weld.sel become rows with zero offsets.
                Assert.Equal(new[] { "pSeamA10 0.0", "pSeamA20 0.0" }, p.ChoiceRows());
                Assert.True(Get<Button>(p.HotEdit, "_tuneWindowButton").Enabled);
            }
        }

        [Fact]
        public void A_local_selection_file_made_by_CreateSelectionFile_opens_with_the_control()
        {
            using (Pendant p = new Pendant())
            {
                string file = Path.Combine(p.Folder, "local.sel");
                TpsCtrlHotEdit.CreateSelectionFile(file, "T_ROB1", "MainModule", "TrackMove", new[] { "pTrack10", "pTrack20" });
                // The fifth argument is a selection file that is loaded at open, so the choice
                // list and tune button are ready without using the menu.
                p.Open(c => new TpsCtrlHotEdit(c, "T_ROB1", true, string.Empty, file));
                Assert.Equal(new[] { "pTrack10 0.0", "pTrack20 0.0" }, p.ChoiceRows());
                Assert.True(Get<Button>(p.HotEdit, "_tuneWindowButton").Enabled);
            }
        }

        [Fact]
        public void Part_view_lists_parts_and_seams_applies_to_a_seam_and_closes()
        {
            using (Pendant p = new Pendant())
            {
                // a call of a routine that welds nothing, named like one that does
                p.Edit(Path.Combine("RAPID", "T_ROB1", "ArcWeld.mod"), "Weld_Corner;", "Weld_Corner;\n        Weld_CornerCheck;");
                // The body of Weld_CornerCheck moves but does not weld.
                p.Edit(Path.Combine("RAPID", "T_ROB1", "ArcWeld.mod"), "ENDMODULE", "    PROC Weld_CornerCheck()\n        MoveJ pApproach, v1000, z50, tWeldGun;\n    ENDPROC\nENDMODULE");
                p.OpenPartView();
                Assert.Equal(new[] { "part1", "part2" }, p.TreeRows());
                p.TapTree("part1", "Weld_Corner");
                // Under part1 the seams Seam_A and Seam_B are listed, and under the Weld_Corner
                // routine its seam Corner; Weld_CornerCheck gets no row.
                Assert.Equal(new[] { "part1", "Seam_A", "Seam_B", "Weld_Corner", "Corner", "part2" }, p.TreeRows());
                p.Select("Seam_A");
                Assert.Equal(new[] { "pSeamA10 0.0", "pSeamA20 0.0", "pSeamA30 0.0" }, p.ChoiceRows());
                p.TuneAndApply("_tuneXPositive", 1);
                // One 1 mm X+ press moves pSeamA10 to x = 1 and pSeamA30 to x = 201.
                Assert.StartsWith("[[1,0,0]", Read("ArcWeld/pSeamA10"));
                Assert.StartsWith("[[201,0,0]", Read("ArcWeld/pSeamA30"));

                bool closed = false;
                p.HotEdit.Closed += (sender, e) => closed = true;
                p.Menu("Close");
                Answer("No");
                // Answering No to the close question leaves the view open and raises no Closed
                // event.
                Assert.False(closed);
                p.Menu("Close");
                Answer("Yes");
                Assert.True(closed);
            }
        }

        [Fact]
        public void A_restricted_user_gets_no_menus_until_the_view_level_shows_all_and_is_refused_there()
        {
            using (Pendant p = new Pendant())
            {
                // Removing both grant lines leaves the user with no RAPID modpos or edit grant.
                p.Edit("controller.xml", "<grant name=\"UAS_RAPID_MODPOS\"/>\n  <grant name=\"UAS_RAPID_EDIT\"/>", "");
                p.Edit("fpsettings.xml", "allmenus", "nomenus");
                p.Open();
                Assert.Contains("no grant", Answer("OK"));
                object bar = Get<object>(p.HotEdit, "_cmdBar");
                // Under the "nomenus" view level the three menu items exist but carry no text.
                Assert.Equal(new[] { "", "", "" }, MenuTexts(bar));

                p.Edit("fpsettings.xml", "nomenus", "allmenus");
                // The control sees a change of the view level while it is open, so the test polls
                // until the menus get their text.
                WaitFor(() => MenuTexts(bar)[0] == "File", "the File menu");
                Assert.Equal(new[] { "File", "Baseline", "Apply" }, MenuTexts(bar));
                p.Menu("File", "Open selection...");
                // With the menus visible, the action is still refused for lack of a grant, and
                // Apply stays disabled.
                Assert.Contains("no grant for this action", Answer("OK"));
                Assert.False(Find(bar, "Apply").Enabled);
            }
        }

        [Fact]
        public void A_program_change_clears_the_selection_from_the_UI_thread_and_from_another()
        {
            using (Pendant p = new Pendant().Open())
            {
                p.Select("MainModule", "TrackMove");
                p.HotEdit.ShowProgramChangeMessage();
                Assert.Contains("program has changed", Answer("OK"));
                // Acknowledging the program change message clears the choice list.
                Assert.Empty(p.ChoiceRows());

                p.Select("MainModule", "TrackMove");
                var other = new System.Threading.Thread(() => p.HotEdit.ShowProgramChangeMessage2());
                other.Start();
                // The thread is joined before the message is answered, so
                // ShowProgramChangeMessage2 must return without waiting for the dialog; the
                // message is then polled for and answered.
                other.Join();
                WaitFor(() => MessageBox() != null, "the program change message");
                Answer("OK");
                Assert.Empty(p.ChoiceRows());
            }
        }

        [Fact]
        public void Manual_full_speed_is_warned_at_start_and_apply_is_refused()
        {
            using (Pendant p = new Pendant())
            {
                p.Edit("controller.xml", "mode=\"Auto\"", "mode=\"ManualFullSpeed\"");
                p.Open();
                // Opening in manual full speed mode shows a warning first.
                Assert.Contains("manual full speed", Answer("OK"));
                p.Select("MainModule", "PickPlace", "pPick (tGripper, wTable)");
                Get<Button>(p.HotEdit, "_tuneWindowButton").PerformClick();
                Get<Button>(p.Tune, "_tuneXPositive").PerformClick();
                p.Menu("Apply");
                Assert.Contains("manual full speed", Answer("OK"));
                Assert.Null(MessageBox());
                // The refused apply leaves no further message and does not change pPick on the
                // controller.
                Assert.Equal(PickOriginal, Read("MainModule/pPick"));
                Assert.False(Find(Get<object>(p.HotEdit, "_cmdBar"), "Baseline").Enabled);
            }
        }

        [Fact]
        public void Mastership_is_requested_and_released_around_each_change()
        {
            using (Pendant p = new Pendant().Open())
            {
                var seen = new System.Collections.Generic.List<MastershipStatus>();
                p.Controller.MastershipChanged += (sender, e) => seen.Add(e.Status);
                p.Select("MainModule", "PickPlace", "pPick (tGripper, wTable)");
                p.TuneAndApply("_tuneXPositive", 1);
                // One apply requests mastership and releases it again, which gives the events
                // Master and then None.
                Assert.Equal(new[] { MastershipStatus.Master, MastershipStatus.None }, seen.ToArray());
                p.Menu("Baseline", "Restore selection to original");
                Answer("Yes");
                // Restoring the selection adds a second request and release, four events in all.
                Assert.Equal(4, seen.Count);
                Assert.Equal(MastershipStatus.None, p.HotEdit.LastMaster);
            }
        }

        [Fact]
        public void Production_monitoring_gets_a_seam_displacement_record_for_each_group_of_a_change()
        {
            using (Pendant p = new Pendant())
            {
                // Adding the PRMO option turns on production monitoring records.
                p.Edit("controller.xml", "<grant name", "<option name=\"PRMO\"/>\n  <grant name");
                p.OpenPartView();
                p.TapTree("part1");
                p.Select("Seam_A");
                p.TuneAndApply("_tuneXPositive", 3);
                string log = Path.Combine(p.Folder, "HOME", "seamdisp.log");
                // A missing or busy log counts as no records, because FileNotFoundException is an
                // IOException.
                Func<string[]> records = () => { try { return File.ReadAllLines(log); } catch (IOException) { return new string[0]; } };
                // Records are written after the apply returns, so the test waits for both records
                // and for PM_SeamDispChang being reset to FALSE.
                WaitFor(() => records().Length == 2 && Read("tAwSys_1/PM_SeamDispChang") == "FALSE", "two records taken");
                // Seam_A's change gives records for pSeamA10 and pSeamA30 only, carrying the 3 mm
                // X offset and the new x values 3 and 203.
                Assert.Equal(new[]
                {
                    "[\"pSeamA10\",\"part1\",\"Seam_A\",\"ArcWeld\",\"part1\",\"Offset\",3,3,0,0,180,0,180,3,0,0,0,0,0,\"UserID\",\"T_ROB1\"]",
                    "[\"pSeamA30\",\"part1\",\"Seam_A\",\"ArcWeld\",\"part1\",\"Offset\",3,203,0,0,180,0,180,3,0,0,0,0,0,\"UserID\",\"T_ROB1\"]"
                }, records());
            }
        }

        /// <summary>
        /// Returns the last visible AlphaPad in Application.OpenForms after pending messages are
        /// pumped, so it is the keyboard opened by the latest button press.
        /// </summary>
        private static DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad Keyboard()
        {
            Pump();
            return Application.OpenForms.OfType<DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad>().Last(f => f.Visible);
        }
    }
}
