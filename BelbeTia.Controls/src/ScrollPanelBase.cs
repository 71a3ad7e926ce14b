using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeTia.Controls
{
	/// <summary>
	/// Base of the scroll panels: a scroll bar without arrow buttons, painted as a track that holds
	/// a thumb. The thumb's length shows LargeChange against the range, its place shows Value.
	/// </summary>
	/// <remarks>
	/// A derived panel handles the mouse along its orientation and moves the thumb in
	/// setThumbPosition. The base keeps the range and the value, sizes and paints the thumb, and
	/// repeats the current action while a press on the track is held.
	/// </remarks>
	public abstract class ScrollPanelBase : Control
	{
		/// <summary>
		/// The thumb: a rectangle painted by the panel rather than a child control, so that the
		/// panel itself gets the mouse events on it.
		/// </summary>
		protected class ScrollThumb
		{
			private Rectangle bounds;

			/// <summary>
			/// False when the whole range fits in one page: the thumb is not painted and the
			/// panel does not scroll.
			/// </summary>
			public bool Visible;

			public Rectangle Bounds
			{
				get { return bounds; }
				set { bounds = value; }
			}

			public int Top
			{
				get { return bounds.Y; }
				set { bounds.Y = value; }
			}

			public int Height
			{
				get { return bounds.Height; }
			}

			public int Bottom
			{
				get { return bounds.Bottom; }
			}
		}

		// A held press pages once at once, again after RepeatDelay, then every RepeatInterval (ms).
		private const int RepeatDelay = 300;
		private const int RepeatInterval = 50;
		private const int MinThumbLength = 8;

		private readonly Orientation orientation;
		private int minimum = 0;
		private int maximum = 100;
		private int smallChange = 1;
		private int largeChange = 10;
		private int currentValue = 0;

		protected ScrollThumb thumb = new ScrollThumb();
		protected Timer timer = new Timer();
		protected ScrollEventType currentAction;
		protected bool isDraggingThumb;
		protected int thumbStartDrag;
		protected int thumbTop;
		protected int thumbStartDragValue;

		/// <summary>
		/// Raised when the user moves the value (track press, its repeats, thumb drag), before
		/// Value changes; a handler may change NewValue.
		/// </summary>
		public event ScrollEventHandler Scroll;

		/// <summary>
		/// Raised whenever Value changes, by the user or in code.
		/// </summary>
		public event EventHandler ValueChanged;

		protected ScrollPanelBase(Orientation o)
		{
			orientation = o;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			BackColor = SystemColors.ScrollBar;
			timer.Interval = RepeatDelay;
			timer.Tick += new EventHandler(timer_Tick);
			layoutThumb();
		}

		public int Minimum
		{
			get { return minimum; }
			set { minimum = value; rangeChanged(); }
		}

		/// <summary>
		/// The largest value of the range; as with a scroll bar, Value itself stops at
		/// Maximum - LargeChange + 1 so that the last page ends at Maximum.
		/// </summary>
		public int Maximum
		{
			get { return maximum; }
			set { maximum = value; rangeChanged(); }
		}

		public int SmallChange
		{
			get { return smallChange; }
			set { smallChange = value; }
		}

		/// <summary>
		/// The page: a track press moves Value by this much, and the thumb's share of the track
		/// is LargeChange against the range.
		/// </summary>
		public int LargeChange
		{
			get { return largeChange; }
			set { largeChange = value; rangeChanged(); }
		}

		/// <summary>
		/// The position, kept within Minimum .. Maximum - LargeChange + 1.
		/// </summary>
		public int Value
		{
			get { return currentValue; }
			set
			{
				int v = clamp(value);
				if (v == currentValue)
					return;

				currentValue = v;
				// While it is dragged the thumb follows the mouse, not the value.
				if (!isDraggingThumb)
					setThumbPosition(valueToPosition());
				if (ValueChanged != null)
					ValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Moves the thumb to pos (pixels from the start of the track) and repaints it.
		/// </summary>
		protected abstract void setThumbPosition(int pos);

		/// <summary>
		/// Applies one scroll action (a track press) and raises Scroll.
		/// </summary>
		protected void MoveScroll(ScrollEventType type)
		{
			// a new press: its first repeat comes after the longer delay
			timer.Interval = RepeatDelay;
			scrollBy(type);
		}

		/// <summary>
		/// Sets Value from a thumb drag: the mouse has moved from thumbStartDrag to mousePos, on a
		/// track of trackLength pixels that spans the whole range of values.
		/// </summary>
		protected void handleThumbMoved(int mousePos, int trackLength)
		{
			int newValue = thumbStartDragValue;
			if (trackLength > 0)
				newValue += (int)((long)(mousePos - thumbStartDrag) * (maxValue() - minimum) / trackLength);
			scrollTo(ScrollEventType.ThumbTrack, newValue);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			layoutThumb();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (thumb.Visible)
				ControlPaint.DrawButton(e.Graphics, thumb.Bounds, ButtonState.Normal);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				timer.Dispose();
			base.Dispose(disposing);
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			timer.Interval = RepeatInterval;
			// The repeats stop once the thumb has come under the pointer, or at the end of the range.
			if (thumbReachedPointer() || !scrollBy(currentAction))
				timer.Stop();
		}

		private bool thumbReachedPointer()
		{
			Point p = PointToClient(Control.MousePosition);
			Rectangle r = thumb.Bounds;
			if (orientation == Orientation.Horizontal)
			{
				p = new Point(p.Y, p.X);
				r = new Rectangle(r.Y, r.X, r.Height, r.Width);
			}
			if (currentAction == ScrollEventType.LargeIncrement)
				return p.Y <= r.Bottom;
			if (currentAction == ScrollEventType.LargeDecrement)
				return p.Y >= r.Top;
			return false;
		}

		// Returns whether Value changed.
		private bool scrollBy(ScrollEventType type)
		{
			int newValue = currentValue;
			switch (type)
			{
				case ScrollEventType.SmallDecrement: newValue -= smallChange; break;
				case ScrollEventType.SmallIncrement: newValue += smallChange; break;
				case ScrollEventType.LargeDecrement: newValue -= largeChange; break;
				case ScrollEventType.LargeIncrement: newValue += largeChange; break;
				case ScrollEventType.First: newValue = minimum; break;
				case ScrollEventType.Last: newValue = maxValue(); break;
			}
			return scrollTo(type, newValue);
		}

		private bool scrollTo(ScrollEventType type, int newValue)
		{
			int oldValue = currentValue;
			ScrollEventArgs e = new ScrollEventArgs(type, oldValue, clamp(newValue),
				orientation == Orientation.Vertical ? ScrollOrientation.VerticalScroll : ScrollOrientation.HorizontalScroll);
			if (Scroll != null)
				Scroll(this, e);
			Value = e.NewValue;
			return currentValue != oldValue;
		}

		private void rangeChanged()
		{
			layoutThumb();
			// re-clamps the value into the new range, raising ValueChanged if it moves
			Value = currentValue;
		}

		// Sizes the thumb for the range and the control's length, then puts it where Value says.
		private void layoutThumb()
		{
			bool vertical = orientation == Orientation.Vertical;
			int length = vertical ? Height : Width;
			int range = maximum - minimum + 1;
			thumb.Visible = range > largeChange;
			int thumbLength = length;
			if (thumb.Visible)
				thumbLength = Math.Min(length, Math.Max(MinThumbLength, (int)((long)length * largeChange / range)));

			Rectangle r = thumb.Bounds;
			thumb.Bounds = vertical ? new Rectangle(0, r.Y, Width, thumbLength) : new Rectangle(r.X, 0, thumbLength, Height);
			setThumbPosition(valueToPosition());
			Invalidate();
		}

		private int valueToPosition()
		{
			int span = maxValue() - minimum;
			if (span <= 0)
				return 0;
			int free = orientation == Orientation.Vertical ? Height - thumb.Height : Width - thumb.Bounds.Width;
			return (int)((long)(currentValue - minimum) * free / span);
		}

		private int maxValue()
		{
			return Math.Max(minimum, maximum - largeChange + 1);
		}

		private int clamp(int v)
		{
			return Math.Max(minimum, Math.Min(v, maxValue()));
		}
	}
}
