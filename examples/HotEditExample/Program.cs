// HotEditExample: the host's part, as a pendant program does it. Creates the controller object,
// places TpsCtrlHotEdit in a window and runs it.
// Usage: HotEditExample.exe [task] [--part] [--filter REGEX] [--file SELECTIONFILE]
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;

namespace HotEditExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string task = "T_ROB1";
            string filter = null;
            string file = null;
            bool partView = false;
            // Each argument is handled in turn: "--part" sets a flag, "--filter" and "--file" take
            // the next argument as their value, and anything else becomes the task name, so a
            // later bare word replaces an earlier one; for example "T_ROB2 --filter ^p" gives task
            // T_ROB2 and filter "^p".
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--part":
                        partView = true;
                        break;
                    case "--filter":
                        filter = args[++i];
                        break;
                    case "--file":
                        file = args[++i];
                        break;
                    default:
                        task = args[i];
                        break;
                }
            }

            var controller = new DRAVEVIO.Robotics.Controllers.Controller();
            TpsCtrlHotEdit hotEdit;
            // Only one constructor is chosen, in this order: "--part" wins and ignores any filter
            // or file, then a selection file, then a filter alone, and otherwise just the task.
            if (partView)
            {
                hotEdit = new TpsCtrlHotEdit(controller, task, true);
            }
            else if (file != null)
            {
                // A selection file given without "--filter" still needs a filter argument, so an
                // empty string is passed in its place.
                hotEdit = new TpsCtrlHotEdit(controller, task, true, filter ?? string.Empty, file);
            }
            else if (filter != null)
            {
                hotEdit = new TpsCtrlHotEdit(controller, task, true, filter);
            }
            else
            {
                hotEdit = new TpsCtrlHotEdit(controller, task);
            }

            // A fixed border and no maximize box keep the window at the client size set below,
            // which follows the control's own size.
            var form = new Form { Text = "HotEdit - " + task, FormBorderStyle = FormBorderStyle.FixedSingle, MaximizeBox = false };
            if (partView)
            {
                // A pendant view nests the control: a tab page inside a tab control inside a panel
                var tabs = new TabControl { Dock = DockStyle.Fill };
                var page = new TabPage("HotEdit");
                var panel = new Panel { Dock = DockStyle.Fill };
                page.Controls.Add(hotEdit);
                tabs.TabPages.Add(page);
                panel.Controls.Add(tabs);
                form.Controls.Add(panel);
                // The size is set at Load, once the tab control has laid out its headers, and adds
                // the tab control's chrome (its size minus its display rectangle) to the control's
                // size; for example, a 640x480 control in a 200x100 tab control with a 196x76
                // display area gives a 644x504 client area.
                form.Load += (sender, e) => form.ClientSize = new Size(hotEdit.Width + tabs.Width - tabs.DisplayRectangle.Width, hotEdit.Height + tabs.Height - tabs.DisplayRectangle.Height);
            }
            else
            {
                form.Controls.Add(hotEdit);
                // Without the nesting, the control fills the client area exactly.
                form.ClientSize = hotEdit.Size;
            }
            // When the control raises Closed, the form closes, which ends Application.Run and so
            // the program.
            hotEdit.Closed += (sender, e) => form.Close();
            Application.Run(form);
        }
    }
}
