/*
 * Wraps a persistent navigation connection by forwarding each member name, with its arguments
 * turned into strings, to the inherited GetMember, GetPersistentMember or ExecuteMethod calls.
 * Values are read anew on each access, and Source and Destination build a fresh Region wrapper
 * every time.
 */
using TalraRel;
using LavishNavAPI.Regions;

namespace LavishNavAPI
{
	public class Connection : DalneVikPersistentObject
	{
		#region Constructors
		public Connection(DalneVikPersistentObject Obj) : base(Obj) { }
		#endregion Constructors

		#region Operators
		/// <summary>
		/// Each conversion reads the ID member again, so a Connection can be passed wherever a uint
		/// ID is expected.
		/// </summary>
		public static implicit operator uint(Connection Connection)
		{
			return Connection.ID;
		}
		#endregion Operators

		#region Members
		public uint ID { get { return GetMember<uint>("ID"); } }
		public double ActualDistance { get { return GetMember<double>("ActualDistance"); } }
		public double Distance { get { return GetMember<double>("Distance"); } set { ExecuteMethod("SetDistance", value.ToString()); } }
		public bool UnsetDistance() { return ExecuteMethod("UnsetDistance"); }

		public T GetCustom<T>(string Name) { return GetMember<T>("Custom", Name); }
		public bool SetCustom(string Name, string Value) { return ExecuteMethod("SetCustom", Name, Value); }
		public bool UnsetCustom(string Name) { return ExecuteMethod("UnsetCustom", Name); }
		#endregion Members

		#region Navigation
		public Region Source { get { return new Region(GetPersistentMember("Source")); } }
		public Region Destination { get { return new Region(GetPersistentMember("Destination")); } }
		#endregion Navigation

		#region Intelligence & Management
		public string DestinationFQN { get { return GetMember<string>("DestinationFQN"); } }
		public string AutoLoadFilename
		{
			get { return GetMember<string>("AutoLoadFilename"); }
			set
			{
				// Null clears auto-loading through UnsetAutoLoad; any other string, the empty one
				// included, goes to SetAutoLoad.
				if (value == null)
					ExecuteMethod("UnsetAutoLoad");
				else
					ExecuteMethod("SetAutoLoad", value);
			}
		}

		public bool Prepare() { return ExecuteMethod("Prepare"); }
		/// <summary>
		/// The remove request is sent before Invalidate, while this wrapper still holds its
		/// reference to the object.
		/// </summary>
		public void Remove() { ExecuteMethod("Remove"); Invalidate(); }
		#endregion Intelligence & Management
	}
}
