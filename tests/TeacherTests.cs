/*
 * Drives real WBInk windows against the whiteboard service hosted by the start script, reading and
 * calling their private members by reflection. Mouse drags go through the stub InkPicture's
 * handlers. Poll pumps the message loop so that the windows' timers can carry strokes and pictures
 * between the windows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Ink;
using Teacher;
using Xunit;

namespace Tests
{
	// Whiteboard windows in real forms whose timers poll the WB service that ./start serves on fresh databases.
	public class TeacherTests : IDisposable
	{
		const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
		static readonly Point[] Line = { new Point(10, 10), new Point(40, 20), new Point(70, 30), new Point(100, 40) };

		public TeacherTests()
		{
			Db.Fresh();
			Host("start");
			// Waits until the WB service answers through the host.
			for (int i = 0; i < 300; i++)
				try
				{
					new Teacher.WB_WebService.WB_Server().getNewFigure(0, 0);
					return;
				}
				catch (WebException)
				{
					Thread.Sleep(100);
				}
		}

		public void Dispose()
		{
			Host("stop");
		}

		static void Host(string command, [CallerFilePath] string source = "")
		{
			Process.Start("bash", "\"" + Path.Combine(Path.GetDirectoryName(source), "..", command) + "\"").WaitForExit();
		}

		static object Field(object owner, string name)
		{
			// Names must match WBInk's private fields. A wrong name makes GetField return null,
			// and GetValue then throws.
			return owner.GetType().GetField(name, Hidden).GetValue(owner);
		}

		static InkPicture InkOf(WBInk window)
		{
			return (InkPicture)Field(window, "inkPicture1");
		}

		static List<Stroke> StrokesOf(WBInk window)
		{
			// Reads the stub Ink's private strokes list, so this works only against the
			// Microsoft.Ink stub.
			return (List<Stroke>)Field(InkOf(window).Ink, "strokes");
		}

		static void Mouse(WBInk window, string handler, Point point)
		{
			// The protected handler is looked up on Control and invoked on the InkPicture, so the
			// InkPicture's override runs.
			typeof(Control).GetMethod(handler, Hidden).Invoke(InkOf(window), new object[] { new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0) });
		}

		// Drags the mouse across the ink control as a user would.
		static void Drag(WBInk window, params Point[] points)
		{
			// The up event adds no point, so the stroke holds exactly the given points; Line gives
			// four.
			Mouse(window, "OnMouseDown", points[0]);
			for (int i = 1; i < points.Length; i++)
				Mouse(window, "OnMouseMove", points[i]);
			Mouse(window, "OnMouseUp", points[points.Length - 1]);
		}

		// Lets the windows' timers poll until the condition holds or five seconds pass.
		static void Poll(Func<bool> done)
		{
			// Runs at most 100 rounds of 50 ms each. DoEvents lets the WinForms timers fire on
			// this thread.
			for (int i = 0; i < 100 && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
		}

		[Fact]
		public void AStrokeReachesTheWindowThatJoinedTheBoardOnce()
		{
			using (WBInk teacher = new WBInk("Larkin", "Math"))
			using (WBInk student = new WBInk(1, "Amy"))
			{
				teacher.Show();
				student.Show();
				// A poll that can't reach the service leaves the timer running.
				Teacher.WB_WebService.WB_Server service = (Teacher.WB_WebService.WB_Server)Field(student, "WBService");
				string url = service.Url;
				// Port 1 on the loopback is unreachable, so the tick's call fails, and the timer
				// must still be enabled afterwards.
				service.Url = "http://127.0.0.1:1/";
				typeof(WBInk).GetMethod("timer1_Tick", Hidden).Invoke(student, new object[] { null, EventArgs.Empty });
				service.Url = url;
				Assert.True(((System.Windows.Forms.Timer)Field(student, "timer1")).Enabled);
				Drag(teacher, Line);
				// The teacher's own message comes back to it as well, moving its wbMsgID to 1, yet
				// it still holds a single stroke.
				Poll(() => StrokesOf(student).Count > 0 && (int)Field(teacher, "wbMsgID") == 1);
				Assert.Equal(Line, Assert.Single(StrokesOf(student)).GetPoints());
				Assert.Equal(1, (int)Field(teacher, "wbMsgID"));
				Assert.Single(StrokesOf(teacher));
				// Inside namespace Tests, this WB_Server is the service class called in-process,
				// not the Teacher client, and it reads the same database.
				Assert.Equal("Larkin$Amy", new WB_WebService.WB_Server().GetMemberList(1));
				// The eraser's stroke reaches the other window in white.
				ToolBar toolBar = (ToolBar)Field(teacher, "toolBar1");
				typeof(WBInk).GetMethod("toolBar1_ButtonClick", Hidden).Invoke(teacher, new object[] { toolBar, new ToolBarButtonClickEventArgs(toolBar.Buttons[4]) });
				Drag(teacher, Line);
				Poll(() => StrokesOf(student).Count > 1);
				Assert.Equal(Color.White.ToArgb(), StrokesOf(student)[1].DrawingAttributes.Color.ToArgb());
			}
		}

		[Fact]
		public void ABoardMadeThroughTheHostBeforeAWindowsOwnGetsAnotherId()
		{
			int first = new Teacher.WB_WebService.WB_Server().IntializeWB("Ben", "Art");
			using (WBInk teacher = new WBInk("Larkin", "Math"))
				Assert.NotEqual(first, (int)Field(teacher, "wbID"));
		}

		[Fact]
		public void APictureLoadedInOneWindowReachesTheOther()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bmp");
			using (Bitmap picture = new Bitmap(20, 10))
			{
				picture.SetPixel(5, 5, Color.Red);
				picture.Save(file, ImageFormat.Bmp);
			}
			using (WBInk teacher = new WBInk("Larkin", "Math"))
			using (WBInk student = new WBInk(1, "Amy"))
			{
				teacher.Show();
				student.Show();
				typeof(WBInk).GetField("strFileName", Hidden).SetValue(teacher, file);
				typeof(WBInk).GetMethod("loadPic", Hidden).Invoke(teacher, null);
				Poll(() => InkOf(student).Image != null);
				Bitmap received = (Bitmap)InkOf(student).Image;
				Assert.Equal(new Size(20, 10), received.Size);
				Assert.Equal(Color.Red.ToArgb(), received.GetPixel(5, 5).ToArgb());
				Assert.Equal(1, (int)Field(student, "figureIndex"));
			}
		}

		[Fact]
		public void TheThumbnailIsAGifOfTheStrokes()
		{
			using (WBInk teacher = new WBInk("Larkin", "Math"))
			{
				Drag(teacher, Line);
				Bitmap gif = teacher.Thumbnail;
				Assert.Equal(ImageFormat.Gif, gif.RawFormat);
				Bitmap thumbnail = new Bitmap(gif);
				// The stub's default width of 53 ink units is about 2 pixels. So (40,20), on the
				// line, is black, and (40,35), 15 pixels below it, is near white.
				Assert.Equal(Color.Black.ToArgb(), thumbnail.GetPixel(40, 20).ToArgb());
				Assert.True(thumbnail.GetPixel(40, 35).GetBrightness() > 0.9f);
			}
		}
	}
}
