/*
 * Scans a directory tree below a root and builds a tree of named nodes. It matches each
 * subdirectory and file path against a case-insensitive regular expression, taking nodes from the
 * named groups mod, map, tmod and tmap. Init must run first to set the root and the pattern. Find
 * clears the tree, walks the directories depth-first, then prunes the tmod and tmap nodes and
 * records the elapsed time. Cancel may be called from another thread to stop the walk; nothing
 * resets the counter, so every later Find stops at once.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace BelbeTia.Services
{
	public class PathPattern
	{
		private string root;
		private int rootLength;
		private string pattern;
		private Regex regex = null;
		private int cancel;

		private PathNodeCollection nodes = new PathNodeCollection();
		public PathNodeCollection Nodes { get { return nodes; } }
		private TimeSpan scanTime = TimeSpan.MaxValue;
		public TimeSpan ScanTime { get { return scanTime; } }

		public PathPattern()
		{
		}

		public void Init(string path, string pattern)
		{
			nodes.Clear();
			FileInfo f = new FileInfo(path);
			// A path that names a file uses the file's containing directory as the root.
			if((f.Attributes&FileAttributes.Directory) == FileAttributes.Directory)
				root = path;
			else
				root = f.Directory.FullName;
			if(Directory.Exists(root) == false)
			{
				root = null;
				throw new DirectoryNotFoundException(path);
			}
			rootLength = root.Length;
			this.pattern = pattern;

			regex = new Regex(
				  pattern
				, RegexOptions.IgnoreCase
			);
		}

		public void Find()
		{
			DateTime start = DateTime.Now;
			nodes.Clear();
			recurse(root);
			prune(nodes);
			this.scanTime = DateTime.Now - start;
		}

		public void Cancel()
		{
			Interlocked.Increment(ref this.cancel);
		}

		private void prune(PathNodeCollection pnc)
		{
			PathNode p;
			// Walking backwards keeps the indexes valid after RemoveAt; a removed node takes its
			// children with it.
			for(int i = pnc.Count-1;i >= 0;i--)
			{
				p = pnc[i];
				if(p.Type == "tmod" || p.Type == "tmap")
					pnc.RemoveAt(i);
				else
					prune(p.Children);
			}
		}

		private void recurse(string path)
		{
			if(this.cancel > 0)
				return;
			foreach(string p in Directory.GetDirectories(path))
			{
				if(this.cancel > 0)
					return;
				match(p);
				recurse(p);
			}
			foreach(string p in Directory.GetFiles(path))
			{
				if(this.cancel > 0)
					break;
				match(p);
			}
		}

		private PathNode addNode(PathNodeCollection pnc, string s)
		{
			foreach(PathNode p in pnc)
				if(p.Name == s)
					return p;
			PathNode n = new PathNode(s);
			pnc.Add(n);
			return n;
		}

		private void match(string path)
		{
			// Matching starts at rootLength so the root prefix is skipped; with root "C:\a"
			// (length 4) and path "C:\a\x", the search begins at index 4, the separator.
			for(Match m = regex.Match(path, this.rootLength); m.Success; m = m.NextMatch())
			{
				PathNodeCollection pnc = this.nodes;
				PathNode pn;
				foreach(Group g in m.Groups)
				{
					if(g.Value == null || g.Value.Length == 0)
						continue;
					// Each matched group moves one level down, so later groups in the same match
					// nest under earlier ones.
					if(g == m.Groups["mod"]) 
					{
						pn = addNode(pnc, g.Value); 
						pn.Type = "mod";
						pnc = pn.Children;
					}
					if(g == m.Groups["map"]) 
					{
						pn = addNode(pnc, g.Value); 
						pnc = pn.Children;
						pn.Type = "map";  
					}

					if(g == m.Groups["tmod"]) 
					{
						pn = addNode(pnc, g.Value);
						// A tmod or tmap group never overrides a node already typed mod or map,
						// which keeps that node out of prune.
						if(pn.Type != "mod" && pn.Type != "map")  pn.Type = "tmod";
						pnc = pn.Children;
					}
					if(g == m.Groups["tmap"]) 
					{ 
						pn = addNode(pnc, g.Value); 
						if(pn.Type != "map" && pn.Type != "mod")  pn.Type = "tmap";  
						pnc = pn.Children;
					}
				}
			}
		}
	}
}
