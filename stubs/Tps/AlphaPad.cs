// Stand-in for the teach-pendant framework (DRAVEVIO.Robotics.Tps.Windows.Forms), written from
// the callers in src/: the on-screen keyboard, here a small window with a text box.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// The on-screen keyboard: a small window with a text box and OK/Cancel. <c>ShowMe</c> shows it
    /// without blocking; OK, Cancel or the window's close box hide it, set <c>DialogResult</c>
    /// and raise <c>Closed</c>. It can be shown again until it is disposed.
    /// </summary>
    public class AlphaPad : Form
    {
        private const int Spacing = 12;
        private const int ButtonWidth = 90;
        private const int ButtonHeight = 32;

        private readonly TextBox _textBox;
        private DialogResult _result = DialogResult.None;

        public AlphaPad()
        {
            Font = TpsFont.Font10;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(420, 100);

            _textBox = new TextBox();
            _textBox.Bounds = new Rectangle(Spacing, Spacing, ClientSize.Width - 2 * Spacing, 24);
            Controls.Add(_textBox);

            System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
            okButton.Text = "OK";
            okButton.Name = "OK";
            okButton.Bounds = new Rectangle(ClientSize.Width - 2 * (ButtonWidth + Spacing),
                ClientSize.Height - ButtonHeight - Spacing, ButtonWidth, ButtonHeight);
            okButton.Click += new EventHandler(OkButton_Click);
            Controls.Add(okButton);

            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            cancelButton.Text = "Cancel";
            cancelButton.Name = "Cancel";
            cancelButton.Bounds = new Rectangle(ClientSize.Width - (ButtonWidth + Spacing),
                ClientSize.Height - ButtonHeight - Spacing, ButtonWidth, ButtonHeight);
            cancelButton.Click += new EventHandler(CancelButton_Click);
            Controls.Add(cancelButton);
        }

        /// <summary>
        /// Raised after OK, Cancel or the close box, with <c>DialogResult</c> and <c>SelectedText</c> set.
        /// </summary>
        public new event EventHandler Closed;

        /// <summary>
        /// OK or Cancel after the pad closed; None before.
        /// </summary>
        public new DialogResult DialogResult
        {
            get { return _result; }
        }

        /// <summary>
        /// The text in the pad.
        /// </summary>
        public string SelectedText
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// Shows the pad without blocking, over the form of <paramref name="owner"/> when it is visible.
        /// </summary>
        public void ShowMe(Control owner)
        {
            _result = DialogResult.None;
            Form ownerForm = owner != null && !owner.IsDisposed ? owner.FindForm() : null;
            Rectangle area;
            if (ownerForm != null && ownerForm != this && ownerForm.Visible)
            {
                Owner = ownerForm;
                area = ownerForm.Bounds;
            }
            else
            {
                area = Screen.PrimaryScreen.WorkingArea;
            }
            Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);

            Show();
            Activate();
            _textBox.Focus();
            _textBox.SelectAll();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && e.CloseReason == CloseReason.UserClosing && !IsDisposed && !Disposing)
            {
                e.Cancel = true;
                Finish(DialogResult.Cancel);
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            Finish(DialogResult.OK);
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Finish(DialogResult.Cancel);
        }

        private void Finish(DialogResult result)
        {
            _result = result;
            Hide();
            EventHandler handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
