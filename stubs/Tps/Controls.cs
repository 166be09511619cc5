// Stand-in for the teach-pendant framework (DRAVEVIO.Robotics.Tps.Windows.Forms), written from
// the callers in src/: the base control, the button, the combo box and the fonts.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Base class of the pendant's controls.
    /// </summary>
    public class TpsControl : UserControl
    {
    }

    /// <summary>
    /// The pendant's button.
    /// </summary>
    public class Button : System.Windows.Forms.Button
    {
    }

    /// <summary>
    /// The pendant's combo box: a drop-down list. Setting <c>SelectedIndex</c> on an empty list
    /// is ignored, and <c>SelectedIndexChanged</c> is raised only when an item is selected.
    /// </summary>
    public class ComboBox : System.Windows.Forms.ComboBox
    {
        public ComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public override int SelectedIndex
        {
            get
            {
                return base.SelectedIndex;
            }
            set
            {
                if (Items.Count == 0)
                {
                    return;
                }
                base.SelectedIndex = value;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndex < 0)
            {
                return;
            }
            base.OnSelectedIndexChanged(e);
        }
    }

    /// <summary>
    /// The pendant's fonts.
    /// </summary>
    public static class TpsFont
    {
        private const string FamilyName = "Tahoma";

        private static readonly Font _font9b = new Font(FamilyName, 9f, FontStyle.Bold);
        private static readonly Font _font10 = new Font(FamilyName, 10f, FontStyle.Regular);
        private static readonly Font _font10b = new Font(FamilyName, 10f, FontStyle.Bold);
        private static readonly Font _font12b = new Font(FamilyName, 12f, FontStyle.Bold);
        private static readonly Font _font14b = new Font(FamilyName, 14f, FontStyle.Bold);

        public static Font Font9b
        {
            get { return _font9b; }
        }

        public static Font Font10
        {
            get { return _font10; }
        }

        public static Font Font10b
        {
            get { return _font10b; }
        }

        public static Font Font12b
        {
            get { return _font12b; }
        }

        public static Font Font14b
        {
            get { return _font14b; }
        }
    }
}
