/*
 * Lets a user save the current HotEdit target selection as an XML ".sel" file in the controller's
 * HOME directory, or pick such a file and load it back; it can also write and read a selection
 * file at a local path with no dialog. The constructor builds a different layout for each
 * ActionType. For Open, it fills a list by downloading every ".sel" file and keeping those whose
 * Task name matches this task. The OK handler then either saves, or resolves each stored target
 * name against the task's module and routine into _targetInfoSeqCol, and raises Closed; Cancel
 * sets Action to NoAction first. Saving, opening and listing all stage data through one scratch
 * file, hetmp.xml, in the file system's local directory, so each transfer overwrites the last.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using System.Xml;
using System.Text.RegularExpressions;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Viewcontrol for file management of saved HotEdit selections
	/// 
	/// 当前对象（TpsCtrlHotEditFileManager）：一个HotEdit选择保存文件的视图控制类。  
	/// 文件管理继承自TpsControl类；
	/// </summary>
	internal class TpsCtrlHotEditFileManager : TpsControl
	{
		/// <summary>
		/// Action Type
		/// </summary>
		public enum ActionType
		{
            /// <summary> 　无动作 \n NoAction</summary>
            NoAction,
			/// <summary> 打开 \n Open</summary>
			Open,
			/// <summary> 另存为 \n SaveAs</summary>
			SaveAs,
			/// <summary> 包含该FileManager对象的有效选择文件路径。 \n OpenExistingLocal - The FileManager contains a valid selection file path</summary>
            OpenExistingLocal
		}

		#region Private members
		/// <summary>
		/// Robot controller reference
		/// </summary>
		private DRAVEVIO.Robotics.Controllers.Controller _controller;
		/// <summary>
        /// 任务名字
        /// Task name
		/// </summary>
		private string _taskName;
		/// <summary>
        /// 零件名字
        /// Part name
		/// </summary>
		private string _partName;
		/// <summary>
        /// 选择文件路径
        /// Selection file path
		/// </summary>
		private string _localSelectionFile;		
		/// <summary>
        /// 在控制器上的DCL对象
        /// DCL object at the controller
		/// </summary>
		private DRAVEVIO.Robotics.Dcl.Controller _dclController;
		/// <summary>
        /// 文件系统
        /// File system
		/// </summary>
		private FileSystem _fileSys;
		/// <summary>
        /// 程序资源管理器
        /// Resource manager
		/// </summary>
		private TpsResourceManager _tpsRM;
		/// <summary>
        /// 动作类型
        /// Action type
		/// </summary>
		private ActionType _action;
		/// <summary>
        /// 当前路径对象的TargetInfoSequential类的集合
        /// ArrayList containing TargetInfoSequential (of current path object)
		/// </summary>
		private ArrayList _targetInfoSeqCol;
		/// <summary>
        /// FileGroupbox
		/// </summary>
		TpsCtrlHotEditGroupBox _fileGroupBox;
		/// <summary>
        /// 加载FileGroupbox
		/// </summary>
        TpsCtrlHotEditGroupBox _loadGroupBox;
        /// <summary>
        /// 选择文件名列表
        /// List seclection file names
        /// </summary>
		DRAVEVIO.Robotics.Tps.Windows.Forms.ListView _nameList;
		/// <summary>
        /// 名称按钮
        /// Name button
		/// </summary>
		DRAVEVIO.Robotics.Tps.Windows.Forms.Button _nameButton;
		/// <summary>
        /// 描述按钮
        /// Description button
        /// </summary>
        DRAVEVIO.Robotics.Tps.Windows.Forms.Button _descriptionButton;
		/// <summary>
        /// 命令按钮 
        /// Command button
		/// </summary>
		DRAVEVIO.Robotics.Tps.Windows.Forms.CommandBar _cmdBar;
		/// <summary>
        /// 字母输入面板
        /// Alphapad
		/// </summary>
		DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad _alphaPad;
		/// <summary>
        /// 文件名框
        /// File name textbox
		/// </summary>
		private TextBox _tbFileName;
		/// <summary>
        /// 描述框
        /// Description textbox
		/// </summary>
        private TextBox _tbDescription;
		/// <summary>
        /// 名字标签
        /// Name label
		/// </summary>
		private Label _lblName;
		/// <summary>
        /// 描述标签
        /// Description label
		/// </summary>
        private Label _lblDescription;
        /// <summary>
        /// 是否处于零件视图模式
        /// Is part view active
        /// </summary>
		private bool _partView;
		#endregion

		#region Constructors
		/// <summary>
        /// 默认构造函数
		/// </summary>
		public TpsCtrlHotEditFileManager()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
        /// <param name="HotEditController">控制器</param>
        /// <param name="TaskName">任务名字</param>
        /// <param name="action">动作</param>
        /// <param name="PartView">零件视图</param>
		public TpsCtrlHotEditFileManager( DRAVEVIO.Robotics.Controllers.Controller HotEditController, string TaskName, ActionType action, bool PartView )
		{
			// All state fields are set before any layout work. OpenExistingLocal builds no
			// controls at all, so the group boxes, list, buttons and text boxes stay null and
			// Dispose skips them.
			try 
			{ 
				_taskName = TaskName;
				_partName = "";
				_partView = PartView;
				_action = action;
				_controller = HotEditController;
				// The file system object handles every transfer between the local directory and
				// the controller in the methods below.
				_fileSys = _controller.FileSystem;
				
				// This controller object belongs to this control: it supplies the system path and
				// the clock for the default file name, and Dispose releases it.
				_dclController = new DRAVEVIO.Robotics.Dcl.Controller(); 

				_tpsRM = new TpsResourceManager();
				// The client area matches the 640 by 350 group box placed at the origin below.
				this.ClientSize = new System.Drawing.Size(640,350);

				// OpenExistingLocal only needs an empty collection for OpenSelectionFromFile to
				// fill, which the five-argument constructor triggers right after this one returns.
				if ( action == ActionType.OpenExistingLocal )
				{
					// fileManager has valid selection file, no need to show GUI, just initinalize a target collection
					_targetInfoSeqCol = new ArrayList();
				}
				else
				{    
					// This Size value is reused for the command bar dimensions set a few lines
					// down.
					System.Drawing.Size s = new Size();        

					// Initialize file management toolbar
					_fileGroupBox = new TpsCtrlHotEditGroupBox();
					_fileGroupBox.Location = new Point(0,0);
					_fileGroupBox.Size = new Size(640,350);
					this.Controls.Add( _fileGroupBox );

					_cmdBar = new DRAVEVIO.Robotics.Tps.Windows.Forms.CommandBar();

					_cmdBar.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();

					DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem newMenuItem;

					// The OK item is kept as okMenuItem so the Open branch can disable it when no
					// matching selection files are found.
					newMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString( "COMMON_TXT_OK" ));
					newMenuItem.DockToRight = true;
					newMenuItem.Click += new EventHandler(_miOK_Click);
					_cmdBar.Menu.MenuItems.Add(newMenuItem);
					DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem okMenuItem = newMenuItem;

					//  Cancel
					newMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem(_tpsRM.GetString( "COMMON_TXT_CANCEL" ));
					newMenuItem.DockToRight = true;
					newMenuItem.Click += new EventHandler(_miCancel_Click);
					_cmdBar.Menu.MenuItems.Add(newMenuItem);

					s.Height=44;
					s.Width=640;
					_cmdBar.Size = s;
					// With height 44 at y 306, the command bar fills the bottom strip of the 350
					// pixel high panel exactly.
					_cmdBar.Location = new Point(0,306);
					_fileGroupBox.Controls.Add( _cmdBar );

					// Define specific objects for each action
					if ( _action == ActionType.Open )
					{
						_fileGroupBox.Text = _tpsRM.GetString( "VIEWHE_TXT_FMOPENSEL" );
						// Only Open (and OpenExistingLocal) create the collection here. SaveAs
						// expects the caller to assign one with at least one entry through
						// TargetInfoSeqCol before OK, because SaveSelectionToFile reads element 0.
						_targetInfoSeqCol = new ArrayList();

						_nameList = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
						_nameList.Location = new Point(10,30);
						_nameList.Size=new Size(300,260);
						_nameList.View = View.Details;
						_nameList.ShowSelection = true;
						// Activating an item copies its name and stored description into the
						// labels of the right-hand group box.
						_nameList.ItemActivate += new EventHandler(_nameList_ItemActivate);

						// Add a single column
						_nameList.Columns.Add
							(_tpsRM.GetString( "VIEWHE_TXT_FMOPENNAME" ),
							_nameList.Width,
							HorizontalAlignment.Left);

						// Find the available selection files on the controller
						AddAvailableSelectionFiles();
						
						// Enable the open button if there are available selection files
						if ( _nameList.Items.Count > 0 )
							okMenuItem.Enabled = true;
						else
							okMenuItem.Enabled = false;

						_fileGroupBox.Controls.Add( _nameList );

						// This right-hand box shows details of the activated file; its labels
						// start with only the resource prefixes.
						_loadGroupBox = new TpsCtrlHotEditGroupBox();
						_loadGroupBox.Location = new Point(330,21);
						_loadGroupBox.Size=new Size(300,269);
						_fileGroupBox.Controls.Add( _loadGroupBox );

						// Name label
						_lblName = new Label();
						_lblName.Location = new Point(10,20);
						_lblName.Size = new Size(280,20);
						_lblName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9b;
						_lblName.Text = _tpsRM.GetString( "VIEWHE_TXT_FMNAME" );
						_loadGroupBox.Controls.Add( _lblName );

						// Description label
						_lblDescription = new Label();
						_lblDescription.Location = new Point(10,40);
						_lblDescription.Size = new Size(280,200);
						_lblDescription.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9b;
						_lblDescription.Text = _tpsRM.GetString( "VIEWHE_TXT_FMDESCR" );
						_loadGroupBox.Controls.Add( _lblDescription );
					}
					else if ( _action == ActionType.SaveAs )
					{
						_fileGroupBox.Text = _tpsRM.GetString( "VIEWHE_TXT_FMSAVESEL" );

						// Name label
						_lblName = new Label();
						_lblName.Location = new Point(10,40);
						_lblName.Size = new Size(95,20);
						_lblName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9b;
						_lblName.Text = _tpsRM.GetString( "VIEWHE_TXT_FMNAME" );
						_fileGroupBox.Controls.Add( _lblName );

						// Description label
						_lblDescription = new Label();
						_lblDescription.Location = new Point(10,80);
						_lblDescription.Size = new Size(95,80);
						_lblDescription.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9b;
						_lblDescription.Text = _tpsRM.GetString( "VIEWHE_TXT_FMDESCROPT" );
						_fileGroupBox.Controls.Add( _lblDescription );

						// File name textbox
						_tbFileName = new TextBox();
						_tbFileName.Location = new Point(110,40);
						_tbFileName.Size = new Size(450,40);
						_tbFileName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9b;
						// The default name is "Selection_" followed by the controller date as
						// yyyyMMdd; for example, month 3 and day 7 give "0307" after the four year
						// digits. That default passes CheckName.
						_tbFileName.Text = "Selection_" + FormatDate( _dclController.Time.Year, _dclController.Time.Month, _dclController.Time.Day );
						_fileGroupBox.Controls.Add( _tbFileName );

						// Description textbox
						_tbDescription = new TextBox();
						_tbDescription.Location = new Point(110,80);
						_tbDescription.Size = new Size(450,107);
						_tbDescription.Multiline = true;
						_tbDescription.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9b;
						// The same resource text also seeds the description pad in
						// _descriptionButton_Click.
						_tbDescription.Text = _tpsRM.GetString( "VIEWHE_TXT_FMNODESCR" );
						_fileGroupBox.Controls.Add( _tbDescription );

						// Name button
						_nameButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
						_nameButton.Location = new Point(575,40);
						_nameButton.Size = new Size(50,25);
						_nameButton.Text = "...";
						// Both "..." buttons open an on-screen AlphaPad; the entered text comes
						// back through the pad's Closed handler.
						_nameButton.Click += new EventHandler(_nameButton_Click);
						_fileGroupBox.Controls.Add( _nameButton );

						// Description button
						_descriptionButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
						_descriptionButton.Location = new Point(575,160);
						_descriptionButton.Size = new Size(50,25);
						_descriptionButton.Text = "...";
						_descriptionButton.Click += new EventHandler(_descriptionButton_Click);
						_fileGroupBox.Controls.Add( _descriptionButton );
					}
				}
			}
			catch(DRAVEVIO.Robotics.GeneralException ge)
			{
				// GeneralException is passed to ReThrowException and any other exception to
				// GenerateException, each tagged with the method name; most methods below follow
				// this pattern.
				ExceptionHelp.ReThrowException(this, "TpsCtrlHotEditFileManager", ge);
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "TpsCtrlHotEditFileManager", exc);
			}
		}

		/// <summary>
		/// Contructor for dealing with local selection files
		/// </summary>
		/// <param name="HotEditController">控制器</param>
        /// <param name="TaskName">任务名字</param>
        /// <param name="action">动作</param>
        /// <param name="PartView">零件视图</param>
        /// <param name="localSelectionFile">选择文件路径</param>
        public TpsCtrlHotEditFileManager( DRAVEVIO.Robotics.Controllers.Controller HotEditController, string TaskName, ActionType action, bool PartView, string localSelectionFile ) : this( HotEditController, TaskName, action, PartView )
		{
			// The path is stored only after the base constructor has run. With OpenExistingLocal,
			// OpenSelectionFromFile reads this path directly and appends to the empty collection
			// that constructor created.
			_localSelectionFile = localSelectionFile;
			OpenSelectionFromFile();
		}
		#endregion

		#region Delegate event handling
		/// <summary>
		/// Close event delegate
		/// </summary>
		public event EventHandler Closed = null;
		#endregion
	
		#region Properties
		/// <summary>
        /// 目标信息集合
        /// Target InfoSequential Collection
		/// </summary>
        public ArrayList TargetInfoSeqCol
		{
			get
			{
				// This is the same list that the open path fills and the save path reads; the
				// setter replaces the reference without copying.
				return _targetInfoSeqCol;
			}
			set
			{
				_targetInfoSeqCol = value;
			}
		}

		/// <summary>
		/// Get the action type
		/// </summary>
		public ActionType Action
		{
			get
			{
				// Action becomes NoAction after Cancel or after a failed open, so a Closed
				// subscriber can check it to see whether anything was loaded.
				return _action;
			}
		}

		/// <summary>
		/// Part name associated with this selection
		/// </summary>
		public string PartName
		{
			get
			{
				// An empty part name means SaveSelectionToFile writes no Part element; opening a
				// file that contains one overwrites this value.
				return _partName;
			}
			set
			{
				_partName = value;
			}
		}
		#endregion

		#region Public methods

        /// <summary>
        /// 创建当地对象的选择文件
        ///
        /// Create local selection file from targets
        /// </summary>
        /// <param name="SelectionFilePath">选择文件路径</param>
        /// <param name="TaskName">任务名字</param>
        /// <param name="ModuleName">模块名字</param>
        /// <param name="RoutineName">例行名字</param>
        /// <param name="TargetNames">目标名字</param>
		public void CreateLocalSelectionFile(string SelectionFilePath, string TaskName, string ModuleName, string RoutineName, string[] TargetNames)
		{
			// The writer is declared outside the try so the finally block can close it after a
			// failure part-way through writing.
			XmlTextWriter textWriter = null;
			try
			{
				// Create the file
				textWriter = new XmlTextWriter( SelectionFilePath, System.Text.Encoding.Unicode ); 
				textWriter.Formatting = Formatting.Indented;
				textWriter.WriteStartDocument();

				textWriter.WriteComment( "HotEdit local selection file." );

				// The nesting is Task, then Module, then Routine, then Target, using the same
				// element and attribute names OpenSelectionFromFile looks for. Unlike
				// SaveSelectionToFile, no Description comment or Part element is written.
				textWriter.WriteStartElement( "Task" );
				textWriter.WriteAttributeString( "Name", TaskName );
				
				textWriter.WriteStartElement( "Module" );
				textWriter.WriteAttributeString( "Name", ModuleName );

				textWriter.WriteStartElement( "Routine" );
				textWriter.WriteAttributeString( "Name", RoutineName );

				// Add all targets in the collection
				foreach ( string Name in TargetNames )
				{
					// Each name becomes an empty Target element in array order; an empty array
					// leaves the Routine element with no children.
					textWriter.WriteStartElement( "Target" );
					textWriter.WriteAttributeString( "Name", Name );
					textWriter.WriteEndElement();
				}

				// These three calls close Routine, Module and Task in that order.
				textWriter.WriteEndElement();
				textWriter.WriteEndElement();
				textWriter.WriteEndElement();

				// Save the file
				textWriter.Flush();
				textWriter.Close();
			}
			catch(DRAVEVIO.Robotics.GeneralException ge)
			{
				// A GeneralException shows an error box on the grandparent control, then goes to
				// HandleException rather than being rethrown.
				DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show( Parent.Parent, 
															   null, 
															   _tpsRM.GetString( "VIEWHE_TXT_FMUNKERR" ), 
															   _tpsRM.GetString( "VIEWHE_TXT_FMERRCAP" ), 
															   MessageBoxIcon.Stop,
															   MessageBoxButtons.OK );

				ExceptionHelp.HandleException(this, "CreateLocalSelectionToFile", ge);
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "CreateLocalSelectionToFile", exc);
			}
			finally
			{
				if (textWriter != null)
					textWriter.Close();
			}
		}
		#endregion
		
		#region Private methods
		/// <summary>
        /// 从目标集合中保存选择到文件
        ///
        /// Save the selection from TargetCollection to file.
		/// </summary>
        private void SaveSelectionToFile()
        {
            // localFile is declared outside the try; it is built inside it from the local
            // directory.
            string localFile = "";

            XmlTextWriter textWriter = null;
            try
            {
                string consystempath = "";
                string dsqcpath = "";
                string RtnName = "";
                string ModuleName = "";

                // The module and routine names come from the first target only, so the list must
                // be non-empty. Every target is stored under that one routine.
                GetModuleAndRoutineFromTargetInfo((TargetInfoSequential)_targetInfoSeqCol[0], out ModuleName, out RtnName);

                // GetSystemPath fills both strings by reference; only the system path is used to
                // build the remote name.
                _dclController.GetSystemPath(ref consystempath, ref dsqcpath);

                // The file is written locally first under the shared scratch name, then uploaded.
                localFile = _fileSys.LocalDirectory + "\\hetmp.xml";
                // The remote name is the text box content plus ".sel" under Home in the system
                // path; for example, "Sel1" becomes <system path>\Home\Sel1.sel.
                string remoteFile = consystempath + "\\Home\\" + _tbFileName.Text + ".sel";

                //	Create the file
                textWriter = new XmlTextWriter(localFile, System.Text.Encoding.Unicode);
                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartDocument();

                textWriter.WriteComment("HotEdit selection file.");
                
                // "Description:" is written as a comment of its own, with the description text as
                // the next comment. GetTaskAndDescriptionFromFile finds the marker by its exact
                // value and reads the node that follows.
                textWriter.WriteComment("Description:");
                textWriter.WriteComment(_tbDescription.Text);


                textWriter.WriteStartElement("Task");
                textWriter.WriteAttributeString("Name", _taskName);

                textWriter.WriteStartElement("Module");
                textWriter.WriteAttributeString("Name", ModuleName);

                textWriter.WriteStartElement("Routine");
                textWriter.WriteAttributeString("Name", RtnName);

                // The Part element is written only when a part name was set, and it sits inside
                // Routine before the targets.
                if (_partName != "")
                {
                    textWriter.WriteStartElement("Part");
                    textWriter.WriteAttributeString("Name", _partName);
                    textWriter.WriteEndElement();
                }

                // Add all targets in the collection
                foreach (TargetInfoSequential tis in _targetInfoSeqCol)
                {
                    // Only target names are stored, in collection order; the Subsequent flag is
                    // recomputed when the file is opened.
                    textWriter.WriteStartElement("Target");

                    textWriter.WriteAttributeString("Name", tis.Name);
                    textWriter.WriteEndElement();
                }

                // These calls close Routine, Module and Task in turn.
                textWriter.WriteEndElement();

                textWriter.WriteEndElement();
                textWriter.WriteEndElement();

                // Save the file
                textWriter.Flush();
                // The writer has to be flushed and closed before PutFile, so the upload sees the
                // complete file.
                textWriter.Close();

                _fileSys.PutFile(localFile, remoteFile);
            }
            catch (DRAVEVIO.Robotics.GeneralException ge)
            {
                GTPUMessageBox.Show( Parent.Parent, 
                                     null, 
                                     _tpsRM.GetString("VIEWHE_TXT_FMUNKERR"),
                                     _tpsRM.GetString("VIEWHE_TXT_FMERRCAP"),
                                     MessageBoxIcon.Stop,
                                     MessageBoxButtons.OK);

                ExceptionHelp.HandleException(this, "SaveSelectionToFile", ge);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "SaveSelectionToFile", exc);
            }
            finally
            {
                if (textWriter != null)
                    textWriter.Close();
            }
        }

		/// <summary>
        /// 从文件里打开选择
        ///
        /// Open the selection from file to TargetCollection.
		/// </summary>
		private void OpenSelectionFromFile()
		{
			// The names are declared outside the try so the catch block can put the missing
			// module, routine or target into the error message.
			string ModuleName = "";
			string RtnName = "";
			string TargetName = "";
			string FilePath = "";

			XmlTextReader textReader = null;
			// The Task, Module and Routine objects are kept outside the try so the finally block
			// can dispose of whichever were created.
			Task aTask = null;
			Module aModule = null;
			Routine aRtn = null;
			
			try 
			{
				bool SearchNext = false;
				string consystempath = "";
				string dsqcpath = "";
				string prevTarget = "";
				string preTIS = ":";  // Initial the prevTIS.  All of the target are shared in same cell, if it doesn't set string here, it will be null string and break the compare routine.

				// OpenExistingLocal reads the given path in place. Open first downloads the
				// selected controller file over the scratch file.
				if ( _action == ActionType.OpenExistingLocal )
				{
					// Local selection file is enough, just open that in any case
					FilePath = _localSelectionFile;
				}
				else
				{
					// _action == ActionType.Open
					FilePath = _fileSys.LocalDirectory + "\\hetmp.xml";

					_dclController.GetSystemPath(ref consystempath, ref dsqcpath);
					// The Open path needs an item selected in _nameList; the list text has no
					// extension, so ".sel" is appended again here.
					_fileSys.GetFile(consystempath + "/HOME/" + _nameList.SelectedItem.Text + ".sel", FilePath);
				}

				textReader = new XmlTextReader(FilePath);
				// A null XmlResolver stops the reader from fetching any external resources
				// referenced by the file.
				textReader.XmlResolver = null;

				// Read the selection file
				while ( textReader.Read() && SearchNext == false )
				{
					// Read is called before the flag is tested, so once Routine sets SearchNext,
					// one more node is consumed. In the indented layout the writers produce, that
					// node is whitespace, which leaves Part and Target for the second loop.
					if ( textReader.Name == "Module" )
					{
						ModuleName = textReader.GetAttribute("Name");
					}
					
					if ( textReader.Name == "Routine" )
					{
						RtnName = textReader.GetAttribute("Name");

						SearchNext = true;
					}
				}		
	
				// Add all targets in the collection
				DRAVEVIO.Robotics.Dcl.Rapid.TaskInfo ti = new DRAVEVIO.Robotics.Dcl.Rapid.TaskInfo( _taskName );
				// The task is opened by the name given to the constructor, not the Task attribute
				// in the file.
				aTask = new DRAVEVIO.Robotics.Dcl.Rapid.Task( ti );

				ModuleInfo mi = null;
				RoutineInfo ri = null;

				// Get the module
				ModuleInfo[] modInfoList = aTask.Modules;
				// SearchNext is reused here as a found flag for an exact, case-sensitive match on
				// the module name.
				SearchNext = false;
				foreach ( ModuleInfo modInfo in modInfoList )
				{
					if ( modInfo.Name == ModuleName )
					{
						mi = modInfo;
						SearchNext = true;
						break;
					}
				}

				// Throw an exception if no modules were found
				if ( SearchNext == false )
				{
					// The "MNF", "RNF" and "TNF" messages are codes that the catch block maps to
					// formatted user messages.
					throw new DRAVEVIO.Robotics.GeneralException( "MNF", "OpenSelectionFromFile", this.GetType().ToString(), null );
				}

				aModule = new Module( mi );

				// Get the routine
				RoutineInfo[] rtnInfoList = aModule.Routines;
				SearchNext = false;
				foreach ( RoutineInfo rtnInfo in rtnInfoList )
				{
					if ( rtnInfo.Name == RtnName )
					{
						ri = rtnInfo;
						SearchNext = true;

						break;
					}
				}

				// Throw an exception if no routine was found
				if ( SearchNext == false )
				{
					throw new DRAVEVIO.Robotics.GeneralException( "RNF", "OpenSelectionFromFile", this.GetType().ToString(), null );
				}

				aRtn = new Routine( ri, aModule );

				// Stored names are matched only against the targets ModPossible returns for the
				// routine's text position.
				TargetCollection tlTargets = aModule.ModPossible( aRtn.TextPos );

				SearchNext = false;

				// This loop continues from where the header loop stopped; Part and Target elements
				// can appear in any order.
				while ( textReader.Read() )
				{
					if ( textReader.Name == "Target" )
					{
						TargetName = textReader.GetAttribute("Name");
						// The found flag is reset for each Target element; a Part element does not
						// touch it.
						SearchNext = false;

						// Search for match in all robtargets
						foreach ( TargetInfo ti2 in tlTargets )
						{
							if ( ti2.Name == TargetName )
							{
								TargetInfoSequential tis = new TargetInfoSequential(ti2);

								// For example, with candidates A, B, C and a file listing B then
								// C: for B, prevTarget is A and preTIS is ":", so Subsequent is
								// false. For C, the scan passes B, so prevTarget equals preTIS "B"
								// and Subsequent is true.
								if ( prevTarget == preTIS )
								{
									tis.Subsequent = true;
								}
								else
								{
									tis.Subsequent = false;
								}

								// preTIS records the last matched name for the comparison at the
								// next Target.
								preTIS = ti2.Name;

								// Entries added before a later "TNF" failure stay in the
								// collection.
								_targetInfoSeqCol.Add(tis);
								SearchNext = true;

								break;
							}
							// prevTarget is updated only for candidates scanned before the match,
							// so it ends as the entry just ahead of it. If the match is the first
							// candidate, it keeps the value left by the previous search.
							prevTarget = ti2.Name;
						}

						// A single unmatched name stops reading, so the remaining targets in the
						// file are not loaded.
						if ( SearchNext == false )
						{
							// No match...
							throw new DRAVEVIO.Robotics.GeneralException( "TNF", "OpenSelectionFromFile", this.GetType().ToString(), null );
						}
					}
					else if ( textReader.Name == "Part" )
					{
						// Set the part name
						_partName = textReader.GetAttribute("Name");
					}
				}
			}
			catch(DRAVEVIO.Robotics.GeneralException ge)
			{
				string errMsg;

				// The exception message is compared against the three codes thrown above; anything
				// else gets the generic load error.
				if ( ge.Message == "MNF" )
				{
					errMsg = string.Format( _tpsRM.GetString("VIEWHE_TXT_FMMODERR"), ModuleName );
				}
				else if ( ge.Message == "RNF" )
				{
					errMsg = string.Format( _tpsRM.GetString("VIEWHE_TXT_FMRTNERR"), RtnName );
				}
				else if ( ge.Message == "TNF" )
				{
					errMsg = string.Format( _tpsRM.GetString("VIEWHE_TXT_FMTGTERR"), TargetName );
				}
				else
				{
					errMsg = _tpsRM.GetString( "VIEWHE_TXT_FMERRLOAD" );
				}

				DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show( Parent.Parent, 
																	null,
																	errMsg,
																	_tpsRM.GetString( "VIEWHE_TXT_FMERRCAP" ), 
																	MessageBoxIcon.Stop,
																	MessageBoxButtons.OK );

				// Resetting the action tells callers reading Action after Closed that the open
				// failed.
				_action = ActionType.NoAction;
				ExceptionHelp.HandleException( this, "OpenSelectionFromFile", ge );
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "OpenSelectionFromFile", exc );
			}
			finally
			{
				if ( textReader != null )
					textReader.Close();
				// The Task, Module and Routine wrappers are disposed whether the read succeeded or
				// not.
				if ( aTask != null )
					aTask.Dispose();
				if ( aModule != null ) 
					aModule.Dispose();
				if ( aRtn != null ) 
					aRtn.Dispose();
			}
		}
		/// <summary>
        /// 添加可用的选择文件
        ///
        /// Go through .sel files to find the available selection files, and adds them to the nameList.
		/// </summary>
		private void AddAvailableSelectionFiles()
		{
			try
			{
				string consystempath = ""; 
				string dsqcpath = "";
				string Descript = "";
				string searchCrit = "";
				string CurTaskName = "";

				searchCrit = "*.sel";

				_dclController.GetSystemPath(ref consystempath, ref dsqcpath);
				// The remote directory is set first because the "*.sel" listing below is relative
				// to it.
				_fileSys.RemoteDirectory = consystempath + "/HOME";
				
				ControllerFileSystemInfo[] selectionFiles = _fileSys.GetFilesAndDirectories(searchCrit);
				foreach( ControllerFileSystemInfo cfsi in selectionFiles )
				{
					// Every listed file is downloaded and parsed once just to read its Task name
					// and description.
					GetTaskAndDescriptionFromFile( cfsi.FullName, out CurTaskName, out Descript );
			
					// Only an exact task-name match is listed. A file that fails to parse returns
					// an empty task name and is left out.
					if ( CurTaskName == _taskName )
					{
						// Only show selection files for task file was loaded for
				
						DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem lvi = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem();

						// Add file name without extention
						lvi.Text = cfsi.Name.Remove(cfsi.Name.Length-4,4);

						// Add the information to the tag property of the item
						lvi.Tag = Descript;

						// The item text is the file name without its last four characters, so
						// "Weld1.sel" shows as "Weld1". The Tag holds the description for
						// _nameList_ItemActivate.
						_nameList.Items.Add(lvi);
					}
				}
			}
			catch(DRAVEVIO.Robotics.GeneralException ge)
			{
				ExceptionHelp.ReThrowException( this, "AddAvailableSelectionFiles", ge );
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "AddAvailableSelectionFiles", exc );
			}
		}

		/// <summary>
        /// 获取任务和描述文件
        ///
        /// Get the task name and the description from a selection file.
		/// </summary>
        /// <param name="FullPath"></param>
        /// <param name="TaskName"></param>
        /// <param name="Descr"></param>
		private void GetTaskAndDescriptionFromFile( string FullPath, out string TaskName, out string Descr )
		{
			XmlTextReader textReader = null;
			string FilePath = "";

			// Both outputs start empty, so a file without the expected content yields empty
			// strings rather than stale values.
			TaskName = "";
			Descr = "";
			
			try 
			{
				bool SearchNext = false;

				FilePath = _fileSys.LocalDirectory + "\\hetmp.xml";

				// The download overwrites the shared scratch file, then reads it back.
				_fileSys.GetFile( FullPath, FilePath );

				textReader = new XmlTextReader(FilePath);
				textReader.XmlResolver = null;

				// Read the description
				while ( textReader.Read() && SearchNext == false )
				{
					// This matches the comment node written by SaveSelectionToFile; the two Reads
					// below assume the whitespace-then-comment layout that writer produces.
					if ( textReader.Value == "Description:" )
					{
						textReader.Read();	// LineBreak
						textReader.Read();  // Text

						Descr = textReader.Value;

						SearchNext = true;
					}
				}

				// The task search resumes after the description. If the file has no "Description:"
				// comment, the first loop consumes the whole file and TaskName stays empty.
				SearchNext = false;

				// Read the task name
				while ( textReader.Read() && SearchNext == false )
				{
					// The first Task element's Name attribute is taken as the file's task.
					if ( textReader.Name == "Task" )
					{
						TaskName = textReader.GetAttribute("Name");
						SearchNext = true;
					}
				}
			}
			catch(DRAVEVIO.Robotics.GeneralException ge)
			{
				ExceptionHelp.ReThrowException( this, "GetTaskAndDescriptionFromFile", ge );
			}
			catch( Exception )
			{
				// Any non-GeneralException, such as a failed download or malformed XML, leaves
				// TaskName empty so AddAvailableSelectionFiles skips the file.
				TaskName = "";
			}
			finally
			{
				if ( textReader != null )
					textReader.Close();
			}
		}

        /// <summary>
        /// 从目标信息获取模块和例程
        ///
        /// Gets the module and routine name from a TargetInfoSequential
        /// </summary>
        /// <param name="tis"></param>
        /// <param name="ModuleName"></param>
        /// <param name="RtnName"></param>
        private void GetModuleAndRoutineFromTargetInfo(TargetInfoSequential tis, out string ModuleName, out string RtnName)
        {
            RtnName = "";
            ModuleName = "";

            Task tempTask = null;
            Module tempModule = null;


            try
            {
                int temp = 0;
                int StartPos = 0;

                // Four IndexOf calls step past the first four "/" characters, and the module name
                // is everything after the fourth; for example, "a/b/c/d/MainMod" gives "MainMod".
                // A missing slash makes IndexOf return -1, and the +1 restarts the search at 0.
                temp = tis.Url.IndexOf("/", 0) + 1;
                temp = tis.Url.IndexOf("/", temp) + 1;
                temp = tis.Url.IndexOf("/", temp) + 1;
                StartPos = tis.Url.IndexOf("/", temp) + 1;

                ModuleName = tis.Url.Substring(StartPos, tis.Url.Length - StartPos);


                // The module is looked up in the task named at construction; both wrappers are
                // disposed in the finally block.
                DRAVEVIO.Robotics.Dcl.Rapid.TaskInfo tempTaskInfo = new DRAVEVIO.Robotics.Dcl.Rapid.TaskInfo(_taskName);
                tempTask = new DRAVEVIO.Robotics.Dcl.Rapid.Task(tempTaskInfo);
               
                // Get the module
                ModuleInfo[] modInfoList = tempTask.Modules;
                foreach (ModuleInfo modInfo in modInfoList)
                {

                    if (modInfo.Name == ModuleName)
                    {
                        tempModule = new Module(modInfo);

                        // Get the routine
                        RoutineInfo[] rtnInfoList = tempModule.Routines;
                        foreach (RoutineInfo rtnInfo in rtnInfoList)
                        {
                            // The routine chosen is the first whose TextPos rows enclose the
                            // target's rows; for example, a target on rows 12–12 falls inside a
                            // routine spanning rows 10–20. If no routine matches, RtnName stays
                            // empty.
                            Routine tempRout = new Routine(rtnInfo, tempModule);
                            if ((tis.TextRange.StartRow >= tempRout.TextPos.StartRow) &&
                                (tis.TextRange.EndRow <= tempRout.TextPos.EndRow))
                            {
                                RtnName = tempRout.Name;
                                // Each Routine wrapper is disposed after its range check, whether
                                // or not it matched.
                                tempRout.Dispose();
                                break;
                            }
                            tempRout.Dispose();
                        }
                        // The search stops after the first module with a matching name, whether or
                        // not a routine was found in it.
                        break;
                    }
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "GetModuleAndRoutineFromTargetInfo", ge);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "GetModuleAndRoutineFromTargetInfo", exc);
            }
            finally
            {
                if (tempModule != null)
                    tempModule.Dispose();
                if (tempTask != null)
                    tempTask.Dispose();
            }
        }

		/// <summary>
        /// 运行时规则检查给定名称
        ///
        /// Runtime rule checking for given name
		/// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
		private bool CheckName( string name )
		{
			// An empty name leaves the result false.
			bool result = false;

			try
			{
				if ( name.Length > 0 )
				{
					// The pattern is a letter or underscore followed by word characters. Match
					// returns the first hit anywhere, so equality with the whole name is what
					// enforces the rule: "Sel_1" passes, while "1Sel" (hit "Sel") and "a b" (hit
					// "a") fail.
					Match m = Regex.Match( name, "[a-zA-Z_]+\\w*" );

					result = ( m.Value == name );
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "CheckName", exc );
			}

			return result;
		}

		/// <summary>
		/// 格式化日期
		///
		/// Formats a date as yyyyMMdd
		/// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <returns></returns>
		private string FormatDate( int year, int month, int day )
		{
			string formatedDate = string.Empty;

			try
			{
				// The parts are concatenated with no separator, so year, month 3 and day 7 give
				// the year digits followed by "0307".
				formatedDate = FormatInteger( year ) + FormatInteger( month ) + FormatInteger( day );
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "_formatDate", exc );
			}

			return formatedDate;
		}

		/// <summary>
        /// 格式化整数
		/// </summary>
		/// <param name="integer">Integer to format (one or two digits)</param>
        /// <returns></returns>
		private string FormatInteger( int integer )
		{
			string formatedInt = string.Empty;
			
			try
			{
				// Values below 10 get a leading zero (7 becomes "07"); larger values such as 12 or
				// a four-digit year pass through unchanged.
				if ( integer < 10 )
				{
					formatedInt = "0" + integer.ToString();
				}
				else
				{
					formatedInt = integer.ToString();
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "FormatInteger", exc );
			}
			return formatedInt;
		}
		#endregion

		#region Dispose method
		/// <summary>
        /// 释放方法
		/// </summary>
        /// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// The IsDisposed check makes a second Dispose call do nothing, including the base
				// call.
				if (! base.IsDisposed)
				{
					if( disposing )
					{
						// Release internal memory
						if (_fileGroupBox != null)
						{
							_fileGroupBox.Dispose();
							_fileGroupBox = null;
						}
					
						if (_loadGroupBox != null)
						{
							_loadGroupBox.Dispose();
							_loadGroupBox = null;
						}

						if (_nameList !=null)
						{
							_nameList.Dispose();
							_nameList = null;
						}

						if (_nameButton != null)
						{
							_nameButton.Dispose();
							_nameButton = null;
						}

						if (_descriptionButton != null)
						{
							_descriptionButton.Dispose();
							_descriptionButton = null;
						}

						if (_cmdBar != null)
						{
							_cmdBar.Dispose();
							_cmdBar = null;
						}
					

						if (_tbFileName != null)
						{
							_tbFileName.Dispose();
							_tbFileName = null;
						}

						if (_tbDescription != null)
						{
							_tbDescription.Dispose();
							_tbDescription = null;
						}

						if (_lblName != null)
						{
							_lblName.Dispose();
							_lblName = null;
						}

						if (_lblDescription != null)
						{
							_lblDescription.Dispose();
							_lblDescription = null;
						}

						// _dclController object must always be disposed!!!
						if ( _dclController != null )
						{
							_dclController.Dispose();
							_dclController = null;
						}
					}
					// Base disposal runs inside the guard, after the owned controls and controller
					// have been released.
					base.Dispose(disposing);
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "Dispose", exc );
			}
		}
		#endregion

		#region Private event handling
		/// <summary>
        /// 完成事件处理
		/// </summary>
        private void _miOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                // SaveAs writes and uploads; Open loads into the collection. Any other action just
                // closes.
                if (_action == ActionType.SaveAs)
                {
                    SaveSelectionToFile();
                }
                else if (_action == ActionType.Open)
                {
                    OpenSelectionFromFile();
                }

                // Closed Event
                if (null != Closed)
                {
                    // Closed is raised after either action even if it failed, with null event
                    // args; subscribers use Action and TargetInfoSeqCol to see the outcome.
                    Closed(this, null);
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "_miOK_Click", ge);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "_miOK_Click", exc);
            }
        }

		/// <summary>
		/// Cancel event handling
		/// </summary>
        private void _miCancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Setting NoAction before raising Closed lets subscribers tell a cancel apart from
                // a completed action.
                _action = ActionType.NoAction;

                // Closed Event
                if (null != Closed)
                {
                    Closed(this, null);
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "_miCancel_Click", ge);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "_miCancel_Click", exc);
            }
        }

		/// <summary>
        /// 名称按钮色单击法
		/// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void _nameButton_Click( object sender, System.EventArgs e )
		{
			try
			{
				// A new pad is created on each click; _alphaPad is shared with the description
				// pad, so only the latest one is referenced.
				_alphaPad = new DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad();

				_alphaPad.Text = _tpsRM.GetString( "VIEWHE_TXT_FMNAMEDIALOG" );
				
 				// The pad starts with the current file name so the user can edit it.
 				_alphaPad.SelectedText = _tbFileName.Text;
				
				// Register Closed-events
				_alphaPad.Closed += new EventHandler(namePad_Closed);

				if ( _partView )
				{
					// Through the Tab, FileGroupBox and HotEditView to the Tab's parent
					_alphaPad.ShowMe( this.Parent.Parent.Parent.Parent.Parent );
				}
				else
				{
					// When not in part view, the grandparent is the owner, the same control that
					// error boxes use.
					_alphaPad.ShowMe( this.Parent.Parent );
				}
			}
			catch(DRAVEVIO.Robotics.GeneralException ge)
			{
				ExceptionHelp.ReThrowException( this, "_nameButton_Click", ge );
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "_nameButton_Click", exc );
			}
		}

		/// <summary>
        /// 描述按钮点击事件
		/// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _descriptionButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                _alphaPad = new DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad();

                _alphaPad.Text = _tpsRM.GetString("VIEWHE_TXT_FMDESCRDIALOG");

                // The pad is seeded with the default description text, not the current contents of
                // _tbDescription.
                _alphaPad.SelectedText = _tpsRM.GetString("VIEWHE_TXT_FMNODESCR");

                // Register Closed-events
                _alphaPad.Closed += new EventHandler(descriptionPad_Closed);

                if (_partView)
                {
                    // Through the Tab, FileGroupBox and HotEditView to the Tab's parent
                    _alphaPad.ShowMe(this.Parent.Parent.Parent.Parent.Parent);
                }
                else
                {
                    _alphaPad.ShowMe(this.Parent.Parent);
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "_descriptionButton_Click", ge);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "_descriptionButton_Click", exc);
            }
        }

        /// <summary>
        /// 从字母键盘获得名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void namePad_Closed( object sender, System.EventArgs e )
		{
			bool dispose=true;
			try
			{
				// The text is trimmed before validation, so surrounding spaces never reach the
				// file name.
				string name = _alphaPad.SelectedText.Trim();

				// Cancel leaves the text box unchanged; the pad is still disposed in the finally
				// block.
				if (_alphaPad.DialogResult == DialogResult.OK)
				{
					// Check the name for ANSII
					if ( !CheckName( name ) )
					{
						string errMsg = string.Format( _tpsRM.GetString("VIEWHE_TXT_FMNAMEERR"), name );

						GTPUMessageBox.Show(this.Parent.Parent, 
											new MessageBoxEventHandler(msgbox_Incorrectname_Closed),
											errMsg,
											_tpsRM.GetString( "VIEWHE_TXT_FMERRCAP" ), 
											MessageBoxIcon.Stop,
											MessageBoxButtons.OK );

						// The pad is kept alive so msgbox_Incorrectname_Closed can reopen it,
						// still holding the rejected text.
						dispose = false;
					}
					else
					{
						// Only a name that passed CheckName reaches the text box, and from there
						// the remote file name.
						_tbFileName.Text = name;
					}
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "namePad_Closed", exc );
			}
			finally
			{
				if (dispose)
					_alphaPad.Dispose();
			}
		}

		/// <summary>
		/// Get the description
        /// 从描述按钮获取描述
		/// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void descriptionPad_Closed( object sender, System.EventArgs e )
		{
			try
			{
				// The description is not validated; on Cancel the text box keeps its previous
				// text.
				if (_alphaPad.DialogResult == DialogResult.OK)
					_tbDescription.Text = _alphaPad.SelectedText;

				_alphaPad.Dispose();
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "descriptionPad_Closed", exc );
			}
		}

		/// <summary>
        /// 错误的字母输入
		/// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void msgbox_Incorrectname_Closed(object sender, DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventArgs e)
        {
            try
            {
                // The same pad is reopened under the same owner used by the button handlers. Its
                // Closed handler is still registered, so validation repeats until a valid name or
                // Cancel.
                _alphaPad.ShowMe(_partView ? this.Parent.Parent.Parent.Parent.Parent : this.Parent.Parent);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "msgbox_Incorrectname_Closed", exc);
            }
        }

		/// <summary>
        /// 文件点击事件
		/// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
      	private void _nameList_ItemActivate(object sender, System.EventArgs e)
		{
			try
			{
				// The labels combine the resource prefixes with the selected item's name and the
				// description stored in its Tag by AddAvailableSelectionFiles.
				_lblName.Text = _tpsRM.GetString( "VIEWHE_TXT_FMNAME" ) + " " + _nameList.SelectedItem.Text;
				_lblDescription.Text = _tpsRM.GetString( "VIEWHE_TXT_FMDESCR" ) + " " + (string)_nameList.SelectedItem.Tag;
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException( this, "_nameList_ItemActivate", exc );
			}
		}
		#endregion
	}
}
