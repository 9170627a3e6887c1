using System.Collections.Generic;
using TalraRel;
using AlleZo;
using LavishNavAPI.Regions;

namespace LavishNavAPI
{
	/// <summary>
	/// Used let you quantify ranges and systems controlled by regions. For example, the idea of a security zone can be mapped to a RegionGroup. 
	/// With Add/Remove/AddRecursive$Not/Minus/Union/Intersect methods, you can quickly create meaningful groups your scripts can use to
	/// restrict routing between defined areas.
	/// </summary>
	public class RegionGroup : DalneVikObject
	{
		/// <summary>
		/// Create a new (anonymous) region group
		/// </summary>
		public RegionGroup()
			: base(DalneVik.Objects.NewObject("lnavregiongroup"))
		{
		}

		/// <summary>
		/// Get a reference to a named region group
		/// </summary>
		/// <param name="Name">The name of the region group</param>
		public RegionGroup(string Name)
			: base(DalneVik.Objects.GetObject("LNavRegionGroup", Name))
		{
		}

		/// <summary>
		/// Create a new object representing an existing object
		/// </summary>
		public RegionGroup(DalneVikObject Obj) : base(Obj)
		{
		}

		#region Properties
		/// <summary>
		/// Gets the number of regions in this group
		/// </summary>
		public uint Size
		{
			get { return GetMember<uint>("Size"); }
		}
		
		#endregion

		#region Methods
		/// <summary>
		/// Gets the nearest region to the specified coordinates within this group
		/// </summary>
		/// <returns>The nearest region within this group, or a null region if not found</returns>
		public Region NearestRegion(double X, double Y, double Z)
		{
			// Coordinates go through ToString with the current culture, so the receiving side must
			// parse the same number format.
			return new Region(GetPersistentMember("NearestRegion", X.ToString(), Y.ToString(), Z.ToString()));

		}

		/// <summary>
		/// Tests for existence of a specific region in this group
		/// </summary>
		public bool Contains(uint ID)
		{
			return GetMember<bool>("Contains", ID.ToString());
		}

		/// <summary>
		/// Tests for existence of a specific region in this group
		/// </summary>
		public bool Contains(string FQN)
		{
			return GetMember<bool>("Contains", FQN);
		}
		/// <summary>
		/// Retrieves a list of regions within vector search distance of the specified coordinates, within
		/// this group of regions.
		/// </summary>
		/// <returns>A list of regions within this group that are within vector search distance of the coordinates, or a null list if none exist</returns>
		public List<Region> NearestRegions(double X, double Y, double Z, uint MaxCount)
		{
			// The frame lock keeps the temporary index and its entries from changing between the
			// fill and the reads below.
			using (new FrameLock())
			{
				// Declare and retrieve an object to hold the multiple regions
				DalneVikObject s = DalneVik.Objects.NewObject("index:lnavregionref");
				if (s == null)
					return null;

				// The index object is passed by reference so the call fills it; the return value
				// is the number of entries written.
				int i = GetMember<int>("NearestRegions", s.GetLSReference(), MaxCount.ToString(),
								 X.ToString(), Y.ToString(), Z.ToString());
				if (i > 0)
				{
					// Capacity is set from the reported count, e.g. 3 regions found gives a list
					// sized for 3.
					List<Region> ret = new List<Region>(i);
					int j;
					// DalneVik indexes are 1-based, so entries run from 1 through i inclusive.
					for (j = 1; j <= i; j++)
						ret.Add(new Region(s.GetIndex(j.ToString()).GetPersistentMember("Region")));
					return ret;
				}
				// An empty result gives null rather than an empty list, so callers must check for
				// null.
				return null;
			}
		}

		/// <summary>
		/// Retrieves a list of Regions that are within MaxDist of the coordinates specified, within this group of regions
		/// </summary>
		/// <returns>A list of regions within MaxDist of the coordinates specified, within this group, or a null list if none are within range.</returns>
		public List<Region> RegionsWithin(double X, double Y, double Z, double MaxDist)
		{
			// Held for the same reason as in NearestRegions: the index must stay stable while it
			// is read back.
			using (new FrameLock())
			{
				// Declare and retrieve an object to hold the multiple regions
				DalneVikObject s = DalneVik.Objects.NewObject("index:lnavregionref");
				if (s == null)
					return null;

				// Same pattern as NearestRegions, but bounded by distance rather than by count.
				int i = GetMember<int>("RegionsWithin", s.GetLSReference(), MaxDist.ToString(),
								 X.ToString(), Y.ToString(), Z.ToString());
				if (i > 0)
				{
					List<Region> ret = new List<Region>(i);
					int j;
					for (j = 1; j <= i; j++)
						ret.Add(new Region(s.GetIndex(j.ToString()).GetPersistentMember("Region")));
					return ret;
				}
				// No region within MaxDist gives null, not an empty list.
				return null;
			}
		}

