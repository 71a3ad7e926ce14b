/*
 * Holds translation maps keyed by name. MapsData turns the table into an array for XML
 * serialization and rebuilds it on set. Merge folds in another set, merging maps that share a name
 * and adding the rest.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.ComponentModel;

namespace BelbeTia.Services
{
	[Serializable]
    [XmlInclude(typeof(Translation))]
	[XmlInclude(typeof(TranslationMap))]
	public class TranslationMaps
	{
		private Hashtable	maps = new Hashtable();

		public TranslationMaps()
		{}

		[XmlIgnore()]
		[Browsable(false)]
		public Hashtable Maps 
		{
			get { return maps; }
		}

		public TranslationMap[] MapsData
		{
			get
			{
				TranslationMap[] maps = new TranslationMap[this.maps.Count];
				this.maps.Values.CopyTo(maps, 0);
				return maps;
			}
			set
			{
				maps.Clear();
				foreach(TranslationMap map in value)
				{
					// If names repeat in the array, the last map with that name wins.
					maps[map.Name] = map;
				}
			}
		}

		public void Merge(
			TranslationMaps ms
			)
		{
			// Iterate through both lists to locate overlaps.
			foreach(TranslationMap other in ms.Maps.Values)
			{
				TranslationMap existing = maps[other.Name]
					as TranslationMap;

				// If there is an existing map, merge it with us.
				if (existing != null)
				{
					existing.Merge(other);
				}
				else
				{
					// Otherwise just add it.
					maps[other.Name] = other;
				}
			}
		}
	}
}
