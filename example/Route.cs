using System;
using InnerSpaceAPI;
using LavishNavAPI;
using LavishNavAPI.Pathfinders;
using LavishNavAPI.Regions;

/// <summary>
/// Lays out a small town, joins its places by two-way roads, keeps some of them in the group "Safe", and echoes the
/// AStar route between the two places named on the command line, and which of its hops are safe.
/// </summary>
class Route
{
	static void Road(Region A, Region B)
	{
		A.Connect(B.ID);
		B.Connect(A.ID);
	}

	static void Main(string[] Args)
	{
		if (Args.Length != 2)
		{
			InnerSpace.Echo("Give the names of two places: Gate, Market, Well, Farm or Keep.");
			return;
		}

		LavishNav Nav = new LavishNav();
		Universe Town = Nav.Tree.AddUniverse("Town", RegionFlags.Unique);
		Box Gate = Town.AddBox("Gate", 0, 10, 0, 10, 0, 5, 0);
		Box Market = Town.AddBox("Market", 20, 40, 0, 20, 0, 5, 0);
		Sphere Well = Town.AddSphere("Well", 30, 30, 0, 3, 0);
		Rect Farm = Town.AddRect("Farm", 0, 10, 30, 50, 0);
		Box Keep = Town.AddBox("Keep", 50, 60, 30, 40, 0, 20, 0);
		Road(Gate, Market);
		Road(Market, Well);
		Road(Well, Keep);
		Road(Gate, Farm);
		Road(Farm, Well);

		RegionGroup Safe = Nav.AddRegionGroup("Safe");
		Gate.AddToGroup("Safe");
		Keep.AddToGroup("Safe");
		Safe.Add("Town.Well");

		Region From = Town.FindRegion(Args[0]), To = Town.FindRegion(Args[1]);
		foreach (string Name in Args)
		{
			if (Town.FindRegion(Name).ID == 0)
			{
				InnerSpace.Echo("No place is named " + Name + ".");
				return;
			}
		}

		Path Route = new Path();
		if (!new AStar().SelectPath(From.ID, To.ID, ref Route))
		{
			InnerSpace.Echo("No route from " + From.Name + " to " + To.Name + ".");
			return;
		}
		InnerSpace.Echo("Route from " + From.Name + " to " + To.Name + ", " + Route.Hops + " hops:");
		for (uint Hop = 1; Hop <= Route.Hops; Hop++)
		{
			Region Place = Route.Region(Hop);
			InnerSpace.Echo(Hop + ". " + Place.Name + (Safe.Contains(Place.ID) ? " (safe)" : ""));
		}
	}
}
