using System;
using System.Collections.ObjectModel;

namespace BelbeTia.Services
{
	/// <summary>
	/// One folder or file name found by a PathPattern, with the kind of group that matched it
	/// ("mod", "map", or the tentative "tmod", "tmap") and the nodes found below it.
	/// </summary>
	public class PathNode
	{
		private string name;
		private string type;
		private PathNodeCollection children = new PathNodeCollection();

		public PathNode(string name)
		{
			this.name = name;
		}

		public string Name { get { return name; } }

		public string Type
		{
			get { return type; }
			set { type = value; }
		}

		public PathNodeCollection Children { get { return children; } }
	}

	public class PathNodeCollection : Collection<PathNode>
	{
	}
}
