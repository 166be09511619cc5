/*
 * Makes a list view behave like a tree. Update adds one row for each node in Nodes, and each row
 * keeps its node in Tag and its depth in Level. Activating a row with a plus icon switches it to
 * minus and inserts its children just below it. Activating a row with a minus icon switches it
 * back to plus and removes the deeper rows that follow it. OnPaint draws the plus, minus or dot
 * icons from Level and the row position, and it places the optional select button beside the
 * selected row. SelectButton must be set to true before SelectButtonBackgroundImage, because that
 * setter writes to the button.
 */
using System;
using System.Text;
using System.Collections;

using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// The rows in Items are the visible, flattened tree, while Nodes holds only the top-level tree
  /// nodes.
  /// </summary>
  internal class TpsCtrlHotEditTreeView : DRAVEVIO.Robotics.Tps.Windows.Forms.ListView
  {
    #region Class members

    /// <summary>
    /// ClearNodes walks this list as TreeNode and Update walks it as TpsCtrlHotEditTreeNode, so
    /// every entry must be a TpsCtrlHotEditTreeNode. Update does not clear Items, so each call
    /// appends another set of top-level rows.
    /// </summary>
    public ArrayList Nodes;

    #endregion

    #region Private class members

    /// <summary>
    /// When false, OnPaint draws over the control's outline in BackColor.
    /// </summary>
    private bool _border;

    private TpsResourceManager  _tpsRM;	

		/// <summary>
		/// Null means the select-button feature is off, and OnPaint and SelectButton test for null.
		/// </summary>
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _selectButton;

    /// <summary>
    /// OnPaint picks one of the first three icons for each row from the row's ImageIndex; the
    /// fourth gives the select button its size and right alignment.
    /// </summary>
    private Image _plusIcon,
                        _minusIcon,
                        _dotIcon,
                        _selectButtonIcon;

    private string _selectButtonIconName;
		
    #endregion

    #region Constructor

		public TpsCtrlHotEditTreeView()
		{
			try
			{
        Nodes = new ArrayList();
        _tpsRM = new TpsResourceManager();
        _border = false;
        _selectButton = null;

        // A failure here is passed through ExceptionHelp rather than left to escape unwrapped.
        _plusIcon = _tpsRM.GetImage("tree-plus.png");
        _minusIcon = _tpsRM.GetImage("tree-minus.png");
        _dotIcon = _tpsRM.GetImage("tree-dot.png");
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"TpsCtrlHotEditTreeView",ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"TpsCtrlHotEditTreeView",ex);
			}
		}

		#endregion

		#region Events

		public new event EventHandler SelectButtonClick;
    public new event EventHandler NodeActivate;

		#endregion
		
    #region Properties

		public bool Border
		{
			get { return(_border);  }
			set { _border = value; }
		}

		/// <summary>
		/// Returns the tree node stored in the selected row's Tag, or null when no row is selected
		/// or the Tag holds another type.
		/// </summary>
		public TpsCtrlHotEditTreeNode SelectedNode
		{
			get 
      {
        if (SelectedItem!=null)
        {
          if (SelectedItem.Tag is TpsCtrlHotEditTreeNode)
          {
            return((TpsCtrlHotEditTreeNode)SelectedItem.Tag);            
          }
          else
          {  
            return(null);
          }
        }
        else
        {
          return(null);
        }     
			}
		}

    /// <summary>
    /// Setting true creates a hidden, disabled button, and OnPaint later shows it. Setting false
    /// disposes the button and nulls it, which turns off all button handling in OnPaint.
    /// </summary>
    public new bool SelectButton
    {
      get
      {
        return(_selectButton!=null);
      }

      set
      {
        if (value)
        {
				  _selectButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();  
          _selectButton.Click+=new EventHandler(_selectButton_Click);
          _selectButton.Visible = false;
          _selectButton.Enabled = false;
          Controls.Add(_selectButton);
        }
        else if (_selectButton!=null)
        {  
          _selectButton.Dispose();
          _selectButton = null;
        }
      }
    }
   
    /// <summary>
    /// Setting this needs the button to exist already. The button takes the image's exact size, and
    /// OnPaint uses that width to place the button flush right.
    /// </summary>
    public new string SelectButtonBackgroundImage
    {
      get
      {
        return (_selectButtonIconName);
      }
      set
      {
        _selectButtonIcon = _tpsRM.GetImage(value);
        _selectButtonIconName = value;
        _selectButton.BackgroundImage = _selectButtonIcon;
        _selectButton.Size = new Size(_selectButtonIcon.Width,_selectButtonIcon.Height);
      }
    }

    #endregion
    
    #region Public methods

    /// <summary>
    /// Every top-level row gets image index 0, the plus icon, whether or not its node has children.
    /// </summary>
    new public void Update()
    {
      try
      {
        base.Update();
      
        //Create a tree view item.
        foreach (TpsCtrlHotEditTreeNode node in Nodes)
        {
          AddTreeViewItem(node.Text,0,"general",node);
        }
      }
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"Update",ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"Update",ex);
			}
    }

    /// <summary>
    /// Disposes disposable tags depth-first through the whole tree before emptying both the node
    /// list and the rows.
    /// </summary>
    public void ClearNodes()
    {
      foreach (System.Windows.Forms.TreeNode node in Nodes)
      {
        ClearNode(node);
      }
      Nodes.Clear() ;
      Items.Clear();
    }

    /// <summary>
    /// Children are cleared before the parent's own Tag, so a parent's tag is disposed after
    /// everything beneath it.
    /// </summary>
    private void ClearNode(System.Windows.Forms.TreeNode node)
    {
      if (node!=null)    
      {
        if (node.Nodes.Count>0)
        {
          foreach(System.Windows.Forms.TreeNode n in node.Nodes)
          {
            ClearNode(n);
          }
        }

        if (node.Tag != null)
        {

          IDisposable disposableTag = node.Tag as IDisposable;
          if (disposableTag != null)
          {
            try 
            {
              disposableTag.Dispose();
            }
            catch (Exception ex) 
            {
              //Should not fail, but if it does; we cannot ruin things by throwing an exception.

              ExceptionHandler.HandleException(this, "ClearNode", ex);
            }
          }

          // The Tag is nulled even when it was not disposable, so nothing keeps a reference to it.
          node.Tag= null;
        }      
      } 
    }
   

    private void AddTreeViewItem(string sName,int imageIndex, string subtext, object Tag)
    {
      try
      {
        // The six leading spaces leave room for the icon that OnPaint draws at x = 2 for level 0.
        TpsCtrlHotEditTreeViewViewItem tvi = new TpsCtrlHotEditTreeViewViewItem("      " + sName);
        
        //Create a subitem for the tree-item.
        ListViewSubItem lvsi = new ListViewSubItem();
        lvsi.Text = subtext;
        
        //Add subitem to the tree-item.
        tvi.SubItems.Add (lvsi);

        //Default level of tree-item is 0.
        tvi.Level = 0;

        tvi.ImageIndex = imageIndex;
        tvi.Tag = Tag;

        //Add tree-item to the list.
        Items.Add (tvi);

			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"AddTreeViewItem",ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"AddTreeViewItem",ex);
			}
    }

    /// <summary>
    /// Works relative to SelectedItem, so a row must be selected. Each call inserts directly after
    /// the selected row, so later children land above earlier ones and appear in reverse order.
    /// </summary>
    private void InsertTreeViewItem(string sName, int imageIndex, string subtext, object Tag)
    {
			try
			{
        // Indentation is eight spaces plus two per level of the parent. A child of a level-0 row
        // gets 8 spaces and Level 1; a child of a level-2 row gets 12 spaces and Level 3.
        StringBuilder name = new StringBuilder("        ");   

        //Create the requested level for the tree-item.
        for (int i=((TpsCtrlHotEditTreeViewViewItem)SelectedItem).Level; i>0; i--)
        {
          name.Append("  ");
        }
        name.Append(sName);
        TpsCtrlHotEditTreeViewViewItem tvi = new TpsCtrlHotEditTreeViewViewItem(name.ToString());
        
        //Create a subitem for the tree-item.
        ListViewSubItem lvsi = new ListViewSubItem();
        lvsi.Text = subtext;
        
        //Add subitem to the tree-item.
        tvi.SubItems.Add (lvsi);

        //Set the level of the tree-item.
        tvi.Level = ((TpsCtrlHotEditTreeViewViewItem)SelectedItem).Level + 1;
        tvi.ImageIndex = imageIndex;
        tvi.Tag = Tag;

        Items.Insert (this.SelectedIndex + 1, tvi);

			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"InsertTreeViewItem",ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"InsertTreeViewItem",ex);
			}
    }

    /// <summary>
    /// A child that has children of its own gets a plus icon so it can be expanded in turn; a leaf
    /// gets a dot.
    /// </summary>
    private void Expand(int selIndex)
    {
			try
			{
        TpsCtrlHotEditTreeNode tvn= (TpsCtrlHotEditTreeNode)SelectedItem.Tag;
      
        foreach (TpsCtrlHotEditTreeNode tn in tvn.Nodes)
        {
          if (tn.Nodes.Count>0)
          {
            InsertTreeViewItem(tn.Text,(int)ImageIndexes.plusImage,"general",tn);
          }
          else
          {
            InsertTreeViewItem(tn.Text,(int)ImageIndexes.dotImage,"general",tn);
          }
        }
        // Repaints so the parent's icon change and the new rows' icons appear.
        Invalidate();
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"Expand",ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"Expand",ex);
			}
    }

    /// <summary>
    /// Removes the unbroken run of rows after selIndex that are deeper than the selected row,
    /// working from the last one back. Example: the selected row is 3 at level 0, rows 4 and 5 are
    /// at levels 1 and 2, and row 6 is at level 0. Collapse(5) stops, then row 5 is removed, then
    /// row 4. The recursion depth equals the number of rows removed.
    /// </summary>
    private void Collapse(int selIndex)
    {
			try
			{
        //Check if an item exists on the next index and the level is higher than the level of the 
        //selected item.
        if (((selIndex+1) < Items.Count)
          &&((TpsCtrlHotEditTreeViewViewItem)SelectedItem).Level < ((TpsCtrlHotEditTreeViewViewItem)Items[selIndex+1]).Level)
        {
          //Collapse the sub items.
          Collapse(selIndex+1);
          Items.RemoveAt (selIndex + 1);
        }
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"Collapse",ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"Collapse",ex);
			}
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Raises SelectButtonClick with this control, not the button, as sender.
    /// </summary>
    private void _selectButton_Click(object sender, EventArgs e)
    {
      SelectButtonClick(this,e);
    }

    /// <summary>
    /// When disposing, ClearNodes disposes every node's Tag. The IsDisposed check keeps a second
    /// call from repeating the work.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
			try
			{
				if (!IsDisposed)
				{
					if (disposing)
					{
						_tpsRM = null;
            ClearNodes();
					}

					base.Dispose(disposing);
				}
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"Dispose",ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"Dispose",ex);
			}
    }

    /// <summary>
    /// Each visible row gets its icon at x = Level * 10 + 2 and y = (Index - TopItem.Index) * 32 +
    /// 3, which assumes 32-pixel rows. Example: a level-1 row two rows below the top draws at (12,
    /// 67).
    /// </summary>
    protected override void OnPaint(PaintEventArgs pe)
    {
      try
			{
        bool sbVisible = false;

        base.OnPaint (pe);
    
        //Draw the plusImage - The image with transparent back ground.
        Image image = _plusIcon;

        //Define the rectangle with coordinates(0,0) and width & height = 0.
        Rectangle rectangle = new Rectangle (0, 0, 0, 0);
      
        //Declares and instantiates a new instance of the ImageAttributes class.
        ImageAttributes imageAttr = new ImageAttributes();

        //Set magentas to transparent.
        imageAttr.SetColorKey(Color.Magenta, Color.Magenta);
      
        int x, y;
        foreach (TpsCtrlHotEditTreeViewViewItem item in Items)
        {
      
          // Rows scrolled above TopItem are skipped, so y is never negative.
          if (TopItem.Index <= item.Index)
          {
            switch ((ImageIndexes)item.ImageIndex)
            {
              case ImageIndexes.plusImage :
                image = _plusIcon;
                break;
              case ImageIndexes.minusImage :
                image = _minusIcon;
                break;
              case ImageIndexes.dotImage :
                image = _dotIcon;
                break;			
            }
      
            //The top left corner of the rectangle where we are going 
            //to place our picture (x and y).
            x = item.Level * 10 + 2;
            y = (item.Index - TopItem.Index) * 32 + 3;
      
            rectangle.X = x;
            rectangle.Y = y;
            rectangle.Width = image.Width;
            rectangle.Height = image.Height;
        
            pe.Graphics.DrawImage(image, rectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel , imageAttr);
            if (_selectButton!=null)
            {  
              if (SelectedItem!=null)
              {
                if (item == SelectedItem)
                {
                    TpsCtrlHotEditTreeNode tn = (TpsCtrlHotEditTreeNode)item.Tag;
                  // The button is shown only when the whole 32-pixel row fits inside the control
                  // and the row's node is selectable. It sits flush right, 2 pixels above the
                  // icon's top.
                  if (y+31 < this.Height && tn.Selectable)
                  {
                    _selectButton.Location = new Point(this.Width-_selectButtonIcon.Width,y-2);
                    sbVisible = true;
                  }
                }
              }
            }  
          }
        }
      
        // Visibility is decided after the loop, so the button hides whenever the selected row is
        // off screen, not selectable, or no row is selected.
        if (sbVisible)
        {
          _selectButton.Visible = true;
          _selectButton.Enabled = true;
          _selectButton.BringToFront();
        }
        else if (_selectButton!=null)
        {
          _selectButton.Enabled = false;
          _selectButton.Visible = false;
        } 
        
        //Draw border with the background color when no border is wanted.
        if (!_border)
        {
          // This covers the edge that the base control may have drawn.
          Pen p;
          p = new Pen(this.BackColor);
          pe.Graphics.DrawRectangle(p, 0,0,this.Width - 1, this.Height);
          p.Dispose();
        }
      
        imageAttr.Dispose();
      
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"OnPaint",ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"OnPaint",ex);
			}

    }

		protected override void OnItemActivate(EventArgs e)
		{
      // NodeActivate is raised first and outside the try block, before the row's icon and its
      // children change.
      NodeActivate(this,e);

			try
			{
        // The icon index is also the expand state: plus means collapsed, minus means expanded, and
        // dot means a leaf that does nothing.
        switch (SelectedItem.ImageIndex)
        {
          case (int)ImageIndexes.plusImage :
            SelectedItem.ImageIndex = (int)ImageIndexes.minusImage;
            Expand(SelectedIndex);
            break;
          case (int)ImageIndexes.minusImage :
            SelectedItem.ImageIndex = (int)ImageIndexes.plusImage;
            Collapse(SelectedIndex);
            break;
          case (int)ImageIndexes.dotImage :
            break;
        }
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"OnItemActivate",ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"OnItemActivate",ex);
			}

			base.OnItemActivate (e);
		}

    #endregion
  
		#region Enums

		/// <summary>
		/// These values are both the row ImageIndex values and the cases that OnPaint switches on
		/// to pick an icon.
		/// </summary>
		internal enum ImageIndexes
		{ 
			plusImage=0,
      minusImage=1,
      dotImage=2
		};

		#endregion

		#region Private helper Classes  
  
    ///This class extends the representation of the items placed in the list and makes it possible to
    ///indent the text to illustrate the desired level of the item.
    ///<remarks>
    ///1) The Level property is designed for the collapse/expand function in class TpsCtrlHotEditTreeView.
    ///</remarks>
    private class TpsCtrlHotEditTreeViewViewItem : DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem
    {
      ///Sets the level of the item in the tree. Please use public setter/getter for this property
      ///<remarks>
      /// The initial value has been set to -1, this will make it possible to trace the levels in a correct way.
      ///</remarks>
      private int _level = -1;

      /// <summary>
      /// Top-level rows get 0 and inserted children get the parent's Level plus one. Collapse
      /// compares levels to find a row's descendants, and OnPaint uses the level for icon
      /// indentation.
      /// </summary>
      public int Level
      {
        get { return _level; }
        set { _level = value;  }
      }

      public TpsCtrlHotEditTreeViewViewItem (string name) : base (name) {}
    }

		#endregion
  }
  
  /// <summary>
  /// Specialized tree node for TpsCtrlHotEdit
  /// </summary>
  internal class TpsCtrlHotEditTreeNode : System.Windows.Forms.TreeNode
  {
    /// <summary>
    /// Defaults to false, so the select button appears beside a node only when this has been set to
    /// true.
    /// </summary>
    private bool _selectable;

    public bool Selectable
    {
      get
      {
        return(_selectable);
      }
      set
      {
        _selectable = value;
      }
    }
  }
}
