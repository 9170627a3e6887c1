using System;
using AlleZo;
using TalraRel;
using LavishNavAPI.Pathfinders.Delegates;
using LavishNavAPI.Regions;

namespace LavishNavAPI.Pathfinders
{
	/// <summary>
	/// A Pathfinder is a set of parameters that controls how LavishNav determines paths.
	/// It has an internal path cache and address map that will be flushed whenever RegionsChanged
	/// or ConnectionsChanged is triggered.
	/// </summary>
	public class Pathfinder : DalneVikObject
	{
		/// <summary>
		/// Create an object referencing an existing pathfinder
		/// </summary>
		public Pathfinder(DalneVikObject Obj)
			: base(Obj)
		{
		}

		#region Properties
		/// <summary>
		/// Gets what type of pathfinder this is.
		/// Because of ISXInnerSpace's limited type binding system, specific pathfinder types will use the following:
		///		LNavDijkstraPathfinder (type Dijkstra)
		///		LNavAStarPathfinder (type AStar)
		///	</summary>
		public string PathfinderType
		{
			get { return GetMember<string>("Type"); }
		}
		#endregion

		
		#region Methods
		/// <summary>
		/// Gets the distance between the objects, which simply uses a DItemID64/Vector3 distance check between the two objects
		/// </summary>
		public double Distance(uint RegionA, uint RegionB)
		{
			return GetMember<double>("Distance", RegionA.ToString(), RegionB.ToString());
		}
		/// <summary>
		/// Gets the distance between the objects, which simply uses a DItemID64/Vector3 distance check between the two objects
		/// </summary>
		public double Distance(string RegionA_FQN, string RegionB_FQN)
		{
			return GetMember<double>("Distance", RegionA_FQN, RegionB_FQN);
		}
		/// <summary>
		/// Clears the pathfinder's path cache
		/// </summary>
		public bool Reset()
		{
			return ExecuteMethod("Reset");
		}

		/// <summary>
		/// Using the path cache, obtains a path between RegionA and RegionB
		/// </summary>
		/// <returns>False if no path exists</returns>
		public bool SelectPath(uint RegionA, uint RegionB, ref Path Path)
		{
			// Path is filled in place through its script reference; the ref keyword never
			// reassigns it here.
			return ExecuteMethod("SelectPath", RegionA.ToString(), RegionB.ToString(), Path.GetLSReference());
		}

		/// <summary>
		/// Using the path cache, obtains a path between RegionA and RegionB
		/// </summary>
		/// <remarks>
		/// <paramref name="MaxCost"/> provides a general-purpose method of short-circuiting pathfinding. 
		/// This is provided because in some cases your script may only be interested in paths within
		/// a particular cost to travel distance, and being able to steer pathfinding is much more efficient
		/// than simply testing the resultant path cost.
		/// For example, with the AStar pathfinder a max cost of 100 would tell it to stop path calculating
		/// when 100 "units" of path creation have been spent.
		/// 
		/// Null can be specified to this parameter only in LSP, in which case it will be omitted and the call
		/// will be reforwarded to the default SelectPath named method.
		/// </remarks>
		public bool SelectPath(uint RegionA, uint RegionB, ref Path Path, double MaxCost)
		{
			// MaxCost is sent as text, so it follows the same culture formatting as the other
			// numeric arguments.
			return ExecuteMethod("SelectPath", RegionA.ToString(), RegionB.ToString(), Path.GetLSReference(), MaxCost.ToString());
		}

		/// <summary>
		/// Using the path cache, obtains a path between RegionA and RegionB, and invokes your callback for each scanned connection to allow you to adjust the cost
		/// </summary>
		/// <remarks>
		/// The callback should return true for normal operation. If it returns false, the cost is considered to be infinite. When called, the current ConnectionID is specified.
		/// You must not spend more than 5ms in this call. If you need more time, you need to redo your algorithm.
		/// </remarks>
		public bool SelectPath(uint RegionA, uint RegionB, ref Path Path, LNavCostCallback Callback, int pData)
		{
			// Goes through the native entry point instead of a script call because a managed
			// callback cannot be passed as text. The delegate must stay referenced by the caller
			// until this returns.
			return Bootstrapped.SelectPath(GetLSReference(), RegionA, RegionB, Path.GetLSReference(), Callback, pData);
		}

		/// <summary>
		/// Using the path cache, obtains a path between RegionA and RegionB
		/// </summary>
		public bool SelectPath(string RegionA_FQN, string RegionB_FQN, ref Path Path)
		{
			return ExecuteMethod("SelectPath", RegionA_FQN, RegionB_FQN, Path.GetLSReference());
		}

	  /// <summary>
	  /// Gets the nearest region to the specified coordensates that is connected to the region
	  /// </summary>
	  /// <returns>The nearest region that is connected to the specified region, or a null region if not found</returns>
	  public Region NearestConnectedRegion(uint RegionA, double X, double Y, double Z)
	  {
		return new Region(GetPersistentMember("NearestConnectedRegion", RegionA.ToString(), X.ToString(), Y.ToString(), Z.ToString()));

	  }

	  /// <summary>
	  /// Gets the nearest region to the specified coordensates that is connected to the region
	  /// </summary>
	  /// <returns>The nearest region that is connected to the specified region, or a null region if not found</returns>
	  public Region NearestConnectedRegion(uint RegionA, double X, double Y, double Z, double MaxCost)
	  {
		// Same as the overload above with an added cost cap passed after the coordinates.
		return new Region(GetPersistentMember("NearestConnectedRegion", RegionA.ToString(), X.ToString(), Y.ToString(), Z.ToString(), MaxCost.ToString()));
	  }
		#endregion
	}

	/// <summary>
	/// An AStar class is a pathfinder that uses an A star pathfinder algorithm. It is predictable in performance, supports cost limit, and produces the shortest routes.
	/// </summary>
	public class AStar : Pathfinder
	{
		/// <summary>
		/// Creates a new A* pathfinder
		/// </summary>
		public AStar()
			: base(DalneVik.Objects.NewObject("astarpathfinder"))
		{
		}

		/// <summary>
		/// Gets a reference to an existing A* pathfinder
		/// </summary>
		public AStar(DalneVikObject Obj)
			: base(Obj)
		{
		}
	}

	/// <summary>
	/// A Dijkstra class is a pathfinder that uses Dijkstra's algorithm. It is fast, but its performance is random, it does not support cost cutoff and frequently produces long routes.
	/// </summary>
	/// <remarks>
	/// The performance of this pathfinders varies depending on the ratio of connections to distances.
	/// So paths over closed space will be very fast (micro-performance usually) but long routes
	/// or goofy ratios (bad design) can lead to some really aweful performance.
	/// Suggested alternative: AStar
	/// </remarks>
	public class Dijkstra : Pathfinder
	{
		/// <summary>
		/// Creates a new Dijkstra pathfinder
		/// </summary>
		public Dijkstra()
			: base(DalneVik.Objects.NewObject("dijkstrapathfinder"))
		{
		}

		/// <summary>
		/// Gets a reference to an existing Dijkstra pathfinder
		/// </summary>
		public Dijkstra(DalneVikObject Obj)
			: base(Obj)
		{
		}
	}
}
