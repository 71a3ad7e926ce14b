/*
 * Tests the helper types of Core. WatchList and WatchHash are checked for the events they raise,
 * for events collapsed into one Reset while suspended, and for no longer listening to cleared
 * items. Cache, FixedQueue and TrackingHistory are checked for replacing and for capacity limits,
 * and EventQueue for firing in order. Serializer is checked on binary and XML files and streams,
 * ParameterString on text filled in from the registry, and Util on path and XML escaping helpers.
 * Files go to a new temporary folder and registry values to a new key under HKEY_CURRENT_USER.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelbeTia.Core;
using BelbeTia.Core.Collections;
using BelbeTia.Core.Diagnostics;
using Xunit;

namespace BelbeTia.Tests
{
	public class CoreHelpersTests
	{
		class Names : WatchList
		{
			/// <summary>
			/// Adding through the base's List is what lets the base see the add and raise Added.
			/// </summary>
			public void Add(string s) { List.Add(s); }
		}

		/// <summary>
		/// Raises Updated on demand, so a test can see whether a container still listens to it.
		/// </summary>
		class Item : IWatchableType
		{
			public event EventHandler Updated;
			public void Touch() { Updated?.Invoke(this, EventArgs.Empty); }
		}

		[Fact]
		public void WatchListReportsChangesAndOneResetAfterEventsComeBack()
		{
			var list = new Names();
			var seen = new List<string>();
			// Each event becomes "type:new:old", so one string checks both indexes; -1 stands for
			// an index that does not apply.
			list.WatchChanged += (s, e) => seen.Add(e.ChangeType + ":" + e.NewIndex + ":" + e.OldIndex);
			list.EnableEvents(true);
			list.Add("a"); list.Add("b"); list.Add("c");
			// Moving index 0 to 2 in [a, b, c] gives [b, c, a], reported as Moved:2:0, with b now
			// first.
			list.Move(0, 2);
			Assert.Equal(new[] { "Added:0:-1", "Added:1:-1", "Added:2:-1", "Moved:2:0" }, seen.ToArray());
			Assert.Equal("b", ((System.Collections.IList)list)[0]);

			seen.Clear();
			list.EnableEvents(false);
			list.Add("d"); list.Move(3, 0); list.Clear();
			Assert.Empty(seen);
			list.EnableEvents(true);
			// The add, move and clear made while events were off come back as a single Reset with
			// no indexes.
			Assert.Equal(new[] { "Reset:-1:-1" }, seen.ToArray());
			// The list is empty after the Clear at 768, so Move(0, 1) is out of range.
			var ex = Assert.Throws<ArgumentOutOfRangeException>(() => list.Move(0, 1));
			Assert.Contains("outside the bounds", ex.Message);

			// a move reported as it happened leaves nothing for a later Reset
			list.Add("x"); list.Add("y");
			seen.Clear();
			list.Move(0, 1);
			list.EnableEvents(false);
			list.EnableEvents(true);
			// Only the Moved seen while events were on is reported; toggling them off and on with
			// no change in between adds no Reset.
			Assert.Equal(new[] { "Moved:1:0" }, seen.ToArray());
		}

		class Items : WatchList
		{
			public void Add(Item item) { List.Add(item); }
		}

		[Fact]
		public void ClearedItemsNoLongerReportToTheListOrHash()
		{
			var item = new Item();
			var list = new Items();
			var hash = new WatchHash();
			var seen = new List<WatchChangedType>();
			list.WatchChanged += (s, e) => seen.Add(e.ChangeType);
			hash.WatchChanged += (s, e) => seen.Add(e.ChangeType);
			list.EnableEvents(true);
			hash.EnableEvents(true);
			list.Add(item);
			((System.Collections.IDictionary)hash).Add("k", item);
			list.Clear();
			hash.Clear();
			// Clearing here leaves only what the Touch raises, which must be nothing once both
			// containers dropped the item.
			seen.Clear();
			item.Touch();
			Assert.Empty(seen);
		}

		[Fact]
		public void WatchHashRelaysItemUpdatesAndResets()
		{
			var hash = new WatchHash();
			var seen = new List<WatchChangedType>();
			hash.WatchChanged += (s, e) => seen.Add(e.ChangeType);
			hash.EnableEvents(true);
			var item = new Item();
			((System.Collections.IDictionary)hash).Add("k", item);
			item.Touch();
			((System.Collections.IDictionary)hash).Remove("k");
			item.Touch();
			hash.EnableEvents(false);
			((System.Collections.IDictionary)hash).Add("j", 1);
			hash.EnableEvents(true);
			// Touch while stored gives Changed, the second Touch after Remove gives nothing, and
			// the add of "j" while events were off gives one Reset.
			Assert.Equal(new[] { WatchChangedType.Added, WatchChangedType.Changed, WatchChangedType.Removed, WatchChangedType.Reset }, seen.ToArray());
		}

		[Fact]
		public void CacheAndFixedQueue()
		{
			var cache = new Cache<string, string>();
			cache.Add("k", "one");
			// A second Add with the same key replaces the value rather than throwing, so the count
			// stays 1; a missing key gives null.
			cache.Add("k", "two");
			Assert.Equal(1, cache.Count);
			Assert.Equal("two", cache["k"]);
			Assert.Null(cache["missing"]);

			var q = new FixedQueue(2);
			// With capacity 2 the third Enqueue drops the oldest value, leaving 2 and 3.
			q.Enqueue(1); q.Enqueue(2); q.Enqueue(3);
			Assert.Equal(new object[] { 2, 3 }, q.ToArray());

			var history = new TrackingHistory(2);
			history.Add(new TrackingHistoryItem(new DateTime(2001, 1, 1), "a"));
			history.Add(new TrackingHistoryItem(new DateTime(2002, 1, 1), "b"));
			history.Add(new TrackingHistoryItem(new DateTime(2003, 1, 1), "c"));
			// With capacity 2 the 2001 item is dropped; each kept item gives its year and
			// arguments, for example 2002 and "b" give "2002b".
			var kept = Array.ConvertAll(history.ToArray(), o => ((TrackingHistoryItem)o).When.Year + ((TrackingHistoryItem)o).Arguments);
			Assert.Equal(new[] { "2002b", "2003c" }, kept);
		}

		[Fact]
		public void EventQueueFiresPendingEventsInOrder()
		{
			var queue = new EventQueue();
			var fired = new List<string>();
			EventHandler handler = (s, e) => fired.Add((string)s);
			queue.Enqueue(handler, EventArgs.Empty);
			queue.Enqueue(handler, EventArgs.Empty);
			Assert.Empty(fired);
			queue.FireAll("sender");
			Assert.Equal(new[] { "sender", "sender" }, fired.ToArray());
			// FireAll emptied the queue, so FireOne finds nothing and returns false.
			Assert.False(queue.FireOne("sender"));
		}

		[Serializable]
		public class Record
		{
			public string Name;
			public int Count;
		}

		[Fact]
		public void SerializerRoundTripsBinaryAndXml()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			var record = new Record { Name = "a<b>&\"c\"", Count = 7 };

			Serializer.BinarySerialize(Path.Combine(dir, "r.bin"), record);
			var fromBinary = (Record)Serializer.Deserialize(Path.Combine(dir, "r.bin"), typeof(Record));
			Serializer.XmlSerialize(Path.Combine(dir, "r.xml"), record);
			var fromXml = (Record)Serializer.XmlDeserialize(Path.Combine(dir, "r.xml"), typeof(Record));

			// The binary form is expected as the default method.
			Assert.Equal(SerializerMethod.BINARY, Serializer.Method);
			Assert.Equal(record.Name, fromBinary.Name);
			Assert.Equal(7, fromXml.Count);
			Assert.Equal(record.Name, fromXml.Name);
			Assert.Contains("<Count>7</Count>", File.ReadAllText(Path.Combine(dir, "r.xml")));

			// the returned streams are read from their start
			var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			// The returned stream is read without seeking, so it must already be at position 0.
			Assert.Equal(7, ((Record)formatter.Deserialize(Serializer.Serialize(record))).Count);
			Assert.Contains("<Count>7</Count>", new StreamReader(Serializer.XmlSerialize(record)).ReadToEnd());

			// a file that holds some other type is refused
			Serializer.BinarySerialize(Path.Combine(dir, "other.bin"), new System.Collections.Hashtable { { "k", 1 } });
			// The file holds a Hashtable, so reading it as a Record must throw.
			Assert.Throws<System.Runtime.Serialization.SerializationException>(() => Serializer.Deserialize(Path.Combine(dir, "other.bin"), typeof(Record)));
		}

		[Fact]
		public void ParameterStringAndRegistryHelper()
		{
			string key = @"HKEY_CURRENT_USER\Software\BelbeTiaTests\" + Guid.NewGuid().ToString("N");
			RegistryHelper.SetValueByPath(key + @"\Phone", "555");
			// The read uses forward slashes and a doubled slash, expecting the helper to accept
			// those separators.
			Assert.Equal("555", RegistryHelper.GetValueByPath(key.Replace('\\', '/') + "//Phone"));

			var ps = new ParameterString();
			ps.SetParam("NAME", "Bob");
			// The bracketed part is kept only while the registry value exists: with it the result
			// is "Hi Bob, call 555", and after its removal at 909 it is "Hi Bob" (913).
			Assert.Equal("Hi Bob, call 555", ps.Execute("Hi #NAME#[, call #REGKEY(" + key + @"\Phone)#$REGKEY(" + key + @"\Phone)$]"));

			RegistryHelper.RemoveByPath(key + @"\Phone");
			Assert.Null(RegistryHelper.GetValueByPath(key + @"\Phone"));
			ps = new ParameterString();
			ps.SetParam("NAME", "Bob");
			Assert.Equal("Hi Bob", ps.Execute("Hi #NAME#[, call #REGKEY(" + key + @"\Phone)#$REGKEY(" + key + @"\Phone)$]"));
		}

		[Fact]
		public void UtilPathsAndXmlEscaping()
		{
			// Duplicate separators between the two parts are merged and forward slashes become
			// backslashes: "C:\Games\" and "\Bin//x.exe" give "C:\Games\Bin\x.exe".
			Assert.Equal(@"C:\Games\Bin\x.exe", Util.CombinePaths(@"C:\Games\", @"\Bin//x.exe"));
			Assert.Equal(@"HKLM\Software\Acme", Util.FixPath("HKLM//Software/Acme"));
			string text = "a<b>&'\"&amp;";
			// The input holds a literal "&amp;", so the round trip fails if unescaping turns it
			// into "&".
			Assert.Equal(text, Util.XmlUnescape(Util.XmlEscape(text)));
			Assert.DoesNotContain("<", Util.XmlEscape(text));
		}
	}
}
