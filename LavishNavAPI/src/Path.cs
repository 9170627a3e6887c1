using TalraRel;
using LavishNavAPI.Regions;

namespace LavishNavAPI
{
	/// <summary>
	/// A Path represents what region hops are required to get from one place to another. Very usefull.
	/// </summary>
	public class Path : DalneVikObject
	{
		/// <summary>
		/// Creates a new (unselected) path
		/// </summary>
		public Path()
			: base(DalneVik.Objects.NewObject("lnavpath"))
		{
		}

		/// <summary>
		/// Create an object referencing an existing path
		/// </summary>
		public Path(DalneVikObject Obj)
			: base(Obj)
		{
		}

		#region Properties
		/// <summary>
		/// Get the number of regions ("hops") in this path
		/// </summary>
		public uint Hops
		{
			get { return GetMember<uint>("Hops"); }
		}
		
		#endregion

		#region Methods
		/// <summary>
		/// Returns a reference to the region in this path, at the specified hop
		/// </summary>
		public Region Region(uint Hop)
		{
			// The hop index is passed through as given; whether it counts from 0 or 1 is decided
			// by the script object.
			return new Region(GetPersistentMember("Region", Hop.ToString()));
		}

		/// <summary>
		/// Gets a reference to the connection in this path, at the specified hop
		/// </summary>
		public Connection Connection(uint Hop)
		{
			return new Connection(GetPersistentMember("Connection", Hop.ToString()));
		}

		/// <summary>
		/// Reverses the path (start becomes end, etc), if it is selected
		/// </summary>
		public bool Reverse()
		{
			return ExecuteMethod("Reverse");
		}

		/// <summary>
		/// Frees resources and deselects the path
		/// </summary>
		public bool Clear()
		{
			return ExecuteMethod("Clear");
		}

		/// <summary>
		/// Add a hop to the path
		/// </summary>
		public bool AddHop(uint RegionID, uint ConnectionID)
		{
			// Unlike the other mutators this goes through GetMember, so the result is the member's
			// boolean value rather than an execute status.
			return GetMember<bool>("AddHop", RegionID.ToString(), ConnectionID.ToString());			
		}

		#endregion

	}
}
