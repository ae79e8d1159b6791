/*
 * Runs one shared whiteboard as a form: a board is either created on the web service or joined by
 * id. Each stroke drawn here is serialized as a point count, X/Y pairs and an ARGB color. It is
 * sent with its width, erase flag, this instance's GUID and the board id. A 300 ms timer polls the
 * service for messages after wbMsgID and for a figure after figureIndex, then replays other users'
 * strokes and shows the received image. Pressing the mouse on the canvas stops the timer, and the
 * stroke handler restarts it. The toolbar switches between loading an image, saving, drawing,
 * erasing, color and pen width.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Ink;



namespace Teacher
{
	/// <summary>
	/// Summary description for WhiteBoard.
	/// </summary>
	/// 
	public class WBInk : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelWB;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.ColorDialog colorDialog1;
		/// <summary>
		/// One attributes object is created lazily and given to every cursor, so color and width
		/// choices build up on the same object.
		/// </summary>
		private Microsoft.Ink.DrawingAttributes da;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnColor;
		private System.Windows.Forms.ToolBarButton btnEraser;
		private System.Windows.Forms.ToolBarButton btnSave;
		private System.Windows.Forms.ToolBarButton btnDraw;
		private string strFileName = null;
		private string strToPass = "";
		/// <summary>
		/// Id of the last stroke message applied; the poll asks only for messages after it.
		/// </summary>
		private int wbMsgID = 0;
		private int figureIndex = 0;
		private static int wbCounter = 0;
		private int wbID;
		private System.Windows.Forms.Timer timer1;
		private bool erase = false;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Web service proxy that every board call goes through.
		/// </summary>
		private WB_WebService.WB_Server WBService = new WB_WebService.WB_Server();
		private System.Windows.Forms.ToolBarButton BtnThin;
		private System.Windows.Forms.ToolBarButton BtnMedium;
		private System.Windows.Forms.ToolBarButton BtnWide;
		/// <summary>
		/// Tags this instance's strokes so polling can skip the ones it sent itself.
		/// </summary>
		private string myGuid = System.Guid.NewGuid().ToString();
		private Microsoft.Ink.InkPicture inkPicture1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton btnLoad;

		/// <summary>
		/// Creates a new board on the service and keeps the id it returns, then builds the
		/// controls.
		/// </summary>
		public WBInk(string activator, string wbName)
		{
			wbID = WBService.IntializeWB(activator, wbName);
			// Required for Windows Form Designer support
			InitializeComponent();
			InitialWB();
		}

		/// <summary>
		/// Joins an existing board by id instead of creating one.
		/// </summary>
		public WBInk(int wbID, string member)
		{
			WBService.JoinWB(wbID, member);
			this.wbID = wbID;
			InitializeComponent();
			// Must run after InitializeComponent, because it wires events on controls created
			// there.
			InitialWB();
		}

		private void InitialWB()
		{
			openFileDialog1.InitialDirectory = System.Environment.CurrentDirectory;
			openFileDialog1.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF";
			openFileDialog1.RestoreDirectory = true;


			inkPicture1.Stroke += new InkCollectorStrokeEventHandler(inkPicWB_Stroke);
			// Polling stops while a stroke is drawn; the stroke handler turns it back on.
			inkPicture1.MouseDown += new MouseEventHandler(inkPicWB_MouseDown);


		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The ink control is disposed first, and any error from that is ignored, so the
			// container and base disposal still run.
			try 
			{
				if(inkPicture1 != null) inkPicture1.Dispose();

			}

			catch {}

			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WBInk));
			this.panelWB = new System.Windows.Forms.Panel();
			this.inkPicture1 = new Microsoft.Ink.InkPicture();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnLoad = new System.Windows.Forms.ToolBarButton();
			this.btnSave = new System.Windows.Forms.ToolBarButton();
			this.btnDraw = new System.Windows.Forms.ToolBarButton();
			this.btnColor = new System.Windows.Forms.ToolBarButton();
			this.btnEraser = new System.Windows.Forms.ToolBarButton();
			this.BtnThin = new System.Windows.Forms.ToolBarButton();
			this.BtnMedium = new System.Windows.Forms.ToolBarButton();
			this.BtnWide = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.panelWB.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelWB
			// 
			this.panelWB.BackColor = System.Drawing.Color.CornflowerBlue;
			this.panelWB.Controls.Add(this.inkPicture1);
			this.panelWB.Controls.Add(this.toolBar1);
			this.panelWB.Location = new System.Drawing.Point(0, 0);
			this.panelWB.Name = "panelWB";
			this.panelWB.Size = new System.Drawing.Size(568, 587);
			this.panelWB.TabIndex = 0;
			// 
			// inkPicture1
			// 
			this.inkPicture1.BackColor = System.Drawing.Color.White;
			this.inkPicture1.Location = new System.Drawing.Point(8, 55);
			this.inkPicture1.MarginX = -2147483648;
			this.inkPicture1.MarginY = -2147483648;
			this.inkPicture1.Name = "inkPicture1";
			this.inkPicture1.Size = new System.Drawing.Size(552, 471);
			this.inkPicture1.TabIndex = 8;
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.btnLoad,
																						this.btnSave,
																						this.btnDraw,
																						this.btnColor,
																						this.btnEraser,
																						this.BtnThin,
																						this.BtnMedium,
																						this.BtnWide});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(568, 41);
			this.toolBar1.TabIndex = 6;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// btnLoad
			// 
			this.btnLoad.ImageIndex = 7;
			this.btnLoad.Text = "Load";
			// 
			// btnSave
			// 
			this.btnSave.ImageIndex = 6;
			this.btnSave.Text = "Save";
			// 
			// btnDraw
			// 
			this.btnDraw.ImageIndex = 0;
			this.btnDraw.Text = "Draw";
			// 
			// btnColor
			// 
			this.btnColor.ImageIndex = 5;
			this.btnColor.Text = "Color";
			// 
			// btnEraser
			// 
			this.btnEraser.ImageIndex = 1;
			this.btnEraser.Text = "Eraser";
			// 
			// BtnThin
			// 
			this.BtnThin.ImageIndex = 4;
			this.BtnThin.Text = "Thin";
			// 
			// BtnMedium
			// 
			this.BtnMedium.ImageIndex = 3;
			this.BtnMedium.Text = "Med";
			// 
			// BtnWide
			// 
			this.BtnWide.ImageIndex = 2;
			this.BtnWide.Text = "Thick";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// colorDialog1
			// 
			this.colorDialog1.AllowFullOpen = false;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 300;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// WBInk
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(568, 587);
			this.Controls.Add(this.panelWB);
			this.MaximizeBox = false;
			this.Name = "WBInk";
			this.Text = "WBInk";
			this.Load += new System.EventHandler(this.WBInk_Load);
			this.panelWB.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Exposes the panel holding the toolbar and canvas, so another form can host it.
		/// </summary>
		public Panel WhiteBoardPanel
		{
			get
			{
				return panelWB;
			}
		}

		
		public int Counter
		{
			get
			{
				// Post-increment on a static field: the first call on any instance returns 0 and
				// each later call returns one more, counted across all boards.
				return wbCounter++;
			}
		}

	
		public Bitmap Thumbnail
		{
			get
			{
				// Renders the collected ink as GIF bytes, which are then decoded into a Bitmap.
				byte[] bits = inkPicture1.Ink.Save(PersistenceFormat.Gif);
				MemoryStream stream = new MemoryStream(bits, 0, bits.Length);
				return new Bitmap(stream);
			}
		}


		private void loadPic()
		{
			// The local figure index advances, and the new value is sent as this upload's figure
			// number.
			figureIndex++;
			if(strFileName == null)
				return;
			Bitmap bitmap1 = new Bitmap(strFileName);
			MemoryStream stream = new MemoryStream();

			// The picture is re-encoded as PNG whatever its file type, so every figure on the
			// service has one format.
			bitmap1.Save(stream, ImageFormat.Png);
			stream.Position = 0;
			byte[] data = stream.ToArray();
			WBService.uploadFigure(wbID, figureIndex, data);
			// A copy is shown, so the file is not held open.
			inkPicture1.Image = new Bitmap(bitmap1);
			bitmap1.Dispose();
		}

		private void inkPicWB_Stroke(object sender, InkCollectorStrokeEventArgs e)
		{
			// In erase mode the stroke becomes white before its color is read, so white is what
			// gets sent.
			if(erase)
				e.Stroke.DrawingAttributes.Color = Color.White;
			Point[] points = e.Stroke.GetPoints();
			Color color = e.Stroke.DrawingAttributes.Color;
			MemoryStream dataStream = null;
			MemoryStream colorStream = null;
			try
			{
				//Serializes points
				dataStream = new MemoryStream();
				BinaryWriter pointWriter = new BinaryWriter(dataStream);
				// Layout: a 4-byte count, then 4 bytes X and 4 bytes Y per point; three points
				// give 4 + 3*8 = 28 bytes.
				pointWriter.Write(points.Length);
				foreach(Point point in points)
				{
					pointWriter.Write(point.X);
					pointWriter.Write(point.Y);
				}
				pointWriter.Flush();
				dataStream.Position = 0;
				byte[] data = dataStream.ToArray();

				//Serializes color
				colorStream = new MemoryStream();
				BinaryWriter colorWriter = new BinaryWriter(colorStream);
				colorWriter.Write(color.ToArgb());
				colorWriter.Flush();
				byte[] col = colorStream.ToArray();

				WBService.InsertWBMsg(data, col, e.Stroke.DrawingAttributes.Width, erase, myGuid, wbID);
			}
			catch(Exception e2)
			{
				MessageBox.Show(e2.Message);
			}
			finally
			{
				//Close the Stream when you finish using it.
				dataStream.Close();
				colorStream.Close();
			}
			// Resumes polling, which inkPicWB_MouseDown stopped when the stroke began.
			timer1.Enabled = true;
		}

		 

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Releases every other button so only the clicked one looks pushed.
			foreach(ToolBarButton btn in toolBar1.Buttons)
			{
				if(btn.GetHashCode() != e.Button.GetHashCode())
				{
					btn.Pushed = false;
				}//if				
			}//foreach

			// The action is chosen by the button's place in the toolbar, in the order set in
			// InitializeComponent: Load, Save, Draw, Color, Eraser, Thin, Med, Thick.
			int pos = toolBar1.Buttons.IndexOf(e.Button);

			switch(pos)
			{
				case 0:// Load 
					if(openFileDialog1.ShowDialog() == DialogResult.OK)
					{
						strFileName = openFileDialog1.FileName;
						loadPic();
					}
					break;
				case 1: // Save 
					SaveFileDialog saveFileDialog1 = new SaveFileDialog();
					saveFileDialog1.Filter = "Image Files(*.GIF)|*.GIF|All files (*.*)|*.*";
					saveFileDialog1.FilterIndex = 1 ;
					saveFileDialog1.RestoreDirectory = true ;
					string strFileToSave = "";

			
					if(saveFileDialog1.ShowDialog() == DialogResult.OK)
					{
						strFileToSave = saveFileDialog1.FileName;
						// Saves the Thumbnail render of the ink to the chosen file.
						using(Bitmap thumbnail = Thumbnail) thumbnail.Save(strFileToSave);						
					}
					break;
				case 2: // draw 
					erase = false;
					inkPicture1.EditingMode = InkOverlayEditingMode.Ink;
					break;
				case 3: //Color
					if(colorDialog1.ShowDialog() == DialogResult.OK)
					{
						if( da == null ) {
							da = new DrawingAttributes(); 
						}
						da.Color = colorDialog1.Color;
						// Gives the shared attributes to each cursor, so strokes drawn from now on
						// use the new color.
						foreach (Microsoft.Ink.Cursor cursor in inkPicture1.Cursors) 	{ 
							cursor.DrawingAttributes = da;
						}						
					}

					break;
				case 4: // eraser
					// Delete mode raises no Stroke event, so the eraser draws ink that
					// inkPicWB_Stroke turns white and sends with the erase flag.
					inkPicture1.EditingMode = InkOverlayEditingMode.Ink;
					inkPicture1.EraserMode = InkOverlayEraserMode.PointErase;
					erase = true;
					break;
				case 5:// pen - thin
					if( da == null ) 
					{
						da = new DrawingAttributes(); 
					}
					// Widths are in ink-space units, so 45, 150 and 300 set thin, medium and thick
					// pens.
					da.Width = 45;
					foreach (Microsoft.Ink.Cursor cursor in inkPicture1.Cursors)
					{ 
						cursor.DrawingAttributes = da;
					}
					break;
				case 6:// pen - medium 
					if( da == null ) 
					{
						da = new DrawingAttributes(); 
					}
					da.Width = 150;
					foreach (Microsoft.Ink.Cursor cursor in inkPicture1.Cursors)
					{ 
						cursor.DrawingAttributes = da;
					}
					break;
				case 7:// pen - wide 
					if( da == null ) 
					{
						da = new DrawingAttributes(); 
					}
					da.Width = 300;
					foreach (Microsoft.Ink.Cursor cursor in inkPicture1.Cursors)
					{ 
						cursor.DrawingAttributes = da;
					}
					break;
				case 8://copy
					inkPicture1.Ink.ClipboardCopy(InkClipboardFormats.Bitmap, InkClipboardModes.Copy);
					break;

			}
		}

				

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Off during the service calls, so no new tick is raised until this one has finished
			// and turns the timer back on.
			timer1.Enabled = false;
			WB_WebService.WB_Struct updatedWB;
			WB_WebService.WBFigure_Struct figure;
			try
			{
				updatedWB = WBService.UpdateWBMsg(wbID, wbMsgID);
				figure = WBService.getNewFigure(wbID, figureIndex);
			}
			catch(Exception)
			{
				// The service could not answer: this poll is skipped and the next tick asks again.
				timer1.Enabled = true;
				return;
			}
			// A figure index of -1 means no newer figure; otherwise the local index jumps to the
			// received one.
			if(figure.figureIndex != -1)
			{
				figureIndex = figure.figureIndex;
				byte[] serializedFigure = figure.image;
				MemoryStream stream = new MemoryStream();
				stream.Write(serializedFigure, 0, serializedFigure.Length);
				stream.Position = 0;
				Image received = Image.FromStream(stream);
				// Copies the decoded image into a new Bitmap so the stream and source image can be
				// released.
				System.Drawing.Bitmap load = new System.Drawing.Bitmap(received);
				received.Dispose();
				stream.Close();
				inkPicture1.Image = load;
			}
			// A message id of -1 means nothing new; otherwise the cursor moves to the latest id
			// and the batch is replayed.
			if(updatedWB.wbMsgID != -1)
			{
				wbMsgID = updatedWB.wbMsgID;
				byte[][] data = updatedWB.recData;
				byte[][] col = updatedWB.recCol;
				int[] width = updatedWB.width;
				bool[] erase = updatedWB.erase;
				string[] guid = updatedWB.guid;
				bool noUpdate = true;
				for(int j=0; j<data.Length; j++)
				{
					// Skips strokes this instance sent, which are already on its canvas.
					if(guid[j].CompareTo(myGuid) != 0)
					{
						MemoryStream stream = new MemoryStream();
						stream.Write(data[j], 0, data[j].Length);
						stream.Position = 0;
						BinaryReader pointReader = new BinaryReader(stream);
						int pointCount = pointReader.ReadInt32();
						// Rejects counts that the remaining bytes cannot hold: a 28-byte message
						// leaves 24 bytes after the count, so at most 3 points.
						if(pointCount < 0 || pointCount > (stream.Length - stream.Position) / 8)
						{
							stream.Close();
							continue;
						}
						Point[] pts = new Point[pointCount];
						for(int p=0; p<pts.Length; p++)
							pts[p] = new Point(pointReader.ReadInt32(), pointReader.ReadInt32());
						stream.Close();
						Stroke strk = inkPicture1.Ink.CreateStroke(pts);
						MemoryStream stream2 = new MemoryStream();
						stream2.Write(col[j], 0, col[j].Length);
						stream2.Position = 0;
						Color color = Color.FromArgb(new BinaryReader(stream2).ReadInt32());
						stream2.Close();
					
						// Erase messages are drawn white whatever color they carry.
						if(erase[j])
							strk.DrawingAttributes.Color = Color.White;
						else
							strk.DrawingAttributes.Color = color;
					
						strk.DrawingAttributes.Width = width[j];
						//Like AddStroke
						Strokes ss = inkPicture1.Ink.CreateStrokes();
						ss.Add(strk);
						noUpdate = false;	
					}			
				}
				// Repaints once per batch, and only if some stroke was added.
				if(!noUpdate)
					inkPicture1.Refresh();	
			}
			timer1.Enabled = true;
		}

		private void inkPicWB_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Stops polling while the user draws.
			timer1.Stop();
		}

		private void WBInk_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
