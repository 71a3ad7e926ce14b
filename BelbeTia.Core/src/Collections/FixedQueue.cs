using System;
using System.Collections;

namespace BelbeTia.Core.Collections
{
	/// <summary>
	/// Standard queue but adds an instance version parameter called fixed
	/// size. When the queue reaches its max size the next elements will
	/// will dequeue the earlier elements (in a FIFO manner), thus always
	/// ensuring that the Queue is no larger than X, which was defined
	/// in the constructor
	/// </summary>
	[Serializable]
	public class FixedQueue : Queue 
	{
		/// <summary>
		/// A value of -1 makes the queue discard every item. A value of 0 also keeps nothing, but
		/// only after a dequeue on an empty queue, which Queue rejects.
		/// </summary>
		private int maxSize;

		/// <summary>
		/// Sets max number of elements in the queue.
		/// </summary>
		/// <param name="size">Max number of elements to allow in queue</param>
		public FixedQueue(int size)
		{
			this.maxSize = size;
		}

		/// <summary>
		/// Gets the maximum size of the queue.
		/// </summary>
		public int MaxSize
		{
			get { return maxSize; }
		}

		/// <summary>
		/// Adds an item to the queue. If this action puts to queue above the maximum size
		/// a dequeue operation is performed to remove the oldest item in the queue.
		/// </summary>
		/// <param name="obj">Object to add to the queue.</param>
		public override void Enqueue(object obj)
		{
			if (this.maxSize == -1)
				return;

			// At most one item is removed per call, so the limit holds only as long as items are
			// added through this override.
			if (base.Count+1 > this.maxSize)
				base.Dequeue();

			base.Enqueue (obj);
		}


	}
}
