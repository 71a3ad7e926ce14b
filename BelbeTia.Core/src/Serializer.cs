using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Management;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Web;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Core
{
	class PropertyChangedInfoEventArgs : PropertyChangedEventArgs
	{
		private object _oldValue;
		private object _newValue;

		public object OldValue { get { return _oldValue; } }
		public object NewValue { get { return _newValue; } }

		public PropertyChangedInfoEventArgs(string propertyName, object oldValue, object newValue) : base(propertyName)
		{
			_oldValue = oldValue;
			_newValue = newValue;
		}
	}

	class SystemInfo
	{
		public enum InfoArea
		{
			OperatingSystem = 0,
			ComputerSystem = 1,
			Processor = 2,
			VideoController = 3,
			LogicalDrives = 4,
		}

		public static List<StringDictionary> Get(InfoArea area)
		{
			ManagementObjectCollection moc = null;
			List<StringDictionary> ar = null;

			ObjectQuery query;

			switch (area)
			{
				case InfoArea.ComputerSystem:
					query = new ObjectQuery("SELECT * FROM Win32_ComputerSystem");
					break;

				case InfoArea.LogicalDrives:
					query = new ObjectQuery("SELECT * FROM Win32_LogicalDisk");
					break;

				case InfoArea.OperatingSystem:
					query = new ObjectQuery("SELECT * FROM Win32_OperatingSystem");
					break;

				case InfoArea.Processor:
					query = new ObjectQuery("SELECT * FROM Win32_Processor");
					break;

				case InfoArea.VideoController:
					query = new ObjectQuery("SELECT * FROM Win32_VideoController");
					break;

				default:
					return ar;
			}

			try
			{
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
					moc = searcher.Get();
				ar = new List<StringDictionary>();
				foreach (ManagementObject mo in moc)
				{
					StringDictionary sd = new StringDictionary();
					ar.Add(sd);

					foreach (PropertyData pd in mo.Properties)
					{
						if (pd.Value != null)
						{
							sd.Add(pd.Name, pd.Value.ToString());
						}
						else
						{
							sd.Add(pd.Name, string.Empty);
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (moc != null)
					moc.Dispose();
			}

			return ar;
		}
	}

	public class Serializer
	{
		static SerializerMethod method;

		private Serializer() { }

		static Serializer()
		{
			method = SerializerMethod.BINARY;
		}

		/// <summary>
		/// Gets the serialization method
		/// </summary>
		public static SerializerMethod Method
		{
			get { return Serializer.method; }
		}

		/// <summary>
		/// Gets the extension suggested by the serialization method
		/// </summary>
		public static string Extension
		{
			get
			{
				switch (Serializer.method)
				{
					case SerializerMethod.XML:
						return "xml";

					default:
						return "bin";
				}
			}
		}

		/// <summary>
		/// Serializes the object using the serialization method
		/// </summary>
		/// <param name="o">Object to serialize</param>
		/// <returns>Stream of the serialized object</returns>
		public static Stream Serialize(object o)
		{
			if (o == null)
				throw new ArgumentNullException("o", "invalid null argument");
			switch (Serializer.method)
			{
				case SerializerMethod.BINARY:
					return BinarySerialize(o);

				case SerializerMethod.XML:
					return XmlSerialize(o);
			}

			return null;
		}

		/// <summary>
		/// Serializes the object to the file using the serialization method
		/// </summary>
		/// <param name="file">output file</param>
		/// <param name="o">Object to serialize</param>
		public static void Serialize(string file, object o)
		{
			if (file == null)
				throw new ArgumentNullException("file", "invalid null argument");
			if (o == null)
				throw new ArgumentNullException("o", "invalid null argument");
			switch (Serializer.method)
			{
				case SerializerMethod.BINARY:
					BinarySerialize(file, o);
					break;
				case SerializerMethod.XML:
					XmlSerialize(file, o);
					break;
			}
		}

		/// <summary>
		/// Deserializes the file using the serialization method
		/// </summary>
		/// <param name="file">Path to deserialize</param>
		/// <param name="t">Type of object</param>
		/// <returns>Object from the serialized object</returns>
		public static object Deserialize(string file, Type t)
		{
			if (file == null)
				throw new ArgumentNullException("file", "invalid null argument");

			object o = null;
			switch (Serializer.method)
			{
				case SerializerMethod.BINARY:
					o = BinaryDeserialize(file, t);
					break;
				case SerializerMethod.XML:
					o = XmlDeserialize(file, t);
					break;

				default:
					Log.Error("Unexpected SerializerMethod");
					break;
			}

			return o;
		}

		#region BinarySerializer
		/// <summary>
		/// Serializes the object using a BinaryFormatter
		/// </summary>
		/// <param name="o">Object to serialize</param>
		/// <returns>Stream of the serialized object</returns>
		public static Stream BinarySerialize(object o)
		{
			if (o == null)
				throw new ArgumentNullException("o", "invalid null argument");

			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			formatter.Serialize(stream, o);
			stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Serializes the object using a BinaryFormatter
		/// </summary>
		/// <param name="file">Filename to serialize to</param>
		/// <param name="o">Object to serialize</param>
		public static void BinarySerialize(string file, object o)
		{
			if (file == null)
				throw new ArgumentNullException("file", "invalid null argument");
			if (o == null)
				throw new ArgumentNullException("o", "invalid null argument");

			IFormatter serializer = null;
			FileStream stream = null;

			try
			{
				// make sure the dir exists
				string path = Path.GetDirectoryName(file);
				if (path != null && path.Length != 0)
				{
					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}
				}

				serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				stream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
				serializer.Serialize(stream, o);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Deserializes the object from the file specified
		/// </summary>
		/// <param name="file">file path to deserialize from</param>
		/// <param name="t">Type of object; the file may hold only it and the types of its fields</param>
		/// <returns>Object from the serialized object</returns>
		public static object BinaryDeserialize(string file, Type t)
		{
			if (file == null)
				throw new ArgumentNullException("file", "invalid null argument");
			if (!File.Exists(file))
				throw new ApplicationException("File not found:  " + file);

			IFormatter deserializer = null;
			FileStream stream = null;

			try
			{
				deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				deserializer.Binder = new ExpectedTypesBinder(t);
				stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
				return deserializer.Deserialize(stream);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}
		#endregion
		#region XmlSerializer
		/// <summary>
		/// Serializes the object using the XmlSerializer
		/// </summary>
		/// <param name="o">Object to serialize</param>
		/// <returns>Stream of the serialized object</returns>
		public static Stream XmlSerialize(object o)
		{
			if (o == null)
				throw new ArgumentNullException("o");

			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(o.GetType());
			MemoryStream stream = new MemoryStream();
			serializer.Serialize(stream, o);
			stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Serializes the object using the XmlSerializer
		/// </summary>
		/// <param name="file">Filename to serialize to</param>
		/// <param name="o">Object to serialize</param>
		public static void XmlSerialize(string file, object o)
		{
			if (file == null)
				throw new ArgumentNullException("file", "invalid null argument");
			if (o == null)
				throw new ArgumentNullException("o", "invalid null argument");

			System.Xml.Serialization.XmlSerializer serializer = null;
			System.Xml.XmlTextWriter textwriter = null;

			try
			{
				// make sure the dir exists
				string path = Path.GetDirectoryName(file);
				if (path != null && path.Length != 0)
				{
					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}
				}

				serializer = new System.Xml.Serialization.XmlSerializer(o.GetType());
				textwriter = new System.Xml.XmlTextWriter(file, Encoding.UTF8);
				textwriter.Formatting = System.Xml.Formatting.Indented;
				serializer.Serialize(textwriter, o);
			}
			finally
			{
				if (textwriter != null)
				{
					textwriter.Close();
				}
			}
		}

		/// <summary>
		/// Serializes the object using the XmlSerializer
		/// </summary>
		/// <param name="file">Filename to serialize to</param>
		/// <param name="o">Object to serialize</param>
		/// <param name="types">Extra types to include</param>
		public static void XmlSerialize(string file, object o, Type[] types)
		{
			if (file == null)
				throw new ArgumentNullException("file");
			if (o == null)
				throw new ArgumentNullException("o");

			System.Xml.Serialization.XmlSerializer serializer = null;
			System.Xml.XmlTextWriter textwriter = null;

			try
			{
				// make sure the dir exists
				string path = Path.GetDirectoryName(file);
				if (path != null && path.Length != 0)
				{
					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}
				}

				serializer = new System.Xml.Serialization.XmlSerializer(o.GetType(), types);
				textwriter = new System.Xml.XmlTextWriter(file, Encoding.UTF8);
				textwriter.Formatting = System.Xml.Formatting.Indented;
				serializer.Serialize(textwriter, o);
			}
			finally
			{
				if (textwriter != null)
				{
					textwriter.Close();
				}
			}
		}

		/// <summary>
		/// Deserializes the object from the file specified
		/// </summary>
		/// <param name="file">file path to deserialize from</param>
		/// <param name="t">Type</param>
		/// <returns>Object from the serialized object</returns>
		public static object XmlDeserialize(string file, Type t)
		{
			if (file == null)
				throw new ArgumentNullException("file", "invalid null argument");
			if (!File.Exists(file))
				throw new ApplicationException("File not found:  " + file);

			System.Xml.Serialization.XmlSerializer deserializer = null;
			System.Xml.XmlTextReader textreader = null;
			object o = null;

			try
			{
				deserializer = new System.Xml.Serialization.XmlSerializer(t);
				textreader = new System.Xml.XmlTextReader(file);
				textreader.XmlResolver = null;
				o = deserializer.Deserialize(textreader);
			}
			finally
			{
				if (textreader != null)
					textreader.Close();
			}

			return o;
		}

		/// <summary>
		/// Deserializes the object from the file specified
		/// </summary>
		/// <param name="file">file path to deserialize from</param>
		/// <param name="t">Type</param>
		/// <returns>Object from the serialized object</returns>
		public static object XmlDeserialize(string file, Type t, Type[] types)
		{
			System.Xml.Serialization.XmlSerializer deserializer = null;
			System.Xml.XmlTextReader textreader = null;
			object o = null;
			if (file == null)
				throw new ArgumentNullException("file", "invalid null argument");
			if (!File.Exists(file))
				throw new ApplicationException("File not found:  " + file);
			try
			{
				deserializer = new System.Xml.Serialization.XmlSerializer(t, types);
				textreader = new System.Xml.XmlTextReader(file);
				textreader.XmlResolver = null;
				o = deserializer.Deserialize(textreader);
			}
			finally
			{
				if (textreader != null)
					textreader.Close();
			}
			return o;
		}
		#endregion
	}

	/// <summary>
	/// Lets a BinaryFormatter make only the expected type and the types that its serialized fields
	/// hold, so that a file cannot make it create any other object.
	/// </summary>
	class ExpectedTypesBinder : SerializationBinder
	{
		private List<Type> types = new List<Type>();

		public ExpectedTypesBinder(Type t)
		{
			Add(t);
		}

		private void Add(Type t)
		{
			if (t == null || types.Contains(t))
				return;
			types.Add(t);
			if (t.HasElementType)
				Add(t.GetElementType());
			for (Type declaring = t; declaring != null; declaring = declaring.BaseType)
				foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!field.IsNotSerialized)
						Add(field.FieldType);
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type t in types)
				if (t.FullName == typeName)
					return t;
			throw new SerializationException("Unexpected type in serialized data: " + typeName);
		}
	}

	public class DataReceivedEventArgs
	{
		private string _data;
		public string Data { get { return _data; } }

		public DataReceivedEventArgs(string data)
		{
			_data = data;
		}
	}
}
