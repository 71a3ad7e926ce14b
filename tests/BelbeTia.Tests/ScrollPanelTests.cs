using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BelbeTia.Controls;
using Xunit;

namespace BelbeTia.Tests
{
	// Runs under Xvfb: a shown form holds a 20x220 panel over 0..100 with pages of 10, so Value
	// goes up to 91 and the thumb is 21 px long on a 199 px free track.
	public class ScrollPanelTests
	{
		class Panel : VScrollPanel
		{
			public Rectangle Thumb { get { return thumb.Bounds; } }
			public bool ThumbShown { get { return thumb.Visible; } }
			public void Press(int y) { OnMouseDown(Mouse(y)); }
			public void Drag(int y) { OnMouseMove(Mouse(y)); }
			public void Release(int y) { OnMouseUp(Mouse(y)); }
			static MouseEventArgs Mouse(int y) { return new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0); }
		}

		static void Run(System.Action<Panel> test)
		{
			using (var form = new Form())
			{
				var panel = new Panel { Size = new Size(20, 220) };
				form.Controls.Add(panel);
				form.Show();
				test(panel);
			}
		}

		static void Pump(int ms)
		{
			var watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		// A held press repeats from where the pointer is.
		static void Hold(Panel panel, int y)
		{
			Cursor.Position = panel.PointToScreen(new Point(5, y));
			panel.Press(y);
			Pump(1500);
			panel.Release(y);
		}

		[Fact]
		public void TrackPressPagesAndRepeatsWhileHeld()
		{
			Run(panel =>
			{
				var types = new System.Collections.Generic.List<ScrollEventType>();
				panel.Scroll += (s, e) => types.Add(e.Type);
				panel.Press(200);
				panel.Release(200);
				Pump(500);
				Assert.Equal(10, panel.Value);
				Assert.Equal(21, panel.Thumb.Top);
				Assert.Equal(ScrollEventType.LargeIncrement, Assert.Single(types));

				// the repeats stop once the thumb is under the pointer, else at the end of the range
				Hold(panel, 100);
				Assert.InRange(100, panel.Thumb.Top, panel.Thumb.Bottom);
				Hold(panel, 219);
				Assert.Equal(91, panel.Value);
				Assert.Equal(220, panel.Thumb.Bottom);
				Hold(panel, 0);
				Assert.Equal(0, panel.Value);
			});
		}

		[Fact]
		public void ThumbDragSetsTheValueInProportion()
		{
			Run(panel =>
			{
				ScrollEventArgs last = null;
				panel.Scroll += (s, e) => last = e;
				panel.Press(10);
				panel.Drag(40);
				panel.Release(70);
				// 60 px of the 199 px track is 60 * 91 / 199 values
				Assert.Equal(27, panel.Value);
				Assert.Equal(60, panel.Thumb.Top);
				Assert.Equal(ScrollEventType.ThumbTrack, last.Type);
			});
		}

		[Fact]
		public void ValueIsClampedAndThumbHiddenWhenTheRangeFits()
		{
			Run(panel =>
			{
				int changes = 0, scrolls = 0;
				panel.ValueChanged += (s, e) => changes++;
				panel.Scroll += (s, e) => scrolls++;
				panel.Value = 500;
				Assert.Equal(91, panel.Value);
				Assert.Equal(220, panel.Thumb.Bottom);
				Assert.Equal(1, changes);

				panel.Maximum = 9;
				Assert.False(panel.ThumbShown);
				Assert.Equal(0, panel.Value);
				panel.Press(200);
				Assert.Equal(0, panel.Value);
				Assert.Equal(0, scrolls);
			});
		}
	}
}
