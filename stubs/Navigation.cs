// Stand-in for the host program's navigation objects, not the host itself (see README): the navigation object,
// regions with plain geometry, and connections, each answer computed from what the wrappers sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace TalraRel
{
	/// <summary>
	/// The one navigation object, holding the tree, every region and connection by ID, and the named groups.
	/// </summary>
	internal class Navigation : HostObject
	{
		internal static readonly Dictionary<uint, HostRegion> Regions = new Dictionary<uint, HostRegion>();
		internal static readonly Dictionary<uint, HostConnection> Connections = new Dictionary<uint, HostConnection>();
		internal static readonly Dictionary<string, HostGroup> Groups = new Dictionary<string, HostGroup>();
		internal static uint LastRegion, LastConnection;
		internal static readonly HostRegion Tree = new HostRegion(null, "universe", "", new string[0], new double[3]);
		internal static readonly Navigation Instance = new Navigation();

		internal override object Call(string Name, string[] Args)
		{
			switch (Name)
			{
				case "Version": return 1.0;
				case "Tree": return Tree;
				case "RegionByID": return Region(Args[0]);
				case "GetRegion": return ByFQN(Args[0]);
				case "ConnectionByID": HostConnection Found; Connections.TryGetValue(uint.Parse(Args[0]), out Found); return Found;
				case "IsValidName": return IsValidName(Args[0]);
				case "AddRegionGroup": return Group(Args[0]);
			}
			return null;
		}

		/// <summary>
		/// A name may hold no FQN separator and may not read as an ID, since both reach the host as one text.
		/// </summary>
		internal static bool IsValidName(string Name)
		{
			uint ID;
			return Name.Length > 0 && Name.IndexOfAny(new[] { '.', '/' }) < 0 && !uint.TryParse(Name, out ID);
		}

		internal static HostRegion ByFQN(string FQN)
		{
			HostRegion Found = Tree;
			foreach (string Name in FQN.Split('.'))
				Found = Found == null ? null : Found.Children.FirstOrDefault(Child => Child.Name == Name);
			return Found;
		}

		/// <summary>
		/// A region by its ID, or by its FQN.
		/// </summary>
		internal static HostRegion Region(string IDOrFQN)
		{
			uint ID;
			HostRegion Found;
			if (!uint.TryParse(IDOrFQN, out ID))
				return ByFQN(IDOrFQN);
			Regions.TryGetValue(ID, out Found);
			return Found;
		}

		/// <summary>
		/// The group of that name, made when there is none.
		/// </summary>
		internal static HostGroup Group(string Name)
		{
			if (!Groups.ContainsKey(Name))
				Groups[Name] = new HostGroup();
			return Groups[Name];
		}
	}

	/// <summary>
	/// Regions and connections: both hold named text values.
	/// </summary>
	internal abstract class HostItem : HostObject
	{
		internal readonly Dictionary<string, string> Custom = new Dictionary<string, string>();

		internal override object Call(string Name, string[] Args)
		{
			string Value;
			switch (Name)
			{
				case "Custom": Custom.TryGetValue(Args[0], out Value); return Value;
				case "SetCustom": Custom[Args[0]] = Args[1]; return true;
				case "UnsetCustom": return Custom.Remove(Args[0]);
			}
			return null;
		}
	}

	internal class HostRegion : HostItem
	{
		/// <summary>
		/// How many shape values each type takes, in the order its wrapper sends them.
		/// </summary>
		static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>
		{
			{ "point", 3 }, { "universe", 3 }, { "aggregate", 3 }, { "radius", 4 }, { "sphere", 4 },
			{ "rect", 4 }, { "box", 6 }, { "triangle", 9 }, { "prism", 9 },
		};
		static readonly string[] Switches = { "-unique", "-coordinatesystem", "-allpointsvalid" };
		static readonly string[] Bounds = { "X1", "X2", "Y1", "Y2", "Z1", "Z2" };

		internal readonly uint ID;
		internal readonly string Type;
		internal readonly string Name;
		internal bool Unique, AllPointsValid;
		internal readonly bool CoordinateSystem;
		internal readonly HostRegion Parent;
		internal readonly List<HostRegion> Children = new List<HostRegion>();
		internal readonly List<HostConnection> Connections = new List<HostConnection>();
		/// <summary>
		/// The shape: a point (X, Y, Z); radius and sphere (R, X, Y, Z); rect and box (a min/max pair per axis);
		/// triangle and prism (three points).
		/// </summary>
		internal double[] V;

		internal HostRegion(HostRegion Parent, string Type, string Name, ICollection<string> Flags, double[] Values)
		{
			ID = ++Navigation.LastRegion;
			Navigation.Regions[ID] = this;
			this.Parent = Parent;
			this.Type = Type;
			this.Name = Name == "auto" ? Type + ID : Name;
			Unique = Flags.Contains(Switches[0]);
			CoordinateSystem = Flags.Contains(Switches[1]);
			AllPointsValid = Flags.Contains(Switches[2]);
			V = Values;
			if (Parent != null)
				Parent.Children.Add(this);
		}

		internal override object Call(string Name, string[] Args)
		{
			int Bound = Array.IndexOf(Bounds, Name);
			if (Bound >= 0)
				return IsBox ? V.ElementAtOrDefault(Bound) : (object)null;
			switch (Name)
			{
				case "Parent": return Parent;
				case "Children": return Children.FirstOrDefault();
				case "Next": return Sibling(1);
				case "Previous": return Sibling(-1);
				case "ChildCount": return (uint)Children.Count;
				case "ID": return ID;
				case "Name": return this.Name;
				case "FQN": return FQN;
				case "Type": return Type;
				case "CenterPoint": return new HostPoint(Center);
				case "Unique": return Unique;
				case "SetUnique": Unique = bool.Parse(Args[0]); return true;
				case "AllPointsValid": return AllPointsValid;
				case "SetAllPointsValid": AllPointsValid = bool.Parse(Args[0]); return true;
				case "IsCoordinateSystem": return CoordinateSystem;
				case "CoordinateSystem": return Ancestry.FirstOrDefault(Region => Region.CoordinateSystem);
				case "FindRegion": return Descendants.FirstOrDefault(Region => Region.Name == Args[0]);
				case "IsDescendantOf": return Ancestry.Skip(1).Contains(Navigation.Region(Args[0]));
				case "AddToGroup": return Navigation.Group(Args[0]).Add(this);
				case "Connect": HostRegion To = Navigation.Region(Args[0]); return To == null ? null : GetConnection(To) ?? new HostConnection(this, To);
				case "GetConnection": return GetConnection(Navigation.Region(Args[0]));
				case "ConnectionCount": return (uint)Connections.Count;
				case "GetConnectionList": return HostIndex.Fill(Args[0], Connections);
				case "GetConnectionIterator": return HostIterator.Bind(Args[0], Connections);
				case "NearestPoint": return new HostPoint(NearestPoint(Point(Args, 0)));
				case "Contains": return Contains(Point(Args, 0));
				case "NearestChild": return Children.OrderBy(Child => Child.DistanceTo(Point(Args, 0))).FirstOrDefault();
				case "BestContainer": return BestContainer(Point(Args, 0), 0);
				case "FullContainer": return BestContainer(Point(Args, 0), Number(Args[3]));
				case "NearestChildren": return HostIndex.Fill(Args[0], Children, Point(Args, 2), (int)Number(Args[1]), double.PositiveInfinity);
				case "ChildrenWithin": return HostIndex.Fill(Args[0], Children, Point(Args, 2), int.MaxValue, Number(Args[1]));
				case "DescendantsWithin": return HostIndex.Fill(Args[0], Descendants, Point(Args, 2), int.MaxValue, Number(Args[1]));
				case "Import": return Import(Args.Last());
				case "Export": return Export(Args.Last(), new[] { this });
				case "ExportChildren": return Export(Args.Last(), Children);
				case "Clear": Children.ToList().ForEach(Child => Child.Remove()); return true;
				case "Remove": return Parent != null && Remove();
				case "AddChild": return AddChild(Args[0], Args[1], Args.Skip(2).Where(Switches.Contains).ToList(), Args.Skip(2).Where(Arg => !Switches.Contains(Arg)).Select(Number).ToArray());
				case "Point": return new HostPoint(Corner(Args.Length > 0 ? int.Parse(Args[0]) : 1));
				case "Radius": return Type == "radius" || Type == "sphere" ? V[0] : (object)null;
				case "SetBounds": return SetBounds(Args.Select(Number).ToArray());
			}
			return base.Call(Name, Args);
		}

		#region Tree
		internal string FQN { get { return Parent == null ? "" : Parent.Parent == null ? Name : Parent.FQN + "." + Name; } }

		/// <summary>
		/// This region and those above it, nearest first.
		/// </summary>
		IEnumerable<HostRegion> Ancestry
		{
			get { for (HostRegion Region = this; Region != null; Region = Region.Parent) yield return Region; }
		}

		internal IEnumerable<HostRegion> Descendants
		{
			get { return Children.SelectMany(Child => new[] { Child }.Concat(Child.Descendants)); }
		}

		HostRegion Sibling(int Step)
		{
			return Parent == null ? null : Parent.Children.ElementAtOrDefault(Parent.Children.IndexOf(this) + Step);
		}

		/// <summary>
		/// A child of a type the host knows, with as many shape values as it takes; a name that a Unique sibling holds,
		/// or a Unique name already taken among the siblings, is refused.
		/// </summary>
		HostRegion AddChild(string Type, string Name, ICollection<string> Flags, double[] Values)
		{
			int Size;
			bool AddUnique = Flags.Contains(Switches[0]);
			if (!Sizes.TryGetValue(Type, out Size) || Size != Values.Length || (Name != "auto" && !Navigation.IsValidName(Name))
				|| Children.Any(Child => Child.Name == Name && (Child.Unique || AddUnique)))
				return null;
			return new HostRegion(this, Type, Name, Flags, Values);
		}

		/// <summary>
		/// Removes the region, its subtree and their connections both ways.
		/// </summary>
		bool Remove()
		{
			Children.ToList().ForEach(Child => Child.Remove());
			Navigation.Connections.Values.Where(Connection => Connection.From == this || Connection.To == this).ToList().ForEach(Connection => Connection.Remove());
			Parent.Children.Remove(this);
			Navigation.Regions.Remove(ID);
			return true;
		}

		HostConnection GetConnection(HostRegion To) { return Connections.FirstOrDefault(Connection => Connection.To == To); }
		#endregion Tree

		#region Geometry
		bool IsBox { get { return Type == "rect" || Type == "box"; } }
		bool IsRadius { get { return Type == "radius" || Type == "sphere"; } }
		bool IsTriangle { get { return Type == "triangle" || Type == "prism"; } }

		/// <summary>
		/// Point Index of a triangle or prism, counted from 1; the point itself, or the centre, of the other shapes.
		/// </summary>
		double[] Corner(int Index)
		{
			int First = IsTriangle ? 3 * (Index - 1) : IsRadius ? 1 : 0;
			return First < 0 || First + 3 > V.Length ? null : V.Skip(First).Take(3).ToArray();
		}

		internal double[] Center
		{
			get
			{
				if (IsBox)
					return Enumerable.Range(0, 3).Select(Axis => 2 * Axis + 1 < V.Length ? (V[2 * Axis] + V[2 * Axis + 1]) / 2 : 0).ToArray();
				if (IsTriangle)
					return Enumerable.Range(0, 3).Select(Axis => (V[Axis] + V[Axis + 3] + V[Axis + 6]) / 3).ToArray();
				return Corner(1);
			}
		}

		/// <summary>
		/// The lowest and highest value of each axis; an axis that the shape leaves open is infinite.
		/// </summary>
		double[][] Extent()
		{
			double Open = double.PositiveInfinity;
			double[] Centre = Center;
			return Enumerable.Range(0, 3).Select(Axis =>
			{
				if (IsBox)
					return 2 * Axis + 1 < V.Length ? new[] { Math.Min(V[2 * Axis], V[2 * Axis + 1]), Math.Max(V[2 * Axis], V[2 * Axis + 1]) } : new[] { -Open, Open };
				if (IsTriangle)
					return Axis == 2 && Type == "triangle" ? new[] { -Open, Open } : new[] { V.Where((Value, i) => i % 3 == Axis).Min(), V.Where((Value, i) => i % 3 == Axis).Max() };
				if (IsRadius)
					return Axis == 2 && Type == "radius" ? new[] { -Open, Open } : new[] { Centre[Axis] - V[0], Centre[Axis] + V[0] };
				return new[] { Centre[Axis], Centre[Axis] };
			}).ToArray();
		}

		/// <summary>
		/// A universe contains every point, an aggregate what its children contain; the other shapes test their extent,
		/// and radius, sphere, triangle and prism their own outline within it.
		/// </summary>
		internal bool Contains(double[] P)
		{
			if (Type == "universe")
				return true;
			if (Type == "aggregate")
				return Children.Any(Child => Child.Contains(P));
			double[][] Range = Extent();
			if (Enumerable.Range(0, 3).Any(Axis => P[Axis] < Range[Axis][0] || P[Axis] > Range[Axis][1]))
				return false;
			if (IsRadius)
				return Distance(P, Type == "sphere" ? Center : new[] { V[1], V[2], double.NaN }) <= V[0];
			if (IsTriangle)
			{
				double A = Side(P, 0, 3), B = Side(P, 3, 6), C = Side(P, 6, 0);
				return (A >= 0 && B >= 0 && C >= 0) || (A <= 0 && B <= 0 && C <= 0);
			}
			return true;
		}

		/// <summary>
		/// Which side of the triangle's edge from point From to point To the point lies on, in X and Y.
		/// </summary>
		double Side(double[] P, int From, int To)
		{
			return (V[To] - V[From]) * (P[1] - V[From + 1]) - (V[To + 1] - V[From + 1]) * (P[0] - V[From]);
		}

		/// <summary>
		/// The point of the region nearest P; that of a triangle or prism is of its extent.
		/// </summary>
		internal double[] NearestPoint(double[] P)
		{
			if (Type == "universe" || Contains(P))
				return P;
			if (Type == "aggregate")
				return Children.Count == 0 ? Center : Children.Select(Child => Child.NearestPoint(P)).OrderBy(Near => Distance(P, Near)).First();
			if (IsRadius)
			{
				double[] Centre = Type == "sphere" ? Center : new[] { V[1], V[2], P[2] };
				double Scale = V[0] / Distance(P, Centre);
				return Enumerable.Range(0, 3).Select(Axis => Centre[Axis] + (P[Axis] - Centre[Axis]) * Scale).ToArray();
			}
			double[][] Range = Extent();
			return Enumerable.Range(0, 3).Select(Axis => Math.Max(Range[Axis][0], Math.Min(Range[Axis][1], P[Axis]))).ToArray();
		}

		internal double DistanceTo(double[] P) { return Distance(P, NearestPoint(P)); }

		/// <summary>
		/// The deepest of this region and its descendants that contains the point, and with a Radius the six points at
		/// Radius along the axes.
		/// </summary>
		HostRegion BestContainer(double[] P, double Radius)
		{
			HostRegion Best = null;
			int BestDepth = -1;
			foreach (HostRegion Region in new[] { this }.Concat(Descendants))
			{
				int Depth = Region.Ancestry.Count();
				if (Depth > BestDepth && Region.Contains(P) && Enumerable.Range(0, 6).All(i => Region.Contains(P.Select((Value, Axis) => Axis == i / 2 ? Value + (i % 2 == 0 ? Radius : -Radius) : Value).ToArray())))
				{
					Best = Region;
					BestDepth = Depth;
				}
			}
			return Best;
		}

		/// <summary>
		/// New shape values, in the order the shape's wrapper sends them (a radius's centre before its size).
		/// </summary>
		bool SetBounds(double[] Values)
		{
			if (Values.Length != V.Length)
				return false;
			V = IsRadius ? Values.Skip(3).Concat(Values.Take(3)).ToArray() : Values;
			return true;
		}
		#endregion Geometry

		#region Import/Export
		/// <summary>
		/// Writes the regions with their subtrees; one plain XML form serves for both XML and LSO.
		/// </summary>
		static bool Export(string File, IEnumerable<HostRegion> Regions)
		{
			try
			{
				new XElement("lavishnav", Regions.Select(Region => Region.ToXml())).Save(File);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		XElement ToXml()
		{
			return new XElement("region", new XAttribute("type", Type), new XAttribute("name", Name),
				new XAttribute("flags", string.Join(" ", Switches.Where((Switch, i) => new[] { Unique, CoordinateSystem, AllPointsValid }[i]))),
				new XAttribute("values", string.Join(" ", V.Select(Value => Value.ToString("R", CultureInfo.InvariantCulture)))),
				Custom.Select(Entry => new XElement("custom", new XAttribute("name", Entry.Key), Entry.Value)),
				Children.Select(Child => Child.ToXml()));
		}

		/// <summary>
		/// Reads the regions of an exported file as children of this region.
		/// </summary>
		bool Import(string File)
		{
			try
			{
				foreach (XElement Element in XElement.Load(File).Elements("region"))
					Read(Element);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		void Read(XElement Element)
		{
			HostRegion Region = AddChild((string)Element.Attribute("type"), (string)Element.Attribute("name"),
				((string)Element.Attribute("flags")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
				((string)Element.Attribute("values")).Split(' ').Select(Value => double.Parse(Value, CultureInfo.InvariantCulture)).ToArray());
			if (Region == null)
				return;
			foreach (XElement Entry in Element.Elements("custom"))
				Region.Custom[(string)Entry.Attribute("name")] = Entry.Value;
			foreach (XElement Child in Element.Elements("region"))
				Region.Read(Child);
		}
		#endregion Import/Export
	}

	/// <summary>
	/// A one-way connection from one region to another.
	/// </summary>
	internal class HostConnection : HostItem
	{
		internal readonly uint ID;
		internal readonly HostRegion From, To;
		double? SetDistance;
		string AutoLoad;

		internal HostConnection(HostRegion From, HostRegion To)
		{
			ID = ++Navigation.LastConnection;
			Navigation.Connections[ID] = this;
			this.From = From;
			this.To = To;
			From.Connections.Add(this);
		}

		internal double ActualDistance { get { return Distance(From.Center, To.Center); } }
		internal double Cost { get { return SetDistance ?? ActualDistance; } }

		internal override object Call(string Name, string[] Args)
		{
			switch (Name)
			{
				case "ID": return ID;
				case "ActualDistance": return ActualDistance;
				case "Distance": return Cost;
				case "SetDistance": SetDistance = Number(Args[0]); return true;
				case "UnsetDistance": SetDistance = null; return true;
				case "Source": return From;
				case "Destination": return To;
				case "DestinationFQN": return To.FQN;
				case "AutoLoadFilename": return AutoLoad;
				case "SetAutoLoad": AutoLoad = Args[0]; return true;
				case "UnsetAutoLoad": AutoLoad = null; return true;
				// Loads the auto-load file, where one is set, into the destination.
				case "Prepare": return AutoLoad == null || To.Call("Import", new[] { AutoLoad }).Equals(true);
				case "Remove": return Remove();
			}
			return base.Call(Name, Args);
		}

		internal bool Remove()
		{
			From.Connections.Remove(this);
			return Navigation.Connections.Remove(ID);
		}
	}
}
