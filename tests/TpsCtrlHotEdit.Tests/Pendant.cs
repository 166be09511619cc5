/*
 * Drives a HotEdit control against a private copy of the sample controller folder, the way a user
 * would. The constructor copies the folder and points HOTEDIT_CONTROLLER_DIR at the copy. Edit
 * calls made before Open or OpenPartView therefore change what the control loads. Both open
 * methods create the Controller and the control, show them in a window and pump messages.
 * Reflection helpers reach private fields and methods. Each user action pumps the message loop
 * afterwards so handlers have run before the test looks. Dispose disposes the open forms, clears
 * the variable and deletes the copy. Test parallelization is disabled because the variable and
 * Application.OpenForms are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;
using Controller = DRAVEVIO.Robotics.Controllers.Controller;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HotEdit.Tests
{
    /// <summary>
    /// A HotEdit on a temporary copy of the sample controller, placed in a window as the example does,
    /// and used the way a user does: tapping rows, pressing buttons and menu items, answering message boxes.
    /// </summary>
    internal sealed class Pendant : IDisposable
    {
        /// <summary>
        /// A fresh GUID in "N" form gives each Pendant its own folder, so one test's file edits
        /// never reach another test.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "hotedit_test_" + Guid.NewGuid().ToString("N"));
        public Controller Controller;
        public TpsCtrlHotEdit HotEdit;
        public Form Window;

        public Pendant()
        {
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller"), Folder);
            // The variable is set for the whole process, so two Pendants alive at once would both
            // see whichever folder was set last.
            Environment.SetEnvironmentVariable("HOTEDIT_CONTROLLER_DIR", Folder);
        }

        public string Task1
        {
            get { return Path.Combine(Folder, "RAPID", "T_ROB1"); }
        }

        /// <summary>Changes a file of the controller folder before HotEdit opens (or while it runs).</summary>
        public void Edit(string file, string find, string replace)
        {
            string path = Path.Combine(Folder, file);
            string text = File.ReadAllText(path);
            Assert.Contains(find, text);
            File.WriteAllText(path, text.Replace(find, replace));
        }

        public Pendant Open(Func<Controller, TpsCtrlHotEdit> create = null)
        {
            Controller = new Controller();
            // The create delegate lets a test pass other constructor arguments, such as a
            // selection file, while still getting the Controller made here.
            HotEdit = create == null ? new TpsCtrlHotEdit(Controller, "T_ROB1") : create(Controller);
            // The form's client area is sized to the control, so the control is shown whole
            // without docking.
            Window = new Form { ClientSize = HotEdit.Size };
            Window.Controls.Add(HotEdit);
            Window.Show();
            Pump();
            return this;
        }

        /// <summary>Opens the part view nested as in a pendant view: tab page, tab control, panel.</summary>
        public Pendant OpenPartView()
        {
            Controller = new Controller();
            HotEdit = new TpsCtrlHotEdit(Controller, "T_ROB1", true);
            var page = new TabPage("HotEdit");
            var tabs = new TabControl { Dock = DockStyle.Fill };
            var panel = new Panel { Dock = DockStyle.Fill };
            page.Controls.Add(HotEdit);
            tabs.TabPages.Add(page);
            panel.Controls.Add(tabs);
            // Here the size is fixed at 660 by 400, and the docked panel and tab control stretch
            // to fill it.
            Window = new Form { ClientSize = new System.Drawing.Size(660, 400) };
            Window.Controls.Add(panel);
            Window.Show();
            Pump();
            return this;
        }

        public void Dispose()
        {
            // ToList takes a snapshot first, because disposing a form removes it from
            // Application.OpenForms while the loop would still be walking it.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
            Environment.SetEnvironmentVariable("HOTEDIT_CONTROLLER_DIR", null);
            // An IOException from a file still in use is swallowed so cleanup never fails a test
            // that passed; the folder is then left in the temp path.
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }

        public static void Pump()
        {
            // Five DoEvents passes let messages posted by handlers in one pass run in a later
            // pass; work that needs longer must use WaitFor.
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
            }
        }

        /// <summary>Pumps the window's events until the condition holds, or fails after a few seconds.</summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Fails the test with the given description once 5000 ms have passed without the
                // condition holding.
                Assert.True(watch.ElapsedMilliseconds < 5000, "Timed out waiting for " + what);
                Application.DoEvents();
                // The 20 ms sleep keeps the loop from spinning at full speed between checks.
                Thread.Sleep(20);
            }
        }

        #region The parts of the control

        public static T Get<T>(object owner, string field)
        {
            // Walks up the base types because GetField with these flags does not return private
            // fields declared on a base class.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                {
                    return (T)info.GetValue(owner);
                }
            }
            // Reached only when no type in the chain declares the field.
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            try
            {
                // Picks the method by name and parameter count only; Single throws if no method or
                // several overloads have that count.
                return owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Single(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(owner, args);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the inner exception so the test sees the control's own exception rather
                // than the reflection wrapper.
                throw ex.InnerException;
            }
        }

        public ListView Tree
        {
            // The tree list is a private field of the private _selectCtrl, so it is reached in two
            // Get steps.
            get { return Get<ListView>(Get<object>(HotEdit, "_selectCtrl"), "_tpsTree"); }
        }

        public ListView Choice
        {
            get { return Get<ListView>(Get<object>(HotEdit, "_choiceCtrl"), "_targetList"); }
        }

        public object Tune
        {
            get { return Get<object>(HotEdit, "_tuneCtrl"); }
        }

        public static string[] Rows(ListView list)
        {
            // Row texts are trimmed so rows with padding or indentation match plain names in Tap.
            return list.Items.Cast<DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem>().Select(i => i.Text.Trim()).ToArray();
        }

        public string[] TreeRows()
        {
            return Rows(Tree);
        }

        /// <summary>Each row of the choice list as "target offset".</summary>
        public string[] ChoiceRows()
        {
            // Unlike Rows, the texts are not trimmed. Each row needs at least two subitems, or the
            // index throws.
            return Choice.Items.Cast<DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToArray();
        }

        #endregion

        #region What a user does

        /// <summary>Taps the row of a list: it is selected and activated.</summary>
        public static void Tap(ListView list, string row)
        {
            // Matches the trimmed text exactly; if two rows share a text, the first one is tapped.
            int index = Array.IndexOf(Rows(list), row);
            Assert.True(index >= 0, "No row '" + row + "' in " + string.Join(", ", Rows(list)));
            list.SelectedIndex = index;
            // Setting SelectedIndex only selects. The protected OnItemActivate is invoked too, so
            // the activation handlers run as they do on a tap.
            typeof(ListView).GetMethod("OnItemActivate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { EventArgs.Empty });
            Pump();
        }

        public void TapTree(params string[] rows)
        {
            foreach (string row in rows)
            {
                Tap(Tree, row);
            }
        }

        /// <summary>Presses a button that a list shows beside its selected row (select arrow, trash bin).</summary>
        public static void PressRowButton(ListView list)
        {
            // Refresh and a pump let the list finish painting for the new selection before the
            // button's state is checked.
            list.Refresh();
            Pump();
            var button = Get<System.Windows.Forms.Button>(list, "_selectButton");
            Assert.True(button.Visible && button.Enabled, "The row button is not shown");
            button.PerformClick();
            Pump();
        }

        /// <summary>Taps tree rows, then the select arrow beside the last one.</summary>
        public void Select(params string[] rows)
        {
            TapTree(rows);
            PressRowButton(Tree);
        }

        /// <summary>Chooses a command of the command bar, e.g. "Baseline", "Restore all to original".</summary>
        public void Menu(params string[] path)
        {
            MenuItem item = Find(Get<object>(HotEdit, "_cmdBar"), path);
            // A disabled item fails the test instead of being clicked to no effect.
            Assert.True(item.Enabled, "'" + string.Join(" > ", path) + "' is disabled");
            item.PerformClick();
            Pump();
        }

        public static MenuItem Find(object commandBar, params string[] path)
        {
            IEnumerable<MenuItem> items = ((DRAVEVIO.Robotics.Tps.Windows.Forms.CommandBar)commandBar).Menu.MenuItems.Cast<MenuItem>();
            MenuItem item = null;
            foreach (string text in path)
            {
                // Each path step searches only the submenu of the previous match, starting from
                // the top-level menu; an exact text match is needed.
                item = items.FirstOrDefault(i => i.Text == text);
                Assert.True(item != null, "No menu item '" + text + "'");
                items = item.MenuItems.Cast<MenuItem>();
            }
            return item;
        }

        public static string[] MenuTexts(object commandBar, params string[] path)
        {
            // An empty path returns the texts of the top-level menu.
            var items = path.Length == 0 ? ((DRAVEVIO.Robotics.Tps.Windows.Forms.CommandBar)commandBar).Menu.MenuItems : Find(commandBar, path).MenuItems;
            return items.Cast<MenuItem>().Select(i => i.Text).ToArray();
        }

        public static Form MessageBox()
        {
            Pump();
            // Takes the last visible form with that name, which is the most recently opened box;
            // null when none is open.
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Name == "GTPUMessageBox" && f.Visible);
        }

        /// <summary>Presses a button of the open message box and returns its text.</summary>
        public static string Answer(string button)
        {
            Form box = MessageBox();
            Assert.True(box != null, "No message box is open");
            // The label texts are read before the press, since the press may close or change the
            // box.
            string text = string.Join("\n", box.Controls.OfType<Label>().Select(l => l.Text));
            Press(box, button);
            return text;
        }

        public static void Press(Control window, string button)
        {
            // Controls.Find matches the control's Name, searching all children, not its caption;
            // First throws if no control has that name.
            Control found = window.Controls.Find(button, true).First();
            ((IButtonControl)found).PerformClick();
            Pump();
        }

        public static string Read(string target)
        {
            using (var browser = new RapidDataBrowser())
            {
                // The data path is the prefix plus "module/data", e.g. "MainModule/pPick".
                return browser.ReadCurrentValue("HOTEDIT_DEMO/RAPID/T_ROB1/" + target);
            }
        }

        /// <summary>Opens the tune window, presses a tune button a number of times and applies, answering the check.</summary>
        public void TuneAndApply(string button, int times)
        {
            // Tune is typed object, so Visible is read through reflection.
            if (!(bool)Tune.GetType().GetProperty("Visible").GetValue(Tune))
            {
                // The tune window is opened only when hidden. The buttons after it are fields of
                // the tune control, named like "_tuneXPositive".
                Get<System.Windows.Forms.Button>(HotEdit, "_tuneWindowButton").PerformClick();
            }
            for (int i = 0; i < times; i++)
            {
                Get<System.Windows.Forms.Button>(Tune, button).PerformClick();
            }
            // Apply asks for confirmation; answering "Yes" lets the offset run before the test
            // reads values back.
            Menu("Apply");
            Answer("Yes");
        }

        #endregion

        /// <summary>Writes a selection file of routine Weld_Part1 as HotEdit saves one.</summary>
        public static void WriteSelection(string file, string task, string description, params string[] targets)
        {
            // The XML is built by concatenation, with names inserted as given. Module ArcWeld and
            // routine Weld_Part1 are fixed, and each target becomes one Target element.
            File.WriteAllText(file, "<?xml version=\"1.0\"?>\n<!--HotEdit selection file.-->\n<!--Description:-->\n<!--" + description + "-->\n"
                + "<Task Name=\"" + task + "\">\n  <Module Name=\"ArcWeld\">\n    <Routine Name=\"Weld_Part1\">\n"
                + string.Concat(targets.Select(t => "      <Target Name=\"" + t + "\" />\n")) + "    </Routine>\n  </Module>\n</Task>\n");
        }

        private static void Copy(string from, string to)
        {
            // Recurses into each subfolder. File.Copy does not overwrite, which is fine because
            // the destination folder is new.
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }
    }
}
