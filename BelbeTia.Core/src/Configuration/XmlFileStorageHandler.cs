/*
 * Keeps settings for a file: storage URI as a flat table from scoped keys to serialized XML
 * strings, loaded lazily and written back as nested section and data elements. Each public
 * accessor except Flush first calls checkCache, which parses the file once through read,
 * readElement and readEndElement, tracking the current section path in the scope field. Write
 * serializes a value (listed primitives through XmlConvert, other types through XmlSerializer,
 * optionally encrypted) and marks the handler dirty when the key is new or its stored text
 * changes; Read reverses that with the same type and security arguments. Flush rewrites the whole
 * file from the sorted table, and Close flushes and then drops the table so the next access
 * reloads it.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

using BelbeTia.Core.Diagnostics;
using BelbeTia.Core.Security;

namespace BelbeTia.Core.Configuration
{
	public class XmlFileStorageHandler : StorageHandler
	{
		/// <summary>
		/// Maps each full key (the section path combined with the data key) to the serialized,
		/// possibly encrypted text of its value; Read and flush cast the values back to string, so
		/// nothing else may be stored.
		/// </summary>
		private Hashtable cache;
		/// <summary>
		/// Current section path, shared by reading and writing: read and flush both reset it to
		/// empty before use, and outputScope compares against it to decide which section elements
		/// to close and open.
		/// </summary>
		private string scope;
		/// <summary>
		/// Set and used only inside flush; outputScope and outputData write through it.
		/// </summary>
		private XmlTextWriter xmlWriter;
		/// <summary>
		/// Set by Write and RemoveKey when the table changes, and cleared only after a Flush that
		/// did not throw.
		/// </summary>
		private bool isDirty;
		#region Properties & Methods

		public XmlFileStorageHandler(string storage) : base(storage)
		{
			// Only file: storage is accepted, since checkCache and Flush turn Storage into a local
			// path for File.Exists and Directory.CreateDirectory.
			if (!Storage.StartsWith(@"file:"))
				throw new ArgumentException("Invalid file storage specification", "storage");

			this.cache = new Hashtable();
		}

		public override bool IsDirty
		{
			get
			{
				return this.isDirty;
			}
		}

		public override bool ContainsKey(string key)
		{
			// Loading first means a key that exists only in the file is found before any Write.
			checkCache();
			if (this.cache.ContainsKey(key))
				return true;
			
			return false;
		}

		public override void RemoveKey(string key)
		{
			checkCache();
			if (this.cache.ContainsKey(key))
			{
				this.cache.Remove(key);
				// Removing an absent key leaves the handler clean, so a later Flush does nothing.
				this.isDirty = true;
			}
		}

		public override object Read(string key, Type t, SettingSecurity s)
		{
			object original = null;

			checkCache();
			// A missing key throws instead of returning a default; ContainsKey tests for it first.
			if (!this.cache.ContainsKey(key))
				throw new ArgumentException("key not found", "key");

			try
			{
				// Type and security must match those given to Write, since decryption and parsing
				// follow them; any failure, including a bad format, is rethrown wrapped.
				original = deserialize((string)this.cache[key], t, s);
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to convert setting to type", e);
			}

			return original;
		}

		public override void Write(string key, Type t, object v, SettingSecurity s)
		{
			checkCache();
			try
			{
				string xml = serialize(v, t, s);
				if (this.cache.Contains(key))
				{
					string orig = (string)this.cache[key];
					if (orig != xml)
					{
						this.isDirty = true;
					}
				}
				else
				{
					// Adding a new setting.
					this.isDirty = true;
				}
			
				this.cache[key] = xml;
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unabled to write setting: " + key, e);
			}
		}

		public override void Flush()
		{
			string path = string.Empty;
			Stream s = null;

			// minor optimization.
			if (!this.isDirty)
				return;

			// only flush if the XML has been initialized
			if (!this.IsRead)
				return;

			try
			{
				// Storage becomes a local path only to create the parent folder; the document
				// itself is written to the request stream of a POST WebRequest on the original
				// URI.
				Uri url = new UriBuilder(Storage).Uri;
				path = url.LocalPath;

				//
				// Create parent folders if path is specified
				//
				path = Path.GetDirectoryName(path);
				Directory.CreateDirectory(path);

				WebRequest writer = WebRequest.Create(Storage);
				writer.Method = "POST";
				s = writer.GetRequestStream();
				
				// write to stream.
				flush(s);
				// On failure the warning is logged and the handler stays dirty, so a later Flush
				// tries again.
				this.isDirty = false;
			}
			catch (Exception e)
			{
				Log.Warning("Unable to write settings file: " + path, e);
			}
			finally
			{
				if (s != null)
					s.Close();
			}
		}

		public override void Close()
		{
			Flush();

			this.cache.Clear();
			// Resetting IsRead makes the next access reload from the file instead of using the
			// cleared table.
			this.IsRead = false;
		}
		#endregion

		#region Data Read Handlers
		private void read(Stream xmlStream)
		{
			XmlTextReader reader = null;

			if (xmlStream == null)
				throw new ArgumentNullException("xmlStream");

			this.scope = "";
			try
			{
				reader = new XmlTextReader(xmlStream);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				// A null resolver keeps the reader from resolving external resources the file
				// refers to.
				reader.XmlResolver = null;

				// start with content
				reader.MoveToContent();
				// MoveToContent lands on the root element; this Read steps inside it so the loop
				// sees its children.
				reader.Read();

				// Each branch moves the reader forward, either by Read or by ReadInnerXml, which
				// keeps the loop from spinning.
				while(!reader.EOF)
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							readElement(reader);
							break;
                        
						case XmlNodeType.EndElement:
							readEndElement(reader);
							break;

						default:
							reader.Read();
							break;
					}
				}
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		private void store(string key, string xml)
		{
			this.cache[key] = xml;
		}

		private void readElement(XmlTextReader r)
		{
			// preprocess <configuration>
			if (r.Name == "configuration")
			{
				r.Read();
			} 
			else if (r.Name == "section")
			{
				// retrieve <section/> attributes
				string name = r.GetAttribute("name");
				// Entering a section extends the path, so a data key inside it is stored under
				// scopePush of that path and the key.
				this.scope = scopePush(this.scope, name);
				r.Read();
			}
			else if (r.Name == "data")
			{
				// retrieve <data/> attributes
				string key = r.GetAttribute("key");
				
				// Read data element into variable
				string xml = r.ReadInnerXml();

				// store in cache
				store(scopePush(this.scope, key), xml);
			}
			else
			{
				r.Read();
			}
		}

		private void readEndElement(XmlTextReader r)
		{
			if (r.Name == "section")
			{
				// Leaving a section drops its last path level, undoing the push made in
				// readElement.
				this.scope = scopePop(this.scope);
				r.Read();
			}
			else
			{
				r.Read();
			}
		}

		#endregion

		#region Deserialization 
		private object deserialize(string xmlString, Type t, SettingSecurity s)
		{
			// Decryption comes before parsing, the reverse of serialize, which encrypts last.
			if (s == SettingSecurity.Encrypt)
				xmlString = Cryptor.Decrypt(xmlString);

			if (t.Equals(typeof(string)))
			{
				// Strings were escaped by serialize, so they are unescaped here rather than
				// parsed.
				return Util.XmlUnescape(xmlString);
			}
			else if (t.Equals(typeof(bool)))
			{
				return XmlConvert.ToBoolean(xmlString);
			}
			else if (t.Equals(typeof(byte)))
			{
				return XmlConvert.ToByte(xmlString);
			}
			else if (t.Equals(typeof(char)))
			{
				return XmlConvert.ToChar(xmlString);
			}
			else if (t.Equals(typeof(DateTime)))
			{
				// DateTime is read and written in Local mode on both sides.
				return XmlConvert.ToDateTime(xmlString, XmlDateTimeSerializationMode.Local);
			}
			else if (t.Equals(typeof(decimal)))
			{
				return XmlConvert.ToDecimal(xmlString);
			}
			else if (t.Equals(typeof(double)))
			{
				return XmlConvert.ToDouble(xmlString);
			}
			else if (t.Equals(typeof(Guid)))
			{
				return XmlConvert.ToGuid(xmlString);
			}
			else if (t.Equals(typeof(Int16)))
			{
				return XmlConvert.ToInt16(xmlString);
			}
			else if (t.Equals(typeof(Int32)))
			{
				return XmlConvert.ToInt32(xmlString);
			}
			else if (t.Equals(typeof(Int64)))
			{
				return XmlConvert.ToInt64(xmlString);
			}
			else if (t.Equals(typeof(SByte)))
			{
				return XmlConvert.ToSByte(xmlString);
			}
			else if (t.Equals(typeof(Single)))
			{
				return XmlConvert.ToSingle(xmlString);
			}
			else if (t.Equals(typeof(TimeSpan)))
			{
				return XmlConvert.ToTimeSpan(xmlString);
			}
			else if (t.Equals(typeof(UInt16)))
			{
				return XmlConvert.ToUInt16(xmlString);
			}
			else if (t.Equals(typeof(UInt32)))
			{
				return XmlConvert.ToUInt32(xmlString);
			}
			else if (t.Equals(typeof(UInt64)))
			{
				return XmlConvert.ToUInt64(xmlString);
			}

			// Any other type is read with XmlSerializer from the single element serialize stored.
			object original = null;

			// what we do here is inefficent...
			XmlSerializer serializer = new XmlSerializer(t);
		
			// couldn't serialize primitive, try object serializer?
			using (StringReader readString = new StringReader(xmlString))
			{
				original = serializer.Deserialize(readString);
			}

			return original;
		}
		#endregion

		#region Serialization

		/// <summary>
		/// Writes the end and start section elements needed to move from the current scope to the
		/// parent path of key s. For example, with scope a.b and key a.c.x, cur is [a, b] and nxt
		/// becomes [a, c, empty]; the shared a is blanked in both, b is closed and popped leaving
		/// a, then section c is opened and pushed.
		/// </summary>
		private void outputScope(string s)
		{
			string[] cur, nxt;

			// break into levels
			cur = this.scope.Split('.');
			nxt = s.Split('.');

			// for next name, we remove the actual setting
			nxt[nxt.Length-1] = "";

			// find out how many scopes to compare
			int max;
			// Only the shorter array's length is compared, to stay within both arrays.
			if (cur.Length <= nxt.Length)
				max = cur.Length;
			else
				max = nxt.Length;

			// locate insersection
			int i = 0;
			for (; i < max; i++)
			{
				// Matching stops at the first differing level, so deeper levels with equal names
				// are still closed and reopened.
				if (cur[i] != nxt[i])
					break;

				// set the items to be null, so we don't output it again
				cur[i] = "";
				nxt[i] = "";
			}
			
			// now, close off some scopes
			for (i = cur.Length-1; i >= 0; i--)
			{
				// Blanks mark the shared prefix, so closing walks back from the innermost level
				// until it meets one; an empty scope splits to a single blank and closes nothing.
				if (cur[i] == "")
					break;

				xmlWriter.WriteEndElement();
				this.scope = scopePop(this.scope);
			}

			// now, open some scopes
			for (i = 0; i < nxt.Length; i++)
			{
				if (nxt[i] != "")
				{
					xmlWriter.WriteStartElement("section");
					xmlWriter.WriteAttributeString("name", nxt[i]);
					this.scope = scopePush(this.scope, nxt[i]);
				}
			}
		}

		/// <summary>
		/// Only the last key segment is written, the path coming from outputScope: for a.c.x
		/// LastIndexOf gives 3 and four characters are removed, leaving x, while a key without '.'
		/// gives -1 and stays whole.
		/// </summary>
		private void outputData(string key, string xml)
		{
			// strip everything before the last '.'
			string k = key.Remove(0, key.LastIndexOf('.') + 1);

			this.xmlWriter.WriteStartElement("data");
			this.xmlWriter.WriteAttributeString("key", k);
			// The stored text goes in unchanged, not escaped again, so readElement's ReadInnerXml
			// returns it as it was stored.
			this.xmlWriter.WriteRaw(xml);
			this.xmlWriter.WriteEndElement();
		}

		private void writeSetting(string key, string xml)
		{
			// need to update scope
			outputScope(key);

			// Write settings
			outputData(key, xml);
		}

		private string serialize(object o, Type t, SettingSecurity s)
		{
			string xmlString = string.Empty;
			XmlTextWriter xw = null;

			// first, check if we are dealing with a primitive char, and handle that seperately
			if (t.Equals(typeof(string)))
			{
				// Strings are escaped because outputData writes the value raw into the element.
				xmlString = Util.XmlEscape((string)o);
			}
			else if (t.Equals(typeof(bool)))
			{
				xmlString = XmlConvert.ToString((bool)o);
			}
			else if (t.Equals(typeof(byte)))
			{
				xmlString = XmlConvert.ToString((byte)o);
			}
			else if (t.Equals(typeof(char)))
			{
				xmlString = XmlConvert.ToString((char)o);
			}
			else if (t.Equals(typeof(DateTime)))
			{
				xmlString = XmlConvert.ToString((DateTime)o, XmlDateTimeSerializationMode.Local);
			}
			else if (t.Equals(typeof(decimal)))
			{
				xmlString = XmlConvert.ToString((decimal)o);
			}
			else if (t.Equals(typeof(double)))
			{
				xmlString = XmlConvert.ToString((double)o);
			}
			else if (t.Equals(typeof(Guid)))
			{
				xmlString = XmlConvert.ToString((Guid)o);
			}
			else if (t.Equals(typeof(Int16)))
			{
				xmlString = XmlConvert.ToString((Int16)o);
			}
			else if (t.Equals(typeof(Int32)))
			{
				xmlString = XmlConvert.ToString((Int32)o);
			}
			else if (t.Equals(typeof(Int64)))
			{
				xmlString = XmlConvert.ToString((Int64)o);
			}
			else if (t.Equals(typeof(SByte)))
			{
				xmlString = XmlConvert.ToString((SByte)o);
			}
			else if (t.Equals(typeof(Single)))
			{
				xmlString = XmlConvert.ToString((Single)o);
			}
			else if (t.Equals(typeof(TimeSpan)))
			{
				xmlString = XmlConvert.ToString((TimeSpan)o);
			}
			else if (t.Equals(typeof(UInt16)))
			{
				xmlString = XmlConvert.ToString((UInt16)o);
			}
			else if (t.Equals(typeof(UInt32)))
			{
				xmlString = XmlConvert.ToString((UInt32)o);
			}
			else if (t.Equals(typeof(UInt64)))
			{
				xmlString = XmlConvert.ToString((UInt64)o);
			}
			else 
			{	// try our best from serializing something unknown...
				XmlSerializer serializer = new XmlSerializer(t);

				try
				{
					// couldn't serialize primitive, try object serializer?
					using (StringWriter writeString = new StringWriter())
					{
						xw = new XmlTextWriter(writeString);
						serializer.Serialize(xw, o);
						xw.Flush();

						// convert it from
						XmlDocument xd = new XmlDocument();
						// The document is reloaded so only the root element's OuterXml is kept,
						// without the XML declaration, letting it sit inside a data element.
						xd.LoadXml(writeString.ToString());
	
						// because we end up serializing the root object, we need to pull that
						// out to make re-loading easier
						xmlString = xd.DocumentElement.OuterXml;
					}
				}
				finally
				{
					if (xw != null)
						xw.Close();
				}
			}

			// Encryption applies to the final text of every type.
			if (s == SettingSecurity.Encrypt)
				xmlString = Cryptor.Encrypt(xmlString);

			return xmlString;
		}
		#endregion

		private void flush(Stream xmlStream)
		{
			if (xmlStream == null)
				throw new ArgumentNullException("xmlStream");

			// The scope is reset because outputScope works out section changes relative to it.
			this.scope = "";
			this.xmlWriter = null;

			try
			{
				xmlWriter = new XmlTextWriter(xmlStream, System.Text.Encoding.UTF8);
				xmlWriter.Formatting = Formatting.Indented;

				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement("configuration");

				// sort the cache, so we get consistent ordering between writes
				SortedList scache = new SortedList(this.cache);
				// Sorting gives the same file for the same settings and places keys with a common
				// prefix near each other, which cuts down section closes and reopens.
				foreach(DictionaryEntry de in scache)
					writeSetting((string)de.Key, (string)de.Value);
			
				xmlWriter.WriteEndElement();
			}
			finally
			{
				if (xmlWriter != null)
					xmlWriter.Close();
			}
		}

		/// <summary>
		/// Loads the file into the table on first use; a missing file counts as read with an empty
		/// table, so a later Flush can create it.
		/// </summary>
		private void checkCache()
		{
			WebRequest reader;
			WebResponse response;
			Stream s = null;
			string path = string.Empty;
			response = null;
			// no need to read
			if (!this.IsRead)
			{
				try
				{
					// try to get the configuration source.
					Uri url = new UriBuilder(Storage).Uri;
					path = url.LocalPath;

					// check if the file exists first.
					if (!File.Exists(path))
					{
						this.IsRead = true;
						return;
					}

					reader = WebRequest.Create(Storage);
					response = reader.GetResponse();
					s = response.GetResponseStream();
					// Once the file is open it counts as read, even if it proves malformed: what was
					// parsed before the error is kept. A file that could not be opened (locked, for
					// one) is tried again at the next access, so a flush in between cannot replace it.
					this.IsRead = true;
				
					// read the file.
					read(s);
				}
				catch (Exception e)
				{
					Log.Warning("Unable to read settings file: " + path, e);
				}
				finally
				{
					if (s != null)
						s.Close();
					if(response!=null)
						response.Close();
				}
			}
		}

		#region String Scope Management
		private string scopePush(string sc, string s)
		{
			return KeyHelper.Combine(sc, s);
		}

		/// <summary>
		/// Drops the last dotted level: a.b.c becomes a.b, and a single level becomes empty.
		/// </summary>
		private string scopePop(string sc)
		{
			string scope;
			int i = sc.LastIndexOf('.');
			if (i != -1)
				scope = sc.Remove(i, sc.Length-i);
			else
				scope = "";

			return scope;
		}
		#endregion
	}
}
