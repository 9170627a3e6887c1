using System;
using TalraRel;

namespace LavishNavAPI
{
	/// <summary>
	/// The main instance of the LavishNav interface. Used as a container for multiple LavishNavRegions and Connections, as well as the tools
	/// to manage them. Also contains global parameters to manage LavishNav.
	/// </summary>
	public class LavishNav : DalneVikPersistentObject
	{
		/// <summary>
		/// Binds to the single persistent object named LavishNav rather than creating a new one.
		/// </summary>
		public LavishNav()
			: base(DalneVik.Objects.GetPersistentObject("LavishNav"))
		{
		}

		public LavishNav(DalneVikPersistentObject Obj) : base(Obj)
		{
		}

		#region Properties
		/// <summary>
		/// Gets LavishNav version
		/// </summary>
		public double Version
		{
			get { return GetMember<double>("Version"); }
		}

		/// <summary>
		/// Retrieves the core of the LavishNav region management system. This is a single, abstract, master region for LavishNav core to reference.
		/// As such, it is required when initializing your pathfinder objects. This member is read-only.
		/// </summary>
		public LavishNavAPI.Regions.Universe Tree
		{
			get { return new LavishNavAPI.Regions.Universe(GetPersistentMember("Tree")); }
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Gets the region specified by ID
		/// </summary>
		/// <returns>The region matching ID, or a null region if none is found</returns>
		public LavishNavAPI.Regions.Region GetRegion(UInt32 ID)
		{
			// ID lookup uses the RegionByID member while the name overload below uses GetRegion.
			return new LavishNavAPI.Regions.Region(GetPersistentMember("RegionByID", ID.ToString()));
		}

		/// <summary>
		/// Gets the region specified by fully qualified name
		/// </summary>
		/// <returns>The region matching the FQN, or a null region if none is found</returns>
		public LavishNavAPI.Regions.Region GetRegion(string FQN)
		{
			return new LavishNavAPI.Regions.Region(GetPersistentMember("GetRegion", FQN));
		}

		/// <summary>
		/// Gets the connection specified by ID
		/// </summary>
		/// <returns>The connection matching the ID, or a null connection if none is found</returns>
		public Connection GetConnection(UInt32 ID)
		{
			return new Connection(GetPersistentMember("ConnectionByID", ID.ToString()));
		}

		/// <summary>
		///Validates a name, to ensure it conforms to LavishNav's name format.
		///</summary>
		/// <remarks>This test should be performed on all MLPs (multi-level paths) as each component may be valid.
		///		For example, given the path "foo.bar/blarndoorfer", you'll likely want to use this method on the followin:
		///			foo, bar, blarndoorfer
		/// </remarks>
		public bool IsValidName(string Name)
		{
			return GetMember<bool>("IsValidName", Name);
		}


		public RegionGroup AddRegionGroup(string Name)
		{
			// The returned group wraps a non-persistent member reference, unlike the persistent
			// wrappers used for regions.
			return new RegionGroup(GetMember("AddRegionGroup", Name));
		}
		#endregion
	}
}
