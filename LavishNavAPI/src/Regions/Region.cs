/*
 * Exposes navigation regions as typed wrappers that pass member names and stringified arguments to
 * the inherited GetMember, GetPersistentMember and ExecuteMethod calls. Nothing is cached, and
 * every navigation or lookup returns a new wrapper. The list searches lock Frame, create an index
 * object, and pass its reference to a host query that fills it. They then read entries 1 through
 * the returned count. All creation goes through AddRegion, which builds one AddChild argument
 * list: type, name, flag switches, then shape values. The subclasses add shape readers and
 * SetBounds calls that use the same positional order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRel;
using AlleZo;

namespace LavishNavAPI.Regions
{
	public class Region : DalneVikPersistentObject
	{
		#region Constructors
		public Region(DalneVikPersistentObject Obj) : base(Obj) { }
		#endregion Constructors

		/// <summary>
		/// Each conversion queries ID again rather than storing it.
		/// </summary>
		public static implicit operator uint(Region Region)
		{
			return Region.ID;
		}

		#region Navigation
		/// <summary>
		/// Each of these reads wraps whatever GetPersistentMember returns in a new Region; Children
		/// yields one Region, not a collection.
		/// </summary>
		public Region Parent { get { return new Region(GetPersistentMember("Parent")); } }
		public Region Children { get { return new Region(GetPersistentMember("Children")); } }
		public Region Next { get { return new Region(GetPersistentMember("Next")); } }
		public Region Previous { get { return new Region(GetPersistentMember("Previous")); } }
		#endregion Navigation

		#region Members
		public uint ChildCount { get { return GetMember<uint>("ChildCount"); } }
		public uint ID { get { return GetMember<uint>("ID"); } }
		public string Name { get { return GetMember<string>("Name"); } }
		public string FQN { get { return GetMember<string>("FQN"); } }
		public string Type { get { return GetMember<string>("Type"); } }
		/// <summary>
		/// Point3f is built from the untyped member result rather than from a GetMember&lt;T&gt;
		/// value.
		/// </summary>
		public Point3f CenterPoint { get { return new Point3f(GetMember("CenterPoint")); } }

		/// <summary>
		/// The setter sends bool.ToString, which gives "True" or "False", as the single argument to
		/// SetUnique; AllPointsValid below works the same way.
		/// </summary>
		public bool Unique { get { return GetMember<bool>("Unique"); } set { ExecuteMethod("SetUnique", value.ToString()); } }
		public bool AllPointsValid { get { return GetMember<bool>("AllPointsValid"); } set { ExecuteMethod("SetAllPointsValid", value.ToString()); } }
		#endregion Members

		#region Coordinate System
		public bool IsCoordinateSystem { get { return GetMember<bool>("IsCoordinateSystem"); } }
		public Region FindRegion(string Name) { return new Region(GetPersistentMember("FindRegion", Name)); }
		public bool AddToGroup(string GroupName) { return ExecuteMethod("AddToGroup", GroupName); }
		public Region CoordinateSystem { get { return new Region(GetPersistentMember("CoordinateSystem")); } }
		#endregion Coordinate System

		#region Connections
		/// <summary>
		/// Both overloads send one argument to the same member, so an ID is only told apart from a
		/// name by its string form; IsDescendantOf below follows the same pattern.
		/// </summary>
		public Connection Connect(uint ID) { return new Connection(GetPersistentMember("Connect", ID.ToString())); }
		public Connection Connect(string FQN) { return new Connection(GetPersistentMember("Connect", FQN)); }
		public bool IsDescendantOf(uint ID) { return GetMember<bool>("IsDescendantOf", ID.ToString()); }
		public bool IsDescendantOf(string FQN) { return GetMember<bool>("IsDescendantOf", FQN); }
		public uint ConnectionCount { get { return GetMember<uint>("ConnectionCount"); } }
		#endregion Connections

		#region Searching
		/// <summary>
		/// Coordinates are always sent in X, Y, Z order, each formatted by double.ToString.
		/// </summary>
		public Point3f NearestPoint(double X, double Y, double Z) { return new Point3f(GetMember("NearestPoint", X.ToString(), Y.ToString(), Z.ToString())); }
		public bool Contains(double X, double Y, double Z) { return GetMember<bool>("Contains", X.ToString(), Y.ToString(), Z.ToString()); }
		public Region NearestChild(double X, double Y, double Z) { return new Region(GetPersistentMember("NearestChild", X.ToString(), Y.ToString(), Z.ToString())); }
		public Region BestContainer(double X, double Y, double Z) { return new Region(GetPersistentMember("BestContainer", X.ToString(), Y.ToString(), Z.ToString())); }
		/// <summary>
		/// This overload sends only X and Y, so the host receives two coordinate arguments instead
		/// of three.
		/// </summary>
		public Region BestContainer(double X, double Y) { return new Region(GetPersistentMember("BestContainer", X.ToString(), Y.ToString())); }
		/// <summary>
		/// Radius is appended after the three coordinates.
		/// </summary>
		public Region FullContainer(double X, double Y, double Z, double Radius) { return new Region(GetPersistentMember("FullContainer", X.ToString(), Y.ToString(), Z.ToString(), Radius.ToString())); }
		#region Nearest Children
		/// <summary>
		/// Public method to retrieve up to MaxCount children nearest to the given location
		/// </summary>
		public List<Region> NearestChildren(double X, double Y, double Z, double MaxCount)
		{
			// The lock is held while the index is created, the query runs and the entries are
			// read. Because Unlock is in finally, it is released on every early null return and on
			// an exception.
			Frame.Lock();
			try
			{
				DalneVikObject ResultList = DalneVik.Objects.NewObject("index:lnavregionref");
				if (ResultList == null)
					return null;

				// The argument order differs from the parameter order: index reference, MaxCount,
				// then X, Y, Z. MaxCount is a double sent as text, so 5.0 becomes "5".
				int Count = GetMember<int>("NearestChildren", ResultList.GetLSReference(), MaxCount.ToString(), X.ToString(), Y.ToString(), Z.ToString());

				// A count of zero or less gives null, not an empty list, so callers must check for
				// null.
				if (Count <= 0)
					return null;

				List<Region> Ret = new List<Region>(Count);

				// Start at 1 instead of zero, due to DalneVik Indexes
				for (int i = 1; i <= Count; i++)
					Ret.Add(new Region(ResultList.GetIndex(i.ToString()).GetPersistentMember("Region")));

				return Ret;
			}
			finally
			{
				Frame.Unlock();
			}
		}
		/// <summary>
		/// Public method to retrieve the descendants within MaxDist of the given location
		/// </summary>
		public List<Region> DescendantsWithin(double X, double Y, double Z, double MaxDist)
		{
			Frame.Lock();
			try
			{
				DalneVikObject ResultList = DalneVik.Objects.NewObject("index:lnavregionref");
				if (ResultList == null)
					return null;

				// The argument layout matches NearestChildren, with MaxDist in place of MaxCount.
				// Only the member name distinguishes this query from ChildrenWithin.
				int Count = GetMember<int>("DescendantsWithin", ResultList.GetLSReference(), MaxDist.ToString(), X.ToString(), Y.ToString(), Z.ToString());

				if (Count <= 0)
					return null;

				List<Region> Ret = new List<Region>(Count);

				// Start at 1 instead of zero, due to DalneVik Indexes
				for (int i = 1; i <= Count; i++)
					Ret.Add(new Region(ResultList.GetIndex(i.ToString()).GetPersistentMember("Region")));

				return Ret;
			}
			finally
			{
				Frame.Unlock();
			}
		}
		/// <summary>
		/// Public method to retrieve the children within MaxDist of the given location
		/// </summary>
		public List<Region> ChildrenWithin(double X, double Y, double Z, double MaxDist)
		{
			Frame.Lock();
			try
			{
				DalneVikObject ResultList = DalneVik.Objects.NewObject("index:lnavregionref");
				if (ResultList == null)
					return null;

				// Same layout and index handling as DescendantsWithin, through the ChildrenWithin
				// member.
				int Count = GetMember<int>("ChildrenWithin", ResultList.GetLSReference(), MaxDist.ToString(), X.ToString(), Y.ToString(), Z.ToString());

				if (Count <= 0)
					return null;

				List<Region> Ret = new List<Region>(Count);

				// Start at 1 instead of zero, due to DalneVik Indexes
				for (int i = 1; i <= Count; i++)
					Ret.Add(new Region(ResultList.GetIndex(i.ToString()).GetPersistentMember("Region")));

				return Ret;
			}
			finally
			{
				Frame.Unlock();
			}
		}
		#endregion Nearest Children
		#endregion Searching

		#region Custom
		/// <summary>
		/// Custom values are read through the Custom member, keyed by Name, and converted to T by
		/// GetMember.
		/// </summary>
		public T GetCustom<T>(string Name) { return GetMember<T>("Custom", Name); }
		public bool SetCustom(string Name, string Value) { return ExecuteMethod("SetCustom", Name, Value); }
		public bool UnsetCustom(string Name) { return ExecuteMethod("UnsetCustom", Name); }
		#endregion Custom

		#region Connections
		/// <summary>
		/// The overloads mirror Connect: an ID is sent as its string form, an FQN as is.
		/// </summary>
		public Connection GetConnection(uint ID) { return new Connection(GetPersistentMember("GetConnection", ID.ToString())); }
		public Connection GetConnection(string FQN) { return new Connection(GetPersistentMember("GetConnection", FQN)); }

		/// <summary>
		/// Gives back null when GetConnectionIterator reports failure. Otherwise the caller
		/// receives the iterator the host has bound.
		/// </summary>
		public DalneVikIterator NewConnectionIterator()
		{
			Frame.Lock();
			try
			{
				DalneVikIterator Iterator = new DalneVikIterator(DalneVik.Objects.NewObject("iterator"));

				// The host receives the iterator's DalneVik reference and binds it to this
				// region's connections.
				if (!ExecuteMethod("GetConnectionIterator", Iterator.GetLSReference()))
					return null;

				return Iterator;
			}
			finally
			{
				Frame.Unlock();
			}
		}

		/// <summary>
		/// Public method to retrieve the connections of this region
		/// </summary>
		public List<Connection> GetConnections()
		{
			Frame.Lock();
			try
			{
				// This uses a connection-reference index type, and each entry's Connection member
				// is wrapped rather than a Region member.
				DalneVikObject ResultList = DalneVik.Objects.NewObject("index:lnavconnectionref");
				if (ResultList == null)
					return null;

				// Unlike the spatial searches, this query takes only the index reference.
				int Count = GetMember<int>("GetConnectionList", ResultList.GetLSReference());

				// No connections produces null rather than an empty list.
				if (Count <= 0)
					return null;

				List<Connection> Ret = new List<Connection>(Count);

				// Start at 1 instead of zero, due to DalneVik Indexes
				for (int i = 1; i <= Count; i++)
					Ret.Add(new Connection(ResultList.GetIndex(i.ToString()).GetPersistentMember("Connection")));

				return Ret;
			}
			finally
			{
				Frame.Unlock();
			}
		}

		#region Import/Export
		public bool ImportXML(string Filename) { return ExecuteMethod("Import", Filename); }
		/// <summary>
		/// The "-lso" switch before the filename selects the other format; without it the host call
		/// is the same as ImportXML. The export methods below follow the same rule.
		/// </summary>
		public bool ImportLSO(string Filename) { return ExecuteMethod("Import", "-lso", Filename); }
		public bool ExportXML(string Filename) { return ExecuteMethod("Export", Filename); }
		public bool ExportLSO(string Filename) { return ExecuteMethod("Export", "-lso", Filename); }

		public bool ExportXML(string Filename, bool bChildrenOnly) {
			// bChildrenOnly switches to the ExportChildren member; the arguments stay the same.
			return bChildrenOnly ? ExecuteMethod("ExportChildren", Filename) : ExecuteMethod("Export", Filename);
		}
		public bool ExportLSO(string Filename, bool bChildrenOnly)
		{
			return bChildrenOnly ? ExecuteMethod("ExportChildren", "-lso", Filename) : ExecuteMethod("Export", "-lso", Filename);
		}
		#endregion Import/Export
		#endregion Connections

		#region Creation
		#region Basic Creation Methods
		public void Clear() { ExecuteMethod("Clear"); }
		/// <summary>
		/// The remove request goes out before Invalidate, while this wrapper still refers to the
		/// object.
		/// </summary>
		public void Remove() { ExecuteMethod("Remove"); Invalidate(); }

		/// <summary>
		/// Builds the positional AddChild argument list. Flags are tested in a fixed order, Unique,
		/// then CoordinateSystem, then AllPointsValid, so any combination produces its switches in
		/// that order. Example: AddRadius("radius", "r1", 1, 2, 3, 10, RegionFlags.Unique) yields
		/// "radius", "r1", "-unique", "10", "1", "2", "3".
		/// </summary>
		internal DalneVikPersistentObject AddRegion(string Type, string Name, RegionFlags Flags, params string[] TypeSpecifics)
		{
			List<string> Params = new List<string>();
			
			// Insert Type and Name as first two parameters
			Params.Add(Type);
			Params.Add(Name);

			if ((Flags & RegionFlags.Unique) == RegionFlags.Unique)
				Params.Add("-unique");
			if ((Flags & RegionFlags.CoordinateSystem) == RegionFlags.CoordinateSystem)
				Params.Add("-coordinatesystem");
			if ((Flags & RegionFlags.AllPointsValid) == RegionFlags.AllPointsValid)
				Params.Add("-allpointsvalid");

			// Add all TypeSpecifics parameters at end (i.e. radius location, box l,w,h, triangle point1, point2, point3)
			Params.AddRange(TypeSpecifics);

			// The raw child is returned as a plain DalneVikPersistentObject; the public Add
			// methods wrap it in the matching shape class.
			return new DalneVikPersistentObject(GetPersistentMember("AddChild", Params.ToArray()));
		}

		internal DalneVikPersistentObject AddPoint(string Type, string Name, double X, double Y, double Z, RegionFlags Flags)
		{
			return AddRegion(Type, Name, Flags, X.ToString(), Y.ToString(), Z.ToString());
		}
		internal DalneVikPersistentObject AddRadius(string Type, string Name, double X, double Y, double Z, double Radius, RegionFlags Flags)
		{
			// Radius is sent before the coordinates here, unlike AddPoint, which sends only X, Y,
			// Z.
			return AddRegion(Type, Name, Flags, Radius.ToString(), X.ToString(), Y.ToString(), Z.ToString());
		}
		#endregion Basic Creation Methods

		#region Derived Creation Methods
		public Point AddPoint(string Name, double X, double Y, double Z, RegionFlags Flags)
		{
			return new Point(AddPoint("point", Name, X, Y, Z, Flags));
		}
		public Point AddPoint(double X, double Y, double Z, RegionFlags Flags)
		{
			// Overloads without a name pass "auto" as the name argument.
			return new Point(AddPoint("point", "auto", X, Y, Z, Flags));
		}

		public Universe AddUniverse(string Name, RegionFlags Flags)
		{
			// Overloads without coordinates place the region at 0, 0, 0; AddAggregate does the
			// same.
			return new Universe(AddPoint("universe", Name, 0, 0, 0, Flags));
		}
		public Universe AddUniverse(string Name, double X, double Y, double Z, RegionFlags Flags)
		{
			return new Universe(AddPoint("universe", Name, X, Y, Z, Flags));
		}
		public Universe AddUniverse(RegionFlags Flags)
		{
			return new Universe(AddPoint("universe", "auto", 0, 0, 0, Flags));
		}
		public Universe AddUniverse(double X, double Y, double Z, RegionFlags Flags)
		{
			return new Universe(AddPoint("universe", "auto", X, Y, Z, Flags));
		}
		public Aggregate AddAggregate(string Name, RegionFlags Flags)
		{
			return new Aggregate(AddPoint("aggregate", Name, 0, 0, 0, Flags));
		}
		public Aggregate AddAggregate(string Name, double X, double Y, double Z, RegionFlags Flags)
		{
			return new Aggregate(AddPoint("aggregate", Name, X, Y, Z, Flags));
		}
		public Aggregate AddAggregate(RegionFlags Flags)
		{
			return new Aggregate(AddPoint("aggregate", "auto", 0, 0, 0, Flags));
		}
		public Aggregate AddAggregate(double X, double Y, double Z, RegionFlags Flags)
		{
			return new Aggregate(AddPoint("aggregate", "auto", X, Y, Z, Flags));
		}

		public Radius AddRadius(string Name, double X, double Y, double Z, double Radius, RegionFlags Flags)
		{
			return new Radius(AddRadius("radius", Name, X, Y, Z, Radius, Flags));
		}
		public Radius AddRadius(double X, double Y, double Z, double Radius, RegionFlags Flags)
		{
			return new Radius(AddRadius("radius", "auto", X, Y, Z, Radius, Flags));
		}

		public Sphere AddSphere(string Name, double X, double Y, double Z, double Radius, RegionFlags Flags)
		{
			// Sphere and radius creation differ only in the type string.
			return new Sphere(AddRadius("sphere", Name, X, Y, Z, Radius, Flags));
		}
		public Sphere AddSphere(double X, double Y, double Z, double Radius, RegionFlags Flags)
		{
			return new Sphere(AddRadius("sphere", "auto", X, Y, Z, Radius, Flags));
		}

		public Rect AddRect(double X1, double X2, double Y1, double Y2, RegionFlags Flags) { return AddRect("auto", X1, X2, Y1, Y2, Flags); }
		/// <summary>
		/// Values are grouped by axis, X1, X2, Y1, Y2, not by corner point; AddBox extends this
		/// with Z1, Z2.
		/// </summary>
		public Rect AddRect(string Name, double X1, double X2, double Y1, double Y2, RegionFlags Flags)
		{
			return new Rect(AddRegion("rect", Name, Flags, X1.ToString(), X2.ToString(), Y1.ToString(), Y2.ToString()));
		}

		public Box AddBox(double X1, double X2, double Y1, double Y2, double Z1, double Z2, RegionFlags Flags) { return AddBox("auto", X1, X2, Y1, Y2, Z1, Z2, Flags); }
		public Box AddBox(string Name, double X1, double X2, double Y1, double Y2, double Z1, double Z2, RegionFlags Flags)
		{
			return new Box(AddRegion("box", Name, Flags, X1.ToString(), X2.ToString(), Y1.ToString(), Y2.ToString(), Z1.ToString(), Z2.ToString()));
		}

		public Triangle AddTriangle(double X1, double Y1, double Z1,
			double X2, double Y2, double Z2,
			double X3, double Y3, double Z3, RegionFlags Flags)
		{
			return AddTriangle("auto", X1, Y1, Z1, X2, Y2, Z2, X3, Y3, Z3, Flags);
		}
		public Triangle AddTriangle(string Name, double X1, double Y1, double Z1,
			double X2, double Y2, double Z2,
			double X3, double Y3, double Z3, RegionFlags Flags)
		{
			// Triangle values are grouped by vertex, X, Y, Z for each of three points.
			return new Triangle(AddRegion("triangle", Name, Flags, X1.ToString(), Y1.ToString(), Z1.ToString(),
				X2.ToString(), Y2.ToString(), Z2.ToString(),
				X3.ToString(), Y3.ToString(), Z3.ToString()));
		}

		public Prism AddPrism(double X1, double Y1, double Z1,
			double X2, double Y2, double Z2,
			double X3, double Y3, double Z3, RegionFlags Flags)
		{
			return AddPrism("auto", X1, Y1, Z1, X2, Y2, Z2, X3, Y3, Z3, Flags);
		}
		public Prism AddPrism(string Name, double X1, double Y1, double Z1,
			double X2, double Y2, double Z2,
			double X3, double Y3, double Z3, RegionFlags Flags)
		{
			// Prism takes the same nine vertex values as a triangle but the type string "prism",
			// and it is wrapped in Prism, which derives from Point.
			return new Prism(AddRegion("prism", Name, Flags, X1.ToString(), Y1.ToString(), Z1.ToString(),
				X2.ToString(), Y2.ToString(), Z2.ToString(),
				X3.ToString(), Y3.ToString(), Z3.ToString()));
		}
		#endregion Derived Creation Methods
		#endregion Creation Methods
	}

	public class Point : Region
	{
		public Point(DalneVikPersistentObject Obj) : base(Obj) { }
		public Point3f Pt { get { return new Point3f(GetMember("Point")); } }
		/// <summary>
		/// Uses the SetBounds member with three coordinates; the location is read back through the
		/// Point member.
		/// </summary>
		public bool SetPoint(double X, double Y, double Z) { return ExecuteMethod("SetBounds", X.ToString(), Y.ToString(), Z.ToString()); }
	}

	public class Universe : Point
	{
		public Universe(DalneVikPersistentObject Obj) : base(Obj) { }
	}
	public class Aggregate : Point
	{
		public Aggregate(DalneVikPersistentObject Obj) : base(Obj) { }
	}

	public class Radius : Point
	{
		public Radius(DalneVikPersistentObject Obj) : base(Obj) { }
		public double Size { get { return GetMember<double>("Radius"); } }
		/// <summary>
		/// Sends X, Y, Z, then the radius, while AddRadius sends the radius first. Size reads the
		/// Radius member.
		/// </summary>
		public bool SetBounds(double X, double Y, double Z, double Radius)
		{
			return ExecuteMethod("SetBounds", X.ToString(), Y.ToString(), Z.ToString(), Radius.ToString());
		}
	}

	public class Rect : Region
	{
		public Rect(DalneVikPersistentObject Obj) : base(Obj) { }
		public double X1 { get { return GetMember<double>("X1"); } }
		public double X2 { get { return GetMember<double>("X2"); } }
		public double Y1 { get { return GetMember<double>("Y1"); } }
		public double Y2 { get { return GetMember<double>("Y2"); } }
		/// <summary>
		/// Bounds are sent in the same axis-paired order used by AddRect.
		/// </summary>
		public bool SetBounds(double X1, double X2, double Y1, double Y2)
		{
			return ExecuteMethod("SetBounds", X1.ToString(), X2.ToString(), Y1.ToString(), Y2.ToString());
		}
	}

	public class Triangle : Region
	{
		public Triangle(DalneVikPersistentObject Obj) : base(Obj) { }
		/// <summary>
		/// Index is sent as text to the Point member, and the result is wrapped in Point3f.
		/// </summary>
		public Point3f GetPoint(uint Index) { return new Point3f(GetMember("Point", Index.ToString())); }
		public bool SetBounds(double X1, double Y1, double Z1,
			double X2, double Y2, double Z2,
			double X3, double Y3, double Z3)
		{
			return ExecuteMethod("SetBounds", X1.ToString(), Y1.ToString(), Z1.ToString(),
				X2.ToString(), Y2.ToString(), Z2.ToString(),
				X3.ToString(), Y3.ToString(), Z3.ToString());
		}
	}

	/// <summary>
	/// Sphere inherits Size and SetBounds from Radius and only changes the wrapper type.
	/// </summary>
	public class Sphere : Radius
	{
		public Sphere(DalneVikPersistentObject Obj) : base(Obj) { }
	}

	public class Box : Rect
	{
		public Box(DalneVikPersistentObject Obj) : base(Obj) { }
		public double Z1 { get { return GetMember<double>("Z1"); } }
		public double Z2 { get { return GetMember<double>("Z2"); } }
		/// <summary>
		/// Adds Z1, Z2 after the inherited rectangle bounds, matching the AddBox argument order.
		/// </summary>
		public bool SetBounds(double X1, double X2, double Y1, double Y2, double Z1, double Z2)
		{
			return ExecuteMethod("SetBounds", X1.ToString(), X2.ToString(), Y1.ToString(), Y2.ToString(), Z1.ToString(), Z2.ToString());
		}
	}

	public class Prism : Point
	{
		public Prism(DalneVikPersistentObject Obj) : base(Obj) { }
	}
}
