// Stand-in for the subscription service (a billing service: which paid features a user has), over
// SOAP as the client's BelbeTiaSubscriptionServices proxy calls it. Not the real service: no user has
// any feature, unless the caller that hosts it grants one with Grant (a test's own call); the
// program started from the command line grants none.
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace StandInServer
{
	public class SubscriptionHost : SoapHost
	{
		// "id:<userID>" or "ign:<user name>" -> the features granted to that user
		private readonly Dictionary<string, SortedSet<int>> granted = new Dictionary<string, SortedSet<int>>();

		public static void Start(int port, string folder)
		{
			new SubscriptionHost().Start(port);
		}

		protected override string Namespace
		{
			get { return "http://www.subscriptions.example/webservices"; }
		}

		/// <summary>Gives the user with that id the feature.</summary>
		public void Grant(int userID, int featureID)
		{
			grant("id:" + userID, featureID);
		}

		/// <summary>Gives the user with that name the feature.</summary>
		public void Grant(string user, int featureID)
		{
			grant("ign:" + user, featureID);
		}

		private void grant(string user, int featureID)
		{
			lock (granted)
			{
				if (!granted.ContainsKey(user))
				{
					granted[user] = new SortedSet<int>();
				}
				granted[user].Add(featureID);
			}
		}

		private int[] features(string user)
		{
			lock (granted)
			{
				return granted.ContainsKey(user) ? granted[user].ToArray() : new int[0];
			}
		}

		protected override void Answer(string operation, XmlElement call, XmlWriter reply)
		{
			bool byName = operation.StartsWith("IGN");
			string user = byName ? "ign:" + Text(call, "IGNUser") : "id:" + Int(call, "userID");
			switch (byName ? operation.Substring(3) : operation)
			{
				case "UserHasFeature":
					bool has = features(user).Contains(Int(call, "featureID"));
					reply.WriteElementString(operation + "Result", Namespace, XmlConvert.ToString(has));
					break;

				case "GetFeatures":
					reply.WriteStartElement(operation + "Result", Namespace);
					foreach (int feature in features(user))
					{
						reply.WriteStartElement("UserSubscriptionFeature", Namespace);
						reply.WriteElementString("FeatureID", Namespace, XmlConvert.ToString(feature));
						reply.WriteEndElement();
					}
					reply.WriteEndElement();
					break;

				default:
					throw new System.ArgumentException("no such call: " + operation);
			}
		}
	}
}
