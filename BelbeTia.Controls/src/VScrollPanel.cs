/*
 * A vertical scroll panel that turns mouse input into thumb movement. A press on the thumb records
 * drag start state (pointer Y, thumb top, Value), which later move and release events read. A
 * press elsewhere pages once and starts the timer, which release stops. While dragging, each move
 * repositions the thumb by the pointer's offset from where the drag began.
 */
using System.Windows.Forms;

namespace BelbeTia.Controls
{
	public class VScrollPanel : ScrollPanelBase
	{
	    public VScrollPanel()
			: base(Orientation.Vertical)
		{
		}
		
		/// <summary>
		/// Clamps pos to 0..Height-thumb.Height; with Height 100 and thumb 20, a pos of 90 becomes
		/// 80.
		/// </summary>
		protected override void setThumbPosition(int pos)
		{
			// check bounds
			if (pos < 0)
				pos = 0;
			else if (pos + thumb.Height > this.Height)
				pos = this.Height - thumb.Height;
			
			// set new location if position is different
			if (pos != thumb.Top)
			{
				// Invalidating before and after the move repaints both the old and new thumb
				// areas.
				this.Invalidate(thumb.Bounds);
				thumb.Top = pos;
				this.Invalidate(thumb.Bounds);
				this.Update();
			}
		}
		
		// event handlers
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// skip if scrolling is disabled
			if (!thumb.Visible)
				return;
				
			if (thumb.Bounds.Contains(e.X, e.Y))
			{
				// The drag origin is saved so move and release can compute offsets from it.
				isDraggingThumb = true;
				timer.Stop();
				thumbStartDrag = e.Y;
				thumbTop = thumb.Top;
				thumbStartDragValue = Value;
			}
			else
			{
				isDraggingThumb = false;
				thumbTop = thumb.Top;
				
				// The thumb's bounds end just above Bottom, so a press on that row pages down.
				if (e.Y < thumb.Bounds.Top)
					currentAction = ScrollEventType.LargeDecrement;
				else if (e.Y >= thumb.Bottom)
					currentAction = ScrollEventType.LargeIncrement;
				
				MoveScroll(currentAction);
				timer.Start();
			}
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (isDraggingThumb)
			{
				handleThumbMoved(e.Y, this.Height - thumb.Height);
				// With thumbTop 30, drag start 40 and e.Y 55, the thumb goes to 45 before
				// clamping.
				setThumbPosition(thumbTop + e.Y - thumbStartDrag);
			}
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Stopping the timer here ends repeated paging.
			timer.Stop();
			if (isDraggingThumb)
			{
				handleThumbMoved(e.Y, this.Height - thumb.Height);
				setThumbPosition(thumbTop + e.Y - thumbStartDrag);
			}
			isDraggingThumb = false;
		}
	}
}
