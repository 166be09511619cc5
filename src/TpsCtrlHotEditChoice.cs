using System;
using System.Windows.Forms;
using System.Text;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Control which contains the handling of the program target list.
    /// </summary>
    internal class TpsCtrlHotEditChoice : TpsControl
    {
        /// <summary>
        /// The <c>TpsCtrlHotEditChoice</c> constructor,
        /// inits the InitializeComponent() method.
        /// </summary>
        public TpsCtrlHotEditChoice()
        {
            InitializeComponent();
        }

        //======================================================================
        // The InitializeComponent() method is necessary to support the
        // Visual Studio .NET designer. Do not rename, move, remove
        // or retype this method without changing the Visual Studio .NET
        // designer file TpsCtrlHotEditChoice.cs.
        // Change instead the name of the method to e.g. MyInitializeComponent()
        // and call this method from the commented InitializeComponent() call
        // in the constructor.
        //
        private void InitializeComponent()
        {
            try 
            {
                _tpsRM = new TpsResourceManager();
                //====================================================
                // ChoiceGroupBox
                //
                _choiceGroupBox = new TpsCtrlHotEditGroupBox();
                _choiceGroupBox.Text = _tpsRM.GetString("VIEWHE_TXT_SELTITLE");
                
                _choiceGroupBox.Location = new System.Drawing.Point(0, 0);
                _choiceGroupBox.Size = new System.Drawing.Size(277, 271);
                this.Controls.Add(_choiceGroupBox);

                //======================================================
                // TargetList
                // A list (rows) with the program targets
                //
                _targetList = new ListViewNoBorder();

                _targetList.Location = 
                    new System.Drawing.Point(1,18);
                _targetList.Size = new System.Drawing.Size(
                    _choiceGroupBox.Width - 2, _choiceGroupBox.Height - 19);

                _targetList.ShowSelection = true;

                _targetList.TargetRemoved += 
                    new System.EventHandler(_targetList_TargetRemoved);

                // Creates the columns to the list
                _targetList.Columns.Add(
                    "", 190, HorizontalAlignment.Left);
                _targetList.Columns.Add(
                    "", 87, HorizontalAlignment.Left);
                _targetList.View = System.Windows.Forms.View.Details;

                _targetList.ItemActivate += 
                    new System.EventHandler(_targetList_ItemActivate);

                _choiceGroupBox.Controls.Add(_targetList);

                
                //==============================================================
                // HideListButton
                // This button is used to black out the choice list
                //
                _hideListButton = new Windows.Forms.Button();
                _hideListButton.BringToFront();
                _hideListButton.Location = new System.Drawing.Point(0, 0);
                _hideListButton.Size = new System.Drawing.Size(277, 26);
                
                // Black out the button
                _hideListButton.BackgroundImage = _tpsRM.GetImage("TpsHotEditBlankOut.gif");

                // Disable the button,
                // the user should not be able to use
                // a button which is not visible
                _hideListButton.Enabled = false;

                //
                // The labels on the button
                //
                _listLabel1 = new System.Windows.Forms.Label();
                _listLabel1.Text = _tpsRM.GetString("VIEWHE_TXT_LISTTITLE1");
                _listLabel1.Font = TpsFont.Font10;
                _listLabel1.BackColor=System.Drawing.Color.White;
                _listLabel1.TextAlign=System.Drawing.ContentAlignment.TopLeft;
                _listLabel1.Location = 
                    new System.Drawing.Point(4, 1);

                _listLabel2 = new System.Windows.Forms.Label();
                _listLabel2.Text = _tpsRM.GetString("VIEWHE_TXT_LISTTITLE2");
                _listLabel2.Font = TpsFont.Font10;
                _listLabel2.BackColor=System.Drawing.Color.White;
                _listLabel2.TextAlign=System.Drawing.ContentAlignment.TopLeft;
                _listLabel2.Location = 
                    new System.Drawing.Point(195, 1);
                
                // Add the labels to the button
                _hideListButton.Controls.Add(_listLabel1);
                _hideListButton.Controls.Add(_listLabel2);

                _targetList.Controls.Add(_hideListButton);
                
                this.ClientSize = 
                    new System.Drawing.Size(277, 271);
                //                
                // End TpsCtrlHotEditChoice
                //=====================================================
            }
            catch(GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this,"InitializeComponent",ge);
            }
            catch(System.Exception se)
            {
                ExceptionHelp.GenerateException(this,"InitializeComponent",se);
            }
        }
        #region Private members
        private TpsResourceManager _tpsRM;
        private ListViewNoBorder _targetList;
        private TpsCtrlHotEditGroupBox _choiceGroupBox;
        private Windows.Forms.Button _hideListButton;
        private System.Windows.Forms.Label _listLabel1;
        private System.Windows.Forms.Label _listLabel2;
        #endregion

        #region Public Members
        /// <summary>
        /// Defines the target removed event.
        /// </summary>
        public event System.EventHandler TargetRemoved;

        /// <summary>
        /// Defines the target activate event.
        /// </summary>
        public event System.EventHandler TargetActivated;
        #endregion

        /// <summary>
        /// Returns the contained <c>List</c> object, <c>_targetList</c>,
        /// of this instance of the <c>TpsCtrlHotEditChoice</c> control.
        /// </summary>
        public Windows.Forms.ListView TargetList{get{return _targetList;}}
        
        private void _targetList_TargetRemoved(object sender, EventArgs e)
        {
            // Call external event 
            TargetRemoved(this, e);
        }

        private void _targetList_ItemActivate(object sender, EventArgs e)
        {
            // Call external event 
            TargetActivated(this, null); 
        }

        /// <summary>
        /// Disposes all resources allocated by this object.
        /// </summary>
        /// <param name="disposing">true to disposing, otherwise false</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // This guard keeps the base disposal from running a second time.
                if (!IsDisposed)
                {
                    base.Dispose(disposing);
                }
            }
            catch(GeneralException ge)
            {
                ExceptionHelp.HandleException(this, "Dispose", ge);
            }
            catch(System.Exception se)
            {
                ExceptionHelp.GenerateException(this, "Dispose", se);
            }
        }


        /// <summary>
        /// A list view without border, with a trash bin button
        /// which removes the selected target.
        /// </summary>
        private class ListViewNoBorder : Windows.Forms.ListView
        {
			public ListViewNoBorder() : base()
			{
				try
				{
					_tpsRM = new TpsResourceManager();
					_selectButton = new	Windows.Forms.Button();
					_selectButton.Click += new EventHandler(_selectButton_Click);
					
					_selectButton.BackgroundImage = _tpsRM.GetImage("TpsHotEditTrashBin.png");
					// The button takes exactly the size of its image.
					_selectButton.Size = new System.Drawing.Size(
						_selectButton.BackgroundImage.Width,_selectButton.BackgroundImage.Height);
					// It stays hidden until OnPaint finds a visible selected row.
					_selectButton.Visible = false;
					_selectButton.Enabled = false;
					Controls.Add(_selectButton);
				}
				catch(Exception e)
				{
					ExceptionHelp.GenerateException(this,"ListViewNoBorder",e);
				}
			}
            #region Private Members
			private TpsResourceManager _tpsRM;
            private Windows.Forms.Button _selectButton;
            #endregion

            #region Public Members
            /// <summary>
            /// TargetRemoved is raised after
            /// a target has been removed from the TargetList.
            /// </summary>
			public event EventHandler TargetRemoved;
            #endregion
            #region Private Methods
            /// <summary>
            /// Handles the trash bin button's clickevent.
            /// </summary>
			private void _selectButton_Click(object sender, EventArgs e)
			{
				try
				{
                    // Every item whose text equals the selected item's text is removed, not only
                    // the selected row.
                    string value = this.SelectedItem.Text;
					int count = this.Items.Count;
					for(int i = 0; i < count; i++)
					{
						Windows.Forms.ListViewItem li = this.Items[i];

						if (value == li.Text)
						{
							// Checked before the removal, so item i+1 is the one that shifts up
							// into slot i; it loses its Subsequent flag because its predecessor is
							// gone.
							if (i < Items.Count - 1)		//Check if it is the last item in the list.
							{	// Not last. Update next item.
								TargetInfoSequential ti = this.Items[i+1].Tag as TargetInfoSequential;
								ti.Subsequent = false;
							}
							this.Items.Remove(li);
							// Shrinking count and stepping i back makes the loop re-examine the
							// item that moved into slot i and stop at the shorter list's end.
							count--;
							i--;
						}
					}
					this.Items.Remove(this.SelectedItem);

					if(TargetRemoved != null)
					{
						TargetRemoved(this,null);
					}
               
                }
				catch(System.Exception se)
				{
					ExceptionHelp.GenerateException(this,"_selectButton_Click",se);
				}
			}
            #endregion
            /// <summary>
            /// Calculates where to place the trash bin button to suggest the delete 
            /// possibility.
            /// </summary>
			protected override void OnPaint(PaintEventArgs e)
			{
				try
				{
					bool enable = false;
					base.OnPaint (e);

					// Removes the border
					System.Drawing.Pen p = new System.Drawing.Pen(this.BackColor);
					// Drawing the outer rectangle in the back colour paints over the border that
					// the base paint drew.
					e.Graphics.DrawRectangle(p,0,0,(this.Width)-1,(this.Height)-1);
					p.Dispose();
					if(this.Items.Count > 0 && this.SelectedIndex >= 0)
                    {
						// Rows are taken as 32 pixels high, so this is the selected row's offset
						// from the first visible row. Example: selected 5, top 3 gives 64, and the
						// button goes to y 90.
						int index = (this.SelectedIndex - this.TopItem.Index) * 32;

						// The button is placed only when the selected row is scrolled into view
						// and above the bottom 58 pixels; otherwise it is hidden.
						if(index >= 0 && index < this.Height - 58)
						{
							_selectButton.Location = new System.Drawing.Point(
								this.Width - _selectButton.BackgroundImage.Width,index + 26);
							enable = true;
						}
					}
					// Visible and Enabled always change together, so the trash bin can only be
					// clicked while it is shown; BringToFront keeps it above the rows.
					if(enable == true)
					{
						_selectButton.Visible = true;
						_selectButton.Enabled = true;
						_selectButton.BringToFront();
					}
					else
					{
						_selectButton.Enabled = false;
						_selectButton.Visible = false;
					}

				}
				catch(System.Exception se)
				{
					ExceptionHelp.GenerateException(this,"OnPaint",se);
				}
			}

        }
    }
}