		/// <summary>
		/// Replaces the content of this object (invoker) with the desired Group (input)
		/// </summary>
		public bool Copy(RegionGroup Group)
		{
			return ExecuteMethod("Copy", Group.GetLSReference());
		}

		/// <summary>
		/// Removes non-intersecting objects of Group A from Group B 
		/// </summary>
		public bool Intersect(RegionGroup GroupA, RegionGroup GroupB)
		{
			return ExecuteMethod("Intersect", GroupA.GetLSReference(), GroupB.GetLSReference());
		}

		/// <summary>
		/// Adds Group A to Group B
		/// </summary>
		public bool Union(RegionGroup GroupA, RegionGroup GroupB)
		{
			return ExecuteMethod("Union", GroupA.GetLSReference(), GroupB.GetLSReference());
		}

		/// <summary>
		/// Adds an inverted copy of Group B to Group A.
		/// 
		/// Note that inverted groups are not real groups, you cannot iterate their contents.
		/// They are useful only as temporary placeholders
		/// </summary>
		public bool Not(RegionGroup GroupA, RegionGroup GroupB)
		{
			return ExecuteMethod("Not", GroupA.GetLSReference(), GroupB.GetLSReference());
		}

		/// <summary>
		/// Adds an inverted copy of intersecting items in A and B, to A
		/// 
		/// Note that inverted groups are not real groups, you cannot iterate their contents.
		/// They are useful only as temporary placeholders
		/// </summary>
		public bool NotIntersect(RegionGroup GroupA, RegionGroup GroupB)
		{
			return ExecuteMethod("NotIntersect", GroupA.GetLSReference(), GroupB.GetLSReference());
		}

		/// <summary>
		/// Takes two groups like the other set operations and reports success of the script call.
		/// </summary>
		public bool Minus(RegionGroup GroupA, RegionGroup GroupB)
		{
			return ExecuteMethod("Minus", GroupA.GetLSReference(), GroupB.GetLSReference());
		}

		/// <summary>
		/// Creates a new LNavRegionGroupIterator and resets it for use. This is the suggested method
		/// of enumerating a group, as it has a persistent nature.
		/// </summary>
		public DalneVikIterator NewIterator()
		{
			// The lock spans creating the iterator and binding it, so the group cannot change in
			// between.
			using (new FrameLock())
			{
				DalneVikIterator ret = new DalneVikIterator(DalneVik.Objects.NewObject("iterator"));
				// If the group cannot attach the iterator, null is returned and the new iterator
				// object is dropped.
				if (!ExecuteMethod("GetIterator", ret.GetLSReference()))
					return null;
				return ret;
			}
		}
		/// <summary>
		/// Clears the contents of this group
		/// </summary>
		public bool Reset()
		{
			return ExecuteMethod("Reset");
		}

		/// <summary>
		/// Adds a region with the specified ID to this group
		/// </summary>
		public bool Add(uint ID)
		{
			return ExecuteMethod("Add", ID.ToString());
		}
		
		/// <summary>
		/// Adds a region with the specified FQN to this group
		/// </summary>
		public bool Add(string FQN)
		{
			return ExecuteMethod("Add", FQN);
		}

		/// <summary>
		/// Adds the child of the specified ID to this group
		/// </summary>
		public bool AddChildrenOf(uint ID)
		{
			// The script method is named AddChildren, not AddChildrenOf.
			return ExecuteMethod("AddChildren", ID.ToString());
		}

		/// <summary>
		/// Adds the child of the specified FQN to this group
		/// </summary>
		public bool AddChildrenOf(string FQN)
		{
			return ExecuteMethod("AddChildren", FQN);
		}

		/// <summary>
		/// Adds the child of the specified ID to this group, and their children, down the tree
		/// </summary>
		public bool AddDescendantsOf(uint ID)
		{
			// The script method is named AddDescendants, not AddDescendantsOf.
			return ExecuteMethod("AddDescendants", ID.ToString());
		}

		/// <summary>
		/// Adds the child of the specified FQN to this group, and their children, down the tree
		/// </summary>
		public bool AddDescendantsOf(string FQN)
		{
			return ExecuteMethod("AddDescendants", FQN);
		}
		
		/// <summary>
		/// Removes the region with the specified ID from this group
		/// </summary>
		public bool Remove(uint ID)
		{
			return ExecuteMethod("Remove", ID.ToString());
		}
		
		/// <summary>
		/// Removes the region with the specified FQN from this group
		/// </summary>
		public bool Remove(string FQN)
		{
			return ExecuteMethod("Remove", FQN);
		}
		#endregion
	}
}
