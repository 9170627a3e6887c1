// Stand-in for the host program's object layer, not the host itself (see README): host-side objects are kept in
// memory, found by the text of their references, and answer by name with their arguments as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalraRel
{
	/// <summary>
	/// A host-side object: answers a member, or runs a method and answers true or false.
	/// </summary>
	internal abstract class HostObject
	{
		static readonly Dictionary<string, WeakReference> References = new Dictionary<string, WeakReference>();
		string Reference;

		/// <summary>
		/// Answers the member or method of that name, or null where there is none.
		/// </summary>
		internal abstract object Call(string Name, string[] Args);

		internal string GetReference()
		{
			lock (References)
			{
				if (Reference == null)
				{
					Reference = "@" + (References.Count + 1);
					References[Reference] = new WeakReference(this);
				}
				return Reference;
			}
		}

		internal static T Find<T>(string Reference) where T : HostObject
		{
			lock (References)
			{
				WeakReference Found;
				return Reference != null && References.TryGetValue(Reference, out Found) ? Found.Target as T : null;
			}
		}

		/// <summary>
		/// Numbers arrive as the wrappers' ToString text, in the current culture.
		/// </summary>
		internal static double Number(string Text) { return double.Parse(Text, CultureInfo.CurrentCulture); }

		/// <summary>
		/// The point given by the arguments from First on; without a Z, Z is NaN and left out of every test.
		/// </summary>
		internal static double[] Point(string[] Args, int First)
		{
			return new[] { Number(Args[First]), Number(Args[First + 1]), Args.Length > First + 2 ? Number(Args[First + 2]) : double.NaN };
		}

		/// <summary>
		/// Distance between two points, over the axes that both give.
		/// </summary>
		internal static double Distance(double[] A, double[] B)
		{
			return Math.Sqrt(Enumerable.Range(0, 3).Sum(i => double.IsNaN(A[i] - B[i]) ? 0 : (A[i] - B[i]) * (A[i] - B[i])));
		}
	}

	/// <summary>
	/// Wraps one host-side object, or none: a wrapper of none answers default values and false.
	/// </summary>
	public class DalneVikObject
	{
		internal HostObject Target;

		public DalneVikObject(DalneVikObject Obj)
		{
			if (Obj != null)
				Target = Obj.Target;
		}

		internal DalneVikObject(HostObject Target) { this.Target = Target; }

		object Call(string Name, string[] Args) { return Target == null ? null : Target.Call(Name, Args); }

		public T GetMember<T>(string Member, params string[] Args)
		{
			object Value = Call(Member, Args);
			if (Value == null)
				return default(T);
			return Value is T ? (T)Value : (T)Convert.ChangeType(Value, typeof(T), CultureInfo.CurrentCulture);
		}

		public DalneVikObject GetMember(string Member, params string[] Args) { return new DalneVikObject(Call(Member, Args) as HostObject); }
		public DalneVikPersistentObject GetPersistentMember(string Member, params string[] Args) { return new DalneVikPersistentObject(Call(Member, Args) as HostObject); }
		public bool ExecuteMethod(string Method, params string[] Args) { return true.Equals(Call(Method, Args)); }
		/// <summary>
		/// An entry of an index object, counted from 1.
		/// </summary>
		public DalneVikObject GetIndex(string Index) { return GetMember("GetIndex", Index); }
		public string GetLSReference() { return Target == null ? "" : Target.GetReference(); }
	}

	public class DalneVikPersistentObject : DalneVikObject
	{
		public DalneVikPersistentObject(DalneVikPersistentObject Obj) : base(Obj) { }
		internal DalneVikPersistentObject(HostObject Target) : base(Target) { }
		/// <summary>
		/// Lets go of the object, so the wrapper answers as one of none.
		/// </summary>
		public void Invalidate() { Target = null; }
	}

	/// <summary>
	/// An iterator object; a user steps it with ExecuteMethod("First") and ExecuteMethod("Next") and reads GetMember("Value").
	/// </summary>
	public class DalneVikIterator : DalneVikObject
	{
		public DalneVikIterator(DalneVikObject Obj) : base(Obj) { }
	}

	public static class DalneVik
	{
		public static class Objects
		{
			public static DalneVikPersistentObject GetPersistentObject(string Name)
			{
				return Name == "LavishNav" ? new DalneVikPersistentObject(Navigation.Instance) : null;
			}

			/// <summary>
			/// Makes a new object of a type the host knows, else gives null.
			/// </summary>
			public static DalneVikObject NewObject(string Type)
			{
				switch (Type)
				{
					case "lnavpath": return new DalneVikObject(new HostPath());
					case "lnavregiongroup": return new DalneVikObject(new HostGroup());
					case "astarpathfinder": return new DalneVikObject(new HostPathfinder("AStar"));
					case "dijkstrapathfinder": return new DalneVikObject(new HostPathfinder("Dijkstra"));
					case "index:lnavregionref":
					case "index:lnavconnectionref": return new DalneVikObject(new HostIndex());
					case "iterator": return new DalneVikObject(new HostIterator());
				}
				return null;
			}

			public static DalneVikObject GetObject(string Type, string Name)
			{
				HostGroup Group;
				return Type == "LNavRegionGroup" && Navigation.Groups.TryGetValue(Name, out Group) ? new DalneVikObject(Group) : null;
			}
		}
	}
}
