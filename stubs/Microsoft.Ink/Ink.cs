// Stand-in for the Tablet PC ink SDK's Microsoft.Ink, which is Windows-only and on no registry: only
// what WBInk uses. A mouse drag on an InkPicture becomes a Stroke in its Ink, drawn over the picture;
// Ink.Save renders the strokes to a GIF. Points are in the control's pixels, widths in ink units of
// 0.01 mm.
namespace Microsoft.Ink
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Windows.Forms;

	public enum InkOverlayEditingMode { Ink }
	public enum InkOverlayEraserMode { StrokeErase, PointErase }
	public enum PersistenceFormat { Gif }
	public enum InkClipboardFormats { Bitmap }
	public enum InkClipboardModes { Copy }

	public delegate void InkCollectorStrokeEventHandler(object sender, InkCollectorStrokeEventArgs e);

	public class InkCollectorStrokeEventArgs : EventArgs
	{
		public InkCollectorStrokeEventArgs(Stroke stroke) { Stroke = stroke; }
		public Stroke Stroke { get; }
	}

	public class DrawingAttributes
	{
		public Color Color { get; set; } = Color.Black;
		public float Width { get; set; } = 53;
		public DrawingAttributes Clone() => (DrawingAttributes)MemberwiseClone();
	}

	public class Cursor
	{
		public DrawingAttributes DrawingAttributes { get; set; } = new DrawingAttributes();
	}

	public class Stroke
	{
		readonly Point[] points;

		internal Stroke(Point[] points) { this.points = points; }

		public DrawingAttributes DrawingAttributes { get; set; } = new DrawingAttributes();
		/// <summary>
		/// Points stay in the control's pixels here, whereas the Tablet PC SDK's strokes hold
		/// ink-space coordinates, so there GetPoints does not return the pixels that were drawn.
		/// </summary>
		public Point[] GetPoints() => (Point[])points.Clone();
		internal float PixelWidth => Math.Max(1, DrawingAttributes.Width * 96 / 2540);

		internal void Draw(Graphics graphics)
		{
			using (Pen pen = new Pen(DrawingAttributes.Color, PixelWidth) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
				graphics.DrawLines(pen, points.Length > 1 ? points : new[] { points[0], points[0] + new Size(1, 0) });
		}
	}

	public class Strokes : List<Stroke> { }

	public class Ink
	{
		readonly Strokes strokes = new Strokes();

		public Stroke CreateStroke(Point[] points)
		{
			Stroke stroke = new Stroke(points);
			strokes.Add(stroke);
			return stroke;
		}

		public Strokes CreateStrokes() => new Strokes();

		// The strokes on white, from the control's corner to the farthest ink.
		public byte[] Save(PersistenceFormat format)
		{
			int width = 1, height = 1;
			foreach (Stroke stroke in strokes)
				foreach (Point point in stroke.GetPoints())
				{
					width = Math.Max(width, point.X + (int)stroke.PixelWidth + 1);
					height = Math.Max(height, point.Y + (int)stroke.PixelWidth + 1);
				}
			using (Bitmap bitmap = new Bitmap(width, height))
			using (MemoryStream stream = new MemoryStream())
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(Color.White);
					Draw(graphics);
				}
				// The SDK's Gif format is a fortified GIF that also carries the ink data; this one
				// holds only the picture and cannot be loaded back as strokes.
				bitmap.Save(stream, ImageFormat.Gif);
				return stream.ToArray();
			}
		}

		public void ClipboardCopy(InkClipboardFormats formats, InkClipboardModes modes) => Clipboard.SetImage(Image.FromStream(new MemoryStream(Save(PersistenceFormat.Gif))));

		internal void Draw(Graphics graphics) => strokes.ForEach(stroke => stroke.Draw(graphics));
	}

	public class InkPicture : PictureBox
	{
		List<Point> drag;

		public Ink Ink { get; } = new Ink();
		public Cursor[] Cursors { get; } = { new Cursor() };
		public InkOverlayEditingMode EditingMode { get; set; }
		public InkOverlayEraserMode EraserMode { get; set; }
		public int MarginX { get; set; }
		public int MarginY { get; set; }
		public event InkCollectorStrokeEventHandler Stroke;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			drag = new List<Point> { e.Location };
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (drag != null)
			{
				drag.Add(e.Location);
				Invalidate();
			}
			base.OnMouseMove(e);
		}

		// The drag becomes a stroke drawn with the cursor's attributes.
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (drag == null)
				return;
			Stroke stroke = Ink.CreateStroke(drag.ToArray());
			drag = null;
			stroke.DrawingAttributes = Cursors[0].DrawingAttributes.Clone();
			Invalidate();
			Stroke?.Invoke(this, new InkCollectorStrokeEventArgs(stroke));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Ink.Draw(e.Graphics);
			if (drag != null)
				new Stroke(drag.ToArray()) { DrawingAttributes = Cursors[0].DrawingAttributes }.Draw(e.Graphics);
		}
	}
}
