///////////////////////////////////////////////////////////////////////////////
// File:	EventQueue.cs
// SDK:		BelbeTia Client Communications SDK
//
// Description:		A queue of events to be fired as one, on the
//			synchronizing object of the client.
//			
// 
///////////////////////////////////////////////////////////////////////////

using System;
using System.Collections;
using System.ComponentModel;


namespace BelbeTia.Core
{
	/// <summary>
	/// EventQueue stores a queue of events (delegates) which
	/// may then all be fired at once.
	/// </summary>
	public class EventQueue : Queue
	{
		/// <summary>
		/// Synchronizing Object to use for invoking events.
		/// </summary>
		private ISynchronizeInvoke			synchronizingObject;


		/// <summary>
		/// Creates a new EventQueue.
		/// </summary>
		public EventQueue()
		{

		}


		/// <summary>
		/// Enqueue a pending event.  This will ensure that the 
		/// event has its SynchronizingObject set as well.
		/// </summary>
		public void Enqueue(PendingEvent e)
		{
			// The synchronizing object is copied at enqueue time, so setting SynchronizingObject
			// later leaves events already queued unchanged.
			e.SynchronizingObject = synchronizingObject;
			base.Enqueue(e);
		}


		/// <summary>
		/// Enqueue a pending event based on a delegate and argument.
		/// </summary>
		public void Enqueue(Delegate del, EventArgs args)
		{
			PendingEvent e = new PendingEvent(del, args);
			Enqueue(e);
		}


		/// <summary>
		/// Gets the next pending event.
		/// </summary>
		public PendingEvent Dequeue()
		{
			// Entries added through the base Queue must be PendingEvent objects or this cast
			// throws.
			return (PendingEvent)base.Dequeue();
		}


		/// <summary>
		/// Fires the next event in the queue.
		/// </summary>
		/// <returns>True if event fired, False if queue is empty</returns>
		public bool FireOne(Object sender)
		{
			bool hadEvents=false;

			// Dequeue throws on an empty queue, so the count is checked first.
			if (this.Count != 0)
			{
				PendingEvent e = this.Dequeue();

				// A null entry is dropped but reported as false, so FireAll stops there and leaves
				// any later events queued.
				if (e != null)
				{
					e.Fire(sender);
					hadEvents = true;
				}
			}
			return(hadEvents);
		}


		/// <summary>
		/// Fires all events in the queue.
		/// </summary>
		public void FireAll(Object sender)
		{
			while (FireOne(sender));
		}


		/// <summary>
		/// The object on which the events in this queue will be invoked.
		/// Each enqueued event is given this object as its
		/// synchronizing object.
		/// </summary>
		public ISynchronizeInvoke	SynchronizingObject
		{
			set { synchronizingObject = value; }
			get { return synchronizingObject; }
		}
	}
}
