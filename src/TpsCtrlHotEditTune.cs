using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using Task = DRAVEVIO.Robotics.Dcl.Rapid.Task;
using RapidData = DRAVEVIO.Robotics.Dcl.Rapid.RapidData;
using RobTarget = DRAVEVIO.Robotics.Controllers.RapidDomain.RobTarget;
using ExtJoint = DRAVEVIO.Robotics.Controllers.RapidDomain.ExtJoint;
using Pos = DRAVEVIO.Robotics.Controllers.RapidDomain.Pos;
using System.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// TpsCtrlHotEditTune is the "Tune" tab on the HotEdit user control.
    /// <p>This user control shows the graphical and data information for the "Tune" 
    /// of positions vie the use of the HotEdit application.
    /// </summary>
    /// <seealso cref="TpsCtrlHotEdit"/>
    internal class TpsCtrlHotEditTune :TpsControl
    {

        /// <summary>
        /// Container for every tuning control; it is the only child added to this control, and both
        /// have the same 359 x 287 size.
        /// </summary>
        private TpsCtrlHotEditGroupBox _tuneGroupBox;
        private Label _tuneCoordSysHeading;
        private Label _tuneModeHeading;
        private Label _tuneExtHeading;
        private Label _tuneIncrHeading;
        /// <summary>
        /// Coordinate-system choice: index 0 maps to WorkObject and index 1 to Tool in
        /// _tuneCoordSys_SelectedIndexChanged.
        /// </summary>
        private ComboBox _tuneCoordSysCB;
        /// <summary>
        /// Mode choice with three entries: Cartesian (0), orientation (1) and external axes (2);
        /// the first two indexes equal the TuneMode values.
        /// </summary>
        private ComboBox _tuneModeCB;
        /// <summary>
        /// Holds external-axis numbers 1 to 6 as boxed ints, or one status string when no axis is
        /// activated; it replaces _tuneCoordSysCB at the same location while external-axis mode is
        /// shown.
        /// </summary>
        private ComboBox _tuneExtCB;
        /// <summary>
        /// Increment choice whose four entries always carry 0.1, 0.5, 1 and 5 in that order; only
        /// the unit text changes between modes.
        /// </summary>
        private ComboBox _tuneIncrCB;
        private Button _tuneXPositive;
        private Button _tuneYPositive;
        private Button _tuneZPositive;
        /// <summary>
        /// The axis plus and minus buttons share the X row's positions, so _showDeltaXYZ must keep
        /// only one of the two sets visible.
        /// </summary>
        private Button _tuneAxisPositive;
        private Button _tuneXNegative;
        private Button _tuneYNegative;
        private Button _tuneZNegative;
        private Button _tuneAxisNegative;
        private Label _tuneXLabel;
        private Label _tuneYLabel;
        private Label _tuneZLabel;
        private Label _tuneAxisLabel;
        /// <summary>
        /// Value labels show the accumulated delta for their row, with "mm" or the localized degree
        /// text as unit.
        /// </summary>
        private Label _tuneXVal;
        private Label _tuneYVal;
        private Label _tuneZVal;
        private Label _tuneAxisVal;

        /// <summary>
        /// Accumulated X/Y/Z translation offset in mm, changed only by the X/Y/Z buttons in
        /// Cartesian mode and cleared by Reset.
        /// </summary>
        private Pos _deltaTrans;
        /// <summary>
        /// Accumulated rotation offset about X/Y/Z in degrees, changed only by the X/Y/Z buttons in
        /// orientation mode.
        /// </summary>
        private Pos _deltaRot;
        /// <summary>
        /// Accumulated offsets for external axes a to f; field a belongs to combo item 1, b to item
        /// 2, and so on up to f and item 6.
        /// </summary>
        private ExtJoint _deltaAxis;
        /// <summary>
        /// Created lazily by _addExternalAxes from the task of the first target read, reused on
        /// later calls, and released in Dispose.
        /// </summary>
        private Task _currentTask = null;
        /// <summary>
        /// Coordinate system reported through CoordSys; it starts as WorkObject to match the
        /// coordinate combo's initial index 0.
        /// </summary>
        private Controllers.RapidDomain.CoordinateSystemType _tuneCoordSys;
        private TpsResourceManager _tpsRM;
        /// <summary>
        /// Chooses which delta and increment a button click uses; in external-axis mode it holds
        /// the selected axis's type (Cartesian for linear, Orient for rotating), not a third value.
        /// </summary>
        private TuneMode _tuneMode;
        /// <summary>
        /// Step in mm for Cartesian clicks; it only takes the values parsed from the increment
        /// combo's texts (0.1, 0.5, 1, 5), starting at 1.
        /// </summary>
        private float _cartesianIncr;
        /// <summary>
        /// Step in degrees for orientation clicks, held apart from _cartesianIncr so each mode
        /// keeps its own choice when the mode changes.
        /// </summary>
        private float _orientIncr;
        /// <summary>
        /// Records whether the last reported state was all-zero, so BroadcastEvents raises an event
        /// only on a change and not on every click.
        /// </summary>
        private bool _tuneValZero;
        /// <summary>
        /// Created in the constructor and released in Dispose.
        /// </summary>
        private Motion _motion = null;
        /// <summary>
        /// Caller's collection of target list items; _addExternalAxes reads it each time the axis
        /// list is rebuilt, so it sees whatever items it holds at that moment.
        /// </summary>
        private ListView.ListViewItemCollection _targetList;
        /// <summary>
        /// Number of external-axis slots; it sizes _extJointState and is the count passed to
        /// GetExternalAxisJointState.
        /// </summary>
        private const int maxNumberOfExternalAxis = 6;
        /// <summary>
        /// An external-axis value equal to this constant is treated as not activated, and its axis
        /// number is not offered in _tuneExtCB.
        /// </summary>
        private const float EaxNotActivated = 9E+09f;
        /// <summary>
        /// Joint state per external axis, indexed by axis number minus 1 and filled by
        /// _addExternalAxes.
        /// </summary>
        private RobJointState[] _extJointState;

        /// <summary>
        /// Gets the change (delta) of robot tool position
        /// </summary>
        public DRAVEVIO.Robotics.Controllers.RapidDomain.Pos deltaTrans
        {
            // Returns a new Pos carrying the current values, so changes the caller makes to the
            // result do not reach _deltaTrans.
            get
            {
                // Copies X, Y and Z one by one into a fresh instance.
                return new DRAVEVIO.Robotics.Controllers.RapidDomain.Pos { X = _deltaTrans.X, Y = _deltaTrans.Y, Z = _deltaTrans.Z };
            }
        }

        /// <summary>
        /// Gets the change (delta) of robot tool orientation.
        /// </summary>
        public DRAVEVIO.Robotics.Controllers.RapidDomain.Pos  deltaRot
        {
            // Same copy pattern as deltaTrans, for the rotation offsets.
            get
            {
                // A fresh Pos whose X/Y/Z are the rotation deltas in degrees.
                return new DRAVEVIO.Robotics.Controllers.RapidDomain.Pos { X = _deltaRot.X, Y = _deltaRot.Y, Z = _deltaRot.Z };
            }
        }

        /// <summary>
        /// Gets the change (delta) of external axes position
        /// </summary>
        public DRAVEVIO.Robotics.Controllers.RapidDomain.ExtJoint deltaExtAxis
        {
            // Returns a fresh ExtJoint copy of all six axis deltas; each value is in mm or degrees
            // according to how that axis was tuned.
            get
            {
                // All six fields are copied, including axes that were never offered for tuning,
                // which stay 0 unless changed.
                return new DRAVEVIO.Robotics.Controllers.RapidDomain.ExtJoint
                   {
                       Eax_a = _deltaAxis.Eax_a,
                       Eax_b = _deltaAxis.Eax_b,
                       Eax_c = _deltaAxis.Eax_c,
                       Eax_d = _deltaAxis.Eax_d,
                       Eax_e = _deltaAxis.Eax_e,
                       Eax_f = _deltaAxis.Eax_f
                   };
            }
        }

        /// <summary>
        /// Gets the coordinate system setting for tune
        /// </summary>
        public Controllers.RapidDomain.CoordinateSystemType CoordSys
        {
            // Gives the system chosen in the coordinate combo; clicks do not use it, it is only
            // reported to callers.
            get
            {
                // WorkObject or Tool, set by _tuneCoordSys_SelectedIndexChanged.
                return _tuneCoordSys;
            }
        }

        /// <summary>
        /// Occurs when a delta value changes from zero to non-zero.
        /// </summary>
        public event EventHandler TuneValNotZero;

        /// <summary>
        /// Occurs when all delta values have returned to zero.
        /// </summary>
        public event EventHandler TuneValZero;

        /// <summary>
        /// Initializes a new instance of the TpsCtrlHotEditTune class
        /// </summary>
        /// <param name="TargetList">TargetList</param>
        public TpsCtrlHotEditTune(ListView.ListViewItemCollection TargetList)
        {
            // The fields are prepared first and InitializeComponent runs last, because building
            // the value labels reads _deltaTrans.
            try
            {
                // Must exist before InitializeComponent, which formats _deltaTrans.X, Y and Z into
                // the initial label texts.
                this._deltaTrans = new Pos();
                // Created here too, because the orientation handlers and BroadcastEvents read
                // _deltaRot before any rotation click.
                this._deltaRot = new Pos();
                // A value of 1 matches the increment combo's initial index 2, the "1 mm" entry, so
                // the shown increment and the step agree before the user picks one.
                _cartesianIncr = 1;
                // Same default of 1 degree for orientation, matching index 2 when orientation mode
                // refills the combo.
                _orientIncr = 1;
                // Matches the coordinate combo's initial index 0.
                _tuneCoordSys = Controllers.RapidDomain.CoordinateSystemType.WorkObject;
                // Matches the mode combo's initial index 0.
                _tuneMode = TuneMode.Cartesian;
                // One slot per possible external axis; entries stay default until _addExternalAxes
                // reads the controller's joint states.
                _extJointState = new DRAVEVIO.Robotics.Dcl.Rapid.RobJointState[maxNumberOfExternalAxis];
                // Held until Dispose releases it.
                this._motion = new Motion();
                // Only a reference is kept; the list is scanned later, when external-axis mode is
                // chosen or UpdateTunableExtAxis runs.
                _targetList = TargetList;
                // Creates and positions all child controls and hooks their event handlers.
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // Any failure while building is passed to ExceptionHelp.GenerateException together
                // with the method name.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsCtrlHotEditTune", ex);
            }
        }

        /// <summary>
        /// Resets all delta values to 0.0 and invalidates the control
        /// </summary>
        public void Reset()
        {
            // Zero text for orientation mode, for example "0 " followed by the localized degree
            // unit.
            String orientZero = "0 " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
            // Puts the mode combo back on the Cartesian entry before the deltas are cleared.
            this._tuneModeCB.SelectedIndex = (int)TuneMode.Cartesian;
            // Every translation, rotation and external-axis delta is cleared, not only those of
            // the current mode.
            this._deltaTrans.X = 0;
            this._deltaTrans.Y = 0;
            this._deltaTrans.Z = 0;
            this._deltaRot.X = 0;
            this._deltaRot.Y = 0;
            this._deltaRot.Z = 0;
            this._deltaAxis.Eax_a = 0;
            this._deltaAxis.Eax_b = 0;
            this._deltaAxis.Eax_c = 0;
            this._deltaAxis.Eax_d = 0;
            this._deltaAxis.Eax_e = 0;
            this._deltaAxis.Eax_f = 0;

            // Picks the unit for the zero texts from _tuneMode; the axis value label also gets a
            // zero text, so a later external-axis view starts from 0.
            if (this._tuneMode == TuneMode.Cartesian)
            {
                _tuneXVal.Text = "0 mm";
                _tuneYVal.Text = "0 mm";
                _tuneZVal.Text = "0 mm";
                _tuneAxisVal.Text = "0 mm";
            }
            else if (this._tuneMode == TuneMode.Orient)
            {
                _tuneXVal.Text = orientZero;
                _tuneYVal.Text = orientZero;
                _tuneZVal.Text = orientZero;
                _tuneAxisVal.Text = orientZero;
            }
            // Requests a repaint so the cleared labels show at once.
            Invalidate();
            // If the deltas were non-zero before, this raises TuneValZero once; if they were
            // already zero, no event is raised.
            BroadcastEvents();
        }

        /// <summary>
        /// Adds external axes from the active targets to the
        /// combo box (_tuneExtCB) to allow the external axes
        /// to be tuned.
        /// </summary>
        public void UpdateTunableExtAxis()
        {
            // Failures while reading targets or refreshing the combo are reported under the name
            // given below.
            try
            {
                // Acts only while the mode combo shows its third entry, external axes; in the
                // other modes the list is rebuilt later, when that entry is chosen.
                if (this._tuneModeCB.SelectedIndex == 2)
                {
                    // Keeps the current choice so the same axis can be selected again after the
                    // list is rebuilt.
                    object currentExtAx = this._tuneExtCB.SelectedItem;
                    // Emptied so that axes no longer activated in any target drop out;
                    // _addExternalAxes adds the current ones back.
                    this._tuneExtCB.Items.Clear();

                    // Adds each axis number that is activated in at least one target, without
                    // duplicates.
                    this._addExternalAxes();

                    // With at least one axis the plus/minus buttons are enabled.
                    if (this._tuneExtCB.Items.Count > 0)
                    {
                        this._setEnabledStatusForExtAxesControls(true);
                    }
                    else
                    {
                        // With no axis the buttons are disabled, and a status string fills the
                        // list so it is not empty; _tuneExt_SelectedIndexChanged skips string
                        // items.
                        this._setEnabledStatusForExtAxesControls(false);
                        this._tuneExtCB.Items.Add(this._tpsRM.GetString("VIEWHE_TXT_TUNECBNOAX"));
                    }

                    if (null != currentExtAx)
                    {
                        // Restores the earlier axis by equality of the boxed axis number; an axis
                        // number or status text that is no longer in the list cannot be found.
                        this._tuneExtCB.SelectedItem = currentExtAx;
                    }

                    // When nothing is selected, such as when the previous choice is gone, the
                    // first entry is taken: the lowest axis number or the status text.
                    if (this._tuneExtCB.SelectedIndex == -1)
                    {
                        this._tuneExtCB.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "UpdateActivatedExtAxis", ex);
            }
        }

        /// <summary>
        /// Creates the graphical component of the user control.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                this._tuneValZero = true;
                _tpsRM = new TpsResourceManager();

                _tuneGroupBox = new TpsCtrlHotEditGroupBox();
                _tuneCoordSysHeading = new Label();
                _tuneModeHeading = new Label();
                _tuneExtHeading = new Label();
                _tuneIncrHeading = new Label();
                _tuneCoordSysCB = new ComboBox();
                _tuneModeCB = new ComboBox();
                _tuneExtCB = new ComboBox();
                _tuneIncrCB = new ComboBox();
                _tuneXPositive = new Button();
                _tuneYPositive = new Button();
                _tuneZPositive = new Button();
                _tuneAxisPositive = new Button();
                _tuneXNegative = new Button();
                _tuneYNegative = new Button();
                _tuneZNegative = new Button();
                _tuneAxisNegative = new Button();
                _tuneXLabel = new Label();
                _tuneYLabel = new Label();
                _tuneZLabel = new Label();
                _tuneAxisLabel = new Label();
                _tuneXVal = new Label();
                _tuneYVal = new Label();
                _tuneZVal = new Label();
                _tuneAxisVal = new Label();

                // 
                // _tuneGroupBox
                // 
                this._tuneGroupBox.Location = new System.Drawing.Point(1, 0);
                this._tuneGroupBox.Size = new System.Drawing.Size(359, 287);
                // 
                // _tuneCoordSysHeading
                // 
                _tuneCoordSysHeading.Font = TpsFont.Font12b;
                _tuneCoordSysHeading.Text  = _tpsRM.GetString("VIEWHE_TXT_TUNECOORDLBL");
                _tuneCoordSysHeading.Location = new System.Drawing.Point(20, 55);
                _tuneCoordSysHeading.Size = new System.Drawing.Size(150, 22);
                this._tuneGroupBox.Controls.Add(_tuneCoordSysHeading);
                // 
                // _tuneModeHeading
                // 
                _tuneModeHeading.Font = TpsFont.Font12b;
                _tuneModeHeading.Text = _tpsRM.GetString("VIEWHE_TXT_TUNEMODELBL");
                _tuneModeHeading.Location = new System.Drawing.Point(20, 20);
                _tuneModeHeading.Size = new System.Drawing.Size(150, 22);
                this._tuneGroupBox.Controls.Add(_tuneModeHeading);
                // 
                // _tuneExtHeading
                // 
                _tuneExtHeading.Font = TpsFont.Font12b;
                _tuneExtHeading.Text = _tpsRM.GetString("VIEWHE_TXT_TUNEAXESNUM");
                _tuneExtHeading.Location = new System.Drawing.Point(20, 55);
                _tuneExtHeading.Size = new System.Drawing.Size(150, 22);
                this._tuneGroupBox.Controls.Add(_tuneExtHeading);
                this._tuneExtHeading.Visible = false;
                // 
                // _tuneIncrHeading
                // 
                _tuneIncrHeading.Font = TpsFont.Font12b;
                _tuneIncrHeading.Text = _tpsRM.GetString("VIEWHE_TXT_TUNEINCRLBL");
                _tuneIncrHeading.Location = new System.Drawing.Point(20, 89);
                _tuneIncrHeading.Size = new System.Drawing.Size(150, 22);
                this._tuneGroupBox.Controls.Add(_tuneIncrHeading);
                // 
                // _tuneCoordSysCB
                // 
                _tuneCoordSysCB.Font = TpsFont.Font12b;
                _tuneCoordSysCB.Items.Add(_tpsRM.GetString("VIEWHE_TXT_TUNECBWOBJ"));
                _tuneCoordSysCB.Items.Add(_tpsRM.GetString("VIEWHE_TXT_TUNECBTOOL"));
                _tuneCoordSysCB.SelectedIndex = 0;
                _tuneCoordSysCB.Location = new System.Drawing.Point(180, 55);
                _tuneCoordSysCB.Size = new System.Drawing.Size(155, 22);
                _tuneCoordSysCB.SelectedIndexChanged += new EventHandler(this._tuneCoordSys_SelectedIndexChanged);
                this._tuneGroupBox.Controls.Add(_tuneCoordSysCB);
                // 
                // _tuneModeCB
                // 
                _tuneModeCB.Font = TpsFont.Font12b;
                _tuneModeCB.Items.Add(_tpsRM.GetString("VIEWHE_TXT_TUNECBCART"));
                _tuneModeCB.Items.Add(_tpsRM.GetString("VIEWHE_TXT_TUNECBWORI"));
                _tuneModeCB.Items.Add(_tpsRM.GetString("VIEWHE_TXT_TUNECBEXTERN"));
                _tuneModeCB.SelectedIndex = 0;
                _tuneModeCB.Location = new System.Drawing.Point(180, 20);
                _tuneModeCB.Size = new System.Drawing.Size(155, 22);
                _tuneModeCB.SelectedIndexChanged += new EventHandler(this._tuneMode_SelectedIndexChanged);
                this._tuneGroupBox.Controls.Add(_tuneModeCB);
                // 
                // _tuneExtCB
                // 
                _tuneExtCB.Font = TpsFont.Font12b;
                _tuneExtCB.SelectedIndex = 0;
                _tuneExtCB.Location = new System.Drawing.Point(180, 55);
                _tuneExtCB.Size = new System.Drawing.Size(155, 22);
                _tuneExtCB.SelectedIndexChanged += new EventHandler(this._tuneExt_SelectedIndexChanged);
                this._tuneGroupBox.Controls.Add(_tuneExtCB);
                _tuneExtCB.Visible = false;
                // 
                // _tuneIncrCB
                // 
                _tuneIncrCB.Font = TpsFont.Font12b;
                _tuneIncrCB.Items.Add("0.1 mm");
                _tuneIncrCB.Items.Add("0.5 mm");
                _tuneIncrCB.Items.Add("1 mm");
                _tuneIncrCB.Items.Add("5 mm");
                _tuneIncrCB.SelectedIndex = 2;
                _tuneIncrCB.Location = new System.Drawing.Point(180, 89);
                _tuneIncrCB.Size = new System.Drawing.Size(155, 22);
                _tuneIncrCB.SelectedIndexChanged += new EventHandler(this._tuneIncrCB_SelectedIndexChanged);
                this._tuneGroupBox.Controls.Add(_tuneIncrCB);
                // 
                // _tuneXPositive
                //  
                _tuneXPositive.Location = new System.Drawing.Point(290, 132);
                _tuneXPositive.Size = new System.Drawing.Size(40, 40);
                _tuneXPositive.BackgroundImage = _tpsRM.GetImage("tpu-blueplus32.png");
                _tuneXPositive.Click += new System.EventHandler(this._tuneXPositive_Click);
                this._tuneGroupBox.Controls.Add(_tuneXPositive);
                // 
                // _tuneYPositive
                // 
                _tuneYPositive.Location = new System.Drawing.Point(290, 185 );
                _tuneYPositive.Size = new System.Drawing.Size(40, 40);
                _tuneYPositive.BackgroundImage = _tpsRM.GetImage("tpu-blueplus32.png");
                _tuneYPositive.Click += new System.EventHandler(this._tuneYPositive_Click);
                this._tuneGroupBox.Controls.Add(_tuneYPositive);
                // 
                // _tuneZPositive
                // 
                _tuneZPositive.Location = new System.Drawing.Point(290, 235);
                _tuneZPositive.Size = new System.Drawing.Size(40, 40);
                _tuneZPositive.BackgroundImage = _tpsRM.GetImage("tpu-blueplus32.png");
                _tuneZPositive.Click += new System.EventHandler(this._tuneZPositive_Click);
                this._tuneGroupBox.Controls.Add(_tuneZPositive);
                // 
                // _tuneAxisPositive
                // 
                _tuneAxisPositive.Location = new System.Drawing.Point(290, 132);
                _tuneAxisPositive.Size = new System.Drawing.Size(40, 40);
                _tuneAxisPositive.BackgroundImage = _tpsRM.GetImage("tpu-blueplus32.png");
                this._tuneAxisPositive.Click += new System.EventHandler(this._tuneAxisPositive_Click);
                this._tuneGroupBox.Controls.Add(_tuneAxisPositive);
                // 
                // _tuneXNegative
                // 
                _tuneXNegative.Location = new System.Drawing.Point(140, 133);
                _tuneXNegative.Size = new System.Drawing.Size(40, 40);
                _tuneXNegative.BackgroundImage = _tpsRM.GetImage("tpu-blueminus32.png");
                _tuneXNegative.Click += new System.EventHandler(this._tuneXNegative_Click);
                this._tuneGroupBox.Controls.Add(_tuneXNegative);
                // 
                // _tuneYNegative
                // 
                _tuneYNegative.Location = new System.Drawing.Point(140, 185);
                _tuneYNegative.Size = new System.Drawing.Size(40, 40);
                _tuneYNegative.BackgroundImage = _tpsRM.GetImage("tpu-blueminus32.png");
                _tuneYNegative.Click += new System.EventHandler(this._tuneYNegative_Click);
                this._tuneGroupBox.Controls.Add(_tuneYNegative);
                // 
                // _tuneZNegative
                // 
                this._tuneZNegative.Location = new System.Drawing.Point(140, 235);
                _tuneZNegative.Size = new System.Drawing.Size(40, 40);
                _tuneZNegative.BackgroundImage = _tpsRM.GetImage("tpu-blueminus32.png");
                _tuneZNegative.Click += new System.EventHandler(this._tuneZNegative_Click);
                this._tuneGroupBox.Controls.Add(_tuneZNegative);
                // 
                // _tuneAxisNegative
                // 
                _tuneAxisNegative.Location = new System.Drawing.Point(140, 133);
                _tuneAxisNegative.Size = new System.Drawing.Size(40, 40);
                _tuneAxisNegative.BackgroundImage = _tpsRM.GetImage("tpu-blueminus32.png");
                this._tuneAxisNegative.Click += new System.EventHandler(this._tuneAxisNegative_Click);
                this._tuneGroupBox.Controls.Add(_tuneAxisNegative);
                // 
                // _tuneXLabel
                // 
                _tuneXLabel.Font = TpsFont.Font12b;
                _tuneXLabel.Location = new System.Drawing.Point(20, 140);
                _tuneXLabel.Size = new System.Drawing.Size(100, 20);
                _tuneXLabel.Text = _tpsRM.GetString("VIEWHE_TXT_TUNEDELTA") + " X:";
                _tuneXLabel.TextAlign = ContentAlignment.TopRight;
                this._tuneGroupBox.Controls.Add(_tuneXLabel);
                // 
                // _tuneYLabel
                // 
                _tuneYLabel.Font = TpsFont.Font12b;
                _tuneYLabel.Location = new System.Drawing.Point(20, 190);
                _tuneYLabel.Size = new System.Drawing.Size(100, 20);
                _tuneYLabel.Text = _tpsRM.GetString("VIEWHE_TXT_TUNEDELTA") + " Y:";
                _tuneYLabel.TextAlign = ContentAlignment.TopRight;
                this._tuneGroupBox.Controls.Add(_tuneYLabel);
                // 
                // _tuneZLabel
                // 
                _tuneZLabel.Font = TpsFont.Font12b;
                _tuneZLabel.Location = new System.Drawing.Point(20, 242);
                _tuneZLabel.Size = new System.Drawing.Size(100, 20);
                _tuneZLabel.Text = _tpsRM.GetString("VIEWHE_TXT_TUNEDELTA") + " Z:";
                _tuneZLabel.TextAlign = ContentAlignment.TopRight;
                this._tuneGroupBox.Controls.Add(_tuneZLabel);
                // 
                // _tuneAxisLabel
                // 
                _tuneAxisLabel.Font = TpsFont.Font12b;
                _tuneAxisLabel.Location = new System.Drawing.Point(20, 140);
                _tuneAxisLabel.Size = new System.Drawing.Size(100, 20);
                _tuneAxisLabel.Text = _tpsRM.GetString("VIEWHE_TXT_TUNEDELTAEXT");
                _tuneAxisLabel.TextAlign = ContentAlignment.TopRight;
                this._tuneGroupBox.Controls.Add(_tuneAxisLabel);
                // 
                // _tuneXVal
                // 
                _tuneXVal.Font = TpsFont.Font14b;
                _tuneXVal.TextAlign = ContentAlignment.TopCenter;
                _tuneXVal.Location = new System.Drawing.Point(185, 140);
                _tuneXVal.Size = new System.Drawing.Size(100, 25);
                _tuneXVal.Text = this._deltaTrans.X.ToString() + " mm";
                this._tuneGroupBox.Controls.Add(_tuneXVal);
                // 
                // _tuneYVal
                // 
                _tuneYVal.Font = TpsFont.Font14b;
                _tuneYVal.TextAlign = ContentAlignment.TopCenter;
                _tuneYVal.Location = new System.Drawing.Point(185, 191);
                _tuneYVal.Size = new System.Drawing.Size(100, 25);
                _tuneYVal.Text = this._deltaTrans.Y.ToString() + " mm";
                this._tuneGroupBox.Controls.Add(_tuneYVal);
                // 
                // _tuneZVal
                // 
                _tuneZVal.Font = TpsFont.Font14b;
                _tuneZVal.TextAlign = ContentAlignment.TopCenter;
                _tuneZVal.Location = new System.Drawing.Point(185, 242);
                _tuneZVal.Size = new System.Drawing.Size(100, 25);
                _tuneZVal.Text = this._deltaTrans.Z.ToString() + " mm";
                this._tuneGroupBox.Controls.Add(_tuneZVal);
                // 
                // _tuneAxisVal
                // 
                _tuneAxisVal.Font = TpsFont.Font14b;
                _tuneAxisVal.TextAlign = ContentAlignment.TopCenter;
                _tuneAxisVal.Location = new System.Drawing.Point(185, 140);
                _tuneAxisVal.Size = new System.Drawing.Size(100, 25);
                this._tuneGroupBox.Controls.Add(_tuneAxisVal);


                this.Controls.Add(_tuneGroupBox);
                this.ClientSize = new System.Drawing.Size(359, 287);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }
        }

        /// <summary>
        /// Broadcasts the appropriate event, if the new value of a delta 
        /// value changed from zero or to zero.  Broadcasts events when between zero 
        /// and non-zero.
        /// </summary>
        private void BroadcastEvents()
        {
            // Compares the deltas with the state last reported and raises an event only on a
            // crossing.
            try
            {
                // When the last report was all-zero, only a change to any non-zero delta matters.
                if (this._tuneValZero)
                {
                    // Any single non-zero value among the twelve delta fields ends the all-zero
                    // state. For example, X+ with a 1 mm step from zero gives X = 1, so
                    // TuneValNotZero is raised.
                    if (this._deltaTrans.X != 0 || this._deltaTrans.Y != 0 || this._deltaTrans.Z != 0 ||
                        this._deltaRot.X != 0 || this._deltaRot.Y != 0 || this._deltaRot.Z != 0 ||
                        this._deltaAxis.Eax_a != 0 || this._deltaAxis.Eax_b != 0 || this._deltaAxis.Eax_c != 0 ||
                        this._deltaAxis.Eax_d != 0 || this._deltaAxis.Eax_e != 0 || this._deltaAxis.Eax_f != 0)
                    {
                        // The flag is set before the event is raised, so further non-zero clicks
                        // raise nothing until all deltas return to zero.
                        this._tuneValZero = false;
                        TuneValNotZero(this, null);
                    }
                }
                else
                {
                    // When the last report was non-zero, all twelve fields must be exactly zero.
                    // For example, X+ then X- with the same 1 mm step gives X = 0 again, and
                    // TuneValZero is raised.
                    if (this._deltaTrans.X == 0 && this._deltaTrans.Y == 0 && this._deltaTrans.Z == 0 &&
                        this._deltaRot.X == 0 && this._deltaRot.Y == 0 && this._deltaRot.Z == 0 &&
                        this._deltaAxis.Eax_a == 0 && this._deltaAxis.Eax_b == 0 && this._deltaAxis.Eax_c == 0 &&
                        this._deltaAxis.Eax_d == 0 && this._deltaAxis.Eax_e == 0 && this._deltaAxis.Eax_f == 0)
                    {
                        // The flag is set again, so the next non-zero delta once more raises
                        // TuneValNotZero.
                        this._tuneValZero = true;
                        this.TuneValZero(this, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures inside subscribers' handlers also end up here.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "BroadcastEvents", ex);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Handles the Click event on _tuneXPositive.
        /// Increases the delta value for the tune depending on the 
        /// mode.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneXPositive_Click(object sender, EventArgs e)
        {
            // The X/Y/Z buttons are hidden in external-axis mode, so here _tuneMode is Cartesian
            // or Orient as chosen in the mode combo.
            try
            {
                // In Cartesian mode the X translation grows by the mm step.
                if (this._tuneMode == TuneMode.Cartesian)
                {
                    this._deltaTrans.X += this._cartesianIncr;
                    // "N1" formats with one decimal place, so a delta of 1.5 is shown as "1.5 mm".
                    this._tuneXVal.Text = this._deltaTrans.X.ToString("N1") + " mm";
                }
                else if (this._tuneMode == TuneMode.Orient)
                {
                    // In orientation mode the rotation about X grows by the degree step instead;
                    // _deltaTrans is left unchanged.
                    _deltaRot.X += this._orientIncr;
                    _tuneXVal.Text = this._deltaRot.X.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                }
                // Runs after every click, so the zero/non-zero events follow each change.
                BroadcastEvents();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneXPositive_Click", ex);
            }
        }

        /// <summary>
        /// Handles the Click event on _tuneYPositive.
        /// Increases the delta value for the tune depending on the 
        /// mode.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneYPositive_Click(object sender, EventArgs e)
        {
            // Same steps as the X handler, applied to Y.
            try
            {
                if (this._tuneMode == TuneMode.Cartesian)
                {
                    // Cartesian step in mm added to the Y translation.
                    this._deltaTrans.Y += this._cartesianIncr;
                    this._tuneYVal.Text = this._deltaTrans.Y.ToString("N1") + " mm";
                }
                else if (this._tuneMode == TuneMode.Orient)
                {
                    // Degree step added to the rotation about Y.
                    this._deltaRot.Y += this._orientIncr;
                    this._tuneYVal.Text = this._deltaRot.Y.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                }

                // Reports a zero/non-zero crossing caused by this click.
                BroadcastEvents();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneYPositive_Click", ex);
            }
        }

        /// <summary>
        /// Handles the Click event on _tuneZPositive.
        /// Increases the delta value for the tune depending on the 
        /// mode.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneZPositive_Click(object sender, EventArgs e)
        {
            // Same steps as the X handler, applied to Z.
            try
            {
                if (this._tuneMode == TuneMode.Cartesian)
                {
                    // Cartesian step in mm added to the Z translation.
                    this._deltaTrans.Z += this._cartesianIncr;
                    this._tuneZVal.Text = this._deltaTrans.Z.ToString("N1") + " mm";
                }
                else if (this._tuneMode == TuneMode.Orient)
                {
                    // Degree step added to the rotation about Z.
                    this._deltaRot.Z += this._orientIncr;
                    this._tuneZVal.Text = this._deltaRot.Z.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                }

                // Reports a zero/non-zero crossing caused by this click.
                BroadcastEvents();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneZPositive_Click", ex);
            }
        }

        /// <summary>
        /// Handles the Click event on _tuneAxisPositive.
        /// Increases the delta value for the tune depending on the 
        /// mode.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneAxisPositive_Click(object sender, EventArgs e)
        {
            // In external-axis mode _tuneMode holds the selected axis's type, so a linear axis
            // moves by the mm step and a rotating axis by the degree step.
            try
            {
                // Cartesian here means the selected axis was found to be linear in _extJointState.
                if (this._tuneMode == TuneMode.Cartesian)
                {
                    // Combo items are axis numbers 1 to 6, so subtracting 1 gives the delta field
                    // index. For example, item 3 becomes case 2 and changes Eax_c.
                    switch ((int)_tuneExtCB.SelectedItem - 1)
                    {
                        // Axis 1 maps to Eax_a.
                        case 0:
                            // Each case adds the mm step to one axis field and shows that field
                            // with one decimal.
                            _deltaAxis.Eax_a += this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_a.ToString("N1") + " mm";
                            break;
                        case 1:
                            _deltaAxis.Eax_b += this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_b.ToString("N1") + " mm";
                            break;
                        case 2:
                            _deltaAxis.Eax_c += this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_c.ToString("N1") + " mm";
                            break;
                        case 3:
                            _deltaAxis.Eax_d += this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_d.ToString("N1") + " mm";
                            break;
                        case 4:
                            _deltaAxis.Eax_e += this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_e.ToString("N1") + " mm";
                            break;
                        case 5:
                            _deltaAxis.Eax_f += this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_f.ToString("N1") + " mm";
                            break;
                    }
                }
                else if (this._tuneMode == TuneMode.Orient)
                {
                    // Same mapping from axis number to field as in the Cartesian branch.
                    switch ((int)_tuneExtCB.SelectedItem - 1)
                    {
                        case 0:
                            // For example, with a 0.5 degree step, two clicks on axis 1 give Eax_a
                            // = 1.0, shown as "1.0" plus the degree text.
                            _deltaAxis.Eax_a += this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_a.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 1:
                            _deltaAxis.Eax_b += this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_b.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 2:
                            _deltaAxis.Eax_c += this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_c.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 3:
                            _deltaAxis.Eax_d += this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_d.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 4:
                            _deltaAxis.Eax_e += this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_e.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 5:
                            _deltaAxis.Eax_f += this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_f.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                    }
                }

                // Reports a zero/non-zero crossing after the axis delta changes.
                BroadcastEvents();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneZNegative_Click", ex);
            }
        }

        /// <summary>
        /// Handles the Click event on _tuneXNegative.
        /// Decreases the delta value for the tune depending on the 
        /// mode.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneXNegative_Click(object sender, EventArgs e)
        {
            // Mirror of _tuneXPositive_Click: it subtracts the step of the current mode.
            try
            {
                if (this._tuneMode == TuneMode.Cartesian)
                {
                    // Subtracts the mm step, so X can go below zero; a 1 mm step from zero gives
                    // "-1.0 mm".
                    this._deltaTrans.X -= this._cartesianIncr;
                    this._tuneXVal.Text = this._deltaTrans.X.ToString("N1") + " mm";
                }
                else if (this._tuneMode == TuneMode.Orient)
                {
                    // Subtracts the degree step from the rotation about X.
                    _deltaRot.X -= this._orientIncr;
                    this._tuneXVal.Text = _deltaRot.X.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                }
                // Reports a zero/non-zero crossing after the decrease.
                BroadcastEvents();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneXNegative_Click", ex);
            }
        }

        /// <summary>
        /// Handles the Click event on _tuneYNegative.
        /// Decreases the delta value for the tune depending on the 
        /// mode.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneYNegative_Click(object sender, EventArgs e)
        {
            // Mirror of the Y plus handler: it subtracts the step.
            try
            {
                if (this._tuneMode == TuneMode.Cartesian)
                {
                    // Subtracts the mm step from the Y translation.
                    this._deltaTrans.Y -= this._cartesianIncr;
                    this._tuneYVal.Text = this._deltaTrans.Y.ToString("N1") + " mm";
                }
                else if (this._tuneMode == TuneMode.Orient)
                {
                    // Subtracts the degree step from the rotation about Y.
                    _deltaRot.Y -= this._orientIncr;
                    this._tuneYVal.Text = _deltaRot.Y.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                }

                // Reports a zero/non-zero crossing after the decrease.
                BroadcastEvents();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneYNegative_Click", ex);
            }
        }

        /// <summary>
        /// Handles the Click event on _tuneZNegative.
        /// Decreases the delta value for the tune depending on the 
        /// mode.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneZNegative_Click(object sender, EventArgs e)
        {
            // Mirror of the Z plus handler: it subtracts the step.
            try
            {
                if (this._tuneMode == TuneMode.Cartesian)
                {
                    // Subtracts the mm step from the Z translation.
                    this._deltaTrans.Z -= this._cartesianIncr;
                    this._tuneZVal.Text = this._deltaTrans.Z.ToString("N1") + " mm";
                }
                else if (this._tuneMode == TuneMode.Orient)
                {
                    // Subtracts the degree step from the rotation about Z.
                    this._deltaRot.Z -= this._orientIncr;
                    this._tuneZVal.Text = this._deltaRot.Z.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                }
                // Reports a zero/non-zero crossing after the decrease.
                BroadcastEvents();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneZNegative_Click", ex);
            }
        }

        /// <summary>
        /// Handles the Click event on _tuneAxisNegative.
        /// Decreases the delta value for the tune depending on the 
        /// mode.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneAxisNegative_Click(object sender, EventArgs e)
        {
            // Mirror of _tuneAxisPositive_Click: it subtracts from the selected axis's delta the
            // step that fits that axis's type.
            try
            {
                // Linear axis: the mm step is used.
                if (this._tuneMode == TuneMode.Cartesian)
                {
                    // Axis number minus 1 selects the field; for example, item 6 becomes case 5
                    // and changes Eax_f.
                    switch ((int)_tuneExtCB.SelectedItem - 1)
                    {
                        case 0:
                            // Each case subtracts the mm step from one axis field and shows the
                            // result.
                            _deltaAxis.Eax_a -= this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_a.ToString("N1") + " mm";
                            break;
                        case 1:
                            _deltaAxis.Eax_b -= this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_b.ToString("N1") + " mm";
                            break;
                        case 2:
                            _deltaAxis.Eax_c -= this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_c.ToString("N1") + " mm";
                            break;
                        case 3:
                            _deltaAxis.Eax_d -= this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_d.ToString("N1") + " mm";
                            break;
                        case 4:
                            _deltaAxis.Eax_e -= this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_e.ToString("N1") + " mm";
                            break;
                        case 5:
                            _deltaAxis.Eax_f -= this._cartesianIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_f.ToString("N1") + " mm";
                            break;
                    }
                }
                else if (this._tuneMode == TuneMode.Orient)
                {
                    // Same mapping from axis number to field as above.
                    switch ((int)_tuneExtCB.SelectedItem - 1)
                    {
                        case 0:
                            // Each case subtracts the degree step from one axis field and shows
                            // the result with the degree text.
                            _deltaAxis.Eax_a -= this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_a.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 1:
                            _deltaAxis.Eax_b -= this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_b.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 2:
                            _deltaAxis.Eax_c -= this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_c.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 3:
                            _deltaAxis.Eax_d -= this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_d.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 4:
                            _deltaAxis.Eax_e -= this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_e.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                        case 5:
                            _deltaAxis.Eax_f -= this._orientIncr;
                            this._tuneAxisVal.Text = _deltaAxis.Eax_f.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                            break;
                    }
                }

                // Reports a zero/non-zero crossing after the decrease.
                BroadcastEvents();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneZNegative_Click", ex);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event on TuneExtCB.
        /// Changes the delta value label associated with _tuneExtCB depending
        /// on the associated item.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneExt_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs whenever another entry is chosen in the axis list, including the selections
            // made by UpdateTunableExtAxis and by the mode handler.
            try
            {
                // A string item is a status text and cannot be tuned
                if (!(_tuneExtCB.Items[_tuneExtCB.SelectedIndex] is String))
                {
                    // The selected axis number minus 1 indexes _extJointState. A linear axis
                    // switches _tuneMode to Cartesian, a rotating axis to Orient, and any other
                    // state leaves _tuneMode as it was.
                    switch (_extJointState[(int)_tuneExtCB.Items[_tuneExtCB.SelectedIndex] - 1])
                    {
                        case RobJointState.Linear:
                            this._tuneMode = TuneMode.Cartesian;
                            break;
                        case RobJointState.Rotating:
                            this._tuneMode = TuneMode.Orient;
                            break;
                    }
                    // Refills the increment combo with mm or degree texts for the mode just
                    // chosen; clearing the items also clears its selection, which is restored
                    // further down.
                    this._setIncrementMode(this._tuneMode);

                    // Shows the stored delta of the newly selected axis, so switching between axes
                    // shows each axis's own total.
                    if (this._tuneMode == TuneMode.Cartesian)
                    {
                        // Item number minus 1 picks the field, as in the click handlers.
                        switch ((int)_tuneExtCB.Items[_tuneExtCB.SelectedIndex] - 1)
                        {
                            case 0:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_a.ToString("N1") + " mm";
                                break;
                            case 1:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_b.ToString("N1") + " mm";
                                break;
                            case 2:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_c.ToString("N1") + " mm";
                                break;
                            case 3:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_d.ToString("N1") + " mm";
                                break;
                            case 4:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_e.ToString("N1") + " mm";
                                break;
                            case 5:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_f.ToString("N1") + " mm";
                                break;
                        }
                    }
                    else if (this._tuneMode == TuneMode.Orient)
                    {
                        // Same display for a rotating axis, with the degree text as unit.
                        switch ((int)_tuneExtCB.Items[_tuneExtCB.SelectedIndex] - 1)
                        {
                            case 0:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_a.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                                break;
                            case 1:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_b.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                                break;
                            case 2:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_c.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                                break;
                            case 3:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_d.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                                break;
                            case 4:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_e.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                                break;
                            case 5:
                                this._tuneAxisVal.Text = _deltaAxis.Eax_f.ToString("N1") + " " + this._tpsRM.GetString("VIEWHE_TXT_DEG");
                                break;
                        }
                        // Repaints the axis value label after its text changes.
                        this._tuneAxisVal.Invalidate();
                    }

                    // Selects the increment entry that matches the step kept for this mode. For
                    // example, _cartesianIncr 0.5 selects index 1, "0.5 mm".
                    if (this._tuneMode == TuneMode.Cartesian)
                    {
                        // An exact float comparison works because the step is parsed from the same
                        // text: (float)0.1d equals 0.1f.
                        if (this._cartesianIncr == 0.1f)
                        {
                            this._tuneIncrCB.SelectedIndex = 0;
                        }
                        else if (this._cartesianIncr == 0.5f)
                        {
                            this._tuneIncrCB.SelectedIndex = 1;
                        }
                        else if (this._cartesianIncr == 1)
                        {
                            this._tuneIncrCB.SelectedIndex = 2;
                        }
                        else if (this._cartesianIncr == 5)
                        {
                            this._tuneIncrCB.SelectedIndex = 3;
                        }
                    }
                    else if (this._tuneMode == TuneMode.Orient)
                    {
                        if (this._orientIncr == 0.1f)
                        {
                            this._tuneIncrCB.SelectedIndex = 0;
                        }
                        else if (this._orientIncr == 0.5f)
                        {
                            this._tuneIncrCB.SelectedIndex = 1;
                        }
                        else if (this._orientIncr == 1)
                        {
                            this._tuneIncrCB.SelectedIndex = 2;
                        }
                        else if (this._orientIncr == 5)
                        {
                            this._tuneIncrCB.SelectedIndex = 3;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures, for example when the index does not fit _extJointState, are reported
                // under this handler's name.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneExt_SelectedIndexChanged", ex);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event on _tuneMode.
        /// Changes the tune mode to reflect the selection in TuneModeCB.
        /// Also adjusts the incremental value and label to reflect the
        /// new mode.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneMode_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Handles all three mode entries; the X/Y/Z controls are shown first, and the
            // external-axis branch hides them again.
            try
            {
                // Makes the X/Y/Z rows and the coordinate combo visible, and hides the axis
                // controls that share their positions.
                this._showDeltaXYZ(true);
                // Indexes 0 and 1 are compared with the TuneMode values, which have the same
                // numbers.
                if (this._tuneModeCB.SelectedIndex == (int)TuneMode.Cartesian)
                {
                    // _tuneMode is set before the increment combo is refilled, because
                    // _tuneIncrCB_SelectedIndexChanged uses _tuneMode to decide which step field a
                    // selection writes.
                    this._tuneMode = TuneMode.Cartesian;
                    this._tuneXLabel.Text = this._tpsRM.GetString("VIEWHE_TXT_TUNEDELTA") + " X:";
                    // The labels are rewritten from _deltaTrans, so values tuned earlier in this
                    // mode appear again; plain ToString is used here, so 1.5 shows as "1.5 mm" and
                    // 2 as "2 mm".
                    this._tuneXVal.Text = this._deltaTrans.X.ToString() + " mm";
                    this._tuneYLabel.Text = this._tpsRM.GetString("VIEWHE_TXT_TUNEDELTA") + " Y:";
                    this._tuneYVal.Text = this._deltaTrans.Y.ToString() + " mm";
                    this._tuneZLabel.Text = this._tpsRM.GetString("VIEWHE_TXT_TUNEDELTA") + " Z:";
                    this._tuneZVal.Text = this._deltaTrans.Z.ToString() + " mm";
                    // Gives the increment combo its mm texts.
                    this._setIncrementMode(this._tuneMode);

                    // Selects the entry matching the kept Cartesian step; for example, the default
                    // 1 selects index 2, "1 mm".
                    if (this._cartesianIncr == 0.1f)
                    {
                        this._tuneIncrCB.SelectedIndex = 0;
                    }
                    else if (this._cartesianIncr == 0.5f)
                    {
                        this._tuneIncrCB.SelectedIndex = 1;
                    }
                    else if (this._cartesianIncr == 1)
                    {
                        this._tuneIncrCB.SelectedIndex = 2;
                    }
                    else if (this._cartesianIncr == 5)
                    {
                        this._tuneIncrCB.SelectedIndex = 3;
                    }
                }
                else if (this._tuneModeCB.SelectedIndex == (int)TuneMode.Orient)
                {
                    // Orientation mode reuses the three X/Y/Z rows and relabels them as Rx, Ry and
                    // Rz.
                    this._tuneMode = TuneMode.Orient;
                    String degreeString = this._tpsRM.GetString("VIEWHE_TXT_DEG");
                    this._tuneXLabel.Text = this._tpsRM.GetString("VIEWHE_TXT_TUNEDELTA") + " Rx:";
                    // The values come from _deltaRot, so rotation deltas kept from earlier are
                    // shown again.
                    this._tuneXVal.Text = this._deltaRot.X.ToString() + " " + degreeString;
                    this._tuneYLabel.Text = this._tpsRM.GetString("VIEWHE_TXT_TUNEDELTA") + " Ry:";
                    this._tuneYVal.Text = this._deltaRot.Y.ToString() + " " + degreeString;
                    this._tuneZLabel.Text = this._tpsRM.GetString("VIEWHE_TXT_TUNEDELTA") + " Rz:";
                    this._tuneZVal.Text = this._deltaRot.Z.ToString() + " " + degreeString;
                    // Gives the increment combo its degree texts, with the same numbers in the
                    // same order as the mm texts.
                    this._setIncrementMode(this._tuneMode);

                    // Restores the kept orientation step the same way; for example, 0.1 selects
                    // index 0.
                    if (this._orientIncr == 0.1f)
                    {
                        this._tuneIncrCB.SelectedIndex = 0;
                    }
                    else if (this._orientIncr == 0.5f)
                    {
                        this._tuneIncrCB.SelectedIndex = 1;
                    }
                    else if (this._orientIncr == 1)
                    {
                        this._tuneIncrCB.SelectedIndex = 2;
                    }
                    else if (this._orientIncr == 5)
                    {
                        this._tuneIncrCB.SelectedIndex = 3;
                    }

                }
                else if (this._tuneModeCB.SelectedIndex == 2)
                {
                    // Hides the X/Y/Z controls and shows the axis list, its heading and the axis
                    // plus/minus buttons.
                    this._showDeltaXYZ(false);
                    // Rebuilt on every entry into this mode, so the list reflects the targets as
                    // they are at that moment.
                    this._tuneExtCB.Items.Clear();
                    this._addExternalAxes();  // Which are the activated ext. axs.

                    // The buttons are enabled only when at least one activated axis was found.
                    if (this._tuneExtCB.Items.Count > 0)
                    {
                        this._setEnabledStatusForExtAxesControls(true);
                    }
                    else
                    {
                        // Without axes the buttons are disabled, and a status string is listed so
                        // the list has one entry; the selection handler recognizes it as a string
                        // and skips it.
                        this._setEnabledStatusForExtAxesControls(false);
                        this._tuneExtCB.Items.Add(this._tpsRM.GetString("VIEWHE_TXT_TUNECBNOAX"));
                    }

                    // Selects the lowest axis number, since the list is sorted, or the status
                    // text; for an axis, the selection handler then sets _tuneMode and the
                    // increment texts from its joint state.
                    this._tuneExtCB.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneMode_SelectedIndexChanged", ex);
            }
        }

        /// <summary>
        ///  Sets the status of the controls used to tune an externt axis,
        ///  the buttons for positive and negative value of the selected
        ///  axis.
        /// </summary>
        private void _setEnabledStatusForExtAxesControls(bool status)
        {
            // Only the buttons change; the value label and the list stay usable, so the status
            // text is still shown.
            this._tuneAxisPositive.Enabled = status;
            this._tuneAxisNegative.Enabled = status;
        }

        /// <summary>
        /// Gets a list of the external axes that are activated in the
        /// active targets and adds them to the combo box.
        /// </summary>
        private void _addExternalAxes()
        {
            // Joint states are read only once per call, for the first target that yields data.
            bool firstTime = true;
            // Declared outside the try so the finally block can release an instance left open when
            // an exception is thrown.
            RapidData rapidData = null;
            try
            {
                // With no list or an empty list nothing is added, and the callers then show the
                // status text.
                if (this._targetList != null && this._targetList.Count > 0)
                {
                    TargetInfoSequential info = null;
                    // Items are scanned in list order; entries whose Tag is not
                    // TargetInfoSequential are skipped.
                    foreach (DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem lvi in this._targetList)
                    {
                        // Cleared on each pass so an item without a Tag is not handled with the
                        // previous item's data.
                        info = null;

                        if (lvi.Tag != null)
                        {
                            info = lvi.Tag as TargetInfoSequential;
                        }
                        if (info != null)
                        {
                            RobTarget target = new RobTarget();
                            // The target is looked up by the name and symbol URL stored in the
                            // list item's Tag.
                            DRAVEVIO.Robotics.Dcl.Rapid.SymbolInfo target_info = new DRAVEVIO.Robotics.Dcl.Rapid.SymbolInfo(info.Name, info.SymbolUrl);
                            RapidDataInfo rdInfo = new RapidDataInfo(target_info);

                            rapidData = new RapidData(rdInfo);

                            // Reads the persistent value as a string and parses it into a
                            // RobTarget, whose external-axis values decide which axes are
                            // activated.
                            string robTargetStr = (string)rapidData.Read(RapidData.ValueType.Persistent);
                            target.FillFromString(robTargetStr);

                            // Runs once per call, on the first target that is read.
                            if (firstTime)
                            {
                                firstTime = false;
                                // The task is created from the first target's task name only when
                                // none exists yet; later calls reuse it even if the targets
                                // change.
                                if (null == _currentTask)
                                {
                                    _currentTask = new Task(new TaskInfo(rapidData.RapidDataInfo.TaskName));
                                }

                                // Fills _extJointState with the type of each of the six external
                                // axes; these entries then decide mm or degree tuning for every
                                // axis listed.
                                this._currentTask.GetExternalAxisJointState(maxNumberOfExternalAxis, this._extJointState);

                            }

                            // Adds this target's activated axes to the combo; the combo collects
                            // the union over all targets.
                            this._addExternalAxesFromRobtarget(target);

                            // Each RapidData is released as soon as its value has been read, and
                            // the field is nulled so the finally block does not release it twice.
                            if (null != rapidData)
                            {
                                rapidData.Dispose();
                                rapidData = null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the scan, and only the axes added up to that point remain
                // listed.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_addExternalAxes", ex);
            }
            finally
            {
                // Releases the RapidData of a target whose handling was interrupted by an
                // exception.
                if (null != rapidData)
                {
                    rapidData.Dispose();
                    rapidData = null;
                }
            }
        }

        /// <summary>
        /// Adds the external axes to the combo box
        /// that are activated in the robtarget
        /// varible, numbered 1 to 6.
        /// </summary>
        /// <param name="target">A RobTarget where the active external axes
        /// shall be taken from.</param>
        private void _addExternalAxesFromRobtarget(RobTarget target)
        {
            // An axis is listed if any target has it activated. For example, one target with a and
            // c activated and another with c and d give items 1, 3 and 4.
            try
            {
                // Add all activated external axes to the combo box

                ExtJoint extAxes = target.Extax;

                // An axis counts as activated unless its value equals EaxNotActivated, and the
                // Contains check stops a second target from adding the same number again.
                if (extAxes.Eax_a != EaxNotActivated
                    && !this._tuneExtCB.Items.Contains(1))
                {
                    // Axis numbers are added as boxed ints, which the click and selection handlers
                    // cast back to int.
                    this._tuneExtCB.Items.Add(1);
                }
                // Axis b is added as item 2 under the same rule.
                if (extAxes.Eax_b != EaxNotActivated
                    && !this._tuneExtCB.Items.Contains(2))
                {
                    this._tuneExtCB.Items.Add(2);
                }
                // Axis c is added as item 3.
                if (extAxes.Eax_c != EaxNotActivated
                    && !this._tuneExtCB.Items.Contains(3))
                {
                    this._tuneExtCB.Items.Add(3);
                }
                // Axis d is added as item 4.
                if (extAxes.Eax_d != EaxNotActivated
                    && !this._tuneExtCB.Items.Contains(4))
                {
                    this._tuneExtCB.Items.Add(4);
                }
                // Axis e is added as item 5.
                if (extAxes.Eax_e != EaxNotActivated
                    && !this._tuneExtCB.Items.Contains(5))
                {
                    this._tuneExtCB.Items.Add(5);
                }
                // Axis f is added as item 6.
                if (extAxes.Eax_f != EaxNotActivated
                    && !this._tuneExtCB.Items.Contains(6))
                {
                    this._tuneExtCB.Items.Add(6);
                }
                // Sorting keeps the numbers in ascending order whatever order the targets add them
                // in, so index 0 holds the lowest active axis.
                this._tuneExtCB.Sorted = true;
            }
            catch (Exception ex)
            {
                // Failures while reading the external axes of one target are reported here.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_addExternalAxesFromRobtarget", ex);
            }
        }

        /// <summary>
        /// Sets the incremental value for tuning. The units
        /// are mm for cartesian and degree for orientation.
        /// </summary>
        /// <param name="mode">Tune mode</param>
        private void _setIncrementMode(TuneMode mode)
        {
            // Clearing removes the selection as well; callers choose the matching index
            // afterwards.
            this._tuneIncrCB.Items.Clear();

            String degreeString = this._tpsRM.GetString("VIEWHE_TXT_DEG");

            // Both branches list 0.1, 0.5, 1 and 5 in the same order, so one index stands for the
            // same number in either unit. Each text begins with the number and a space, which
            // _tuneIncrCB_SelectedIndexChanged relies on when it parses.
            if (mode == TuneMode.Orient)
            {
                this._tuneIncrCB.Items.Add("0.1 " + degreeString);
                this._tuneIncrCB.Items.Add("0.5 " + degreeString);
                this._tuneIncrCB.Items.Add("1 " + degreeString);
                this._tuneIncrCB.Items.Add("5 " + degreeString);

            }
            else
            {
                // The mm texts match the entries created in InitializeComponent.
                this._tuneIncrCB.Items.Add("0.1 mm");
                this._tuneIncrCB.Items.Add("0.5 mm");
                this._tuneIncrCB.Items.Add("1 mm");
                this._tuneIncrCB.Items.Add("5 mm");
            }
        }

        /// <summary>
        /// Shows the delta XYZ values depending on the
        /// showDeltaXYZ value. If false then the ext.
        /// axes values are shown.
        /// </summary>
        /// <param name="showDeltaXYZ">If true show the XYZ delta
        /// values, else show the ext axs. delta values.</param>
        private void _showDeltaXYZ(bool showDeltaXYZ)
        {
            // The two groups are switched in opposite directions because they share positions: the
            // axis list sits where the coordinate combo is, and the axis row sits on the X row.
            try
            {
                // The coordinate combo is hidden in external-axis mode, but _tuneCoordSys keeps
                // its last value.
                this._tuneCoordSysCB.Visible = showDeltaXYZ;
                this._tuneCoordSysHeading.Visible = showDeltaXYZ;
                this._tuneExtCB.Visible = !showDeltaXYZ;
                this._tuneExtHeading.Visible = !showDeltaXYZ;
                this._tuneXLabel.Visible = showDeltaXYZ;
                this._tuneXNegative.Visible = showDeltaXYZ;
                this._tuneXPositive.Visible = showDeltaXYZ;
                this._tuneYLabel.Visible = showDeltaXYZ;
                this._tuneYNegative.Visible = showDeltaXYZ;
                this._tuneYPositive.Visible = showDeltaXYZ;
                this._tuneZLabel.Visible = showDeltaXYZ;
                this._tuneZNegative.Visible = showDeltaXYZ;
                this._tuneZPositive.Visible = showDeltaXYZ;
                this._tuneXVal.Visible = showDeltaXYZ;
                this._tuneYVal.Visible = showDeltaXYZ;
                this._tuneZVal.Visible = showDeltaXYZ;
                // The axis controls get the inverse of the flag, so exactly one of the two
                // overlapping sets is visible.
                this._tuneAxisLabel.Visible = !showDeltaXYZ;
                this._tuneAxisPositive.Visible = !showDeltaXYZ;
                this._tuneAxisNegative.Visible = !showDeltaXYZ;
                this._tuneAxisVal.Visible = !showDeltaXYZ;
            }
            catch (Exception ex)
            {
                // Failures while switching visibility are reported here.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_switchHiddenButtons", ex);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event on TuneCoordSysCB.  Adjusts the tune coordinate system to
        /// reflect the selection in TuneCoordSysCB.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneCoordSys_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The mapping follows the item order added in InitializeComponent: work object first,
            // tool second.
            try
            {
                // Index 0 selects WorkObject.
                if (this._tuneCoordSysCB.SelectedIndex == 0)
                {
                    this._tuneCoordSys = Controllers.RapidDomain.CoordinateSystemType.WorkObject;
                }
                else if (this._tuneCoordSysCB.SelectedIndex == 1)
                {
                    // Index 1 selects Tool; any other index leaves the earlier value in place.
                    this._tuneCoordSys = Controllers.RapidDomain.CoordinateSystemType.Tool;
                }
            }
            catch (Exception ex)
            {
                // Failures here leave the earlier coordinate system in place.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneCoordSys_SelectedIndexChanged", ex);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event on _tuneIncrCB.
        /// Changes the increment value depending on the tune mode.  If in cartesian mode, 
        /// sets the incoming value to a float and updates _cartesianIncr.  If in orient mode,
        /// updates _orientIncr.
        /// </summary>
        /// <param name="sender">The object that is handling the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void _tuneIncrCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The step is parsed from the text before the first space. For example, "0.5 mm" has
            // its space at index 3, Remove(3, 3) leaves "0.5", and _cartesianIncr becomes 0.5f.
            try
            {
                // A null selection, which can occur while the items are being replaced, makes the
                // next line throw, and the catch block below handles it.
                string incr = (string)this._tuneIncrCB.SelectedItem;
                int index = incr.IndexOf(' ');
                // The parsed value goes to the step of the current mode only, so mm and degree
                // steps are kept apart.
                if (this._tuneMode == TuneMode.Cartesian)
                {
                    // Parsed with the TpsCtrlHotEdit.NFI_US format provider, so the "." in the
                    // fixed texts is read as the decimal point.
                    _cartesianIncr = (float)Convert.ToDouble(incr.Remove(index, (incr.Length - index)), TpsCtrlHotEdit.NFI_US);
                }
                else if (this._tuneMode == TuneMode.Orient)
                {
                    // Same parsing for the degree step; "5 °"-style texts give 5.
                    _orientIncr = (float)Convert.ToDouble(incr.Remove(index, (incr.Length - index)), TpsCtrlHotEdit.NFI_US);
                }
            }
            catch (Exception ex)
            {
                // When parsing fails, the earlier step stays in effect.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "_tuneIncrCB_SelectedIndexChanged", ex);
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the component
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Releases the controller objects this control created before the base control is
            // disposed.
            try
            {

                // Skipped once the control is disposed, so a second call does nothing.
                if (!this.IsDisposed)
                {
                    // Managed objects are released only on an explicit dispose, not on the
                    // finalizer path.
                    if (disposing)
                    {
                        if (null != this._currentTask)
                        {
                            // The task created by _addExternalAxes is released and its field
                            // nulled.
                            this._currentTask.Dispose();
                            this._currentTask = null;
                        }
                        if (null != this._motion)
                        {
                            // The Motion created in the constructor is released the same way.
                            this._motion.Dispose();
                            this._motion = null;
                        }
                    }
                    // Base disposal runs on both paths once this control's own objects have been
                    // handled.
                    base.Dispose(disposing);
                }
            }
            catch (Exception ex)
            {
                // Errors during disposal go to ExceptionHelp.HandleException.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this, "Dispose", ex);
            }
        }

        #endregion

        #region Enums
        /// <summary>
        /// Values 0 and 1 equal the mode combo's first two indexes; the third entry, external axes
        /// at index 2, has no member here.
        /// </summary>
        private enum TuneMode
        {
            /// <summary>
            /// Steps in mm from _cartesianIncr; used for X/Y/Z translation and for linear external
            /// axes.
            /// </summary>
            Cartesian,
            /// <summary>
            /// Steps in degrees from _orientIncr; used for rotation about X/Y/Z and for rotating
            /// external axes.
            /// </summary>
            Orient
        }
        #endregion
    }
}
