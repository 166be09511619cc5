/*
 * Draws a white control with a one-pixel border and a caption set into its top edge, painted
 * through an off-screen bitmap. The constructor creates a shared brush and pen and computes the
 * border rectangle, and the resize handler recomputes that rectangle. OnPaint renders into a
 * bitmap through PaintGroupBoxToBuffer and copies it to the screen. Exceptions in each method go
 * to ExceptionHelp.GenerateException instead of propagating.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using Tps.SystemSettings;
using Taf.Reflector;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	internal class TpsCtrlHotEditGroupBox : TpsControl
	{
		#region Member definition
		// the brush and pen is used for drawing
		private SolidBrush		_solidBrush;
		private Pen				_pen;
		// rectangle for border
		private Rectangle		_rect;
		private Color			_borderColor;
		private int				_offsetX = 0;
		/// <summary>
		/// The border starts 10 pixels down, but the caption is drawn from _textYOffset, so the
		/// caption's background patch covers part of the top edge.
		/// </summary>
		private int				_offsetY = 10;
		private int				_textXOffset = 15;
		private int				_textYOffset = 2;
		// standard font size
		private Font			_font;
		private string			_name;
        #endregion
        #region Properties
        /// <summary>
        /// Only stores _name, which painting never reads.
        /// </summary>
        public string Name 
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		public Color BorderColor
		{
			get
			{
				return _borderColor;
			}
			set
			{
				_borderColor = value;
				// Forces a repaint so the new border color appears at once.
				Invalidate();
			}
		}
		#endregion

		/// <summary>
		/// TpsCtrlHotEditGroupBox constructor
		/// </summary>
		public TpsCtrlHotEditGroupBox() : base()
		{
			try
			{
				_solidBrush = new SolidBrush(Color.Black);
				_pen = new Pen(Color.Black);
				InitDrawing();
				InitializeComponent();
				_font = TpsFont.Font10b;
				_borderColor = Color.Black;
				// Keeps _rect matching the client size after the control is resized.
				this.Resize += new System.EventHandler(this.This_Resize);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsCtrlHotEditGroupBox", ex);
			}
		}

		/// <summary>
		/// Update the drawing
		/// </summary>
		private void InitDrawing()
		{
			try
			{
				// A 200x100 client gives X 0, Y 10, width 199 and height 89. DrawRectangle
				// outlines width+1 by height+1 pixels, so the minus one keeps the right and bottom
				// edges visible.
				_rect = new Rectangle(this.ClientRectangle.X + _offsetX, this.ClientRectangle.Y + _offsetY, 
					this.ClientRectangle.Width - 2*_offsetX - 1,
					this.ClientRectangle.Height - _offsetY-1);
				this.BackColor = Color.White;
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "InitDrawing", ex);
			}
		}

		private void This_Resize(object sender, System.EventArgs e)
		{
			try
			{
				_rect = new Rectangle(this.ClientRectangle.X + _offsetX, this.ClientRectangle.Y + _offsetY, 
					this.ClientRectangle.Width - 2*_offsetX - 1,
					this.ClientRectangle.Height - _offsetY-1);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "This_Resize", ex);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				// Skips a second disposal. The brush and pen are released only when called with
				// disposing true.
				if (!this.IsDisposed)
				{
					if( disposing )
					{
						if(_solidBrush != null)
						{
							_solidBrush.Dispose();
							_solidBrush = null;
						}
						if(_pen != null)
						{
							_pen.Dispose();
							_pen = null;
						}
					}
					base.Dispose( disposing );
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", ex);
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			Bitmap bmpOffScreen = null;
			Graphics gxOffScreen = null;

			try
			{
				//create a new bitmap for doublebuffered image
				if(ClientSize.Width == 0 || ClientSize.Height == 0)
				{
					// A Bitmap cannot have a zero width or height, so a fixed 213x40 buffer is
					// used while the control has no size.
					bmpOffScreen = new Bitmap(213, 40);
				}
				else
				{
					bmpOffScreen = new Bitmap(ClientSize.Width, ClientSize.Height);
				}			
				gxOffScreen = Graphics.FromImage(bmpOffScreen);

				PaintGroupBoxToBuffer(gxOffScreen);

				// paint to surface
				e.Graphics.DrawImage(bmpOffScreen, 0, 0);

				base.OnPaint (e);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "OnPaint", ex);
			}
			finally
			{
				// clean up
				if(bmpOffScreen != null)
				{
					// The bitmap and graphics are created on every paint, so both are released
					// here even when painting throws.
					bmpOffScreen.Dispose();
					bmpOffScreen = null;
				}
				if(gxOffScreen != null)
				{
					gxOffScreen.Dispose();
					gxOffScreen = null;
				}
			}
		}

		/// <summary>
		/// Paint the group box to the buffer
		/// </summary>
		private void PaintGroupBoxToBuffer(Graphics gxOffScreen)
		{
			try
			{
				// Pads the caption's background patch by 4 pixels on each side. A caption measured
				// at 60 wide is backed by a patch from x 11 to x 79.
				int noOfCharChange = 4;
				_pen.Color = _borderColor;
				_solidBrush.Color = BackColor;
				// The whole client area is cleared before the outline is drawn, because the buffer
				// starts blank on each paint.
				gxOffScreen.FillRectangle(_solidBrush, this.ClientRectangle);
				gxOffScreen.DrawRectangle(_pen, _rect);
                
				SizeF noOfCharSize	= gxOffScreen.MeasureString(this.Text, _font);

				_solidBrush.Color = BackColor;
				gxOffScreen.FillRectangle(_solidBrush, 
					new Rectangle(_textXOffset-noOfCharChange, _textYOffset, (int)noOfCharSize.Width+2*noOfCharChange, (int)noOfCharSize.Height));
				// The single brush is recolored between steps, so the caption background must be
				// filled before the text color is set.
				_solidBrush.Color = ForeColor;
				gxOffScreen.DrawString(Text, _font, _solidBrush, _textXOffset, _textYOffset);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "PaintGroupBoxToBuffer", ex);
			}
		}
	}
}
