/*
 * Lets a user browse one controller task's program modules, or its partdata entries, as a tree,
 * and pick robot targets from it for hot editing. PopulateModuleView lists the modules.
 * PopulatePartView instead lists the parts, each linked to a routine, and sets _partView so that
 * later activations, SelectedPart and the select button follow the part path. Nodes are filled in
 * only when activated: NodeActivate sends the selected node to ModuleNodeActivated or
 * PartNodeActivated, which add child nodes, replacing any placeholder child. GetCurrentSelection
 * turns the selected node's Tag into a list of targets for the caller.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Text;

    using DRAVEVIO.Robotics.Dcl;
    using DRAVEVIO.Robotics.Dcl.Rapid;
    using DRAVEVIO.Robotics.Tps.Resources;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using System.Text.RegularExpressions;
    using Cursor = System.Windows.Forms.Cursor;
    using Cursors = System.Windows.Forms.Cursors;


    /// <summary>
    /// Shared state lives in _tpsTree, whose node Tags hold Module, Routine, TargetInfoSequential
    /// or TargetCollection objects, and in _partView, which decides how a node is expanded and what
    /// a selection means. One of the Populate methods must run before any node can be activated or
    /// selected.
    /// </summary>
    internal class TpsCtrlHotEditSelect : TpsControl
    {
        #region Public properties
        /// <summary>
        /// Builds a new ListViewItem that copies Text and Tag from _activeItem. _activeItem is
        /// assigned only in the node activation handler, and only in part view.
        /// </summary>
        public ListViewItem SelectedObject
        {
            get
            {
                ListViewItem sel = new ListViewItem();
                sel.Tag = _activeItem.Tag;
                sel.Text = _activeItem.Text;

                return sel;
            }
        }

        /// <summary>
        /// Climbs from the selected node to its top-level ancestor and returns that node's text. In
        /// part view that ancestor is the node PopulatePartView created, so the text is the
        /// partdata name. In module view the result is an empty string.
        /// </summary>
        public string SelectedPart
        {
            get
            {
                if (_partView)
                {
                    TpsCtrlHotEditTreeNode nd = _tpsTree.SelectedNode;
                    while (nd.Parent != null)
                    {
                        nd = (TpsCtrlHotEditTreeNode)nd.Parent;
                    }
                    return nd.Text;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Filled in by the select button handler in part view with the text of the selected node's
        /// parent. It keeps its last value otherwise.
        /// </summary>
        public string ProcName
        {
            get
            {
                return _procName;
            }
        }
        #endregion

        #region Private fields
        private readonly string _controllerName;
        private readonly string _taskName;
        /// <summary>
        /// Written only by _tpsTree_SelectButtonClick; read through ProcName.
        /// </summary>
        private string _procName;
        /// <summary>
        /// Starts false in InitializeComponent and is set true by PopulatePartView. Nothing here
        /// sets it back.
        /// </summary>
        private bool _partView;
        /// <summary>
        /// Finds partdata and reads current values of rapid data as strings. Owned by this control
        /// and released in Dispose.
        /// </summary>
        private RapidDataBrowser _rdBrowser;
        private TpsResourceManager _tpsRM;
        /// <summary>
        /// Regular expression that routine names must match. It stays empty unless the
        /// three-argument constructor is used, and an empty pattern matches every name.
        /// </summary>
        private readonly string _filterPattern = string.Empty;
        TpsCtrlHotEditGroupBox _selectPanel;
        TpsCtrlHotEditTreeView _tpsTree;
        /// <summary>
        /// Text of the routine node last reported through PrimarySelectedChanged.
        /// GetCurrentSelection uses it so the event is not raised again while the user moves
        /// between targets of the same routine.
        /// </summary>
        string _prevRtnName;
        /// <summary>
        /// Node captured when a node is activated in part view. SelectedObject copies from it.
        /// </summary>
        ListViewItem _activeItem;
        #endregion

        #region Public constructors
        /// <summary>
        /// Framework GeneralException errors are passed on through ReThrowException. Any other
        /// exception is passed to GenerateException, so both paths go through the same helper.
        /// </summary>
        public TpsCtrlHotEditSelect(string ControllerName, string TaskName)
        {
            try
            {
                _controllerName = ControllerName;
                _taskName = TaskName;
                _prevRtnName = "";

                _rdBrowser = new RapidDataBrowser();
                InitializeComponent();
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "TpsCtrlHotEditSelect", ex);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlHotEditSelect", e);
            }
        }

        /// <summary>
        /// The chained constructor runs first and builds the controls. The filter is stored
        /// afterwards, which works because it is only read later, when views are populated or nodes
        /// are activated.
        /// </summary>
        public TpsCtrlHotEditSelect(string ControllerName, string TaskName, string RegExFilterPattern)
            : this(ControllerName, TaskName)
        {
            _filterPattern = RegExFilterPattern;
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised when object is selected
        /// </summary>
        public event EventHandler ObjectSelected;

        /// <summary>
        /// Raised with a null argument by GetCurrentSelection when the selection moves to a
        /// different routine, or to a part-view target collection.
        /// </summary>
        public event EventHandler PrimarySelectedChanged;

        /// <summary>
        /// Raised after every node activation once ModuleNodeActivated or PartNodeActivated has
        /// run.
        /// </summary>
        public event EventHandler ObjectActivated;

        #endregion

        #region Public methods
        /// <summary>
        /// Delete all the nodes
        /// </summary>
        public void DeleteView()
        {
            // Only the tree nodes are removed. The _partView mode and _prevRtnName are left as
            // they were.
            try
            {
                _tpsTree.ClearNodes();
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "DeleteView", ex);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "DeleteView", e);
            }
        }

        /// <summary>
        /// Populates the current View
        /// </summary>
        public void PopulateModuleView()
        {
            TaskInfo ti;
            ModuleInfo[] mi;
            Module mod;
            // A Module is kept alive only when it becomes a node Tag. Otherwise it is disposed at
            // the end of its loop pass.
            bool disposeModule = true;
            // Starts true, and is changed only when a filter is set, so with no filter every
            // eligible module that has routines is listed.
            bool typeMatch = true;

            try
            {
                // Built even when the pattern is empty. In that case the match test is skipped
                // below.
                Regex rx = new Regex(_filterPattern);

                // Change the cursor to a waitcursor
                Cursor.Current = Cursors.WaitCursor;

                // The Task is disposed right after its module list is read. Only the ModuleInfo
                // array is used after that.
                ti = new TaskInfo(_taskName);
                using (Task tk = new Task(ti))
                {
                    mi = tk.Modules;
                }

                // Go thorugh all the modules
                foreach (ModuleInfo modInfo in mi)
                {
                    disposeModule = true;
                    mod = new Module(modInfo);

                    // Only program modules that are not encoded, NoStepIn, NoView, read-only or
                    // view-only are listed. The same test is repeated in PopulatePartView.
                    if ((modInfo.Type == ModuleType.Program) &&
                        !modInfo.IsEncoded && !modInfo.IsNoStepIn && 
                        !modInfo.IsNoView && !modInfo.IsReadOnly && !modInfo.IsViewOnly)
                    {
                        RoutineInfo[] ri = mod.Routines;

                        // A module passes the filter when at least one of its routine names
                        // matches. For example, pattern ^Weld with routines main and WeldA sets
                        // typeMatch at WeldA and stops the loop.
                        if (_filterPattern != string.Empty)
                        {
                            // apply filter
                            typeMatch = false;
                            for (int idx = 0; idx < ri.Length; idx++)
                            {
                                typeMatch = rx.IsMatch( ri[idx].Name );
                                if (typeMatch) break;
                            }
                        }

                        // A module with no routines is never listed, even when no filter is set.
                        if (ri.Length > 0)
                        {
                            if (typeMatch)
                            {
                                int i = 0;
                                TpsCtrlHotEditTreeNode node = new TpsCtrlHotEditTreeNode();
                                node.Text = modInfo.Name;
                                node.Tag = mod;
                                // The node's Tag now owns the module, so it must not be disposed
                                // below. ModuleNodeActivated reads its routines later.
                                disposeModule = false;

                                //insert in alfabetical order
                                if (_tpsTree.Nodes.Count > 0)
                                {
                                    // Finds the first existing node whose text sorts at or after
                                    // the new name, and inserts before it, which keeps the list in
                                    // ascending order. For existing A and C, new B stops at index
                                    // 1. A name after every existing one leaves i equal to Count
                                    // and is appended.
                                    for (; i < _tpsTree.Nodes.Count; i++)
                                    {
                                        if (modInfo.Name.CompareTo(((TpsCtrlHotEditTreeNode)_tpsTree.Nodes[i]).Text) <= 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                                _tpsTree.Nodes.Insert(i, node);
                            }
                        }
                    }

                    if (disposeModule)
                    {
                        mod.Dispose();
                    }
                }
                _tpsTree.Update();
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "PopulateModuleView", ex);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "PopulateModuleView", e);
            }
            finally
            {
                // Reset the cursor to the default for all controls.
                Cursor.Current = Cursors.Default;
            }
        }

        // Allows for a seam name that is either a literal string or
        // a reference to a rapid variable for robot arc welding
        /// <summary>
        /// Populates the current part View
        /// </summary>
        public void PopulatePartView()
        {
            try
            {
                // Change the cursor to a waitcursor
                Cursor.Current = Cursors.WaitCursor;

                string taskUrl = string.Empty;
                ModuleInfo[] mi = new ModuleInfo[0];
                TaskInfo ti = new TaskInfo(_taskName);

                using (Task tk = new Task(ti))
                {
                    mi = tk.Modules;
                }

                TpsCtrlHotEditTreeNode node;
                string rtnName;
                string procName;
                int i;
                int j;
                string[] partUrl;
                bool routineFound;
                RoutineInfo[] ri;
                Module mod;
                ModuleInfo modInfo;
                Module tmod;
                RoutineInfo tRouInfo;
                Routine tRou;

                // Set before any node exists, so that activations of the nodes added below take
                // the part path.
                _partView = true;
                taskUrl = _controllerName + "/RAPID/" + _taskName;
                // Collects all partdata symbols found under the task URL controller/RAPID/task.
                RapidDataInfoCollection rdic = _rdBrowser.GetRapidData(taskUrl, "partdata", true, true,
                    SymbolSearchMethod.All);

                for (int k = 0; k < rdic.Count; k++)
                {
                    rtnName = string.Empty;
                    procName = string.Empty;
                    // j is reset for each part, because it doubles as the insertion index for that
                    // part's node.
                    j = 0;
                    partUrl = rdic[k].Url.Split('/');
                    // Only data whose URL has at most four '/'-separated parts is read. Deeper
                    // URLs are skipped.
                    if (partUrl.Length <= 4)
                    {
                        procName = _rdBrowser.ReadCurrentValue(rdic[k]);

                        // If seam has no casting remove the prefix = at the beginning of the statement
                        if (procName.IndexOf("@") <= 0)
                        {
                        	// Drops the first two characters and cuts at the next quote. For a
                        	// value starting ["Mod1:Weld1", this leaves Mod1:Weld1. The colon at
                        	// index 4 then splits it into rtnName Mod1 and procName Weld1.
                        	procName = procName.Remove(0, 2);
                        	i = procName.IndexOf("\"", 0, procName.Length);
                        	procName = procName.Remove(i, procName.Length - i);
                        	i = procName.IndexOf(":", 0, procName.Length);
                        	// rtnName ends up used as a module name at the ModuleInfo call below.
                        	// The text before the colon therefore names the module that holds
                        	// procName.
                        	if (i > 0) // if routine name and procedure name are specified
                        	{
                        		rtnName = procName.Remove(i, procName.Length - i);
                        		procName = procName.Remove(0, i + 1);
                        	}
                        	else
                        	{
                        		// With no module given, searches the eligible program modules for
                        		// a routine named procName. The first module containing it
                        		// supplies rtnName, and each temporary Module is disposed in its
                        		// finally block whether or not it matched.
                        		foreach (ModuleInfo modInfo2 in mi)
                        		{
                        			routineFound = false;
                        			if (modInfo2.Type == ModuleType.Program)
                        			{
                        				if ((!modInfo2.IsEncoded) && (!modInfo2.IsNoStepIn) && (!modInfo2.IsNoView) && (!modInfo2.IsReadOnly) && (!modInfo2.IsViewOnly))
                        				{
                        					tmod = new Module(modInfo2);
                        					try
                        					{
                        						ri = tmod.Routines;
                        						foreach (RoutineInfo rout in ri)
                        						{
                        							if (rout.Name == procName)
                        							{
                        								routineFound = true;
                        								break;
                        							}
                        						}
                        					}
                        					finally
                        					{
                        						if (tmod != null)
                        							tmod.Dispose();
                        					}
                        				}
                        				if (routineFound)
                        				{
                        					rtnName = modInfo2.Name;
                        					break;
                        				}
                        			}
                        		}
                        	}
                        	
                        	// If no module was named or found, the part is left out of the tree.
                        	if (!string.IsNullOrEmpty(rtnName))
                        	{
                        		// Builds the routine from names alone and attaches it as the node
                        		// Tag. The Module made here is disposed once the node is inserted.
                        		// PartNodeActivated later opens its own Module from the routine's
                        		// ModuleInfo.
                        		modInfo = new ModuleInfo(rtnName, ti);
                        		mod = new Module(modInfo);
                        		try
                        		{
                        			tRouInfo = new RoutineInfo(procName, modInfo);
                        			tRou = new Routine(tRouInfo, mod);
                        			
                        			node = new TpsCtrlHotEditTreeNode();
                        			node.Text = rdic[k].Name;
                        			node.Tag = tRou;
                        			
                        			// Same ascending insertion as in PopulateModuleView, keyed on
                        			// the partdata name.
                        			if (_tpsTree.Nodes.Count > 0)
                        			{
                        				for (; j < _tpsTree.Nodes.Count; j++)
                        				{
                        					if (rdic[k].Name.CompareTo(((TpsCtrlHotEditTreeNode)_tpsTree.Nodes[j]).Text) <= 0)
                        					{
                        						break;
                        					}
                        				}
                        			}
                        			_tpsTree.Nodes.Insert(j, node);
                        		}
                        		finally
                        		{
                        			if (mod != null)
                        				mod.Dispose();
                        		}
                        	}
                        }
                    }
                }
                _tpsTree.Update();
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "PopulatePartView", ex);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "PopulatePartView", e);
            }
            finally
            {
                // Reset the cursor to the default for all controls.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns list of currently selected objects
        /// </summary>
        /// <param name="StartNeighbour">The target preceding the returned array</param>
        /// <param name="EndNeighbour">The target succeding the returned array</param>
        public ArrayList GetCurrentSelection(out string StartNeighbour, out string EndNeighbour)
        {
            // Each branch depends on the selected node's Tag type. A Module Tag, or any other
            // type, returns an empty list with both neighbours empty.
            ArrayList ar = new ArrayList();

            StartNeighbour = string.Empty;
            EndNeighbour = string.Empty;

            try
            {
                if (_tpsTree.SelectedNode.Tag is Routine)
                {
                    _prevRtnName = _tpsTree.SelectedNode.Text;
                    PrimarySelectedChanged(this, null);

                    // Children of a module-view routine were inserted at index 0 one after
                    // another, so they sit in reverse order. Walking from the last child back
                    // restores the order returned by GetModPossiblePositions.
                    for (int j = _tpsTree.SelectedNode.Nodes.Count; j > 0; j--)
                    {
                        ar.Add(_tpsTree.SelectedNode.Nodes[j - 1].Tag);
                    }
                }
                else if (_tpsTree.SelectedNode.Tag is TargetInfoSequential)
                {
                    int curidx = 0;
                    // The event is raised only when the target's routine differs from the last one
                    // reported. Moving between targets of one routine stays quiet.
                    if (_tpsTree.SelectedNode.Parent.Text != _prevRtnName)
                    {
                        PrimarySelectedChanged(this, null);
                    }
                    _prevRtnName = _tpsTree.SelectedNode.Parent.Text;
                    curidx = _tpsTree.SelectedNode.Index;
                    // Siblings are in reverse program order, so the next sibling comes earlier in
                    // the program. For children P3, P2, P1 with P2 selected (index 1),
                    // EndNeighbour is P3's text and StartNeighbour is P1's. The texts may carry
                    // the " (tool, wobj)" suffix added when the node was made.
                    if (curidx > 0)
                    {
                        EndNeighbour = _tpsTree.SelectedNode.Parent.Nodes[curidx - 1].Text;
                    }
                    if (curidx < _tpsTree.SelectedNode.Parent.Nodes.Count - 1)
                    {
                        StartNeighbour = _tpsTree.SelectedNode.Parent.Nodes[curidx + 1].Text;
                    }
                    ar.Add(_tpsTree.SelectedNode.Tag);
                }
                else if (_tpsTree.SelectedNode.Tag is TargetCollection)
                {
                    // A part-view process node holds the raw TargetCollection. Each target is
                    // wrapped as sequential with Subsequent set true.
                    PrimarySelectedChanged(this, null);
                    foreach (TargetInfo ti in (TargetCollection)_tpsTree.SelectedNode.Tag)
                    {
                        TargetInfoSequential tis = new TargetInfoSequential(ti);
                        tis.Subsequent = true;
                        ar.Add(tis);
                    }
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "GetCurrentSelection", ex);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "GetCurrentSelection", e);
            }
            return ar;
        }

        public void UnmarkActivation()
        {
            // Index -1 clears the highlighted row without touching the nodes.
            _tpsTree.SelectedIndex = -1;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Builds a 360x305 group box titled from the VIEWHE_TXT_TREETITLE resource and puts a
        /// list-style tree in it at (1,18). The tree is 14 pixels shorter than the box, so 291. It
        /// also hooks the select button and node activation handlers. Failures are passed to
        /// GenerateException, not rethrown as framework exceptions.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                _partView = false;
                _tpsRM = new TpsResourceManager();

                //
                // Initialize Select Panel
                //
                _selectPanel = new TpsCtrlHotEditGroupBox();
                _selectPanel.Text = _tpsRM.GetString("VIEWHE_TXT_TREETITLE");
                _selectPanel.Location = new Point(0, 0);
                _selectPanel.Size = new Size(360, 305);

                //
                // Initialize TreeView Panel
                //
                _tpsTree = new TpsCtrlHotEditTreeView();
                _tpsTree.View = System.Windows.Forms.View.List;
                _tpsTree.Location = new Point(1, 18);
                _tpsTree.Size = new Size(358, _selectPanel.Height - 14);
                _tpsTree.ShowSelection = true;
                _tpsTree.SelectionEnabledOverScrollbuttons = true;
                _tpsTree.SelectedIndex = 0;
                _tpsTree.SelectButton = true;
                _tpsTree.SelectButtonBackgroundImage = "TpsHotEditArrowRight.png";
                _tpsTree.SelectButtonClick += new EventHandler(_tpsTree_SelectButtonClick);
                _tpsTree.NodeActivate += new EventHandler(_tpsTree_NodeActivate);

                _selectPanel.Controls.Add(_tpsTree);

                ClientSize = new Size(360, 305);
                Controls.Add(_selectPanel);

            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }
        }

        /// <summary>
        /// _activeItem is captured before PartNodeActivated changes the children, so it refers to
        /// the item the user activated. Errors here go to HandleException, unlike the Populate
        /// methods.
        /// </summary>
        private void _tpsTree_NodeActivate(object sender, EventArgs e)
        {
            try
            {
                if (_partView)
                {
                    _activeItem = _tpsTree.SelectedItem;
                    PartNodeActivated();
                }
                else
                {
                    ModuleNodeActivated();
                }

                ObjectActivated(this, null);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_tpsTree_NodeActivate", ex);
            }
        }

        /// <summary>
        /// A Module node is filled with routines the first time it is activated. A Routine node is
        /// filled with targets when its first child is still the placeholder tagged "dummy".
        /// </summary>
        private void ModuleNodeActivated()
        {
            Module mod = null;
            Routine rou = null;
            TpsCtrlHotEditTreeNode node, dummy;
            bool notVisible = true;
            // With an empty filter pattern, every routine name matches.
            Regex rx = new Regex(_filterPattern);

            try
            {
                // Change the cursor to a waitcursor
                Cursor.Current = Cursors.WaitCursor;

                // A module node with no children is being activated for the first time. A module
                // that already has children goes to the else branch, which only puts placeholders
                // back.
                if (_tpsTree.SelectedNode.Tag is Module)
                {
                    // Expand the tree
                    if (_tpsTree.SelectedNode.Nodes.Count == 0)
                    {
                        mod = (Module)_tpsTree.SelectedNode.Tag;

                        RoutineInfo[] ri = mod.Routines;
                        foreach (RoutineInfo rtnInfo in ri)
                        {
                            notVisible = true;

                            bool IsMatch = false;
                            rou = new Routine(rtnInfo, mod);
                            // Checks the routine for modifiable positions in windows of 5 rows
                            // that share their edge row, stopping at the first hit or at the
                            // routine's end. For rows 10 to 22 the windows are 10-15, 15-20 and
                            // 20-22.
                            int originalStartRow = rou.TextPos.StartRow;
                            int originalEndRow = rou.TextPos.EndRow;
                            bool hasModPos = false;
                            int i = 1;
                            do
                            {
                                if (i > 1)
                                {
                                    rou.TextPos.StartRow = rou.TextPos.EndRow;
                                }

                                if (originalEndRow > originalStartRow + (i * 5))
                                {
                                    rou.TextPos.EndRow = originalStartRow + (i * 5);
                                }
                                else
                                {
                                    rou.TextPos.EndRow = originalEndRow;
                                }
                                hasModPos = mod.ContainsModPosObjects(rou.TextPos);
                                i++;
                            } while ((rou.TextPos.EndRow < originalEndRow) && (!hasModPos));

                            // Puts back the routine's full row range after the window scan. The
                            // Routine branch later passes rou.TextPos to GetModPossiblePositions.
                            rou.TextPos.StartRow = originalStartRow;
                            rou.TextPos.EndRow = originalEndRow;

                            IsMatch = rx.IsMatch(rou.Name);
                            // A routine is listed only if it has modifiable positions and its name
                            // matches the filter. Otherwise notVisible stays true and the Routine
                            // is disposed below.
                            if (hasModPos)
                            {
                                if (IsMatch)
                                {
                                    int i2 = 0;
                                    node = new TpsCtrlHotEditTreeNode();
                                    node.Text = rtnInfo.Name;
                                    node.Tag = rou;
                                    notVisible = false;
                                    node.Selectable = true;

                                    // The placeholder child makes the routine node expandable. The
                                    // Routine branch recognises it by its string Tag and replaces
                                    // it with targets.
                                    dummy = new TpsCtrlHotEditTreeNode();
                                    dummy.Tag = "dummy";
                                    node.Nodes.Add(dummy);

                                    // Insert in alfabetical order
                                    if (_tpsTree.SelectedNode.Nodes.Count > 0)
                                    {
                                        // The break test is CompareTo >= 0, so each routine goes
                                        // before the first existing node that sorts at or below
                                        // it, which keeps the children in descending order. For C
                                        // and A, new B stops at index 1, giving C, B, A.
                                        for (; i2 < _tpsTree.SelectedNode.Nodes.Count; i2++)
                                        {
                                            if (rtnInfo.Name.CompareTo(((TpsCtrlHotEditTreeNode)_tpsTree.SelectedNode.Nodes[i2]).Text) >= 0)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    _tpsTree.SelectedNode.Nodes.Insert(i2, node);
                                }
                            }
                            if (notVisible)
                            {
                                rou.Dispose();
                            }
                        }
                    }
                    else // Expand all subnodes
                    {
                        // Routine children that have no children get a fresh placeholder, so they
                        // can be expanded again.
                        foreach (TpsCtrlHotEditTreeNode nd in _tpsTree.SelectedNode.Nodes)
                        {
                            if (nd.Nodes.Count == 0)
                            {
                                dummy = new TpsCtrlHotEditTreeNode();
                                dummy.Tag = "dummy";
                                nd.Nodes.Add(dummy);
                            }
                        }
                    }
                }
                else if (_tpsTree.SelectedNode.Tag is Routine)
                {
                    // Expand the tree
                    if (_tpsTree.SelectedNode.Nodes.Count < 1)
                    {
                        dummy = new TpsCtrlHotEditTreeNode();
                        dummy.Tag = "dummy";
                        _tpsTree.SelectedNode.Nodes.Add(dummy);
                    }
                    else if (_tpsTree.SelectedNode.Nodes[0].Tag is string)
                    {
                        bool firstmp = true;
                        _tpsTree.SelectedNode.Nodes[0].Remove();
                        // Routine nodes in module view sit directly under their module node, so
                        // the parent's Tag is the Module.
                        mod = (Module)_tpsTree.SelectedNode.Parent.Tag;
                        rou = (Routine)_tpsTree.SelectedNode.Tag;
                        TargetCollection pos_mp = GetModPossiblePositions(mod, rou.TextPos);

                        removeDuplicate(pos_mp, 0);

                        // Targets named "*" and those failing IsValidRobTarget are skipped. A skip
                        // clears firstmp, which makes the next kept target non-subsequent. For p1,
                        // *, p2, p3 the flags come out as true, (skipped), false, true.
                        for (int i = 0; i < pos_mp.Count; i++)
                        {
                            TargetInfoSequential tigt = new TargetInfoSequential(pos_mp[i]);

                            if (tigt.Name != "*" && IsValidRobTarget(tigt))
                            {
                                if (!firstmp)
                                {
                                    tigt.Subsequent = false;
                                    firstmp = true;
                                }
                                else
                                {
                                    tigt.Subsequent = true;
                                }
                                node = new TpsCtrlHotEditTreeNode();
                                // Builds the node label from the target name and the instruction's
                                // arguments. For each argument, the symbol at its end position is
                                // looked up. tooldata adds " (tool" and wobjdata adds ", wobj)",
                                // giving for example p10 (tool1, wobj1). A tool without a work
                                // object is closed with ")", giving p10 (tool1).
                                ArgumentInfo[] ai = mod.GetRoutineArguments(pos_mp[i].TextRange);
                                TextPos tp = new TextPos();
                                StringBuilder sbToolWObj = new StringBuilder();

                                sbToolWObj.Append(tigt.Name);
                                bool anyToolWObj = false;

                                foreach (ArgumentInfo arg in ai)
                                {
                                    tp.StartColumn = arg.Position.EndColumn;
                                    tp.StartRow = arg.Position.EndRow;

                                    SymbolInfo sym = mod.GetSymbol(tp);
                                    ObjectInfo obj = mod.GetObject(tp);

                                    if (obj.DataType == "tooldata")
                                    {
                                        sbToolWObj.Append(" (");
                                        sbToolWObj.Append(sym.Name);

                                        anyToolWObj = true;
                                    }
                                    else if (obj.DataType == "wobjdata")
                                    {
                                        sbToolWObj.Append(", ");
                                        sbToolWObj.Append(sym.Name);
                                        sbToolWObj.Append(")");

                                        anyToolWObj = false;
                                    }
                                }
                                if (anyToolWObj)
                                {
                                    sbToolWObj.Append(")");
                                }

                                node.Text = sbToolWObj.ToString();
                                node.Tag = tigt;
                                node.Selectable = true;
                                // Inserting at index 0 leaves the targets in reverse order.
                                // GetCurrentSelection relies on this when it walks the children
                                // backwards.
                                _tpsTree.SelectedNode.Nodes.Insert(0, node);
                            }
                            else
                            {
                                firstmp = false;
                            }
                        }
                    }
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "ModuleNodeActivated", ex);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "ModuleNodeActivated", e);
            }
            finally
            {
                // Reset the cursor to the default for all controls.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Counts how many entries share the name of the entry at idx, searching the whole
        /// collection. With a repeat, that entry is removed and the same idx is checked again;
        /// otherwise idx moves on, and the recursion ends once idx reaches Count. The last copy of
        /// each name is kept: a, b, a becomes b, a.
        /// </summary>
        private void removeDuplicate(TargetCollection arr, int idx)
        {
            int n = 0;
            if (idx >= arr.Count)
            {
                return;
            }

            TargetInfo val = arr[idx];
            foreach (TargetInfo v in arr)
            {
                if (v.Name.Equals((arr[idx]).Name))
                {
                    n++;
                }
            }

            if (n > 1)
            {
                arr.Remove(val);
                removeDuplicate(arr, idx);
            }
            else
            {
                idx++;
                removeDuplicate(arr, idx);
            }
        }

        /// <summary>
        /// Returns false for symbol URLs with more than four '/' parts. Otherwise it reads the
        /// target's current value through its controller ID and splits it with GetSubValues2. The
        /// target counts as valid only if the split gives more than two sub values. Any exception
        /// also gives false.
        /// </summary>
        private bool IsValidRobTarget(TargetInfo ti)
        {
            string targetValue;
            ArrayList subValues;
            try
            {
                targetValue = "";
                subValues = new ArrayList();
                string[] urlParts = ti.SymbolUrl.Split(new char[] { '/' });

                if (urlParts.Length > 4)
                {
                    return false;
                }
                targetValue = _rdBrowser.ReadCurrentValue(ti.TextRange.ModuleInfo.TaskInfo.ControllerID + "/" + ti.SymbolUrl);

                subValues = RapidDataConverter.GetSubValues2(targetValue, false);
                if (subValues.Count > 2)
                {
                    return true;
                }
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.HandleException(this, "IsValidRobTarget", ex);
                return false;
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "IsValidRobTarget", e);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Asks the module for modifiable positions in the range. Ranges longer than posPerIter
        /// rows are fetched in chunks, and the results are appended in row order.
        /// </summary>
        private TargetCollection GetModPossiblePositions(Module mod, TextPos tpRange)
        {
            const int MAX_POSITIONS = 100;
            int posPerIter = MAX_POSITIONS;
            bool done = false;
            TargetCollection tc = null;

            while (!done)
            {
                bool mp_splitted = false;
                tc = new TargetCollection();
                int mp_nrow = tpRange.EndRow - tpRange.StartRow + 1;

                try
                {
                    // TargetCollection is sorted on start tag row and then column so any new positions
                    // of that row will get placed after the missed positions from previous row
                    // resulting in a total unsorted collection
                    // Therefor get individual rows in array and then append to TC
                    if (mp_nrow > posPerIter)
                    {
                        // Chunk count is rows / posPerIter + 1. For rows 1 to 250 with 100 per
                        // chunk that is 3 chunks: 1-100, 101-200, and 201-300 clamped to 250, with
                        // the range's own end column on the last.
                        mp_nrow = (mp_nrow / posPerIter) + 1;
                        mp_splitted = true;
                    }

                    if (mp_splitted)
                    {
                        TextPos mp_tp = new TextPos(tpRange.ModuleInfo, tpRange.StartRow, tpRange.StartColumn, tpRange.EndRow, -1);
                        for (int i = 0; i < mp_nrow; i++)
                        {
                            mp_tp.StartRow = tpRange.StartRow + (i * posPerIter);
                            mp_tp.EndRow = mp_tp.StartRow + (posPerIter - 1);
                            if (mp_tp.EndRow > tpRange.EndRow)
                            {
                                mp_tp.EndRow = tpRange.EndRow;
                                mp_tp.EndColumn = tpRange.EndColumn;
                            }
                            tc.AddRange(mod.ModPossible(mp_tp));
                        }
                    }
                    else
                    {
                        // Without splitting, the result replaces tc instead of being appended to
                        // it.
                        tc = mod.ModPossible(tpRange);
                    }
                    done = true;
                }
                catch (GeneralException gex)
                {
                    int hresult = gex.HResult;
                    // For this one HResult the whole range is tried again with half as many rows
                    // per chunk: 100, 50, 25, 12, 6, 3, 1. The exception is rethrown only once a
                    // single row per chunk still fails. A fresh TargetCollection is made on each
                    // try, so partial results are dropped.
                    if (hresult == -1073442799)
                    {
                        if (posPerIter > 1)
                        {
                            posPerIter /= 2;
                            done = false;
                        }
                        else
                        {
                            // Not handled untill at one position per iteration
                            ExceptionHelp.ReThrowException(this, "GetModPossiblePositions", gex);
                        }
                    }
                    else
                    {
                        // Not handled
                        ExceptionHelp.ReThrowException(this, "GetModPossiblePositions", gex);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelp.GenerateException(this, "GetModPossiblePositions", ex);
                }
            }
            return tc;
        }

        private void PartNodeActivated()
        {
            Module mod = null;
            Routine partRou = null;

            try
            {
                // A child whose text is "!" is the placeholder for a routine-call node. Removing
                // it lets the first-activation test below see no children and load the node.
                if (_tpsTree.SelectedNode.Nodes.Count > 0)
                {
                    if (_tpsTree.SelectedNode.Nodes[0].Text == "!")
                    {
                        _tpsTree.SelectedNode.Nodes[0].Remove();
                    }
                }

                // First time activated
                if (_tpsTree.SelectedNode.Tag is Routine &&
                    _tpsTree.SelectedNode.Nodes.Count == 0)
                {
                    partRou = (Routine)_tpsTree.SelectedNode.Tag;
                    mod = new Module(partRou.ModuleInfo);

                    TpsCtrlHotEditTreeNode node, dummy;
                    ArrayList Rtns = GetProcessesInRtn(mod, partRou);
                    // Walks the list backwards while Add appends, so children appear in reverse
                    // order of GetProcessesInRtn's result.
                    for (int i = Rtns.Count; i > 0; i--)
                    {
                        ProcessPos pp = (ProcessPos)Rtns[i - 1];
                        node = new TpsCtrlHotEditTreeNode();

                        // Routine-call entries become expandable Routine nodes in the same module.
                        // The node text, and the routine name used, are the entry name after its
                        // five-character prefix.
                        if (pp.Name.StartsWith("PROC:"))
                        {
                            dummy = new TpsCtrlHotEditTreeNode();
                            dummy.Text = "!";
                            node.Nodes.Add(dummy);

                            Routine tmpRou;
                            RoutineInfo ri;

                            string rtnName = pp.Name.Remove(0, 5);
                            node.Text = rtnName;
                            ri = new RoutineInfo(rtnName, mod.Info);
                            tmpRou = new Routine(ri, mod);
                            node.Tag = tmpRou;
                        }
                        else
                        {
                            // Process entries keep the modifiable positions found between the
                            // process's start and end rows. GetCurrentSelection wraps them as
                            // sequential targets.
                            TargetCollection mp = mod.ModPossible(pp);
                            node.Selectable = true;
                            node.Tag = mp;

                            node.Text = pp.Name;
                        }

                        _tpsTree.SelectedNode.Nodes.Add(node);
                    }
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "PartNodeActivated", ex);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "PartNodeActivated", e);
            }
            finally
            {
                if (mod != null)
                    mod.Dispose();
                // Reset the cursor to the default for all controls.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns process ranges and routine-call entries, in the order their closing line or call
        /// line appears in theRoutine. Only calls to other routines of the module that contain a
        /// process start are reported.
        /// </summary>
        private ArrayList GetProcessesInRtn(Module theModule, Routine theRoutine)
        {
            ArrayList ar = null;

            try
            {
                RoutineInfo[] ri;
                Routine rou;
                ArrayList Routines = new ArrayList();
                ProcessPos pp, pp2;
                string stRoutinesText, RapidLine;
                char[] charSeparators = new char[] { '\n' };
                char[] newTrimChars = new char[] { ' ', '\t' };
                String[] splittedRoutine;
                bool insideProc = false;
                int k = 0;

                ar = new ArrayList();

                ri = theModule.Routines;

                // Get the routines in the selected module
                foreach (RoutineInfo aRoutine in ri)
                {
                    if (aRoutine.Name != theRoutine.Name)
                    {
                        rou = new Routine(aRoutine, theModule);
                        if (AnyProcessesInRtn(theModule.GetText(rou.TextPos)))
                        {
                            Routines.Add(aRoutine.Name);
                        }
                        
                        if (rou != null)
                            rou.Dispose();
                    }
                }

                // Read the selected routine
                stRoutinesText = theModule.GetText(theRoutine.TextPos);
                splittedRoutine = stRoutinesText.Split(charSeparators);

                pp = new ProcessPos(theRoutine.ModuleInfo);
                foreach (String line in splittedRoutine)
                {
                    RapidLine = line.Trim(newTrimChars);

                    // A start line seen while a process is open is ignored, and a process with no
                    // end line is never added.
                    if (!insideProc)
                    {
                        // Is the statment a process start?
                        if (IsProcessStart(RapidLine))
                        {
                            // Processes wihtin processes are not supported
                            pp = new ProcessPos(theRoutine.ModuleInfo);
                            pp.Name = GetProcessName(RapidLine, theModule.Name);
                            pp.StartRow = theRoutine.TextPos.StartRow + k;
                            pp.StartColumn = 0;
                            insideProc = true;
                        }
                    }
                    else
                    {
                        // Is the statment a process end?
                        if (IsProcessEnd(RapidLine))
                        {
                            pp.EndRow = theRoutine.TextPos.StartRow + k;
                            // The end column is the length of the untrimmed line, so it covers any
                            // indentation.
                            pp.EndColumn = line.Length;
                            ar.Add(pp);
                            insideProc = false;
                        }
                    }

                    // Checked on every line, inside or outside a process. Call entries keep the
                    // zero positions from the ProcessPos constructor and only carry a name.
                    if (IsRtnCall(RapidLine, Routines))
                    {
                        pp2 = new ProcessPos(theRoutine.ModuleInfo);
                        pp2.Name = "PROC:" + RapidLine.TrimEnd(new char[] { ';' });
                        ar.Add(pp2);
                    }

                    k++;
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "GetProcessesInRtn", ex);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "GetProcessesInRtn", e);
            }

            return ar;
        }

        /// <summary>
        /// True as soon as any line, trimmed of whitespace, starts like a process start keyword.
        /// </summary>
        private bool AnyProcessesInRtn(string stRoutinesText)
        {
            bool processInside = false;

            try
            {
                string RapidLine;
                string[] splittedRtns;
                char[] charSeparators = new char[] { '\n' };

                splittedRtns = stRoutinesText.Split(charSeparators);

                foreach (String line in splittedRtns)
                {
                    RapidLine = line.Trim();
                    if (IsProcessStart(RapidLine))
                    {
                        processInside = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "AnyProcessesInRtn", e);
            }

            return processInside;
        }

        /// <summary>
        /// Compares the start of the line with each of the six keywords, ignoring ASCII case by
        /// shifting letters by 32 and comparing digits as they are. Only the keyword's own
        /// characters are checked, so text after them is not examined. For ArcL1Start p1, the
        /// ArcLStart test fails at '1', and ArcL1Start then matches.
        /// </summary>
        private bool IsProcessStart(string RapidLine)
        {
            bool isEqual = false;

            try
            {
                int i = 0;
                int j = 0;
                int k = 0;

                char ch, procCh, lowerCh, upperCh;
                string[] procStart = new string[] { "ArcLStart", "ArcCStart", "ArcL1Start", "ArcC1Start", "ArcL2Start", "ArcC2Start" };

                if (RapidLine.Length != 0)
                {
                    for (i = 0; i < 6; i++)
                    {
                        j = 0;
                        ch = RapidLine[j];

                        // Strip beginning whitespaces
                        while (ch == ' ')
                        {
                            j++;
                            ch = RapidLine[j];
                        }

                        for (k = 0; k < procStart[i].Length; k++)
                        {
                            procCh = procStart[i][k];
                            if ((procCh >= 'a' && procCh <= 'z'))
                            {
                                lowerCh = procCh;
                                upperCh = (char)(procCh - 32);
                            }
                            else if ((procCh >= 'A' && procCh <= 'Z'))
                            {
                                upperCh = procCh;
                                lowerCh = (char)(procCh + 32);
                            }
                            else
                            {
                                upperCh = procCh;
                                lowerCh = procCh;
                            }

                            if (ch != upperCh && ch != lowerCh)
                            {
                                isEqual = false;
                                break;
                            }
                            else
                            {
                                isEqual = true;
                                j++;
                                ch = RapidLine[j];
                            }
                        }
                        if (isEqual)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    isEqual = false;
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "IsProcessStart", e);
            }

            return isEqual;
        }

        /// <summary>
        /// Same letter-by-letter, case-insensitive prefix test as IsProcessStart, run against the
        /// six end keywords.
        /// </summary>
        private bool IsProcessEnd(string RapidLine)
        {
            bool isEqual = false;

            try
            {
                int i = 0;
                int j = 0;
                int k = 0;

                char ch, procCh, lowerCh, upperCh;
                string[] procEnd = new string[] { "ArcLEnd", "ArcCEnd", "ArcL1End", "ArcC1End", "ArcL2End", "ArcC2End" };

                if (RapidLine.Length != 0)
                {
                    for (i = 0; i < 6; i++)
                    {
                        j = 0;
                        ch = RapidLine[j];

                        // Strip beginning whitespaces
                        while (ch == ' ')
                        {
                            j++;
                            ch = RapidLine[j];
                        }

                        for (k = 0; k < procEnd[i].Length; k++)
                        {
                            procCh = procEnd[i][k];
                            if ((procCh >= 'a' && procCh <= 'z'))
                            {
                                lowerCh = procCh;
                                upperCh = (char)(procCh - 32);
                            }
                            else if ((procCh >= 'A' && procCh <= 'Z'))
                            {
                                upperCh = procCh;
                                lowerCh = (char)(procCh + 32);
                            }
                            else
                            {
                                upperCh = procCh;
                                lowerCh = procCh;
                            }

                            if (ch != upperCh && ch != lowerCh)
                            {
                                isEqual = false;
                                break;
                            }
                            else
                            {
                                isEqual = true;
                                j++;
                                ch = RapidLine[j];
                            }
                        }
                        if (isEqual)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    isEqual = false;
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "IsProcessEnd", e);
            }

            return isEqual;
        }

        /// <summary>
        /// Matches the line's start, after spaces and semicolons, against each routine name,
        /// ignoring ASCII case. A match also needs the next character to end the identifier. With
        /// name Weld, Weld; matches but Weld2; does not. An empty list or empty line gives false.
        /// </summary>
        private bool IsRtnCall(string RapidLine, ArrayList Rtns)
        {
            bool isEqual = false;

            try
            {
                int i = 0;
                int j = 0;

                if (RapidLine.Length != 0)
                {
                    char ch, rtnCh, lowerCh, upperCh;
                    foreach (String rtn in Rtns)
                    {
                        i = 0;
                        ch = RapidLine[i];

                        // Strip beginning whitespaces and statementle ims
                        while (ch == ' ' || ch == ';')
                        {
                            i++;
                            ch = RapidLine[i];
                        }

                        for (j = 0; j < rtn.Length; j++)
                        {
                            rtnCh = rtn[j];
                            if ((rtnCh >= 'a' && rtnCh <= 'z'))
                            {
                                lowerCh = rtnCh;
                                upperCh = (char)(rtnCh - 32);
                            }
                            else if ((rtnCh >= 'A' && rtnCh <= 'Z'))
                            {
                                upperCh = rtnCh;
                                lowerCh = (char)(rtnCh + 32);
                            }
                            else
                            {
                                upperCh = rtnCh;
                                lowerCh = rtnCh;
                            }

                            if (ch != upperCh && ch != lowerCh)
                            {
                                isEqual = false;
                                break;
                            }
                            else
                            {
                                isEqual = true;
                                i++;
                                ch = RapidLine[i];
                            }
                        }
                        // A longer name that only begins with this routine's name is another routine
                        if (isEqual && (char.IsLetterOrDigit(ch) || ch == '_'))
                        {
                            isEqual = false;
                        }
                        if (isEqual)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    isEqual = false;
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "IsRtnCall", e);
            }

            return isEqual;
        }

        /// <summary>
        /// Extracts the quoted value after \SeamName. If the value is not in quotes, it reads the
        /// rapid data variable named there and takes the quoted text from its value. A line without
        /// \SeamName, or with it at the very start, gets the VIEWHE_TXT_NOSEAMNAME resource text.
        /// </summary>
        private string GetProcessName(string RapidLine, string ModuleName)
        {
            string procName = RapidLine;
            bool seamName = false;

            try
            {
                // Does the procedure data argument SeamName exist
                int i = procName.IndexOf("\\SeamName");
                if (i > 0)
                {
                    // Remove all data before SeamName e.g. "\seamname := "SEAM_1234"
                    procName = procName.Remove(0, i + 9);

                    // Look for seam name in quotes ("SEAM_1234")
                    i = procName.IndexOf("\"", 0, procName.Length);
                    if (i == -1) // if no seam name in quotes
                    {
                        // Drops two leading characters and one trailing one. For a line ending
                        // \SeamName:=sn1; the rest is :=sn1;, which leaves sn1 as the data name in
                        // this module.
                        procName = procName.Remove(0, 2);
                        procName = procName.Remove(procName.Length - 1, 1);

                        // seam name is specified through a rapid data variable
                        // read the rapid data variable for the value					
                        string rapidDataURL = _controllerName + "/RAPID/" + _taskName + "/" + ModuleName + "/" + procName;
                        // seamName is true only while the variable is being located and read. If
                        // that fails, the catch returns the variable name itself instead of
                        // calling GenerateException.
                        seamName = true;

                        RapidDataInfo rapDataInfo = RapidDataInfo.CreateFromUrl(rapidDataURL);
                        procName = _rdBrowser.ReadCurrentValue(rapDataInfo);

                        //seam name is the value of the rapid data variable

                        seamName = false;
                        i = procName.IndexOf("\"", 0, procName.Length);
                    }

                    // If routine name and process name are specified
                    procName = procName.Remove(0, i + 1);
                    i = procName.IndexOf("\"", 0, procName.Length);
                    procName = procName.Remove(i, procName.Length - i);
                }
                else // If no data argment SeamName
                {
                    procName = _tpsRM.GetString("VIEWHE_TXT_NOSEAMNAME");
                }
            }
            catch (Exception e)
            {
                if (seamName)
                    return procName;
                else
                    ExceptionHelp.GenerateException(this, "GetProcessName", e);
            }

            return procName;
        }

        /// <summary>
        /// In part view, stores the selected node's parent text as the process name. Any exception
        /// there leaves _procName unchanged. ObjectSelected is raised in both views.
        /// </summary>
        private void _tpsTree_SelectButtonClick(object sender, EventArgs e)
        {
            if (_partView)
            {
                try
                {
                    _procName = _tpsTree.SelectedNode.Parent.Text;
                }
                catch
                {
                }
            }

            ObjectSelected(this, e);
        }
        #endregion

        #region Disposal
        ///<summary>
        ///<para>Disposes of components that needs to be disposed prior to termination</para>
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check lets Dispose run more than once safely. The browser and tree
            // are released only on the disposing path, and the tree's nodes are cleared before it
            // is disposed.
            try
            {
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        if (_rdBrowser != null)
                        {
                            _rdBrowser.Dispose();
                            _rdBrowser = null;
                        }
                        if (_tpsTree != null)
                        {
                            _tpsTree.ClearNodes();
                            _tpsTree.Dispose();
                            _tpsTree = null;
                        }
                    }
                    base.Dispose(disposing);
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "Dispose", e);
            }
        }
        #endregion

        #region Implementation of class ProcessPos
        /// <summary>
        /// A text range that also carries a name. Process entries fill in their rows, while
        /// routine-call entries keep the zero range set by the constructor.
        /// </summary>
        private class ProcessPos : TextPos
        {
            private string _name;
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public ProcessPos(ModuleInfo mi)
                : base(mi, 0, 0, 0, 0)
            {
                _name = "";
            }
        }
        #endregion
    }

}
