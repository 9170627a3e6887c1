// Stand-in for the host program's navigation objects, not the host itself (see README): paths, pathfinders, region
// groups, and the points, indexes and iterators that hand their answers back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalraRel
{
	internal class HostPoint : HostObject
	{
		readonly double[] P;
		internal HostPoint(double[] P) { this.P = P; }

		internal override object Call(string Name, string[] Args)
		{
			int Axis = Array.IndexOf(new[] { "X", "Y", "Z" }, Name);
			return P == null || Axis < 0 ? null : (object)P[Axis];
		}
	}

	/// <summary>
	/// An index object: entries counted from 1, each answering its region or connection.
	/// </summary>
	internal class HostIndex : HostObject
	{
		List<HostObject> Items = new List<HostObject>();

		internal override object Call(string Name, string[] Args)
		{
			int Entry = Name == "GetIndex" ? int.Parse(Args[0]) : 0;
			return Entry < 1 || Entry > Items.Count ? null : new HostEntry(Items[Entry - 1]);
		}

		internal static int Fill(string Index, IEnumerable<HostObject> Items)
		{
			HostIndex Into = Find<HostIndex>(Index);
			if (Into == null)
				return 0;
			Into.Items = Items.ToList();
			return Into.Items.Count;
		}

		/// <summary>
		/// Fills the index with at most MaxCount of the regions within MaxDist of P, nearest first.
		/// </summary>
		internal static int Fill(string Index, IEnumerable<HostRegion> Regions, double[] P, int MaxCount, double MaxDist)
		{
			return Fill(Index, Regions.Select(Region => new { Region, Distance = Region.DistanceTo(P) }).Where(Near => Near.Distance <= MaxDist)
				.OrderBy(Near => Near.Distance).Take(MaxCount).Select(Near => Near.Region));
		}

		class HostEntry : HostObject
		{
			readonly HostObject Item;
			internal HostEntry(HostObject Item) { this.Item = Item; }
			internal override object Call(string Name, string[] Args) { return Name == "Region" || Name == "Connection" ? Item : null; }
		}
	}

	/// <summary>
	/// An iterator, bound to a list: First and Next step it (false past the end), Value is the current item.
	/// </summary>
	internal class HostIterator : HostObject
	{
		List<HostObject> Items = new List<HostObject>();
		int At = -1;

		internal override object Call(string Name, string[] Args)
		{
			switch (Name)
			{
				case "First": At = 0; return Items.Count > 0;
				case "Next": At = Math.Min(At + 1, Items.Count); return At < Items.Count;
				case "Value": return At >= 0 && At < Items.Count ? Items[At] : null;
			}
			return null;
		}

		internal static bool Bind(string Iterator, IEnumerable<HostObject> Items)
		{
			HostIterator Bound = Find<HostIterator>(Iterator);
			if (Bound == null)
				return false;
			Bound.Items = Items.ToList();
			Bound.At = -1;
			return true;
		}
	}

	/// <summary>
	/// Hops counted from 1, each a region and the connection that leaves it for the next hop.
	/// </summary>
	internal class HostPath : HostObject
	{
		internal readonly List<HostRegion> Regions = new List<HostRegion>();
		internal readonly List<HostConnection> Connections = new List<HostConnection>();

		internal override object Call(string Name, string[] Args)
		{
			int Hop = Args.Length > 0 ? (int)Number(Args[0]) - 1 : -1;
			switch (Name)
			{
				case "Hops": return (uint)Regions.Count;
				case "Region": return Regions.ElementAtOrDefault(Hop);
				case "Connection": return Connections.ElementAtOrDefault(Hop);
				case "Reverse":
					Regions.Reverse();
					for (int i = 0; i < Regions.Count; i++)
						Connections[i] = i + 1 < Regions.Count ? Regions[i].Connections.FirstOrDefault(Leaving => Leaving.To == Regions[i + 1]) : null;
					return Regions.Count > 0;
				case "Clear": Regions.Clear(); Connections.Clear(); return true;
				case "AddHop":
					HostRegion Region = Navigation.Region(Args[0]);
					HostConnection Connection;
					Navigation.Connections.TryGetValue(uint.Parse(Args[1]), out Connection);
					if (Region == null)
						return false;
					Regions.Add(Region);
					Connections.Add(Connection);
					return true;
			}
			return null;
		}
	}

	internal class HostPathfinder : HostObject
	{
		readonly string Type;
		internal HostPathfinder(string Type) { this.Type = Type; }

		internal override object Call(string Name, string[] Args)
		{
			switch (Name)
			{
				case "Type": return Type;
				case "Distance":
					HostRegion A = Navigation.Region(Args[0]), B = Navigation.Region(Args[1]);
					return A == null || B == null ? null : (object)Distance(A.Center, B.Center);
				case "Reset": return true;
				// Only AStar gives up on routes that cost more than MaxCost.
				case "SelectPath":
					return Select(Navigation.Region(Args[0]), Navigation.Region(Args[1]), Find<HostPath>(Args[2]),
						Type == "AStar" && Args.Length > 3 ? Number(Args[3]) : double.PositiveInfinity, Connection => Connection.Cost);
				case "NearestConnectedRegion":
					HostRegion From = Navigation.Region(Args[0]);
					Dictionary<HostRegion, HostConnection> Via;
					double[] P = Point(Args, 1);
					return From == null ? null : Search(From, Args.Length > 4 ? Number(Args[4]) : double.PositiveInfinity, Connection => Connection.Cost, out Via)
						.Keys.OrderBy(Region => Distance(Region.Center, P)).First();
			}
			return null;
		}

		/// <summary>
		/// The native SelectPath, bound to the library's delegate type by LavishVM.GetAPI: each connection scanned costs
		/// what the callback answers, and can't be used where it answers false.
		/// </summary>
		static bool SelectPath(string Pathfinder, uint FromID, uint ToID, string Path, Delegate Callback, int Data)
		{
			HostPathfinder Finder = Find<HostPathfinder>(Pathfinder);
			return Finder != null && Finder.Select(Navigation.Region(FromID.ToString()), Navigation.Region(ToID.ToString()), Find<HostPath>(Path), double.PositiveInfinity, Connection =>
			{
				object[] CallbackArgs = { Connection.ID, 0f, Data };
				return (bool)Callback.DynamicInvoke(CallbackArgs) ? (float)CallbackArgs[1] : (double?)null;
			});
		}

		/// <summary>
		/// Fills the path with the cheapest route; an empty path and false where there is none within MaxCost.
		/// </summary>
		bool Select(HostRegion From, HostRegion To, HostPath Path, double MaxCost, Func<HostConnection, double?> Cost)
		{
			if (Path == null)
				return false;
			Path.Call("Clear", new string[0]);
			Dictionary<HostRegion, HostConnection> Via;
			if (From == null || To == null || !Search(From, MaxCost, Cost, out Via).ContainsKey(To))
				return false;
			HostConnection Leaving = null;
			for (HostRegion Hop = To; ; Hop = Leaving.From)
			{
				Path.Regions.Insert(0, Hop);
				Path.Connections.Insert(0, Leaving);
				if (Hop == From)
					return true;
				Leaving = Via[Hop];
			}
		}

		/// <summary>
		/// The cheapest cost of every region reachable from From within MaxCost, and the connections that reach them.
		/// </summary>
		static Dictionary<HostRegion, double> Search(HostRegion From, double MaxCost, Func<HostConnection, double?> Cost, out Dictionary<HostRegion, HostConnection> Via)
		{
			Dictionary<HostRegion, double> Best = new Dictionary<HostRegion, double> { { From, 0 } };
			Via = new Dictionary<HostRegion, HostConnection>();
			HashSet<HostRegion> Done = new HashSet<HostRegion>();
			for (HostRegion Region = From; Region != null; Region = Best.Keys.Where(Open => !Done.Contains(Open)).OrderBy(Open => Best[Open]).FirstOrDefault())
			{
				Done.Add(Region);
				foreach (HostConnection Connection in Region.Connections)
				{
					double? Step = Cost(Connection);
					double Total = Best[Region] + Step.GetValueOrDefault();
					double Known;
					if (Step == null || Total > MaxCost || Done.Contains(Connection.To) || (Best.TryGetValue(Connection.To, out Known) && Known <= Total))
						continue;
					Best[Connection.To] = Total;
					Via[Connection.To] = Connection;
				}
			}
			return Best;
		}
	}

	/// <summary>
	/// A group lists regions; an inverted one holds all that it does not list.
	/// </summary>
	internal class HostGroup : HostObject
	{
		List<HostRegion> Listed = new List<HostRegion>();
		bool Inverted;

		internal bool Has(HostRegion Region) { return Region != null && Listed.Contains(Region) != Inverted; }

		internal bool Add(HostRegion Region)
		{
			if (Region != null && !Listed.Contains(Region))
				Listed.Add(Region);
			return Region != null;
		}

		bool AddAll(HostRegion Region, Func<HostRegion, IEnumerable<HostRegion>> Which)
		{
			if (Region == null)
				return false;
			foreach (HostRegion Each in Which(Region))
				Add(Each);
			return true;
		}

		internal override object Call(string Name, string[] Args)
		{
			switch (Name)
			{
				case "Size": return (uint)Listed.Count;
				case "Contains": return Has(Navigation.Region(Args[0]));
				case "NearestRegion": return Listed.OrderBy(Region => Region.DistanceTo(Point(Args, 0))).FirstOrDefault();
				case "NearestRegions": return HostIndex.Fill(Args[0], Listed, Point(Args, 2), (int)Number(Args[1]), double.PositiveInfinity);
				case "RegionsWithin": return HostIndex.Fill(Args[0], Listed, Point(Args, 2), int.MaxValue, Number(Args[1]));
				case "GetIterator": return HostIterator.Bind(Args[0], Listed);
				case "Reset": Listed.Clear(); Inverted = false; return true;
				case "Add": return Add(Navigation.Region(Args[0]));
				case "AddChildren": return AddAll(Navigation.Region(Args[0]), Region => Region.Children);
				case "AddDescendants": return AddAll(Navigation.Region(Args[0]), Region => Region.Descendants);
				case "Remove": return Listed.Remove(Navigation.Region(Args[0]));
				case "Copy": return Combine(Args[0], Args[0], (InA, InB) => InA);
				case "Union": return Combine(Args[0], Args[1], (InA, InB) => InA || InB);
				case "Intersect": return Combine(Args[0], Args[1], (InA, InB) => InA && InB);
				case "Minus": return Combine(Args[0], Args[1], (InA, InB) => InA && !InB);
				case "Not": return Combine(Args[0], Args[1], (InA, InB) => InA || !InB);
				case "NotIntersect": return Combine(Args[0], Args[1], (InA, InB) => !(InA && InB));
			}
			return null;
		}

		/// <summary>
		/// Holds the groups' combination by Rule: inverted where Rule holds for what neither group lists, and listing
		/// what differs from that.
		/// </summary>
		bool Combine(string GroupA, string GroupB, Func<bool, bool, bool> Rule)
		{
			HostGroup A = Find<HostGroup>(GroupA), B = Find<HostGroup>(GroupB);
			if (A == null || B == null)
				return false;
			bool Outside = Rule(A.Inverted, B.Inverted);
			Listed = A.Listed.Union(B.Listed).Where(Region => Rule(A.Has(Region), B.Has(Region)) != Outside).ToList();
			Inverted = Outside;
			return true;
		}
	}
}
