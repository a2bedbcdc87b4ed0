/*
 * Marker tree loaded from an XML asset. MarkerDataSource parses nested marker elements into
 * MarkerNode objects and entry elements into MarkerEntry leaves. It records a slash-joined path
 * for every node in two dictionaries, so activities can pass a node around as a string. Both kinds
 * derive from MarkerNodeBase, and MarkerVisitor lets callers handle each kind through events
 * without type checks.
 */
using System;
using Android.App;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;

namespace ValviVio.UI
{
	public abstract class MarkerNodeBase
	{
		public string Title { get; private set; }

		public MarkerNodeBase(string title)
		{
			this.Title = title;
		}

		public abstract void Accept (MarkerVisitor visitor);
	}

	public class MarkerNode : MarkerNodeBase
	{
		public MarkerNode (string title) 
			: base(title)
		{
			this.Nodes = new List<MarkerNode>();
			this.Entries = new List<MarkerEntry>();
		}

		public List<MarkerNode> Nodes { get; private set; }
		public List<MarkerEntry> Entries { get; private set; }

		/// <summary>
		/// Because a node is never mixed, Count equals the size of whichever list is filled.
		/// </summary>
		public int Count { get { return this.Nodes.Count + this.Entries.Count; } }

		/// <summary>
		/// Reads from the filled list, nodes first and otherwise entries. An empty node throws
		/// IndexOutOfRangeException for any index; an index out of range on a filled list throws
		/// from List itself.
		/// </summary>
		public MarkerNodeBase this[int i]{
			get {
				if (this.Nodes.Count > 0) {
					return this.Nodes [i];
				} else if (this.Entries.Count > 0) {
					return this.Entries [i];
				}
				throw new IndexOutOfRangeException ();
			}
		}

		/// <summary>
		/// The two Add overloads keep each node homogeneous: adding a node after entries, or an
		/// entry after nodes, throws ArgumentException. Count and the indexer depend on this rule.
		/// </summary>
		internal void Add (MarkerNode node)
		{
			if (this.Entries.Count > 0) {
				throw new ArgumentException ("Cannot mix nodes");
			}
			this.Nodes.Add (node);
		}

		internal void Add (MarkerEntry entry)
		{
			if (this.Nodes.Count > 0) {
				throw new ArgumentException ("Cannot mix nodes");
			}
			this.Entries.Add (entry);
		}

		public override void Accept (MarkerVisitor visitor)
		{
			visitor.OnVisit (this);
		}
	}

	public class MarkerEntry : MarkerNodeBase
	{
		public string Src { get; private set; }
		public string Image { get; private set; }

		public MarkerEntry(string title, string src, string image)
			: base(title)
		{
			this.Src = src;
			this.Image = image;
		}

		public override void Accept (MarkerVisitor visitor)
		{
			visitor.OnVisit (this);
		}

		public override string ToString ()
		{
			return string.Format ("[MarkerEntry: Title={0}, Src={1}, Image={2}]", Title, Src, Image);
		}
	}

	/// <summary>
	/// Target of Accept, where each node type calls its matching OnVisit overload. OnVisit raises
	/// the matching event only if it has subscribers, and otherwise does nothing. The methods are
	/// virtual, so a subclass can handle visits without events.
	/// </summary>
	public class MarkerVisitor
	{
		public event Action<MarkerNode> VisitMarkerNode;
		public event Action<MarkerEntry> VisitMarkerEntry;

		public virtual void OnVisit(MarkerNode node)
		{
			if (this.VisitMarkerNode != null) {
				this.VisitMarkerNode (node);
			}
		}

		public virtual void OnVisit(MarkerEntry entry)
		{
			if (this.VisitMarkerEntry != null) {
				this.VisitMarkerEntry (entry);
			}
		}
	}

	public class MarkerDataSource
	{
		public MarkerNode Root { get; private set; }
		public List<MarkerEntry> AllEntries { get; private set; }

		/// <summary>
		/// Two-way map between nodes and their paths. Dictionary.Add throws on a repeated key, so
		/// two sibling markers with the same name fail the load.
		/// </summary>
		Dictionary<MarkerNode,string> PathByNode = new Dictionary<MarkerNode, string>();
		Dictionary<string,MarkerNode> NodeByPath = new Dictionary<string, MarkerNode>();

		public MarkerDataSource(string indexFile)
		{
			// The root's path is just its title, and each descendant appends "/" plus its own
			// name.
			this.Root = new MarkerNode("Visuelle Marker");
			this.PathByNode.Add (this.Root, this.Root.Title);
			this.NodeByPath.Add (this.Root.Title, this.Root);

			this.AllEntries = new List<MarkerEntry>();

			// The index file is opened from the app assets through the application context. Only
			// the first index element is read, and First throws if there is none.
			var indexStream = Application.Context.Assets.Open(indexFile); 
			var document = XDocument.Load(indexStream);

			// root
			var index = document.Elements("index").First();
			foreach (var marker in index.Elements("marker"))
			{
				ProcessMarkerNode(this.Root, marker);
			}

			indexStream.Close ();
		}

		private void ProcessMarkerNode(MarkerNode parent, XElement elem)
		{
			// A missing name attribute gives a null title, because the string cast of a null
			// XAttribute returns null.
			var node = new MarkerNode((string)elem.Attribute("name"));
			// For example, a marker A under the root gets "Visuelle Marker/A", and its child B
			// gets "Visuelle Marker/A/B". Child markers are processed before entries, so an
			// element with both kinds of children throws from MarkerNode.Add.
			var path = this.PathByNode [parent] + "/" + node.Title;
			this.PathByNode.Add (node, path);
			this.NodeByPath .Add (path, node);

			parent.Add (node);

			foreach (var marker in elem.Elements("marker"))
			{
				ProcessMarkerNode(node, marker);
			}

			foreach (var entry in elem.Elements("entry"))
			{
				ProcessMarkerEntry(node, entry);
			}
		}

		private void ProcessMarkerEntry(MarkerNode node, XElement elem)
		{
			// The lex attribute becomes Src. Each entry is added both to its node and to the flat
			// AllEntries list, in traversal order.
			var entry = new MarkerEntry(
				(string)elem.Attribute("name"),
				(string)elem.Attribute("lex"),
				(string)elem.Attribute("image"));

			node.Add (entry);
			this.AllEntries.Add (entry);
		}

		/// <summary>
		/// GetPath and GetNode both throw KeyNotFoundException for nodes or paths this data source
		/// did not build.
		/// </summary>
		public string GetPath(MarkerNode node)
		{
			return this.PathByNode [node];
		}

		public MarkerNode GetNode(string path)
		{
			return this.NodeByPath [path];
		}
	}
}
