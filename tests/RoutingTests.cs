/*
 * Checks the routing side of the navigation library on small squares of point regions. It covers
 * one-way connections, paths built hop by hop, the two pathfinders with and without cost
 * callbacks, and region groups with their set operations. Each test makes its own universe through
 * Square, so names like FindWorld.D stay unique in the shared tree. P[0] to P[3] stand for A to D.
 */
using System.Linq;
using LavishNavAPI;
using LavishNavAPI.Pathfinders;
using LavishNavAPI.Pathfinders.Delegates;
using LavishNavAPI.Regions;
using TalraRel;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Connections, paths, pathfinders and region groups, through the library's classes against the host stand-in.
	/// </summary>
	public class RoutingTests
	{
		readonly LavishNav Nav = new LavishNav();

		/// <summary>
		/// Four corners of a square of side 10, A B C D round it, named under their own universe.
		/// </summary>
		Point[] Square(string Name)
		{
			Universe World = Nav.Tree.AddUniverse(Name, 0);
			return new[] { World.AddPoint("A", 0, 0, 0, 0), World.AddPoint("B", 0, 10, 0, 0), World.AddPoint("C", 10, 10, 0, 0), World.AddPoint("D", 10, 0, 0, 0) };
		}

		[Fact]
		public void ConnectionsAreMadeReadAndRemoved()
		{
			Point[] P = Square("LinkWorld");
			Connection AB = P[0].Connect(P[1].ID);
			Connection AC = P[0].Connect("LinkWorld.C");
			// Connecting to a region already connected gives back the same connection rather than
			// a second one.
			Assert.Equal(AB.ID, P[0].Connect(P[1]).ID);
			Assert.Equal(AC.ID, P[0].GetConnection(P[2].ID).ID);
			Assert.Equal(AB.ID, P[0].GetConnection("LinkWorld.B").ID);
			Assert.Equal(AC.ID, Nav.GetConnection(AC.ID).ID);
			Assert.Equal(new[] { AB.ID, AC.ID }, P[0].GetConnections().Select(Link => Link.ID));
			Assert.Equal(2u, P[0].ConnectionCount);
			// Connections run one way, so B has none of its own, and a region without any gives
			// null, not an empty list.
			Assert.Null(P[1].GetConnections());

			// The iterator walks A's connections in the order they were made, and Next answers
			// false past the last.
			DalneVikIterator Iterator = P[0].NewConnectionIterator();
			Assert.True(Iterator.ExecuteMethod("First"));
			Assert.Equal(AB.ID, new Connection(Iterator.GetPersistentMember("Value")).ID);
			Assert.True(Iterator.ExecuteMethod("Next"));
			Assert.Equal(AC.ID, new Connection(Iterator.GetPersistentMember("Value")).ID);
			Assert.False(Iterator.ExecuteMethod("Next"));

			Assert.Equal(P[0].ID, AC.Source.ID);
			Assert.Equal(P[2].ID, AC.Destination.ID);
			Assert.Equal("LinkWorld.C", AC.DestinationFQN);
			// The distance from A at (0,0,0) to C at (10,10,0) is 10 times the square root of 2. A
			// set distance replaces it until UnsetDistance brings back the measured one.
			Assert.Equal(10 * System.Math.Sqrt(2), AC.ActualDistance, 6);
			AC.Distance = 3;
			Assert.Equal(3, AC.Distance);
			Assert.True(AC.UnsetDistance());
			Assert.Equal(AC.ActualDistance, AC.Distance);

			AC.AutoLoadFilename = "c.xml";
			Assert.Equal("c.xml", AC.AutoLoadFilename);
			AC.AutoLoadFilename = null;
			Assert.Null(AC.AutoLoadFilename);
			Assert.True(AC.Prepare());

			uint ID = AC.ID;
			AC.Remove();
			Assert.Equal(0u, Nav.GetConnection(ID).ID);
			// Removing B also takes away A's connection to it, the only one left after AC went, so
			// A's count drops to 0.
			P[1].Remove();
			Assert.Equal(0u, P[0].ConnectionCount);
		}

		[Fact]
		public void PathHopsAreAddedReadReversedAndCleared()
		{
			Point[] P = Square("PathWorld");
			Connection AB = P[0].Connect(P[1]), BC = P[1].Connect(P[2]);
			Path Route = new Path();
			// Each hop pairs a region with the connection leaving it, and the last hop uses
			// connection 0. Hops are counted from 1.
			Assert.True(Route.AddHop(P[0].ID, AB.ID) && Route.AddHop(P[1].ID, BC.ID) && Route.AddHop(P[2].ID, 0));
			Assert.Equal(3u, Route.Hops);
			Assert.Equal(P[1].ID, Route.Region(2).ID);
			Assert.Equal(BC.ID, Route.Connection(2).ID);
			Assert.True(Route.Reverse());
			Assert.Equal(new[] { "C", "B", "A" }, Enumerable.Range(1, 3).Select(Hop => Route.Region((uint)Hop).Name));
			// After reversal, the first hop is C, which has no leaving connection, so it reads as
			// 0.
			Assert.Equal(0u, Route.Connection(1).ID);
			Assert.True(Route.Clear());
			Assert.Equal(0u, Route.Hops);
		}

		[Fact]
		public void PathfindersTakeTheCheapestRoute()
		{
			Point[] P = Square("FindWorld");
			// A to B, B to C and C to D cost 10 each, 30 in all. The direct A to D is set to 50,
			// so the cheapest route goes round three sides.
			P[0].Connect(P[1]);
			Connection BC = P[1].Connect(P[2]);
			P[2].Connect(P[3]);
			Connection AD = P[0].Connect(P[3]);
			AD.Distance = 50;
			Path Route = new Path();
			AStar Star = new AStar();
			Dijkstra Dijkstra = new Dijkstra();
			Assert.Equal("AStar", Star.PathfinderType);
			Assert.Equal("Dijkstra", Dijkstra.PathfinderType);
			Assert.Equal(10, Star.Distance(P[0].ID, P[1].ID));
			Assert.Equal(10, Dijkstra.Distance("FindWorld.C", "FindWorld.D"));
			Assert.True(Star.Reset());

			Assert.True(Star.SelectPath(P[0].ID, P[3].ID, ref Route));
			Assert.Equal(new[] { "A", "B", "C", "D" }, Enumerable.Range(1, (int)Route.Hops).Select(Hop => Route.Region((uint)Hop).Name));
			Assert.Equal(BC.ID, Route.Connection(2).ID);
			Assert.True(Dijkstra.SelectPath("FindWorld.A", "FindWorld.D", ref Route));
			Assert.Equal(4u, Route.Hops);
			// With 25 given, AStar is expected to fail and empty the route, while Dijkstra with
			// the same 25 is expected to succeed.
			Assert.False(Star.SelectPath(P[0].ID, P[3].ID, ref Route, 25));
			Assert.Equal(0u, Route.Hops);
			Assert.True(Dijkstra.SelectPath(P[0].ID, P[3].ID, ref Route, 25));

			// The callback prices BC at Data, here 1000, and every other connection at its
			// distance. A B C D then costs 10+1000+10=1020 against 50 for A D, so the direct hop
			// wins.
			LNavCostCallback Dear = (uint ID, out float Cost, int Data) => { Cost = ID == BC.ID ? Data : (float)Nav.GetConnection(ID).Distance; return true; };
			Assert.True(Star.SelectPath(P[0].ID, P[3].ID, ref Route, Dear, 1000));
			Assert.Equal(new[] { "A", "D" }, Enumerable.Range(1, (int)Route.Hops).Select(Hop => Route.Region((uint)Hop).Name));
			// Refusing BC and AD leaves A with a route only to B, so D cannot be reached. Starting
			// from D fails too, since no connection starts at D.
			LNavCostCallback Closed = (uint ID, out float Cost, int Data) => { Cost = 1; return ID != BC.ID && ID != AD.ID; };
			Assert.False(Dijkstra.SelectPath(P[0].ID, P[3].ID, ref Route, Closed, 0));
			Assert.False(Star.SelectPath(P[3].ID, P[0].ID, ref Route));

			// C is 1 from (10,9,0) and wins. With 15, B is expected instead: it is 10 from A along
			// its connection while C is 20, and B at about 10.05 from the point beats A at about
			// 13.45.
			Assert.Equal(P[2].ID, Star.NearestConnectedRegion(P[0].ID, 10, 9, 0).ID);
			Assert.Equal(P[1].ID, Star.NearestConnectedRegion(P[0].ID, 10, 9, 0, 15).ID);
		}

		[Fact]
		public void RegionGroupsHoldRegions()
		{
			Point[] P = Square("GroupWorld");
			Region World = P[0].Parent;
			Sphere Ball = P[3].AddSphere("Ball", 10, 0, 0, 1, 0);
			RegionGroup Safe = Nav.AddRegionGroup("Safe");
			// The same group is reached three ways: by name from a region, through the returned
			// object, and through a new wrapper built on the name.
			Assert.True(P[0].AddToGroup("Safe") && Safe.Add(P[1].ID) && new RegionGroup("Safe").Add("GroupWorld.C"));
			Assert.Equal(3u, Safe.Size);
			Assert.True(Safe.Contains("GroupWorld.B") && Safe.Contains(P[2].ID) && !Safe.Contains(P[3].ID));
			Assert.True(Safe.Remove(P[1].ID) && Safe.Remove("GroupWorld.C"));
			// Adding a group under a name already in use gives back that group with its one
			// remaining member, not an empty group. An unknown name gives size 0.
			Assert.Equal(1u, Nav.AddRegionGroup("Safe").Size);
			Assert.Equal(0u, new RegionGroup("NoSuchGroup").Size);

			RegionGroup All = new RegionGroup();
			Assert.True(All.AddChildrenOf(World.ID));
			Assert.Equal(4u, All.Size);
			// Ball, a child of D, becomes the fifth member, and the four children already held are
			// not counted twice.
			Assert.True(All.AddDescendantsOf("GroupWorld"));
			Assert.Equal(5u, All.Size);
			Assert.Equal("C", All.NearestRegion(9, 11, 0).Name);
			// (10,-0.5,0) is 0.5 from D and from Ball's centre, which sits on D, and it lies
			// inside Ball. Ball is expected first.
			Assert.Equal(new[] { "Ball", "D" }, All.NearestRegions(10, -0.5, 0, 2).Select(Region => Region.Name));
			// A distance equal to the radius counts as within, since A and B are each exactly 5
			// from (0,5,0).
			Assert.Equal(new[] { "A", "B" }, All.RegionsWithin(0, 5, 0, 5).Select(Region => Region.Name));
			Assert.Null(All.RegionsWithin(50, 50, 50, 1));

			DalneVikIterator Iterator = All.NewIterator();
			int Count = 0;
			// Each stepped value must be a group member. The counter inside the assert is always
			// above 0 and only counts the steps.
			for (bool More = Iterator.ExecuteMethod("First"); More; More = Iterator.ExecuteMethod("Next"))
				Assert.True(All.Contains(new Region(Iterator.GetPersistentMember("Value")).ID) && ++Count > 0);
			Assert.Equal(5, Count);
			Assert.True(All.Reset());
			Assert.Equal(0u, All.Size);
		}

		[Fact]
		public void SetOperationsCombineGroups()
		{
			Point[] P = Square("SetWorld");
			RegionGroup A = new RegionGroup(), B = new RegionGroup(), Result = new RegionGroup();
			A.Add(P[0].ID); A.Add(P[1].ID);
			B.Add(P[1].ID); B.Add(P[2].ID);
			// Members lists the square's points for which Result answers Contains, in square
			// order.
			System.Func<uint[]> Members = () => P.Where(Region => Result.Contains(Region.ID)).Select(Region => Region.ID).ToArray();

			Assert.True(Result.Copy(A));
			Assert.Equal(new[] { P[0].ID, P[1].ID }, Members());
			Assert.True(Result.Union(A, B));
			Assert.Equal(3u, Result.Size);
			Assert.True(Result.Intersect(A, B));
			Assert.Equal(new[] { P[1].ID }, Members());
			Assert.True(Result.Minus(A, B));
			Assert.Equal(new[] { P[0].ID }, Members());

			// Not is expected to answer Contains for points in A or outside B. P[0] and P[1] come
			// from A, P[3] is in neither, and P[2] is left out because it is only in B. Size still
			// reads 1.
			Assert.True(Result.Not(A, B));
			Assert.Equal(new[] { P[0].ID, P[1].ID, P[3].ID }, Members());
			Assert.Equal(1u, Result.Size);
			// NotIntersect answers for every point but P[1], the one both groups share. A union
			// with A then brings P[1] back and keeps P[3].
			Assert.True(Result.NotIntersect(A, B));
			Assert.Equal(new[] { P[0].ID, P[2].ID, P[3].ID }, Members());
			RegionGroup Twice = new RegionGroup();
			Assert.True(Twice.Union(Result, A));
			Assert.True(Twice.Contains(P[1].ID) && Twice.Contains(P[3].ID));
		}
	}
}
