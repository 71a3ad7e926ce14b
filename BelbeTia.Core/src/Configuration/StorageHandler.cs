using System;

namespace BelbeTia.Core.Configuration
{
	/// <summary>
	/// A store of settings under dotted keys, found at a storage URI. Values go in and out typed;
	/// how they are serialized and kept is up to the subclass.
	/// </summary>
	public abstract class StorageHandler
	{
		private string storage;
		private bool isRead;

		protected StorageHandler(string storage)
		{
			this.storage = storage;
		}

		/// <summary>
		/// The URI of the store, as given to the constructor.
		/// </summary>
		public string Storage
		{
			get { return this.storage; }
		}

		/// <summary>
		/// True once the store's contents have been loaded; subclasses set it.
		/// </summary>
		public bool IsRead
		{
			get { return this.isRead; }
			protected set { this.isRead = value; }
		}

		/// <summary>
		/// True while there are changes that Flush has not yet written.
		/// </summary>
		public abstract bool IsDirty { get; }

		public abstract object Read(string key, Type t, SettingSecurity s);

		public abstract void Write(string key, Type t, object v, SettingSecurity s);

		public abstract bool ContainsKey(string key);

		public abstract void RemoveKey(string key);

		/// <summary>
		/// Writes pending changes to the store.
		/// </summary>
		public abstract void Flush();

		/// <summary>
		/// Writes pending changes and drops what was loaded, so the next access reads the store again.
		/// </summary>
		public abstract void Close();
	}
}
