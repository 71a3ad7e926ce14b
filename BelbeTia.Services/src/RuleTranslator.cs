using System;
using System.Reflection;
using System.IO;
using BelbeTia.Core;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Services
{
	public class RuleTranslator: IRuleTranslator
	{
		public const string QueryContext = "-query";
		public const string ResultContext = "-result";
		public const string RuleMapFile = "RuleMap.xml";
		private Service service = null;
		private GameTypeConfig	gameTypeConfig = null; 
		private TranslationMaps translations = new TranslationMaps();

		/// <summary>
		/// Builds the merged rule map: first the shared _comrade map, then this service's own map,
		/// each from the service path with a fallback under UserData\Services beside the assembly.
		/// A null service leaves the maps empty and gameTypeConfig null.
		/// </summary>
		public RuleTranslator(Service s)
		{
			service = s;
			if(service == null)	// static mapping only used in dynamically created services
				return;
			Service comrade = service.ServiceManager.GetFromScope("_comrade");
			string file = null;
			if(comrade != null)
			{
				file = comrade.GetFilePath(RuleMapFile);
			}
			// The fallback path is tried when the first path is missing or fails to load.
			if(loadTranslation(file) == false) // now try the file in the comrade location.
			{
				file = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				file = Path.Combine(file,"UserData\\Services");
				file = Path.Combine(file,"_comrade");
				file = Path.Combine(file,RuleMapFile);
				loadTranslation(file);
			}

			// try to load the specific map into the context
			// it is loaded last, so it overrides in the merge.
			file = service.GetFilePath(RuleMapFile);
			if(loadTranslation(file) == false) // now try the file
			{
				file = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				file = Path.Combine(file,"UserData\\Services");
				file = Path.Combine(file,service.UniqueName);
				file = Path.Combine(file,RuleMapFile);
				loadTranslation(file);
			}
			// Created last, after the maps are merged.
			gameTypeConfig = new GameTypeConfig(service);
		}

		/// <summary>
		/// Looks up the given context first, then the generic "-" context; the raw rule name is
		/// returned when neither gives a common name.
		/// </summary>
		public string RuleCommonName(string context, string rule)
		{	// first map rule name candidates to the common name
			// first things first, find the translation.
			Translation t = getTranslation(context,rule);
			// fallback to generic context because a 
			// translation to canonical name is valid too
			if(t == null)
				t = getTranslation("-",rule);
			if(t != null) 
				if(Util.IsEmpty(t.CommonName) == false) 
					return t.CommonName;
			return rule;
		}

		public string RuleTitle(string context, string rule)
		{	// first map rule name candidates to the common name
			rule = RuleCommonName(context,rule);
			// first things first, find the translation.
			Translation t = getTranslation(context,rule);
			// fallback to generic context because a 
			// translation to canonical name is valid too
			if(t == null)
				t = getTranslation("-",rule);
			if(t != null) 
				if(Util.IsEmpty(t.Title) == false) 
					return t.Title;
			// Rules with no title in the map go to the game type config for a generic title; a
			// translator without a service has none, and gives the rule itself.
			return gameTypeConfig != null ? gameTypeConfig.TranslateRule(rule) : rule;
		}

		public string RuleDescription(string context, string rule)
		{
			// first map rule name candidates to the common name
			rule = RuleCommonName(context,rule);
			// first things first, find the translation.
			Translation t = getTranslation(context,rule);
			// fallback to generic context because a 
			// translation to canonical name is valid too
			if(t == null)
				t = getTranslation("-",rule);
			if(t != null) 
				if(Util.IsEmpty(t.Description) == false) 
					return t.Description;
			return rule;
		}

		/// <summary>
		/// The rule's Type chooses how the value is shown; Format is then applied to the result,
		/// e.g. Format "{0} min" with value "5" gives "5 min".
		/// </summary>
		public string RuleValueTitle(string context, string rule, string value)
		{
			// first map rule name candidates to the common name
			rule = RuleCommonName(context,rule);
			// first things first, find the translation.
			Translation t = getTranslation(context,rule);
			if(t == null)
				t = getTranslation("-", rule);
			if(t != null) 
			{	// simple value
				Translation d;
				string s = value;
				switch(t.Type)
				{
					case RuleValueType.YesNo:
						if(BoolCheck(value)) s = "Yes";	
						else s = "No";	
						break; // use base ruleValue string value
					case RuleValueType.OnOff:
						if(BoolCheck(value)) s = "On";	
						else s = "Off";
						break; // use base ruleValue string value
					case RuleValueType.TrueFalse:
						if(BoolCheck(value)) s = "True";
						else s = "False";
						break; 
					case RuleValueType.Lookup:
						// For Lookup, the rule name is used as the map name and the raw value as
						// the key inside it.
						d = getTranslation(rule,value);
						if( d != null && Util.IsEmpty(d.Title) == false) 
							s = d.Title;
						break;
					case RuleValueType.None:
						break; // nothing to do
					default:
						Log.Warning("Unrecognized Rule Value Translation Type: "+t.Type); 
						break;
				}
				if(Util.IsEmpty(t.Format) == false)
				{	// format the value string
					// A bad format string is logged and the unformatted value is kept.
					try { s = String.Format(t.Format, s); }
					catch (Exception e) 
					{
						Log.Warning(String.Format("Error formating rule value: ({0}/{1}): ",rule,value), e);
					}
				}
				return s;
			}
			// fallback to generic handling
			return gameTypeConfig != null ? gameTypeConfig.TranslateRuleValue(rule,value) : value;
		}

		public string RuleValueDescription(string context, string rule, string value)
		{
			// first map rule name candidates to the common name
			rule = RuleCommonName(context,rule);
			// first things first, find the translation.
			Translation t = getTranslation(context,rule);
			if(t == null)
				t = getTranslation("-", rule);
			if(t != null) 
			{	// simple value
				Translation d;
				// Only Lookup rules carry value descriptions; every other type is logged here and
				// falls through to the raw value.
				switch(t.Type)
				{
					case RuleValueType.Lookup:
						d = getTranslation(rule,value);
						if( d != null && Util.IsEmpty(d.Description) == false) 
							return d.Description;
						break;
					default:
						Log.Warning("Unrecognized Rule Value Translation Type: "+t.Type.ToString());
						break;
				}
			}
			return value;// no description found return value as is.
		}

		private Translation getTranslation(string map, string rule)
		{
			if(map == null || rule == null) 
				return null;
			// Unknown map names give null rather than an exception.
			TranslationMap tm = translations.Maps[map] as TranslationMap;
			if(tm == null)  return null;	// the Rule Map would not contain the key
			return tm.Map[rule] as Translation;
		}

		private bool BoolCheck(string v)
		{
			// Only the first character counts, so "yes", "Y", "true" and "10" all read as true;
			// any other value, including an empty string, reads as false.
			if(v.StartsWith("t") || v.StartsWith("T") // true
				|| v.StartsWith("y") || v.StartsWith("Y") // yes
				|| v.StartsWith("1")) // or 1
				return true;
			return false;
		}

		private bool loadTranslation(string file)
		{
			if(Util.IsEmpty(file))
			{	// no path combination.
				return false;
			}
			if(File.Exists(file) == false)
			{	// file not present, leave early.
				return false;
			}
			try
			{
				TranslationMaps t = (TranslationMaps)Serializer.XmlDeserialize(file , typeof(TranslationMaps));
				if(t == null)
					return false; // load failed.
				// Later merges take precedence, which is why the service map is loaded after the
				// shared one.
				translations.Merge(t);
				return true;
			}		
			catch(Exception e)
			{
				Log.Warning("Unable to deserialize rule map: "+file,e);
			}
			return false;
		}
	}
}
