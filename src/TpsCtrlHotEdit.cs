/*
 * Hosts the hot-edit screen, where an operator offsets robot targets of one controller task and
 * can restore or commit them. The select control (module/routine view or part view) feeds targets
 * into the choice list, and each list row shows the target's XYZ distance from its stored original
 * value. The tune control supplies translation, rotation and external-axis deltas. Apply, Restore
 * and Commit ask for confirmation, take motion mastership, merge adjacent targets into text spans
 * for the offset executer, run the operation and refresh the distances. UAS grants read at
 * construction decide whether each menu item does its work or only shows an access-denied box. Two
 * flags, _targetsSelected and _tuneValZero, together decide when Apply is enabled.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.XPath;
using System.Threading;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Settings;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.Data;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// TpsControl class that inherits the DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl class.
    /// </summary>
    public class TpsCtrlHotEdit : TpsControl
    {
        #region Private Variables

        /// <summary>
        /// Static, so every instance shares it, and each instance's InitializeControlData replaces
        /// it. It holds en-US number formatting so robtarget coordinates such as "10.5" parse with
        /// '.' as the decimal separator whatever the UI culture is.
        /// </summary>
        internal static System.Globalization.NumberFormatInfo NFI_US;
        private readonly String _taskName;
        /// <summary>
        /// Regular expression handed to TpsCtrlHotEditSelect to filter the module view. Only the
        /// four- and five-argument constructors set it, so otherwise it stays empty.
        /// </summary>
        private readonly String _filterPattern = String.Empty;

        /// <summary>
        /// True shows the part view instead of the module view. It also makes Apply pass seam, part
        /// and procedure names to the executer, and makes Close ask for confirmation while targets
        /// are listed.
        /// </summary>
        private readonly bool _partView;
        private bool _showCloseButton;
        /// <summary>
        /// Set when the choice list gets targets and cleared when it empties. Apply is enabled from
        /// TuneValNotZero only while this is true.
        /// </summary>
        private bool _targetsSelected;
        /// <summary>
        /// Mirrors whether the tune control's deltas are all zero. It starts true in
        /// InitializeControls, so Apply stays disabled until TuneValNotZero arrives.
        /// </summary>
        private bool _tuneValZero;
        /// <summary>
        /// Part name passed to the offset executer in part view. It comes from the select control
        /// or from an opened selection file, and is written into saved files.
        /// </summary>
        private String _selectedPart;

        /// <summary>
        /// Two controller objects are used. This one supplies mastership events, the controller
        /// name and current-master queries, and _dclController requests or releases mastership,
        /// checks UAS rights and reports the operating mode.
        /// </summary>
        private Controllers.Controller _controller;
        private Dcl.Controller _dclController;

        private TpsResourceManager _tpsRM;
        /// <summary>
        /// Value of the UASViewLevel setting, compared with UASViewLevelTypes.allmenus. When a
        /// right is missing, this decides whether the denied items stay visible (and then show the
        /// access-denied box) or are blanked out.
        /// </summary>
        private String _uasViewLevel = String.Empty;
        private RapidDataBrowser _rdBrowser;
        /// <summary>
        /// Created once by InitializeControls and reused by every Apply, Restore and Commit.
        /// </summary>
        private TpsCtrlHotEditOffsetExecute _offsetExecuter;
        /// <summary>
        /// Exists only while a selection-file dialog is open. FillChoiceListFromFileMng disposes it
        /// and sets it to null afterwards.
        /// </summary>
        private TpsCtrlHotEditFileManager _fileManager;

        private Panel _ctrlPanel;
        private TpsCtrlHotEditSelect _selectCtrl;
        private TpsCtrlHotEditTune _tuneCtrl;
        private TpsCtrlHotEditChoice _choiceCtrl;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _tuneWindowButton;
        private CommandBar _cmdBar;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miFile;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miNewSelection;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miOpenSelection;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miSaveSelection;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miBaseLine;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miRestoreSel;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miRestoreAll;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miCommitSel;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miCommitAll;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miApply;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miClose;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _miSeparator;

        /// <summary>
        /// A null grant means the user lacks that right. _grantEDIT gates the commit items,
        /// _grantMOD gates Apply and restore, and having neither locks the File menu too.
        /// </summary>
        private Dcl.Controller.Grant _grantEDIT;
        private Dcl.Controller.Grant _grantMOD;
        private TpsFPSystemSettings fpSystemSetting;
        /// <summary>
        /// Created lazily by msgbox_Apply_Closed, so that two Apply confirmations cannot run their
        /// offset sequences at the same time.
        /// </summary>
        private Object _lockObject;
        /// <summary>
        /// Last known motion mastership status. SetMastershipState updates it from events, from
        /// queries and optimistically after RequestMaster.
        /// </summary>
        private MastershipStatus _lastMaster;

        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor If no part or file views are required. This constructor will create a 
        /// TpsCtrlHotEdit controllerObject with only the Module and Rotuine views. 
        /// </summary>        
        /// <param name="HotEditController">The Controller for which this HotEditControl is created</param>
        /// <param name="TaskName">The Task Name for wich the HotEditControl is required</param>
        public TpsCtrlHotEdit(Controllers.Controller HotEditController, String TaskName)
            : this(HotEditController, TaskName, false)
        {
        }

        /// <summary>
        /// Constructor If Part view is required. This constructor will create a TpsCtrlHotEdit 
        /// controllerObject with the Part, Procedure and the Routine views. This constructor
        /// automatically sets the Close Button on the control.
        /// </summary>        
        /// <param name="HotEditController">The Controller for which this HotEditControl is created</param>
        /// <param name="TaskName">The Task Name for wich the HotEditControl is required</param>
        /// <param name="PartView">To select Part view for the SelCtrl</param>
        public TpsCtrlHotEdit(Controllers.Controller HotEditController, String TaskName, bool PartView)
        {
            // PartView drives both the view type and the close button, so the part view always
            // gets a Close item.
            this._taskName = TaskName;
            this._controller = HotEditController;
            _partView = PartView;
            _showCloseButton = PartView;

            // InitializeControlData must run after the fields above are set, because it builds the
            // select control from _taskName and chooses the view from _partView.
            InitializeControlData();
        }

        /// <summary>
        /// Constructor that take a Regular Expression to filter out modules from the module view. This
        /// type of constructor should be used with the control is to deisplay Rapid Modules created
        /// with the SystemModules Tool.
        /// </summary>
        /// <param name="HotEditController">The Controller for which this HotEditControl is created</param>
        /// <param name="TaskName">The Task Name for wich the HotEditControl is required</param>
        /// <param name="ShowCloseButton">To Add a close button to the Command Bar</param>
        /// <param name="RegExFilterPattern">String that takes the regular expression</param>
        public TpsCtrlHotEdit(Controllers.Controller HotEditController, String TaskName, bool ShowCloseButton, String RegExFilterPattern)
        {
            // _partView stays false here, so this overload always shows the module view, filtered
            // by the pattern.
            this._taskName = TaskName;
            this._controller = HotEditController;
            this._showCloseButton = ShowCloseButton;
            this._filterPattern = RegExFilterPattern;

            InitializeControlData();
        }

        /// <summary>
        /// Constructor that load an existing Selection File to the hotedit.
        /// <param name="HotEditController">The Controller for which this HotEditControl is created</param>
        /// <param name="TaskName">The Task Name for wich the HotEditControl is required</param>
        /// <param name="ShowCloseButton">To Add a close button to the Command Bar</param>
        /// <param name="RegExFilterPattern">String that takes the regular expression</param>
        /// <param name="ExistingSelectionFileName">File Path and the Selection file name</param>
        /// </summary>
        public TpsCtrlHotEdit(Controllers.Controller HotEditController, String TaskName, bool ShowCloseButton, String RegExFilterPattern, String ExistingSelectionFileName)
            : this(HotEditController, TaskName, ShowCloseButton, RegExFilterPattern)
        {
            // Only a non-empty file name triggers loading. An empty string leaves the choice list
            // as InitializeControls left it, which is empty.
            if (ExistingSelectionFileName != String.Empty)
            {
                try
                {
                    // The file manager is built to open the local file straight away.
                    // FillChoiceListFromFileMng disposes it and nulls the field in its finally
                    // block, so the field is null when this block ends.
                    using (_fileManager = new TpsCtrlHotEditFileManager(_controller, _taskName, TpsCtrlHotEditFileManager.ActionType.OpenExistingLocal, false, ExistingSelectionFileName))
                    {
                        FillChoiceListFromFileMng();
                    }
                }
                catch (Exception ex)
                {
                    // A file that fails to load is reported, but the control is still created and
                    // stays usable with an empty selection.
                    ExceptionHelp.HandleException(this, "Constructor with Exisitng File", ex);
                }
            }
        }

        /// <summary>
        /// Event that is fired when the control is closed.
        /// </summary>
        public event EventHandler Closed;

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Method to create a Selection file that can be loaded to the HotEdit at a later stage.
        /// </summary>
        /// <param name="SelectionFilePath">File path with the Selection file name</param>
        /// <param name="TaskName">Name of the current Task</param>
        /// <param name="ModuleName">Name of the Module in which the targets are located</param>
        /// <param name="RoutineName">Name of the Routine in which the targets are located</param>
        /// <param name="TargetNames">String Array of target names</param>
        public static void CreateSelectionFile(String SelectionFilePath, String TaskName, String ModuleName, String RoutineName, String[] TargetNames)
        {
            // An empty path silently creates nothing.
            if (SelectionFilePath != String.Empty)
            {
                try
                {
                    using (TpsCtrlHotEditFileManager fileManager = new TpsCtrlHotEditFileManager())
                    {
                        fileManager.CreateLocalSelectionFile(SelectionFilePath, TaskName, ModuleName, RoutineName, TargetNames);
                    }
                }
                catch (GeneralException ex)
                {
                    // Only the message is carried over into a plain Exception. Other exception
                    // types pass to the caller unchanged.
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Method to manually update teh delta values in the TPS
        /// </summary>
        public void UpdateDeltaValues()
        {
            // Recomputes the distance column for every listed target, from the current controller
            // values.
            try
            {
                UpdateOffsetValues();
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "UpdateDeltaValues", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "UpdateDeltaValues", ex);
            }
            finally { Cursor.Current = Cursors.Default; }
        }

        /// <summary>
        /// Property to access the in intenal OffsetExecute Object of the Hot Edit.
        /// </summary>
        public TpsCtrlHotEditOffsetExecute OffsetExecuteInstance
        {
            // Hands out the executer only while it reports pending sessions, and otherwise returns
            // null, so callers must check for null.
            get { return _offsetExecuter.PendingSessions ? _offsetExecuter : null; }
        }

        /// <summary>
        /// Last motion mastership status seen by this control. Other mastership resources never
        /// change it.
        /// </summary>
        public MastershipStatus LastMaster
        {
            get { return _lastMaster; }
        }

        /// <summary>
        /// Method to show the Program Change Message
        /// </summary>
        public void ShowProgramChangeMessage()
        {
            try
            {
                // With targets listed, the selection is cleared only after the user closes the OK
                // box, so they see why it vanished. With nothing listed it is cleared at once.
                if (_choiceCtrl.TargetList.Items.Count > 0)
                {
                    GTPUMessageBox.Show(Parent, new MessageBoxEventHandler(msgbox_ProgramChange_Closed),
                        _tpsRM.GetString("VIEWHE_TXT_CLEARMSG"), _tpsRM.GetString("COMMON_TXT_SYSINFOCAPTION"),
                        MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
                }
                else
                {
                    ClearAndUpdateAll();
                }
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "ShowProgramChangeMessage", gex);
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ShowProgramChangeMessage", ex);
            }
        }

        /// <summary>
        /// Method to show the Program Change Message on non-UI thread.
        /// This will be needed to show in case of servers.
        /// </summary>
        public void ShowProgramChangeMessage2()
        {
            try
            {
                // Queues ShowProgramChangeMessage2Internal on the thread that owns the control and
                // returns without waiting. This lets code on a non-UI thread, such as a server
                // callback, trigger the message.
                this.BeginInvoke(new ThreadStart(ShowProgramChangeMessage2Internal));
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "ShowProgramChangeMessage2", gex);
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ShowProgramChangeMessage2", ex);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Same logic as ShowProgramChangeMessage, but the box gets no owner. All exceptions go to
        /// HandleException, because nothing on the UI thread is waiting for them.
        /// </summary>
        private void ShowProgramChangeMessage2Internal()
        {
            try
            {
                if (_choiceCtrl.TargetList.Items.Count > 0)
                {
                    GTPUMessageBox.Show(null, new MessageBoxEventHandler(msgbox_ProgramChange_Closed),
                        _tpsRM.GetString("VIEWHE_TXT_CLEARMSG"), _tpsRM.GetString("COMMON_TXT_SYSINFOCAPTION"),
                        MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
                }
                else
                {
                    ClearAndUpdateAll();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "ShowProgramChangeMessage2Internal", ex);
            }
        }
        /// <summary>
        /// Fires whichever way the box is closed, since it has only an OK button, and clears the
        /// selection.
        /// </summary>
        private void msgbox_ProgramChange_Closed(Object sender, MessageBoxEventArgs e)
        {
            try
            {
                ClearAndUpdateAll();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "msgbox_ProgramChange_Closed", ex);
            }
        }

        /// <summary>
        /// The method intialize conntrol data objects.
        /// </summary>
        private void InitializeControlData()
        {
            try
            {
                // Built with user overrides off, so local number settings on the device cannot
                // change how coordinates are parsed.
                NFI_US = new CultureInfo("en-US", false).NumberFormat;
                if (_dclController == null) _dclController = new DRAVEVIO.Robotics.Dcl.Controller();
                // Dispose removes this subscription before dropping _controller.
                _controller.MastershipChanged += MastershipChanged;
                if (_tpsRM == null) _tpsRM = new TpsResourceManager();
                if (_rdBrowser == null) _rdBrowser = new RapidDataBrowser();
                fpSystemSetting = new TpsFPSystemSettings(string.Empty);

                // Must come last, because InitializeComponent reads _tpsRM, fpSystemSetting and
                // the Dcl controller set above.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlHotEdit", ex);
            }
        }

        /// <summary>
        /// Raised by the controller for any mastership resource. SetMastershipState ignores all but
        /// Motion.
        /// </summary>
        private void MastershipChanged(object sender, MastershipChangedEventArgs args)
        {
            try
            {
                SetMastershipState(args.Resource, args.Status);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "MastershipChanged", ex);
            }
        }

        /// <summary>
        /// Every mastership update goes through here, whether it comes from events, from
        /// UpdateMastershipStatus or from RequestMaster.
        /// </summary>
        private void SetMastershipState(Controllers.MastershipResource resource, MastershipStatus status)
        {
            // we only care about motion mastership for HE
            if (resource == Controllers.MastershipResource.Motion)
                this._lastMaster = status;
        }

        /// <summary>
        /// The method clears the selection and resets the tune control.
        /// </summary>
        private void ClearAndUpdateAll()
        {
            // ClearSelection rebuilds the views and menu states. The tune control is then reset
            // and its button disabled, because nothing is left to tune.
            try
            {
                ClearSelection();
                _tuneCtrl.Reset();
                _tuneWindowButton.Enabled = false;
            }
            catch (GeneralException gex)
            {
                // GeneralException goes back to the caller. Both program-change paths catch it and
                // report it there.
                ExceptionHelp.ReThrowException(this, "ClearAndUpdateAll", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ClearAndUpdateAll", ex);
            }

        }

        /// <summary>
        /// Lazily recreates the Dcl controller if it is null, for example after Dispose cleared it.
        /// Code that uses _dclController directly does not get this protection.
        /// </summary>
        private DRAVEVIO.Robotics.Dcl.Controller Controller
        {
            get
            {
                if (_dclController == null)
                {
                    _dclController = new DRAVEVIO.Robotics.Dcl.Controller();
                }
                return _dclController;
            }
        }

        /// <summary>
        /// Requests Motion master mastership from the HE and updates the state with the Mastership Status Changed event.
        /// This method is required because the UpdateMastershipStatus method blindly sets the state if Grant
        /// is given.
        /// </summary>
        /// <returns></returns>
        private bool RequestMaster()
        {
            // If this call throws, the return below is never reached. The caller's release flag
            // then stays false, and ReleaseMaster does nothing.
            Controller.RequestMaster(Dcl.MastershipResource.Motion);
            // Records Master at once instead of waiting for the MastershipChanged event, so
            // _lastMaster is up to date during the operation that follows.
            SetMastershipState(Controllers.MastershipResource.Motion, MastershipStatus.Master);
            // Always true when it returns, meaning mastership was asked for and must be released
            // in the caller's finally block.
            return true;
        }

        /// <summary>
        /// Callers pass the flag they got from RequestMaster, so mastership is released only if it
        /// was actually requested.
        /// </summary>
        private void ReleaseMaster(bool release)
        {
            if (release)
                Controller.ReleaseMaster(Dcl.MastershipResource.Motion);
        }

        private void UpdateMastershipStatus()
        {
            try
            {
                // we only require the motion master status here
                Controllers.MastershipResource resource = Controllers.MastershipResource.Motion;
                // Queries the motion master directly, so _lastMaster is right even before the
                // first MastershipChanged event arrives.
                MasterShip ms = _controller.GetCurrentMaster(resource);
                SetMastershipState(resource, ms.Status);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "UpdateMastershipStatus", ex);
            }
        }

        /// <summary>
        /// The method to intialize the TpsCtrlHotEd control and all the internal components.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                _selectedPart = String.Empty;
                _uasViewLevel = fpSystemSetting.GetProperty("UASViewLevel", "level");

                _grantMOD = Controller.CheckUASRights("UAS_RAPID_MODPOS");
                _grantEDIT = Controller.CheckUASRights("UAS_RAPID_EDIT");

                _ctrlPanel = new System.Windows.Forms.Panel();
                _ctrlPanel.Location = new System.Drawing.Point(0, 0);
                _ctrlPanel.Size = new System.Drawing.Size(640, 350);
                _ctrlPanel.BackColor = System.Drawing.Color.White;

                InitializeControls();

                //TpsCommandBar
                _cmdBar = new DRAVEVIO.Robotics.Tps.Windows.Forms.CommandBar();
                _cmdBar.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();

                if (_grantEDIT != null || _grantMOD != null)
                {
                    _miFile = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDFILE"));
                    _miFile.DockToRight = false;

                    _miNewSelection = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDNEWSEL"));
                    _miNewSelection.Click += new EventHandler(miNewSelection_Click);
                    _miFile.MenuItems.Add(_miNewSelection);

                    _miSeparator = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem("-");
                    _miFile.MenuItems.Add(_miSeparator);

                    _miOpenSelection = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDOPENSEL"));
                    _miOpenSelection.Click += new EventHandler(_miOpenSelection_Click);
                    _miFile.MenuItems.Add(_miOpenSelection);

                    _miSaveSelection = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDSAVESEL"));
                    _miSaveSelection.Click += new EventHandler(_miSaveSelection_Click);
                    _miSaveSelection.Enabled = false;
                    _miFile.MenuItems.Add(_miSaveSelection);

                    _cmdBar.Menu.MenuItems.Add(_miFile);

                    _miBaseLine = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDBASELINE"));
                    _miBaseLine.DockToRight = false;
                    _cmdBar.Menu.MenuItems.Add(_miBaseLine);
                    if (_grantMOD != null)
                    {
                        _miApply = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("COMMON_TXT_APPLY"));
                        _miApply.DockToRight = true;
                        _miApply.Click += new EventHandler(_miApply_Click);
                        _miApply.Enabled = false;
                        _cmdBar.Menu.MenuItems.Add(_miApply);

                        _miRestoreSel = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDRESTOORG"));
                        _miRestoreSel.Click += new EventHandler(miRestoreSel_Click);
                        _miRestoreSel.Enabled = false;
                        _miBaseLine.MenuItems.Add(_miRestoreSel);

                        _miRestoreAll = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDRESALLTOORG"));
                        _miRestoreAll.Click += new EventHandler(miRestoreAll_Click);
                        _miBaseLine.MenuItems.Add(_miRestoreAll);
                    }
                    else  // this if is when user does not have access to apply edits
                    {
                        _miApply = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("COMMON_TXT_APPLY"));
                        _miApply.DockToRight = true;
                        _miApply.Enabled = false;
                        _miApply.Click += new EventHandler(uas_click);
                        _miRestoreSel = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDRESTOORG"));
                        _miRestoreSel.Click += new EventHandler(uas_click);
                        _miRestoreSel.Enabled = false;
                        _miRestoreAll = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDRESALLTOORG"));
                        _miRestoreAll.Click += new EventHandler(uas_click);

                        _cmdBar.Menu.MenuItems.Add(_miApply);

                        if (_uasViewLevel.Equals(UASViewLevelTypes.allmenus.ToString()))
                        {
                            _miBaseLine.MenuItems.Add(_miRestoreSel);
                            _miBaseLine.MenuItems.Add(_miRestoreAll);
                        }
                        else
                        {
                            _miApply.Text = String.Empty;
                            _miApply.Enabled = false;
                        }
                    }

                    if (_grantEDIT != null)
                    {
                        _miCommitSel = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDCOMMITTOCUR"));
                        _miCommitSel.Click += new EventHandler(miCommitSel_Click);
                        _miCommitSel.Enabled = false;
                        _miBaseLine.MenuItems.Add(_miCommitSel);

                        _miCommitAll = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDCOMMITALLTOCURR"));
                        _miCommitAll.Click += new EventHandler(miCommitAll_Click);
                        _miBaseLine.MenuItems.Add(_miCommitAll);
                    }
                    else
                    {
                        _miCommitSel = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDCOMMITTOCUR"));
                        _miCommitSel.Click += new EventHandler(uas_click);
                        _miCommitSel.Enabled = false;
                        _miCommitAll = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDCOMMITALLTOCURR"));
                        _miCommitAll.Click += new EventHandler(uas_click);
                        if (_uasViewLevel.Equals(UASViewLevelTypes.allmenus.ToString()))
                        {
                            _miBaseLine.MenuItems.Add(_miCommitSel);
                            _miBaseLine.MenuItems.Add(_miCommitAll);
                        }
                    }
                }
                else
                {
                    _miFile = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDFILE"));
                    _miFile.DockToRight = false;

                    _miNewSelection = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDNEWSEL"));
                    _miNewSelection.Click += new EventHandler(uas_click);

                    _miSeparator = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem("-");

                    _miOpenSelection = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDOPENSEL"));
                    _miOpenSelection.Click += new EventHandler(uas_click);

                    _miSaveSelection = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDSAVESEL"));
                    _miSaveSelection.Click += new EventHandler(uas_click);
                    _miSaveSelection.Enabled = false;

                    _miBaseLine = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDBASELINE"));
                    _miBaseLine.DockToRight = false;

                    _miApply = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("COMMON_TXT_APPLY"));
                    _miApply.DockToRight = true;
                    _miApply.Enabled = false;
                    _miApply.Click += new EventHandler(uas_click);

                    _miRestoreSel = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDRESTOORG"));
                    _miRestoreSel.Click += new EventHandler(uas_click);
                    _miRestoreSel.Enabled = false;

                    _miRestoreAll = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDRESALLTOORG"));
                    _miRestoreAll.Click += new EventHandler(uas_click);

                    _miCommitSel = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDCOMMITTOCUR"));
                    _miCommitSel.Click += new EventHandler(uas_click);
                    _miCommitSel.Enabled = false;
                    _miCommitAll = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("VIEWHE_TXT_CMDCOMMITALLTOCURR"));
                    _miCommitAll.Click += new EventHandler(uas_click);

                    _cmdBar.Menu.MenuItems.Add(_miFile);
                    _cmdBar.Menu.MenuItems.Add(_miBaseLine);
                    _cmdBar.Menu.MenuItems.Add(_miApply);

                    if (_uasViewLevel.Equals(UASViewLevelTypes.allmenus.ToString()))
                    {
                        _miFile.MenuItems.Add(_miNewSelection);
                        _miFile.MenuItems.Add(_miSeparator);
                        _miFile.MenuItems.Add(_miOpenSelection);
                        _miFile.MenuItems.Add(_miSaveSelection);

                        _miBaseLine.MenuItems.Add(_miRestoreSel);
                        _miBaseLine.MenuItems.Add(_miRestoreAll);
                        _miBaseLine.MenuItems.Add(_miCommitSel);
                        _miBaseLine.MenuItems.Add(_miCommitAll);
                    }
                    else
                    {
                        _miFile.Text = String.Empty;
                        _miFile.Enabled = false;
                        _miBaseLine.Text = String.Empty;
                        _miBaseLine.Enabled = false;
                        _miApply.Text = String.Empty;
                        _miApply.Enabled = false;
                    }
                }

                if (_showCloseButton)
                {
                    _miClose = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString("COMMON_TXT_CLOSE"));
                    _miClose.DockToRight = true;
                    _miClose.Click += new EventHandler(miClose_Click);
                    _miClose.Enabled = true;
                    _cmdBar.Menu.MenuItems.Add(_miClose);
                }

                _cmdBar.Size = new System.Drawing.Size(_ctrlPanel.Width, 44);
                _cmdBar.Location = new System.Drawing.Point(0, _ctrlPanel.Height - 44);
                _ctrlPanel.Controls.Add(_cmdBar);

                _tuneWindowButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
                _tuneWindowButton.Location = new System.Drawing.Point(_ctrlPanel.Width - 278, (_ctrlPanel.Height - 33) - _cmdBar.Height - 1);
                _tuneWindowButton.Size = new System.Drawing.Size(277, 32);
                _tuneWindowButton.Enabled = false;
                _tuneWindowButton.Text = "<< " + _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEBTN");

                _tuneWindowButton.Click += new EventHandler(_tuneWindowButton_Click);

                _ctrlPanel.Controls.Add(_tuneWindowButton);

                Controls.Add(_ctrlPanel);

                this.ClientSize = new System.Drawing.Size(_ctrlPanel.Width, _ctrlPanel.Height);

                if (_grantEDIT == null && _grantMOD == null)
                {
                    String MsgLabel = _tpsRM.GetString("VIEWUAS_TXT_ACCDENIED");
                    String TextLabel = _tpsRM.GetString("VIEWHE_TXT_UASMSG");
                    GTPUMessageBox.Show(Parent, null, TextLabel, MsgLabel,
                                            MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
                }

                // inform user if the controller is in manual full speed mode
                if (_dclController.OperatingMode == Dcl.Controller.OperatingModeType.ManualFullSpeed)
                {
                    GTPUMessageBox.Show(null, null, _tpsRM.GetString("COMMON_TXT_INMANAULFULLSPEED"), _tpsRM.GetString("COMMON_TXT_INMANAULFULLSPEEDTITLE"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                }


                TafReflector.SubscribeCategory(this, HotEditUas_UpdateMenu, new String[] { "XML_FILE_CHANGED" });
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "InitializeComponent", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }

        }

        /// <summary>
        /// Called through TafReflector when an XML_FILE_CHANGED message arrives (subscribed at the
        /// end of InitializeComponent). Only users missing at least one grant have menus to
        /// rebuild. The grants themselves are not checked again, so only a new UASViewLevel value
        /// changes the menus.
        /// </summary>
        private void HotEditUas_UpdateMenu(object sender, TafReflectionMessage msg)
        {
            try
            {
                if (_grantMOD == null || _grantEDIT == null)
                {
                    // Reads the setting again so the modify methods below see the new view level.
                    _uasViewLevel = fpSystemSetting.GetProperty("UASViewLevel", "level");
                    modifyFileMenu();
                    modifyBaselineMenu();
                    modifyApplyCmd();
                }
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.ReThrowException(this, "HotEditUas_UpdateMenu", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "HotEditUas_UpdateMenu", ex);
            }
        }

        /// <summary>
        /// Only without the MOD grant, where Apply's handler is uas_click. At level allmenus its
        /// text comes back but it stays disabled. Otherwise it is blanked, so it shows as an empty,
        /// dead slot.
        /// </summary>
        private void modifyApplyCmd()
        {
            try
            {
                if (_grantMOD == null)
                {
                    if (_uasViewLevel.Equals(UASViewLevelTypes.allmenus.ToString()))
                    {
                        _miApply.Text = _tpsRM.GetString("COMMON_TXT_APPLY");
                        _miApply.Enabled = false;
                    }
                    else
                    {
                        _miApply.Text = String.Empty;
                        _miApply.Enabled = false;
                    }
                }
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.ReThrowException(this, "modifyApplyCmd", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "modifyApplyCmd", ex);
            }

        }

        /// <summary>
        /// Only when the user has no grant at all, where the File items are wired to uas_click. All
        /// four items are removed and then, at level allmenus, added back in their fixed order.
        /// Other levels leave the File menu blank and disabled.
        /// </summary>
        private void modifyFileMenu()
        {
            try
            {
                if (_grantMOD == null && _grantEDIT == null)
                {
                    _miFile.MenuItems.Remove(_miNewSelection);
                    _miFile.MenuItems.Remove(_miSeparator);
                    _miFile.MenuItems.Remove(_miOpenSelection);
                    _miFile.MenuItems.Remove(_miSaveSelection);
                    if (_uasViewLevel.Equals(UASViewLevelTypes.allmenus.ToString()))
                    {
                        // Save is disabled on re-add, matching how it was first built.
                        _miSaveSelection.Enabled = false;
                        _miFile.MenuItems.Add(_miNewSelection);
                        _miFile.MenuItems.Add(_miSeparator);
                        _miFile.MenuItems.Add(_miOpenSelection);
                        _miFile.MenuItems.Add(_miSaveSelection);

                        _miFile.Text = _tpsRM.GetString("VIEWHE_TXT_CMDFILE");
                        _miFile.Enabled = true;
                    }
                    else
                    {
                        _miFile.Text = String.Empty;
                        _miFile.Enabled = false;
                    }
                }
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.ReThrowException(this, "modifyFileMenu", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "modifyFileMenu", ex);
            }
        }

        /// <summary>
        /// Rebuilds the Baseline submenu for the rights missing. With no grant at all, every item
        /// is handled and the whole menu is shown or blanked. Without MOD only the restore pair,
        /// and without EDIT only the commit pair, is removed and, at level allmenus, added back at
        /// the end.
        /// </summary>
        private void modifyBaselineMenu()
        {
            try
            {
                if (_grantMOD == null && _grantEDIT == null)
                {
                    _miBaseLine.MenuItems.Remove(_miRestoreSel);
                    _miBaseLine.MenuItems.Remove(_miRestoreAll);
                    _miBaseLine.MenuItems.Remove(_miCommitSel);
                    _miBaseLine.MenuItems.Remove(_miCommitAll);

                    if (_uasViewLevel.Equals(UASViewLevelTypes.allmenus.ToString()))
                    {
                        // The per-selection items are re-added disabled, as when first built.
                        // RestoreAll and CommitAll keep their state.
                        _miCommitSel.Enabled = false;
                        _miRestoreSel.Enabled = false;
                        _miBaseLine.MenuItems.Add(_miRestoreSel);
                        _miBaseLine.MenuItems.Add(_miRestoreAll);
                        _miBaseLine.MenuItems.Add(_miCommitSel);
                        _miBaseLine.MenuItems.Add(_miCommitAll);
                        _miBaseLine.Text = _tpsRM.GetString("VIEWHE_TXT_CMDBASELINE");
                        _miBaseLine.Enabled = true;
                    }
                    else
                    {
                        _miBaseLine.Text = String.Empty;
                        _miBaseLine.Enabled = false;
                    }
                }
                else if (_grantMOD == null)
                {
                    _miBaseLine.MenuItems.Remove(_miRestoreSel);
                    _miBaseLine.MenuItems.Remove(_miRestoreAll);
                    if (_uasViewLevel.Equals(UASViewLevelTypes.allmenus.ToString()))
                    {
                        _miBaseLine.MenuItems.Add(_miRestoreSel);
                        _miBaseLine.MenuItems.Add(_miRestoreAll);
                    }
                }
                else
                {
                    _miBaseLine.MenuItems.Remove(_miCommitSel);
                    _miBaseLine.MenuItems.Remove(_miCommitAll);
                    if (_uasViewLevel.Equals(UASViewLevelTypes.allmenus.ToString()))
                    {
                        _miBaseLine.MenuItems.Add(_miCommitSel);
                        _miBaseLine.MenuItems.Add(_miCommitAll);
                    }
                }
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.ReThrowException(this, "modifyBaselineMenu", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "modifyBaselineMenu", ex);
            }
        }

        /// <summary>
        /// Builds the child controls on the first call and resets them on later calls, which
        /// ClearSelection makes. Select must exist before choice, and choice before tune, because
        /// each later one uses the one before it.
        /// </summary>
        private void InitializeControls()
        {
            try
            {
                // Refreshes _lastMaster each time the controls are (re)initialised.
                UpdateMastershipStatus();

                if (_offsetExecuter == null)
                {
                    // Created once and kept across ClearSelection calls.
                    _offsetExecuter = new TpsCtrlHotEditOffsetExecute(_controller, _taskName);
                }

                // On the first call the field is null and not in the panel, so the control is
                // built. Later calls reuse it.
                if (!_ctrlPanel.Controls.Contains(_selectCtrl))
                {
                    _selectCtrl = new TpsCtrlHotEditSelect(_controller.Name, _taskName, _filterPattern);

                    _selectCtrl.Location = new System.Drawing.Point(0, 0);

                    _selectCtrl.ObjectSelected += new EventHandler(_selectCtrl_ObjectSelected);
                    _selectCtrl.PrimarySelectedChanged += new EventHandler(_selectCtrl_PrimarySelectedChanged);
                    _selectCtrl.ObjectActivated += new EventHandler(_selectCtrl_ObjectActivated);

                    _ctrlPanel.Controls.Add(_selectCtrl);
                }

                if (!_ctrlPanel.Controls.Contains(_choiceCtrl))
                {
                    _choiceCtrl = new TpsCtrlHotEditChoice();
                    // Placed just right of the select control, so _selectCtrl must already exist.
                    _choiceCtrl.Location = new System.Drawing.Point(_selectCtrl.Width + 1, 0);

                    _choiceCtrl.TargetRemoved += new EventHandler(_choiceCtrl_TargetRemoved);
                    _choiceCtrl.TargetActivated += new EventHandler(_choiceCtrl_TargetActivated);

                    _ctrlPanel.Controls.Add(_choiceCtrl);

                }

                _targetsSelected = false;

                if (!_ctrlPanel.Controls.Contains(_tuneCtrl))
                {
                    // Given the choice list's Items collection, so _choiceCtrl has to be created
                    // first.
                    _tuneCtrl = new TpsCtrlHotEditTune(_choiceCtrl.TargetList.Items);

                    // Sits over the other controls and starts hidden. _tuneWindowButton_Click
                    // shows it and brings it to the front.
                    _tuneCtrl.Location = new System.Drawing.Point(0, 18);

                    _tuneCtrl.TuneValZero += new EventHandler(_tuneCtrl_TuneValZero);
                    _tuneCtrl.TuneValNotZero += new EventHandler(_tuneCtrl_TuneValNotZero);
                    _ctrlPanel.Controls.Add(_tuneCtrl);

                }

                // Apply stays disabled until the tune control reports a non-zero delta.
                _tuneValZero = true;

                _tuneCtrl.Visible = false;
                _choiceCtrl.TargetList.Items.Clear();

                // The view is deleted and then rebuilt, part or module according to _partView, so
                // a program change or new selection shows fresh content.
                _selectCtrl.DeleteView();

                if (_partView)
                    _selectCtrl.PopulatePartView();
                else
                    _selectCtrl.PopulateModuleView();
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "InitializeControls", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "InitializeControls", ex);
            }
        }

        /// <summary>
        /// The Method Clears the selection, selection list and the variables involved in creating
        /// the selection.
        /// </summary>
        private void ClearSelection()
        {
            try
            {
                InitializeControls();

                // The menus return to their no-selection state. New and Open are enabled, and the
                // items that need a selection are disabled. RestoreAll and CommitAll are left
                // alone, because they do not depend on the list.
                EnableMenuItem(MenuItems.NewSelection);
                EnableMenuItem(MenuItems.OpenSelection);

                DisableMenuItem(MenuItems.SaveSelection);
                DisableMenuItem(MenuItems.RestoreSelection);
                DisableMenuItem(MenuItems.CommitSelection);
                DisableMenuItem(MenuItems.Apply);
                // _miClose is null when no close button was requested. EnableMenuItem skips null
                // items, so this is harmless then.
                EnableMenuItem(MenuItems.Close);
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "ClearSelection", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ClearSelection", ex);
            }
        }

        /// <summary>
        /// Enum of all the Menu Items
        /// </summary>
        private enum MenuItems
        {
            /// <summary>
            /// Only the switch in EnableMenuItem reads these values, and each one maps to one _mi
            /// field.
            /// </summary>
            NewSelection,
            OpenSelection,
            SaveSelection,
            RestoreSelection,
            RestoreAll,
            CommitSelection,
            CommitAll,
            Apply,
            Close
        }

        /// <summary>
        /// Enables or disables the passed Menu Item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="enable"></param>
        private void EnableMenuItem(MenuItems item, bool enable)
        {
            // Looks up the menu item field for the enum value and sets Enabled on it.
            try
            {
                DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem guiItem = null;

                switch (item)
                {
                    case MenuItems.NewSelection:
                        guiItem = this._miNewSelection;
                        break;
                    case MenuItems.OpenSelection:
                        guiItem = this._miOpenSelection;
                        break;
                    case MenuItems.SaveSelection:
                        guiItem = this._miSaveSelection;
                        break;
                    case MenuItems.RestoreSelection:
                        guiItem = this._miRestoreSel;
                        break;
                    case MenuItems.RestoreAll:
                        guiItem = this._miRestoreAll;
                        break;
                    case MenuItems.CommitSelection:
                        guiItem = this._miCommitSel;
                        break;
                    case MenuItems.CommitAll:
                        guiItem = this._miCommitAll;
                        break;
                    case MenuItems.Apply:
                        guiItem = this._miApply;
                        break;
                    case MenuItems.Close:
                        guiItem = this._miClose;
                        break;
                }

                // Items that were never created, such as _miClose without a close button, are
                // skipped.
                if (guiItem != null) guiItem.Enabled = enable;
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "EnableMenuItem", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "EnableMenuItem", ex);
            }
        }
        /// <summary>
        /// Enable the passed Menu Item
        /// </summary>
        /// <param name="item">A MenuItems enum</param>
        private void EnableMenuItem(MenuItems item)
        {
            EnableMenuItem(item, true);
        }

        /// <summary>
        /// Disable the passed Menu Item
        /// </summary>
        /// <param name="item">A MenuItems enum</param>
        private void DisableMenuItem(MenuItems item)
        {
            EnableMenuItem(item, false);
        }

        /// <summary>
        /// Fills in the Offset Executer object with values for offsetting the targets
        /// </summary>
        private void LoadOffsetExecuter()
        {
            // Turns the choice list into text spans for the offset executer. Each run of rows
            // whose later rows are marked Subsequent becomes one span, reaching from the first
            // row's start to the last row's end. For example, rows A (not subsequent), B
            // (subsequent) and C (not subsequent) give two spans: A's start to B's end, and then C
            // alone.
            try
            {
                bool nextSubsequent;
                bool firstTarget = true;
                TargetInfo currentTargetInfo = null;
                TextPos textPos = null;
                TargetInfoSequential targetInfoSeq = null;
                TargetInfoSequential newTargetInfoSeq = null;

                foreach (DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item in _choiceCtrl.TargetList.Items)
                {
                    if (firstTarget)
                    {
                        // Remembers the first row of the run. Its name, URL and start position
                        // stand for the whole span.
                        targetInfoSeq = (TargetInfoSequential)item.Tag;
                        firstTarget = false;
                    }

                    // Looks ahead one row. The last row has no successor, so it always closes the
                    // current run.
                    if (item.Index < _choiceCtrl.TargetList.Items.Count - 1)
                    {
                        nextSubsequent = ((TargetInfoSequential)_choiceCtrl.TargetList.Items[item.Index + 1].Tag).Subsequent;
                    }
                    else
                    {
                        nextSubsequent = false;
                    }

                    // The next row starts a new run, or there is none, so the current run is
                    // written out.
                    if (nextSubsequent == false)
                    {
                        // A fresh TextPos is built from the first row's range, so the end can be
                        // widened without touching the list rows' own ranges.
                        textPos = new TextPos(targetInfoSeq.TextRange.ModuleInfo, targetInfoSeq.TextRange.StartRow, targetInfoSeq.TextRange.StartColumn, targetInfoSeq.TextRange.EndRow, targetInfoSeq.TextRange.EndColumn);
                        currentTargetInfo = new TargetInfo(targetInfoSeq.Name, targetInfoSeq.Url, textPos);
                        newTargetInfoSeq = new TargetInfoSequential(currentTargetInfo);
                        // The span ends where the current row, the last of the run, ends.
                        newTargetInfoSeq.TextRange.EndRow = ((TargetInfoSequential)item.Tag).TextRange.EndRow;
                        newTargetInfoSeq.TextRange.EndColumn = ((TargetInfoSequential)item.Tag).TextRange.EndColumn;
                        _offsetExecuter.TargetInfoList.Add(newTargetInfoSeq);

                        // The next row starts a new run.
                        firstTarget = true;
                    }
                }
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "LoadOffsetExecuter", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "LoadOffsetExecuter", ex);
            }
        }

        /// <summary>
        /// Returns the straight-line XYZ distance between a target's stored original value and its
        /// current value on the controller. Orientation is ignored. For example, original (100, 0,
        /// 0) and current (103, 4, 0) give sqrt(9 + 16 + 0) = 5.
        /// </summary>
        private float CalculateTargetOffset(TargetInfo ti)
        {
            float offsetVal = 0;
            TargetData origTarData = null;

            try
            {
                String OriginalValue = String.Empty;
                String CurrentValue = String.Empty;

                Pos origPos = new Pos();
                Pos currentPos = new Pos();

                origTarData = new TargetData(ti);

                try
                {
                    origTarData.GetOriginalValue(ref OriginalValue);
                }
                catch (GeneralException gex)
                {
                    // FileNotFound from GetOriginalValue is treated as no stored original, and the
                    // distance is reported as 0. The finally block still disposes the TargetData.
                    if (gex.HResult == (int)ReturnCodeRobAPI.FileNotFound)
                    {
                        return 0;
                    }
                    else
                    {
                        // Any other failure is rethrown with the target name added, so the user
                        // can see which target failed.
                        ExceptionHelp.ReThrowException(this, "CalculateTargetOffset", gex, String.Format("Failed to get original value for target '{0}'", origTarData.TargetInfo.Name));
                    }
                }

                origPos = GetPosFromRobTargetString(OriginalValue);

                // The current value is read by the controller ID joined to the symbol URL with
                // '/'.
                CurrentValue = _rdBrowser.ReadCurrentValue(ti.TextRange.ModuleInfo.TaskInfo.ControllerID + "/" + ti.SymbolUrl);

                currentPos = GetPosFromRobTargetString(CurrentValue);

                offsetVal = (float)(System.Math.Sqrt(((origPos.X - currentPos.X) * (origPos.X - currentPos.X)) + ((origPos.Y - currentPos.Y) * (origPos.Y - currentPos.Y)) + ((origPos.Z - currentPos.Z) * (origPos.Z - currentPos.Z))));
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.ReThrowException(this, "CalculateTargetOffset", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "CalculateTargetOffset", ex);
            }
            finally
            {
                // The TargetData is disposed on every path, including the early return of 0.
                if (origTarData != null)
                {
                    origTarData.Dispose();
                    origTarData = null;
                }
            }

            return offsetVal;
        }

        /// <summary>
        /// Pulls X, Y and Z out of the first sub-value of a robtarget string. For example, a first
        /// sub-value "[10.5,20,30]" loses its first and last character to become "10.5,20,30". The
        /// commas at index 4 and 7 then split it into "10.5", "20" and "30".
        /// </summary>
        private Pos GetPosFromRobTargetString(string RobTargetVal)
        {
            Pos pos = new Pos();
            try
            {
                string hlpString = String.Empty;
                string firststring = String.Empty;
                string secondstring = String.Empty;
                string thirdstring = String.Empty;

                int comma_pos = 0;
                int last_comma_pos = 0;

                ArrayList subvalues = RapidDataConverter.GetSubValues2(RobTargetVal, false);
                hlpString = subvalues[0].ToString();
                // Removes the first and last character, the brackets around the position.
                hlpString = hlpString.Substring(1, hlpString.Length - 2);

                // Splits on the first and last comma, so the middle part is everything between
                // them and the method expects exactly three numbers.
                comma_pos = hlpString.IndexOf(",");
                last_comma_pos = hlpString.LastIndexOf(",");

                firststring = hlpString.Substring(0, comma_pos);
                secondstring = hlpString.Substring(comma_pos + 1, (last_comma_pos - comma_pos - 1));
                thirdstring = hlpString.Substring((last_comma_pos + 1), (hlpString.Length - last_comma_pos - 1));

                // Parsed with the en-US format, so '.' is always the decimal separator.
                pos.X = (float)Convert.ToDouble(firststring, NFI_US);
                pos.Y = (float)Convert.ToDouble(secondstring, NFI_US);
                pos.Z = (float)Convert.ToDouble(thirdstring, NFI_US);
            }
            catch (System.Exception ex)
            {

                ExceptionHelp.GenerateException(this, "GetPosFromRobTargetString", ex);
            }

            // If parsing failed and the handler returned, the result is a new Pos without the
            // parsed coordinates.
            return pos;
        }

        /// <summary>
        /// Method to update the delta values in the ChoiceCtrl
        /// </summary>
        private void UpdateOffsetValues()
        {
            try
            {
                float offset;

                // Each row's tag is passed where a TargetInfo is expected. SubItems[1] exists
                // because every row gets its distance sub-item when added.
                foreach (DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem choiceItem in _choiceCtrl.TargetList.Items)
                {
                    offset = 0;

                    offset = CalculateTargetOffset((TargetInfo)choiceItem.Tag);

                    // Below 10 the distance shows one decimal, and otherwise it is rounded to a
                    // whole number. For example, 3.46 shows "3.5" and 12.7 shows "13". A value
                    // such as 9.96 still takes the one-decimal branch and shows "10.0".
                    if (offset < 10)
                    {
                        choiceItem.SubItems[1].Text = offset.ToString("N1");
                    }
                    else
                    {
                        choiceItem.SubItems[1].Text = offset.ToString("N0");
                    }
                }
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "UpdateOffsetValues", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "UpdateOffsetValues", ex);
            }

        }

        /// <summary>
        /// When ever a selection file is used for HE we need to fill in the choice list otherwise
        /// there would be no way the user would know what targets were used to produce the deltas.
        /// Also the Tune window button needs to be made visible/enabled here.
        /// </summary>
        private void FillChoiceListFromFileMng()
        {
            try
            {
                Single offset = 0;

                // Only Open and OpenExistingLocal fill the list. After SaveAs the list is left as
                // is, but the file manager is still sent back and disposed below.
                if (_fileManager.Action == TpsCtrlHotEditFileManager.ActionType.Open || _fileManager.Action == TpsCtrlHotEditFileManager.ActionType.OpenExistingLocal)
                {
                    // A loaded file replaces the current list instead of adding to it.
                    _choiceCtrl.TargetList.Items.Clear();
                    foreach (TargetInfoSequential tiSeq in _fileManager.TargetInfoSeqCol)
                    {
                        DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem();
                        item.Text = tiSeq.Name;
                        item.Tag = tiSeq;
                        // Distances are recomputed from the controller now, so they reflect
                        // current values rather than anything stored in the file.
                        offset = CalculateTargetOffset(tiSeq);
                        if (offset < 10)
                        {
                            item.SubItems.Add(offset.ToString("N1"));
                        }
                        else
                        {
                            item.SubItems.Add(offset.ToString("N0"));
                        }

                        item.SubItems[1].ForeColor = System.Drawing.Color.IndianRed;
                        _choiceCtrl.TargetList.Items.Add(item);
                    }

                    // Same post-selection state as _selectCtrl_ObjectSelected. The tune button
                    // turns on, and Apply is enabled only if the tune deltas are already non-zero.
                    _targetsSelected = true;
                    _tuneWindowButton.Enabled = true;
                    // The part name comes from the file, so later Apply, Restore and Commit in
                    // part view use it.
                    _selectedPart = _fileManager.PartName;
                    if (!_tuneValZero) EnableMenuItem(MenuItems.Apply);
                    EnableMenuItem(MenuItems.SaveSelection);
                    EnableMenuItem(MenuItems.RestoreSelection);
                    EnableMenuItem(MenuItems.CommitSelection);
                }
                // Runs for every action, so the file dialog is moved behind the main panel before
                // it is disposed.
                _fileManager.SendToBack();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "FillChoiceListFromFileMng", ex);
            }
            finally
            {
                // The file manager is disposed and cleared on every path, so Open and Save each
                // create a new one.
                if (_fileManager != null)
                {
                    _fileManager.Dispose();
                    _fileManager = null;
                }
            }
        }


        /// <summary>
        /// Raises the Closed event
        /// </summary>
        private void OnClosed()
        {
            // Raised only when someone subscribed. The control does not close or dispose itself.
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Control Events

        /// <summary>
        /// Adds the targets picked in the select control to the choice list, in program order.
        /// prevObjName and nextObjName name the selected block's neighbours. When one of them is
        /// already listed, the new row goes next to it and is marked Subsequent, so
        /// LoadOffsetExecuter will merge it into one span. Rows already listed are skipped.
        /// </summary>
        private void _selectCtrl_ObjectSelected(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                ArrayList selectedObjects;
                String prevObjName = String.Empty;
                String nextObjName = String.Empty;

                DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem targetListItem;

                TargetInfo selectedTargetInfo;
                TargetInfoSequential selectedTargetInfoSeq;
                TargetInfoSequential selectedTargetInfoSeqMod;

                bool targetInfoExists = false;
                bool setSubsequent = false;

                float targetOffset = 0;

                int objectIndex = 0;
                int itemIndex = 0;
                int insertPos = 0;

                // Returns the picked objects together with the names of the objects just before
                // and just after the picked block.
                selectedObjects = _selectCtrl.GetCurrentSelection(out prevObjName, out nextObjName);

                for (objectIndex = 0; objectIndex < selectedObjects.Count; objectIndex++)
                {
                    // String entries in the selection are skipped. Only TargetInfoSequential
                    // entries are processed.
                    if (!(selectedObjects[objectIndex] is String))
                    {
                        selectedTargetInfoSeq = (TargetInfoSequential)selectedObjects[objectIndex];
                        selectedTargetInfo = new TargetInfo(selectedTargetInfoSeq.Name, selectedTargetInfoSeq.Url, selectedTargetInfoSeq.TextRange);

                        // The list gets its own copy of the target, so changes to Subsequent on
                        // the row do not reach the select control's object.
                        selectedTargetInfoSeqMod = new TargetInfoSequential(selectedTargetInfo);
                        selectedTargetInfoSeqMod.Subsequent = selectedTargetInfoSeq.Subsequent;

                        // A target that does not follow the one before it breaks the run, and
                        // setSubsequent remembers that for the next target added.
                        if (!selectedTargetInfoSeqMod.Subsequent)
                        {
                            setSubsequent = true;
                        }

                        // The last picked object is always marked as ending a run.
                        if (objectIndex == selectedObjects.Count - 1)
                        {
                            selectedTargetInfoSeqMod.Subsequent = false;
                        }

                        // An entry named "*" is not added, but it breaks the run like a
                        // non-subsequent target.
                        if (selectedTargetInfoSeqMod.Name != "*")
                        {
                            targetListItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem();

                            itemIndex = 0;
                            insertPos = -1;

                            // Scans the current rows for a duplicate and for the block's
                            // neighbours. When both neighbours match, the later match in the list
                            // decides insertPos.
                            foreach (DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem testItem in _choiceCtrl.TargetList.Items)
                            {
                                if (testItem.Text == selectedTargetInfoSeq.Name)
                                {
                                    targetInfoExists = true;
                                    break;
                                }

                                // The previous neighbour is listed, so the new row continues its
                                // run and goes right after it.
                                if (testItem.Text == prevObjName)
                                {
                                    selectedTargetInfoSeqMod.Subsequent = true;
                                    insertPos = itemIndex + 1;
                                }
                                else
                                {
                                    // The next neighbour is listed, so that row now continues the
                                    // new one and the new row goes just before it.
                                    if (testItem.Text == nextObjName)
                                    {
                                        ((TargetInfoSequential)testItem.Tag).Subsequent = true;
                                        insertPos = itemIndex;
                                    }
                                }
                                itemIndex = itemIndex + 1;
                            }

                            // Duplicates are not added again, and the next added target starts a
                            // new run.
                            if (targetInfoExists)
                            {
                                targetInfoExists = false;
                                setSubsequent = true;

                            }
                            else
                            {
                                if (setSubsequent)
                                {
                                    // After a break, the select control's own object is marked
                                    // non-subsequent, while the row keeps the copy's flag.
                                    selectedTargetInfoSeq.Subsequent = false;
                                    setSubsequent = false;
                                }

                                targetListItem.Text = selectedTargetInfoSeqMod.Name;
                                targetListItem.Tag = selectedTargetInfoSeqMod;

                                // The distance uses the original object, whose text range is the
                                // same one given to the copy.
                                targetOffset = CalculateTargetOffset(selectedTargetInfoSeq);

                                if (targetOffset < 10)
                                {
                                    targetListItem.SubItems.Add(targetOffset.ToString("N1"));
                                }
                                else
                                {
                                    targetListItem.SubItems.Add(targetOffset.ToString("N0"));
                                }

                                targetListItem.SubItems[1].ForeColor = System.Drawing.Color.IndianRed;

                                // With no listed neighbour the row is appended, and otherwise it
                                // is inserted next to its neighbour.
                                if (insertPos < 0)
                                {
                                    _choiceCtrl.TargetList.Items.Add(targetListItem);
                                }
                                else
                                {
                                    _choiceCtrl.TargetList.Items.Insert(insertPos, targetListItem);
                                }
                            }
                        }
                        else
                        {
                            setSubsequent = true;
                        }
                    }
                }
                // These state changes run even when every picked target was a duplicate or
                // skipped.
                this._targetsSelected = true;
                _tuneWindowButton.Enabled = true;

                if (_partView) _selectedPart = _selectCtrl.SelectedPart;
                // Apply needs targets and a non-zero tune delta. _tuneValZero covers the second
                // condition.
                if (!_tuneValZero) EnableMenuItem(MenuItems.Apply);
                EnableMenuItem(MenuItems.SaveSelection);
                EnableMenuItem(MenuItems.RestoreSelection);
                EnableMenuItem(MenuItems.CommitSelection);
            }
            catch (GeneralException gex)
            {
                ReturnCodeRobAPI errCode = (ReturnCodeRobAPI)gex.HResult;
                // MotionPointerNotActive gets its own explanatory box instead of the generic error
                // handler.
                if (errCode == ReturnCodeRobAPI.MotionPointerNotActive)
                {
                    string msgLabel = _tpsRM.GetString("VIEWINFO_TXT_TAF_ABBMENU");
                    string TextLabel = _tpsRM.GetString("VIEWRCO_TXT_MPNOTACTIVEREJECT");
                    GTPUMessageBox.Show(Parent, null, TextLabel, msgLabel,
                                            MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
                }
                else
                {
                    ExceptionHelp.HandleException(this, "_selectCtrl_ObjectSelected", gex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_selectCtrl_ObjectSelected", ex);
            }
            finally
            {
                // Restores the cursor set at the start, whichever way the handler exits.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Activating an entry in the select control clears the choice list's selection, so only
        /// one list shows an active item.
        /// </summary>
        private void _selectCtrl_ObjectActivated(object sender, EventArgs e)
        {
            try
            {
                _choiceCtrl.TargetList.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_selectCtrl_ObjectActivated", ex);
            }
        }

        /// <summary>
        /// The reverse of _selectCtrl_ObjectActivated: activating a listed target removes the
        /// select control's activation mark.
        /// </summary>
        private void _choiceCtrl_TargetActivated(object sender, EventArgs e)
        {
            try
            {
                _selectCtrl.UnmarkActivation();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_choiceCtrl_ObjectActivated", ex);
            }
        }

        /// <summary>
        /// A new primary selection in the select control empties the choice list.
        /// </summary>
        private void _selectCtrl_PrimarySelectedChanged(object sender, EventArgs e)
        {
            try
            {
                _choiceCtrl.TargetList.Items.Clear();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_choiceCtrl_ObjectActivated", ex);
            }
        }

        /// <summary>
        /// Toggles the tune panel. Showing it brings it to the front, resets it and flips the arrow
        /// in the button text. Hiding it sends it back. _choiceCtrl_TargetRemoved also calls this
        /// handler to close the panel when the list empties.
        /// </summary>
        private void _tuneWindowButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!_tuneCtrl.Visible)
                {
                    _tuneCtrl.Visible = true;

                    _tuneCtrl.Show();
                    _tuneCtrl.BringToFront();

                    // Reset is called every time the panel is shown.
                    _tuneCtrl.Reset();
                    _tuneWindowButton.Text = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEBTN") + " >>";

                    _choiceCtrl.TargetList.SelectedIndex = -1;
                }
                else
                {
                    _tuneCtrl.Visible = false;
                    _tuneCtrl.Hide();
                    _tuneCtrl.SendToBack();
                    _tuneWindowButton.Text = "<< " + _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEBTN");
                }
            }
            catch (GeneralException gex)
            {
                ReturnCodeRobAPI errCode = (ReturnCodeRobAPI)gex.HResult;
                // GENAPI_BAD_FILENAME is reported with the mastership-failure texts, and Apply is
                // disabled with the tune control reset.
                if (errCode == ReturnCodeRobAPI.GENAPI_BAD_FILENAME)
                {
                    GTPUMessageBox.Show(Parent, null, _tpsRM.GetString("VIEWRCO_TXT_REQMASTERFAILED"),
                                            _tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION"), MessageBoxIcon.Hand, MessageBoxButtons.OK);
                    DisableMenuItem(MenuItems.Apply);
                    _tuneCtrl.Reset();
                }
                else
                {
                    ExceptionHelp.HandleException(this, "_tuneWindowButton_Click", gex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_tuneWindowButton_Click", ex);
            }
        }


        /// <summary>
        /// Asks for confirmation only when targets are listed. An empty list is reset straight
        /// away.
        /// </summary>
        private void miNewSelection_Click(object sender, EventArgs e)
        {
            try
            {
                if (_choiceCtrl.TargetList.Items.Count > 0)
                {
                    GTPUMessageBox.Show(Parent, new MessageBoxEventHandler(msgbox_NewSel_Closed), _tpsRM.GetString("VIEWHE_TXT_CTRLCLRSELMSG"),
                                            _tpsRM.GetString("VIEWHE_TXT_CTRLCLRSELCAP"), MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo);
                }
                else
                {
                    ClearSelection();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "miNewSelection_Click", ex);
            }
        }

        private void msgbox_NewSel_Closed(Object sender, MessageBoxEventArgs e)
        {
            try
            {
                // Only Yes clears. The tune button is disabled too, because no targets remain.
                if (e.DialogResult == DialogResult.Yes)
                {
                    ClearSelection();
                    _tuneWindowButton.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "miNewSelection_Click", ex);
            }
        }

        /// <summary>
        /// Checks the operating mode first, then shows the deltas for confirmation. The work itself
        /// runs in msgbox_Apply_Closed only after the user answers Yes.
        /// </summary>
        private void _miApply_Click(object sender, EventArgs e)
        {
            try
            {
                // Do not allow editing if the controller is in manual full speed mode
                if (_dclController.OperatingMode == Dcl.Controller.OperatingModeType.ManualFullSpeed)
                {
                    // In manual full speed the Baseline menu is disabled and nothing is offset.
                    this._miBaseLine.Enabled = false;
                    GTPUMessageBox.Show(null, null, _tpsRM.GetString("COMMON_TXT_INMANAULFULLSPEED"), _tpsRM.GetString("COMMON_TXT_INMANAULFULLSPEEDTITLE"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }

                Pos delTrans = new Pos();
                Pos delRot = new Pos();
                ExtJoint delJnt = new ExtJoint();
                String Message = String.Empty;

                delTrans = _tuneCtrl.deltaTrans;
                delRot = _tuneCtrl.deltaRot;
                delJnt = _tuneCtrl.deltaExtAxis;
                String labelText = _tpsRM.GetString("VIEWHE_TXT_CTRLVERIFYMSG");
                // The resource text receives twelve values in this order: translation X, Y, Z,
                // rotation X, Y, Z, then external axes a to f, each with one decimal. So it is
                // expected to use placeholders {0} to {11}.
                Message = String.Format(labelText, delTrans.X.ToString("N1"), delTrans.Y.ToString("N1"), delTrans.Z.ToString("N1"), delRot.X.ToString("N1"),
                        delRot.Y.ToString("N1"), delRot.Z.ToString("N1"), delJnt.Eax_a.ToString("N1"), delJnt.Eax_b.ToString("N1"), delJnt.Eax_c.ToString("N1"), delJnt.Eax_d.ToString("N1"),
                        delJnt.Eax_e.ToString("N1"), delJnt.Eax_f.ToString("N1"));

                GTPUMessageBox.Show(null, new MessageBoxEventHandler(msgbox_Apply_Closed), Message, _tpsRM.GetString("VIEWHE_TXT_CTRLVERIFYCAP"),
                                        MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo);

            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_miApply_Click", ex);
            }
        }

        /// <summary>
        /// Runs the offset once the user confirms. The steps are: take motion mastership, build the
        /// spans, set the tune deltas as the offset pose, offset the targets, refresh distances and
        /// reset the tune control. Mastership is released in the finally block.
        /// </summary>
        private void msgbox_Apply_Closed(Object sender, MessageBoxEventArgs e)
        {
            // The lock object is created on first use. Everything below runs under it, so
            // overlapping confirmations run one after another.
            if (_lockObject == null) _lockObject = new Object();

            lock (_lockObject)
            {
                try
                {
                    if (e.DialogResult == DialogResult.Yes)
                    {
                        bool release = false;

                        try
                        {

                            release = RequestMaster();

                            // Must run before OffsetTargets, which works on the spans in
                            // TargetInfoList.
                            LoadOffsetExecuter();


                            _offsetExecuter.SetOffsetPose(_tuneCtrl.deltaTrans, _tuneCtrl.deltaRot, _tuneCtrl.deltaExtAxis, _tuneCtrl.CoordSys);

                            if (_partView)
                            {
                                // In part view the executer also needs the seam (the selected
                                // object's text), the part and the procedure, and then
                                // OffsetTargets(true) is used.
                                _offsetExecuter.SeamName = _selectCtrl.SelectedObject.Text;
                                _offsetExecuter.PartName = _selectedPart;
                                _offsetExecuter.ProcName = _selectCtrl.ProcName;

                                _offsetExecuter.OffsetTargets(true);
                            }
                            else
                            {
                                _offsetExecuter.OffsetTargets();
                            }

                            // Distances are re-read after the offset so the list shows the new
                            // deltas, and the tune control starts again from zero.
                            UpdateOffsetValues();
                            _tuneCtrl.Reset();
                        }
                        finally
                        {
                            // Runs even when the offset throws, releasing mastership only if
                            // RequestMaster got as far as returning.
                            ReleaseMaster(release);
                        }
                    }
                }
                catch (GeneralException gex)
                {
                    String TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR1");
                    String MsgLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERRCAP");
                    ReturnCodeRobAPI ErrCode = (ReturnCodeRobAPI)gex.HResult;
                    // Known controller error codes pick a more specific text. Any other code keeps
                    // the generic tune error text.
                    switch (ErrCode)
                    {
                        case ReturnCodeRobAPI.GENAPI_BAD_FILENAME:
                            TextLabel = _tpsRM.GetString("VIEWRCO_TXT_REQMASTERFAILED");
                            MsgLabel = _tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION");
                            break;

                        case ReturnCodeRobAPI.RAPID_SYNTAX_ERROR:
                            TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR2");
                            break;
                        case ReturnCodeRobAPI.RAPID_DATATYPE_MISMATCH:
                            TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR3");
                            break;
                        case ReturnCodeRobAPI.FileReadOnly:
                            TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR4");
                            break;
                        case ReturnCodeRobAPI.BadMove:
                            TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR5");
                            break;
                        case ReturnCodeRobAPI.AxesNotExtended:
                            TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR6");
                            break;
                    }

                    GTPUMessageBox.Show(Parent, null, TextLabel, MsgLabel,
                                            MessageBoxIcon.Hand, MessageBoxButtons.OK);
                }
                catch (Exception ex)
                {
                    ExceptionHelp.HandleException(this, "msgbox_Apply_Closed", ex);
                }
            }
        }

        /// <summary>
        /// Only asks for confirmation. The restore itself runs in msgbox_RestoreSel_Closed.
        /// </summary>
        private void miRestoreSel_Click(object sender, EventArgs e)
        {
            try
            {
                GTPUMessageBox.Show(null, new MessageBoxEventHandler(msgbox_RestoreSel_Closed), _tpsRM.GetString("VIEWHE_TXT_CTRLTRESTORESELMSG"),
                                        _tpsRM.GetString("VIEWHE_TXT_CTRLTRESTORECAP"), MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "miRestoreSel_Click", ex);
            }
        }

        private void miRestoreAll_Click(object sender, EventArgs e)
        {
            try
            {
                GTPUMessageBox.Show(null, new MessageBoxEventHandler(msgbox_RestoreAll_Closed),
                    _tpsRM.GetString("VIEWHE_TXT_CTRLTRESTOREALLMSG"), _tpsRM.GetString("VIEWHE_TXT_CTRLTRESTORECAP"),
                    MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "miRestoreAll_Click", ex);
            }
        }

        private void miCommitSel_Click(object sender, EventArgs e)
        {
            try
            {
                GTPUMessageBox.Show(null, new MessageBoxEventHandler(msgbox_CommitSel_Closed),
                    _tpsRM.GetString("VIEWHE_TXT_CTRLTCOMMITSELMSG"), _tpsRM.GetString("VIEWHE_TXT_CTRLTCOMMITCAP"),
                    MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "miCommitSel_Click", ex);
            }
        }

        private void miCommitAll_Click(object sender, EventArgs e)
        {
            try
            {
                GTPUMessageBox.Show(null, new MessageBoxEventHandler(msgbox_CommitAll_Closed),
                    _tpsRM.GetString("VIEWHE_TXT_CTRLTCOMMITALLMSG"), _tpsRM.GetString("VIEWHE_TXT_CTRLTCOMMITCAP"),
                    MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "miCommitAll_Click", ex);
            }
        }

        /// <summary>
        /// Opens the file manager in SaveAs mode over the whole control and hands it the listed
        /// targets and the part name. Its Closed event leads to FillChoiceListFromFileMng, which
        /// just disposes it for SaveAs.
        /// </summary>
        private void _miSaveSelection_Click(object sender, EventArgs e)
        {
            try
            {
                ArrayList targetInfoSeqCol;
                TargetInfoSequential targetInfoSeq = null;

                _fileManager = new TpsCtrlHotEditFileManager(_controller, _taskName, TpsCtrlHotEditFileManager.ActionType.SaveAs, this._partView);
                _fileManager.Location = new System.Drawing.Point(0, 0);
                _fileManager.Closed += new EventHandler(_fileManager_Closed);
                this.Controls.Add(_fileManager);
                _fileManager.BringToFront();

                targetInfoSeqCol = new ArrayList();
                // Each row's tag is collected in list order, so the saved file keeps the run
                // structure that LoadOffsetExecuter relies on.
                foreach (DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item in _choiceCtrl.TargetList.Items)
                {
                    targetInfoSeq = (TargetInfoSequential)item.Tag;
                    targetInfoSeqCol.Add(targetInfoSeq);
                }

                _fileManager.TargetInfoSeqCol = targetInfoSeqCol;
                _fileManager.PartName = _selectedPart;
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_miSaveSelection_Click", ex);
            }
        }

        /// <summary>
        /// Shows the open dialog over the control. Loading happens when it raises Closed, through
        /// FillChoiceListFromFileMng.
        /// </summary>
        private void _miOpenSelection_Click(object sender, EventArgs e)
        {
            try
            {
                _fileManager = new TpsCtrlHotEditFileManager(_controller, _taskName, TpsCtrlHotEditFileManager.ActionType.Open, false);
                _fileManager.Location = new System.Drawing.Point(0, 0);
                _fileManager.Closed += new EventHandler(_fileManager_Closed);
                this.Controls.Add(_fileManager);
                _fileManager.BringToFront();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_miOpenSelection_Click", ex);
            }
        }

        /// <summary>
        /// Restores only the listed targets, so LoadOffsetExecuter builds their spans first.
        /// Mastership is taken before this and released in the finally block.
        /// </summary>
        private void msgbox_RestoreSel_Closed(Object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    bool release = false;
                    try
                    {
                        release = RequestMaster();

                        LoadOffsetExecuter();


                        if (_partView)
                        {
                            _offsetExecuter.PartName = _selectedPart;
                        }

                        _offsetExecuter.RestoreToOrignal();
                        UpdateOffsetValues();
                    }
                    finally
                    {
                        ReleaseMaster(release);
                    }
                }
            }
            catch (GeneralException gex)
            {
                String TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLRESTOREERR");
                String MsgLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLRESTOREERRCAP");
                ReturnCodeRobAPI ErrCode = (ReturnCodeRobAPI)gex.HResult;
                // Known codes get a specific text, and other codes keep the generic restore error.
                switch (ErrCode)
                {
                    case ReturnCodeRobAPI.GENAPI_BAD_FILENAME:
                        TextLabel = _tpsRM.GetString("VIEWRCO_TXT_REQMASTERFAILED");
                        MsgLabel = _tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION");
                        break;

                    case ReturnCodeRobAPI.RAPID_SYNTAX_ERROR:
                        TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR2");
                        break;
                    case ReturnCodeRobAPI.RAPID_DATATYPE_MISMATCH:
                        TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR3");
                        break;
                }

                GTPUMessageBox.Show(Parent, null, TextLabel, MsgLabel,
                                        MessageBoxIcon.Hand, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "msgbox_RestoreSel_Closed", ex);
            }
        }

        /// <summary>
        /// Restores every target the executer covers. It does not rebuild spans from the list,
        /// unlike the per-selection variant.
        /// </summary>
        private void msgbox_RestoreAll_Closed(Object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    bool release = false;
                    try
                    {
                        release = RequestMaster();

                        if (_partView)
                        {
                            _offsetExecuter.PartName = _selectedPart;
                        }

                        _offsetExecuter.RestoreAllToOrignal();
                        UpdateOffsetValues();
                    }
                    finally
                    {
                        ReleaseMaster(release);
                    }
                }
            }
            catch (GeneralException gex)
            {
                String TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLRESTOREERR");
                String MsgLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLRESTOREERRCAP");
                ReturnCodeRobAPI ErrCode = (ReturnCodeRobAPI)gex.HResult;
                // Only the mastership failure code has its own text here. Everything else gets the
                // generic restore error.
                if (ErrCode == ReturnCodeRobAPI.GENAPI_BAD_FILENAME)
                {
                    TextLabel = _tpsRM.GetString("VIEWRCO_TXT_REQMASTERFAILED");
                    MsgLabel = _tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION");
                }

                GTPUMessageBox.Show(Parent, null, TextLabel, MsgLabel,
                                        MessageBoxIcon.Hand, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "msgbox_RestoreSel_Closed", ex);
            }
        }

        /// <summary>
        /// Commits the listed targets' current values, so the spans are rebuilt from the list
        /// first. The flow and error mapping match the restore handlers.
        /// </summary>
        private void msgbox_CommitSel_Closed(Object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    bool release = false;
                    try
                    {
                        release = RequestMaster();

                        LoadOffsetExecuter();
                        if (_partView)
                        {
                            _offsetExecuter.PartName = _selectedPart;
                        }

                        _offsetExecuter.CommitToCurrent();
                        UpdateOffsetValues();
                    }
                    finally
                    {
                        ReleaseMaster(release);
                    }
                }
            }
            catch (GeneralException gex)
            {
                String TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLCOMMITERR");
                String MsgLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLCOMMITERRCAP");
                ReturnCodeRobAPI ErrCode = (ReturnCodeRobAPI)gex.HResult;
                switch (ErrCode)
                {
                    case ReturnCodeRobAPI.GENAPI_BAD_FILENAME:
                        TextLabel = _tpsRM.GetString("VIEWRCO_TXT_REQMASTERFAILED");
                        MsgLabel = _tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION");
                        break;
                    case ReturnCodeRobAPI.RAPID_SYNTAX_ERROR:
                        TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR2");
                        break;
                    case ReturnCodeRobAPI.RAPID_DATATYPE_MISMATCH:
                        TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR3");
                        break;
                }

                GTPUMessageBox.Show(Parent, null, TextLabel, MsgLabel,
                                        MessageBoxIcon.Hand, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "msgbox_CommitSel_Closed", ex);
            }
        }

        /// <summary>
        /// Commits everything the executer covers without rebuilding spans, under motion
        /// mastership.
        /// </summary>
        private void msgbox_CommitAll_Closed(Object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    bool release = false;
                    try
                    {
                        release = RequestMaster();

                        if (_partView)
                        {
                            _offsetExecuter.PartName = _selectedPart;
                        }

                        _offsetExecuter.CommitAllToCurrent();
                        UpdateOffsetValues();
                    }
                    finally
                    {
                        ReleaseMaster(release);
                    }
                }
            }
            catch (GeneralException gex)
            {
                String TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLCOMMITERR");
                String MsgLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLCOMMITERRCAP");
                ReturnCodeRobAPI ErrCode = (ReturnCodeRobAPI)gex.HResult;
                switch (ErrCode)
                {
                    case ReturnCodeRobAPI.GENAPI_BAD_FILENAME:
                        TextLabel = _tpsRM.GetString("VIEWRCO_TXT_REQMASTERFAILED");
                        MsgLabel = _tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION");
                        break;
                    case ReturnCodeRobAPI.RAPID_SYNTAX_ERROR:
                        TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR2");
                        break;
                    case ReturnCodeRobAPI.RAPID_DATATYPE_MISMATCH:
                        TextLabel = _tpsRM.GetString("VIEWHE_TXT_CTRLTUNEERR3");
                        break;
                }

                GTPUMessageBox.Show(Parent, null, TextLabel, MsgLabel,
                                        MessageBoxIcon.Hand, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "msgbox_CommitAll_Closed", ex);
            }
        }

        /// <summary>
        /// Wired to every menu item the user has no grant for, so clicking it only shows the
        /// access-denied box.
        /// </summary>
        private void uas_click(object sender, EventArgs e)
        {
            try
            {
                GTPUMessageBox.Show(Parent, null, _tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG"),
                                    _tpsRM.GetString("VIEWUAS_TXT_ACCDENIED"),
                                    MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "uas_click", ex);
            }
        }

        /// <summary>
        /// Asks for confirmation only in part view with targets listed. Otherwise Closed is raised
        /// at once.
        /// </summary>
        private void miClose_Click(object sender, EventArgs e)
        {
            try
            {
                if (_choiceCtrl.TargetList.Items.Count > 0 && _partView)
                {
                    GTPUMessageBox.Show(null, new MessageBoxEventHandler(msgbox_Close_Closed), _tpsRM.GetString("VIEWHE_TXT_CTRLTCLOSEMSG"),
                                            _tpsRM.GetString("VIEWHE_TXT_CTRLTCLOSECAP"), MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo);
                }
                else
                {
                    OnClosed();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "miClose_Click", ex);
            }
        }

        private void msgbox_Close_Closed(Object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    OnClosed();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "miClose_Click", ex);
            }

        }


        /// <summary>
        /// Runs after a row is removed from the choice list. When the list becomes empty,
        /// everything that needs a selection is disabled and an open tune panel is closed.
        /// Otherwise the tune control updates which external axes can be tuned.
        /// </summary>
        private void _choiceCtrl_TargetRemoved(object sender, EventArgs e)
        {
            try
            {
                if (_choiceCtrl.TargetList.Items.Count == 0)
                {
                    DisableMenuItem(MenuItems.Apply);

                    DisableMenuItem(MenuItems.SaveSelection);
                    DisableMenuItem(MenuItems.RestoreSelection);
                    DisableMenuItem(MenuItems.CommitSelection);

                    this._targetsSelected = false;
                    _tuneWindowButton.Enabled = false;

                    if (_tuneCtrl.Visible)
                    {
                        // Calls the button handler directly to hide the panel and reset the button
                        // text, as a click would.
                        _tuneWindowButton_Click(this, EventArgs.Empty);
                    }
                }
                else
                {
                    _tuneCtrl.UpdateTunableExtAxis();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_choiceCtrl_TargetListEmpty", ex);
            }
        }

        /// <summary>
        /// Zero deltas always disable Apply.
        /// </summary>
        private void _tuneCtrl_TuneValZero(object sender, EventArgs e)
        {
            try
            {
                DisableMenuItem(MenuItems.Apply);
                this._tuneValZero = true;
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_tuneCtrl_TuneValZero", ex);
            }
        }

        private void _tuneCtrl_TuneValNotZero(object sender, EventArgs e)
        {
            try
            {
                // Non-zero deltas enable Apply only when targets are listed.
                // _choiceCtrl_TargetRemoved and the two fill paths update _targetsSelected.
                if (this._targetsSelected) EnableMenuItem(MenuItems.Apply);
                this._tuneValZero = false;
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_tuneCtrl_TuneValNotZero", ex);
            }
        }

        /// <summary>
        /// Raised for both open and save dialogs. FillChoiceListFromFileMng handles both and
        /// disposes the dialog.
        /// </summary>
        private void _fileManager_Closed(Object sender, EventArgs e)
        {
            try
            {
                FillChoiceListFromFileMng();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_fileManager_Closed", ex);
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Guarded by IsDisposed, so a second call does nothing. The TafReflector and mastership
        /// subscriptions are removed before the objects behind them are dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!this.IsDisposed)
                {
                    if (disposing)
                    {
                        TafReflector.UnsubscribeCategory(this, HotEditUas_UpdateMenu, new String[] { "XML_FILE_CHANGED" });
                        if (_dclController != null)
                        {
                            _dclController.Dispose();
                            _dclController = null;
                        }
                        if (_controller != null)
                        {
                            _controller.MastershipChanged -= MastershipChanged;
                            _controller = null;
                        }
                        if (_tpsRM != null)
                        {
                            // The resource manager is only dereferenced, not disposed.
                            _tpsRM = null;
                        }
                        if (_selectCtrl != null)
                        {
                            _selectCtrl.Dispose();
                            _selectCtrl = null;
                        }
                        if (_tuneCtrl != null)
                        {
                            _tuneCtrl.Dispose();
                            _tuneCtrl = null;
                        }
                        if (_choiceCtrl != null)
                        {
                            _choiceCtrl.Dispose();
                            _choiceCtrl = null;
                        }
                        if (_tuneWindowButton != null)
                        {
                            _tuneWindowButton.Dispose();
                            _tuneWindowButton = null;
                        }
                        if (_cmdBar != null)
                        {
                            _cmdBar.Dispose();
                            _cmdBar = null;
                        }
                        if (_ctrlPanel != null)
                        {
                            _ctrlPanel.Dispose();
                            _ctrlPanel = null;
                        }
                        if (_rdBrowser != null)
                        {
                            _rdBrowser.Dispose();
                            _rdBrowser = null;
                        }
                        if (_fileManager != null)
                        {
                            _fileManager.Dispose();
                            _fileManager = null;
                        }
                    }
                    // Called only on the first dispose, inside the IsDisposed guard.
                    base.Dispose(disposing);
                }
            }
            catch (GeneralException gex)
            {
                ExceptionHelp.HandleException(this, "Dispose", gex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "Dispose", ex);
            }

        }

        #endregion


    }
}
