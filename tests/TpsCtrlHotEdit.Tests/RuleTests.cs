/*
 * Checks the rules and error paths of HotEdit one case at a time. Each test builds its own Pendant
 * and changes the controller copy where the case needs it. It then drives the control as a user
 * would, or calls private methods through Call and Get. It asserts on list rows, menu texts,
 * message-box text, or RAPID values read back from the copy.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;
using static HotEdit.Tests.Pendant;

namespace HotEdit.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void LoadOffsetExecuter_merges_targets_that_follow_each_other_into_one_range()
        {
            using (Pendant p = new Pendant().Open())
            {
                p.Select("MainModule", "PickPlace");
                // Called directly after selecting the routine so the executer's TargetInfoList can
                // be inspected without tuning.
                Call(p.HotEdit, "LoadOffsetExecuter");
                TargetInfo[] ranges = Get<TpsCtrlHotEditOffsetExecute>(p.HotEdit, "_offsetExecuter").TargetInfoList.Cast<TargetInfo>().ToArray();
                TargetInfo pick = ((TargetInfo)p.Choice.Items[1].Tag);
                // Only two ranges remain. The first, named pHome, ends where the second choice row
                // ends, so the targets that follow each other were merged into it.
                Assert.Equal(new[] { "pHome", "pPlace" }, ranges.Select(r => r.Name));
                Assert.Equal(pick.TextRange.EndRow, ranges[0].TextRange.EndRow);
                Assert.Equal(pick.TextRange.EndColumn, ranges[0].TextRange.EndColumn);
            }
        }

        [Fact]
        public void A_failing_target_rolls_back_the_targets_already_offset_in_the_session()
        {
            using (Pendant p = new Pendant())
            {
                // Adds a module whose routine moves to pPick and then pBroken. pBroken is declared
                // with only a position part.
                File.AppendAllText(Path.Combine(p.Task1, "Broken.mod"), "MODULE Broken\n    PERS robtarget pBroken := [[1,2,3]];\n    PROC Broken()\n"
                    + "        MoveL pPick, v200, fine, tool0;\n        MoveL *, v200, fine, tool0;\n        MoveL pBroken, v200, fine, tool0;\n    ENDPROC\nENDMODULE\n");
                string file = Path.Combine(p.Folder, "broken.sel");
                // pPick is listed before pBroken, so pPick is offset before the failure occurs.
                TpsCtrlHotEdit.CreateSelectionFile(file, "T_ROB1", "Broken", "Broken", new[] { "pPick", "pBroken" });
                p.Open(c => new TpsCtrlHotEdit(c, "T_ROB1", true, string.Empty, file));
                p.TuneAndApply("_tuneXPositive", 1);
                Assert.Contains("data type mismatch", Answer("OK"));
                // pPick still holds its original position after the failure, so its offset was
                // undone.
                Assert.StartsWith("[[100,50,20]", Read("MainModule/pPick"));
            }
        }

        [Fact]
        public void A_part_that_is_executing_is_not_offset_and_its_session_stays_pending()
        {
            using (Pendant p = new Pendant())
            {
                // Setting GapCurrPartProc to "ArcWeld:Weld_Part1" marks that routine as the part
                // being executed.
                p.Edit("RAPID/T_ROB1/tAwSys_1.sys", "GapCurrPartProc := \"\"", "GapCurrPartProc := \"ArcWeld:Weld_Part1\"");
                p.OpenPartView();
                p.Select("part1", "Seam_A");
                p.TuneAndApply("_tuneXPositive", 1);
                // pSeamA10 stays unchanged while OffsetExecuteInstance is still set, so the
                // session was kept rather than closed.
                Assert.StartsWith("[[0,0,0]", Read("ArcWeld/pSeamA10"));
                Assert.NotNull(p.HotEdit.OffsetExecuteInstance);
            }
        }

        [Fact]
        public void Seams_are_parsed_from_ArcLStart_to_ArcLEnd_with_literal_variable_or_missing_seam_names()
        {
            using (Pendant p = new Pendant())
            using (var select = new TpsCtrlHotEditSelect("HOTEDIT_DEMO", "T_ROB1"))
            {
                var module = new Module(new ModuleInfo("ArcWeld", new TaskInfo("T_ROB1")));
                var routine = new Routine(new RoutineInfo("Weld_Part1", module.Info), module);
                ArrayList seams = (ArrayList)Call(select, "GetProcessesInRtn", module, routine);
                // The third entry, "PROC:Weld_Corner", has a different form from the two seam
                // names before it.
                Assert.Equal(new[] { "Seam_A", "Seam_B", "PROC:Weld_Corner" }, seams.Cast<object>().Select(s => (string)s.GetType().GetProperty("Name").GetValue(s)));
                var seamA = (TextPos)seams[0];
                Assert.Equal(new[] { "pSeamA10", "pSeamA20", "pSeamA30" }, module.ModPossible(seamA).Select(t => t.Name));
                // Seam_A spans from two rows to four rows below the routine's start row.
                Assert.Equal(routine.TextPos.StartRow + 2, seamA.StartRow);
                Assert.Equal(routine.TextPos.StartRow + 4, seamA.EndRow);

                // A line without \SeamName gets "<no seam name>", while a name that matches
                // nothing is returned as written.
                Assert.Equal("<no seam name>", Call(select, "GetProcessName", "ArcLStart p1, v100, sm1, wd1, fine, tool0;", "ArcWeld"));
                Assert.Equal("noSuchSeam", Call(select, "GetProcessName", "ArcLStart p1, v100, sm1, wd1, fine, tool0\\SeamName:=noSuchSeam;", "ArcWeld"));
            }
        }

        [Fact]
        public void A_selection_name_starts_with_a_letter_or_underscore_and_holds_only_word_characters()
        {
            using (var fileManager = new TpsCtrlHotEditFileManager())
            {
                // An underscore start with word characters passes; empty text, a leading digit and
                // a space are refused.
                Assert.True((bool)Call(fileManager, "CheckName", "_Pick_2"));
                Assert.False((bool)Call(fileManager, "CheckName", ""));
                Assert.False((bool)Call(fileManager, "CheckName", "2nd"));
                Assert.False((bool)Call(fileManager, "CheckName", "pick place"));
            }
        }

        [Fact]
        public void The_offset_is_computed_from_the_position_part_of_a_robtarget()
        {
            using (Pendant p = new Pendant().Open())
            {
                // Only the first bracket is used: "3E+2" parses to 300 and "-2" to -2.
                var pos = (Pos)Call(p.HotEdit, "GetPosFromRobTargetString", "[[1.5,-2,3E+2],[1,0,0,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]]");
                Assert.Equal(new[] { 1.5f, -2f, 300f }, new[] { pos.X, pos.Y, pos.Z });
            }
        }

        [Fact]
        public void A_selection_file_with_a_target_that_is_gone_is_refused_with_its_name()
        {
            using (Pendant p = new Pendant())
            {
                // The file is written into HOME before Open and names pGone, which the routine
                // does not contain.
                WriteSelection(Path.Combine(p.Folder, "HOME", "Old.sel"), "T_ROB1", "old", "pSeamA10", "pGone");
                p.Open();
                p.Menu("File", "Open selection...");
                object fileManager = Get<object>(p.HotEdit, "_fileManager");
                Tap(Get<DRAVEVIO.Robotics.Tps.Windows.Forms.ListView>(fileManager, "_nameList"), "Old");
                // OK is found on the file manager's own command bar, not on the control's bar.
                Find(Get<object>(fileManager, "_cmdBar"), "OK").PerformClick();
                Assert.Equal("The target 'pGone' of the selection file was not found.", Answer("OK"));
                // After the refusal the choice list is still empty, so no target from the file was
                // loaded.
                Assert.Empty(p.ChoiceRows());
            }
        }

        [Fact]
        public void Users_with_one_grant_get_the_menus_of_that_grant_and_are_refused_the_others()
        {
            using (Pendant p = new Pendant())
            {
                // Without UAS_RAPID_EDIT and with "nomenus", Baseline offers only the two restore
                // commands.
                p.Edit("controller.xml", "<grant name=\"UAS_RAPID_EDIT\"/>", "");
                p.Edit("fpsettings.xml", "allmenus", "nomenus");
                p.Open();
                object bar = Get<object>(p.HotEdit, "_cmdBar");
                Assert.Equal(new[] { "Restore selection to original", "Restore all to original" }, MenuTexts(bar, "Baseline"));
            }
            using (Pendant p = new Pendant())
            {
                // Without UAS_RAPID_MODPOS, "Restore all to original" is refused with a message.
                // "Commit selection to current" still asks to continue, and is answered No.
                p.Edit("controller.xml", "<grant name=\"UAS_RAPID_MODPOS\"/>", "");
                p.Open();
                p.Select("MainModule", "PickPlace", "pPick (tGripper, wTable)");
                p.Menu("Baseline", "Restore all to original");
                Assert.Contains("no grant for this action", Answer("OK"));
                p.Menu("Baseline", "Commit selection to current");
                Assert.Contains("Continue?", Answer("No"));
            }
        }
    }
}
