// Stand-in for the teach-pendant framework (DRAVEVIO.Robotics.Tps.Windows.Forms), written from
// the callers in src/: the pendant's message box, which is not modal.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    public class MessageBoxEventArgs : EventArgs
    {
        private readonly DialogResult _dialogResult;

        public MessageBoxEventArgs(DialogResult dialogResult)
        {
            _dialogResult = dialogResult;
        }

        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }
    }

    /// <summary>
    /// Shows a message in a small window and returns at once. When one of its buttons is pressed
    /// the window closes and the callback (if any) gets the answer; closing the window otherwise
    /// counts as pressing its last button.
    /// </summary>
    public static class GTPUMessageBox
    {
        private const string WindowName = "GTPUMessageBox";

        public static void Show(Control owner, MessageBoxEventHandler callback, string text, string caption,
            MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            MessageBoxWindow window = new MessageBoxWindow(callback, text, caption, icon, buttons);
            Form ownerForm = owner != null && !owner.IsDisposed ? owner.FindForm() : null;
            if (ownerForm != null && ownerForm.Visible)
            {
                window.Owner = ownerForm;
                window.StartPosition = FormStartPosition.Manual;
                window.Location = new Point(
                    ownerForm.Left + (ownerForm.Width - window.Width) / 2,
                    ownerForm.Top + (ownerForm.Height - window.Height) / 2);
            }
            else
            {
                window.StartPosition = FormStartPosition.CenterScreen;
            }
            window.Show();
        }

        private sealed class MessageBoxWindow : Form
        {
            private const int Spacing = 12;
            private const int TextWidth = 380;
            private const int ButtonWidth = 90;
            private const int ButtonHeight = 32;

            private readonly MessageBoxEventHandler _callback;
            private DialogResult _result;

            public MessageBoxWindow(MessageBoxEventHandler callback, string text, string caption,
                MessageBoxIcon icon, MessageBoxButtons buttons)
            {
                _callback = callback;
                Name = WindowName;
                Text = caption ?? string.Empty;
                Font = TpsFont.Font10;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MinimizeBox = false;
                MaximizeBox = false;
                ShowInTaskbar = false;
                TopMost = true;

                int textLeft = Spacing;
                Icon systemIcon = GetSystemIcon(icon);
                if (systemIcon != null)
                {
                    PictureBox picture = new PictureBox();
                    picture.Image = systemIcon.ToBitmap();
                    picture.SizeMode = PictureBoxSizeMode.CenterImage;
                    picture.Bounds = new Rectangle(Spacing, Spacing, 32, 32);
                    Controls.Add(picture);
                    textLeft = Spacing + 32 + Spacing;
                }

                Label label = new Label();
                label.Text = text ?? string.Empty;
                label.UseMnemonic = false;
                Size textSize = TextRenderer.MeasureText(label.Text, Font, new Size(TextWidth, 0), TextFormatFlags.WordBreak);
                label.Bounds = new Rectangle(textLeft, Spacing, TextWidth, Math.Max(32, textSize.Height + 8));
                Controls.Add(label);

                DialogResult[] results = GetResults(buttons);
                _result = results[results.Length - 1];
                int clientWidth = textLeft + TextWidth + Spacing;
                int top = label.Bottom + Spacing;
                int x = clientWidth - Spacing - results.Length * (ButtonWidth + 6) + 6;
                foreach (DialogResult result in results)
                {
                    System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                    button.Text = result.ToString();
                    button.Name = result.ToString();
                    button.Tag = result;
                    button.Bounds = new Rectangle(x, top, ButtonWidth, ButtonHeight);
                    button.Click += new EventHandler(Button_Click);
                    Controls.Add(button);
                    x += ButtonWidth + 6;
                }
                ClientSize = new Size(clientWidth, top + ButtonHeight + Spacing);
            }

            protected override void OnFormClosed(FormClosedEventArgs e)
            {
                base.OnFormClosed(e);
                if (_callback != null)
                {
                    _callback(this, new MessageBoxEventArgs(_result));
                }
            }

            private void Button_Click(object sender, EventArgs e)
            {
                _result = (DialogResult)((Control)sender).Tag;
                Close();
            }

            private static DialogResult[] GetResults(MessageBoxButtons buttons)
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OKCancel:
                        return new DialogResult[] { DialogResult.OK, DialogResult.Cancel };
                    case MessageBoxButtons.AbortRetryIgnore:
                        return new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                    case MessageBoxButtons.YesNoCancel:
                        return new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                    case MessageBoxButtons.YesNo:
                        return new DialogResult[] { DialogResult.Yes, DialogResult.No };
                    case MessageBoxButtons.RetryCancel:
                        return new DialogResult[] { DialogResult.Retry, DialogResult.Cancel };
                    default:
                        return new DialogResult[] { DialogResult.OK };
                }
            }

            private static Icon GetSystemIcon(MessageBoxIcon icon)
            {
                switch (icon)
                {
                    case MessageBoxIcon.Hand:
                        return SystemIcons.Error;
                    case MessageBoxIcon.Question:
                        return SystemIcons.Question;
                    case MessageBoxIcon.Exclamation:
                        return SystemIcons.Warning;
                    case MessageBoxIcon.Asterisk:
                        return SystemIcons.Information;
                    default:
                        return null;
                }
            }
        }
    }
}
