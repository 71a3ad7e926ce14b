// Stand-in for the storage service: tables of records per game, read and written over SOAP as the
// client's Sake.StorageServer proxy calls it. Not the real service: the tables live in memory, and
// each distinct login ticket stands for one profile (an empty ticket is refused), which owns the
// records it creates. Besides their own fields, records answer "recordid", "ownerid", "num_ratings"
// and "average_rating". Search filters are "field op value" clauses joined by "and" (op one of
// = <> != < > <= >=, strings in single quotes); a sort is "field" or "field desc".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace StandInServer
{
	public class StorageHost : SoapHost
	{
		private class Record
		{
			public int Id, GameId, Owner;
			public string Table;
			// field name -> (the value's kind, e.g. "intValue", and its text)
			public Dictionary<string, KeyValuePair<string, string>> Fields = new Dictionary<string, KeyValuePair<string, string>>(StringComparer.OrdinalIgnoreCase);
			public Dictionary<int, byte> Ratings = new Dictionary<int, byte>();

			public KeyValuePair<string, string>? Get(string field)
			{
				switch (field.ToLowerInvariant())
				{
					case "recordid": return Value("intValue", Id);
					case "ownerid": return Value("intValue", Owner);
					case "num_ratings": return Value("intValue", Ratings.Count);
					case "average_rating": return Value("floatValue", Ratings.Count == 0 ? 0f : (float)Ratings.Values.Average(r => r));
				}
				KeyValuePair<string, string> value;
				return Fields.TryGetValue(field, out value) ? value : (KeyValuePair<string, string>?)null;
			}
		}

		private static readonly string[] computed = { "recordid", "ownerid", "num_ratings", "average_rating" };

		private readonly List<Record> records = new List<Record>();
		private readonly Dictionary<string, int> profiles = new Dictionary<string, int>();
		private int lastRecordId;

		/// <summary>How many records of one table a profile may own.</summary>
		public int LimitPerOwner = 10;

		public static void Start(int port, string folder)
		{
			new StorageHost().Start(port);
		}

		protected override string Namespace
		{
			get { return "http://belbetia.net/sake"; }
		}

		private static KeyValuePair<string, string> Value(string kind, IConvertible value)
		{
			return new KeyValuePair<string, string>(kind, value.ToString(CultureInfo.InvariantCulture));
		}

		protected override void Answer(string operation, XmlElement call, XmlWriter reply)
		{
			lock (records)
			{
				int gameid = Int(call, "gameid");
				string table = Text(call, "tableid");
				string ticket = Text(call, "loginTicket");
				int profile = 0;
				if (!string.IsNullOrEmpty(ticket) && !profiles.TryGetValue(ticket, out profile))
				{
					profiles[ticket] = profile = profiles.Count + 1;
				}
				List<Record> inTable = records.Where(r => r.GameId == gameid && r.Table == table).ToList();
				int recordid = Text(call, "recordid") == null ? 0 : Int(call, "recordid");
				Record record = inTable.FirstOrDefault(r => r.Id == recordid);
				string[] fields = Items(call, "fields").Select(f => f.InnerText).ToArray();

				string result = "sr_noerror";
				if (profile == 0)
				{
					result = "sr_login_ticket_invalid";
				}
				else if (operation == "UpdateRecord" || operation == "DeleteRecord" || operation == "RateRecord")
				{
					if (record == null)
					{
						result = "sr_record_not_found";
					}
					else if (operation == "RateRecord" && record.Owner == profile)
					{
						result = "sr_cannot_rate_own_records";
					}
					else if (operation == "RateRecord" && record.Ratings.ContainsKey(profile))
					{
						result = "sr_already_rated";
					}
					else if (operation != "RateRecord" && record.Owner != profile)
					{
						result = "sr_not_record_owner";
					}
				}

				List<Record> rows = null;
				switch (operation)
				{
					case "CreateRecord":
						if (result == "sr_noerror" && inTable.Count(r => r.Owner == profile) >= LimitPerOwner)
						{
							result = "sr_record_limit_reached";
						}
						if (result == "sr_noerror")
						{
							record = new Record { Id = ++lastRecordId, GameId = gameid, Table = table, Owner = profile };
							result = setFields(record, call);
							if (result == "sr_noerror")
							{
								records.Add(record);
							}
						}
						Write(reply, "CreateRecordResult", result);
						Write(reply, "recordid", result == "sr_noerror" ? record.Id : 0);
						return;

					case "UpdateRecord":
						if (result == "sr_noerror")
						{
							Record changed = new Record { Fields = new Dictionary<string, KeyValuePair<string, string>>(record.Fields, StringComparer.OrdinalIgnoreCase) };
							result = setFields(changed, call);
							if (result == "sr_noerror")
							{
								record.Fields = changed.Fields;
							}
						}
						Write(reply, "UpdateRecordResult", result);
						return;

					case "DeleteRecord":
						if (result == "sr_noerror")
						{
							records.Remove(record);
						}
						Write(reply, "DeleteRecordResult", result);
						return;

					case "RateRecord":
						if (result == "sr_noerror")
						{
							record.Ratings[profile] = byte.Parse(Text(call, "rating"), CultureInfo.InvariantCulture);
						}
						Write(reply, "RateRecordResult", result);
						Write(reply, "numRatings", record == null ? 0 : record.Ratings.Count);
						Write(reply, "averageRating", record == null ? 0f : float.Parse(record.Get("average_rating").Value.Value, CultureInfo.InvariantCulture));
						return;

					case "GetRecordLimit":
						Write(reply, "GetRecordLimitResult", result);
						Write(reply, "limitPerOwner", LimitPerOwner);
						Write(reply, "numOwned", inTable.Count(r => r.Owner == profile));
						return;

					case "GetMyRecords":
						rows = inTable.Where(r => r.Owner == profile).ToList();
						break;

					case "GetSpecificRecords":
						rows = Items(call, "recordids").Select(id => inTable.FirstOrDefault(r => r.Id == XmlConvert.ToInt32(id.InnerText))).Where(r => r != null).ToList();
						break;

					case "SearchForRecords":
						rows = search(inTable, Text(call, "filter"), Text(call, "sort"));
						if (rows == null)
						{
							result = "sr_invalid_parameter";
						}
						else
						{
							rows = rows.Skip(Int(call, "offset")).Take(Int(call, "max") > 0 ? Int(call, "max") : int.MaxValue).ToList();
						}
						break;

					default:
						throw new ArgumentException("no such call: " + operation);
				}

				Write(reply, operation + "Result", result);
				if (result != "sr_noerror")
				{
					return;
				}
				reply.WriteStartElement("values", Namespace);
				foreach (Record row in rows)
				{
					reply.WriteStartElement("ArrayOfRecordValue", Namespace);
					foreach (string field in fields)
					{
						reply.WriteStartElement("RecordValue", Namespace);
						KeyValuePair<string, string>? value = row.Get(field);
						if (value != null)
						{
							reply.WriteStartElement(value.Value.Key, Namespace);
							Write(reply, "value", value.Value.Value);
							reply.WriteEndElement();
						}
						reply.WriteEndElement();
					}
					reply.WriteEndElement();
				}
				reply.WriteEndElement();
			}
		}

		private void Write(XmlWriter reply, string name, IConvertible value)
		{
			reply.WriteElementString(name, Namespace, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>Sets the record's fields from the call's values; computed fields cannot be set.</summary>
		private string setFields(Record record, XmlElement call)
		{
			foreach (XmlElement field in Items(call, "values"))
			{
				string name = field["name", Namespace] == null ? null : field["name", Namespace].InnerText;
				XmlElement value = field["value", Namespace] == null ? null : field["value", Namespace].ChildNodes.OfType<XmlElement>().FirstOrDefault();
				if (string.IsNullOrEmpty(name) || value == null || computed.Contains(name.ToLowerInvariant()))
				{
					return "sr_invalid_parameter";
				}
				record.Fields[name] = new KeyValuePair<string, string>(value.LocalName, value.InnerText);
			}
			return "sr_noerror";
		}

		/// <summary>The records the filter lets through, in the order asked; null when either cannot be read.</summary>
		private static List<Record> search(List<Record> table, string filter, string sort)
		{
			IEnumerable<Record> found = table;
			foreach (string clause in Regex.Split(filter ?? "", @"\s+and\s+", RegexOptions.IgnoreCase).Where(c => c.Trim().Length > 0))
			{
				Match m = Regex.Match(clause, @"^\s*(\w+)\s*(<=|>=|<>|!=|=|<|>)\s*('(?:[^']*)'|[-+.\w]+)\s*$");
				if (!m.Success)
				{
					return null;
				}
				string field = m.Groups[1].Value, op = m.Groups[2].Value, literal = m.Groups[3].Value.Trim('\'');
				found = found.Where(r =>
				{
					KeyValuePair<string, string>? value = r.Get(field);
					if (value == null)
					{
						return false;
					}
					int c = compare(value.Value.Value, literal);
					return op == "=" ? c == 0 : op == "<>" || op == "!=" ? c != 0 : op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : c >= 0;
				});
			}
			string[] order = (sort ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (order.Length > 2 || (order.Length == 2 && !Regex.IsMatch(order[1], "^(asc|desc)$", RegexOptions.IgnoreCase)))
			{
				return null;
			}
			List<Record> rows = found.ToList();
			if (order.Length > 0)
			{
				int direction = order.Length == 2 && order[1].ToLowerInvariant() == "desc" ? -1 : 1;
				rows.Sort((a, b) =>
				{
					KeyValuePair<string, string>? x = a.Get(order[0]), y = b.Get(order[0]);
					int c = x == null || y == null ? (x == null ? 0 : 1) - (y == null ? 0 : 1) : compare(x.Value.Value, y.Value.Value);
					return direction * (c != 0 ? c : a.Id.CompareTo(b.Id));
				});
			}
			return rows;
		}

		/// <summary>Compares as numbers when both are numbers, else as text.</summary>
		private static int compare(string a, string b)
		{
			double x, y;
			if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			{
				return x.CompareTo(y);
			}
			return string.CompareOrdinal(a, b);
		}
	}
}
