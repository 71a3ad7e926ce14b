using System;
using System.Collections;
using System.Xml.Serialization;
using System.ComponentModel;

namespace BelbeTia.Services
{
	/// <summary>
	/// How one rule (or, in a lookup map, one rule value) is shown: the common name it maps to,
	/// its title and description, how its value is read (Type) and a String.Format pattern for the
	/// value. Name is the key of the translation within its map.
	/// </summary>
	[Serializable]
	public class Translation
	{
		private string			name;
		private string			commonName;
		private string			title;
		private string			description;
		private string			format;
		private RuleValueType	type = RuleValueType.None;

		public Translation()
		{}

		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[XmlAttribute]
		public string CommonName
		{
			get { return commonName; }
			set { commonName = value; }
		}

		[XmlAttribute]
		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		[XmlAttribute]
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		[XmlAttribute]
		public string Format
		{
			get { return format; }
			set { format = value; }
		}

		[XmlAttribute]
		[DefaultValue(RuleValueType.None)]
		public RuleValueType Type
		{
			get { return type; }
			set { type = value; }
		}
	}

	/// <summary>
	/// The translations of one context ("-query", "-result", the generic "-") or, for a Lookup
	/// rule, of the values of that rule (the map is then named after the rule's common name).
	/// </summary>
	[Serializable]
	public class TranslationMap
	{
		private string		name;
		private Hashtable	map = new Hashtable();

		public TranslationMap()
		{}

		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Translation by its Name.
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public Hashtable Map
		{
			get { return map; }
		}

		/// <summary>
		/// This array form is used for XML serialization, because the Hashtable is ignored.
		/// </summary>
		public Translation[] Translations
		{
			get
			{
				Translation[] translations = new Translation[map.Count];
				map.Values.CopyTo(translations, 0);
				return translations;
			}
			set
			{
				map.Clear();
				foreach(Translation t in value)
				{
					map[t.Name] = t;
				}
			}
		}

		/// <summary>
		/// Adds the other map's translations; where both have one of the same name, the other
		/// map's wins.
		/// </summary>
		public void Merge(
			TranslationMap other
			)
		{
			foreach(Translation t in other.Map.Values)
			{
				map[t.Name] = t;
			}
		}
	}
}
