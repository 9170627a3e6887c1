/*
 * Checks the region side of the navigation library: building a tree of shaped regions, reading and
 * changing their bounds and flags, querying it by point, custom values, export and import, and the
 * naming rules. Each test adds its own universe to one shared tree under a name no other test
 * uses, so regions from other tests never answer its lookups by FQN.
 */
using System.Linq;
using LavishNavAPI;
using LavishNavAPI.Regions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The navigation object and region trees, through the library's classes against the host stand-in.
	/// </summary>
	public class RegionTests
	{
		readonly LavishNav Nav = new LavishNav();

		[Fact]
		public void NavigationObjectFindsRegionsByIDAndFQN()
		{
			Universe World = Nav.Tree.AddUniverse("NavWorld", RegionFlags.Unique);
			Assert.True(Nav.Version > 0);
			Assert.Equal("universe", Nav.Tree.Type);
			Assert.Equal("NavWorld", Nav.GetRegion(World.ID).FQN);
			Assert.Equal(World.ID, Nav.GetRegion("NavWorld").ID);
			Assert.True(Nav.IsValidName("Box"));
			Assert.False(Nav.IsValidName("A.B"));
		}

		[Fact]
		public void RegionTreeIsBuiltReadChangedAndRemoved()
		{
			Universe World = Nav.Tree.AddUniverse("TreeWorld", RegionFlags.CoordinateSystem);
			Point Spot = World.AddPoint(1, 2, 3, RegionFlags.AllPointsValid);
			Aggregate Group = World.AddAggregate("Group", 4, 5, 6, 0);
			Radius Ring = World.AddRadius("Ring", 1, 2, 3, 4, 0);
			Sphere Ball = Group.AddSphere("Ball", 0, 0, 0, 2, RegionFlags.Unique);
			Rect Field = World.AddRect("Field", 0, 4, 0, 2, 0);
			Box Crate = World.AddBox("Crate", 0, 1, 0, 2, 0, 3, 0);
			Triangle Slope = World.AddTriangle("Slope", 0, 0, 0, 3, 0, 0, 0, 3, 0, 0);
			Prism Wedge = World.AddPrism("Wedge", 0, 0, 0, 3, 0, 1, 0, 3, 2, 0);
			Assert.IsType<Aggregate>(Group.AddAggregate("Pool", 0));
			Assert.Equal(new[] { "point", "aggregate", "radius", "rect", "box", "triangle", "prism" }, new Region[] { Spot, Group, Ring, Field, Crate, Slope, Wedge }.Select(Region => Region.Type));
			Assert.Equal("TreeWorld.Group.Ball", Ball.FQN);
			// Spot was added without a name, so the test only expects a generated one that begins
			// with its type.
			Assert.StartsWith("point", Spot.Name);
			Assert.Equal(3, Spot.Pt.Z);
			Assert.Equal(4, Ring.Size);
			Assert.Equal(new[] { 0.0, 1, 0, 2, 0, 3 }, new[] { Crate.X1, Crate.X2, Crate.Y1, Crate.Y2, Crate.Z1, Crate.Z2 });
			Assert.Equal(3, Slope.GetPoint(2).X);
			// The count of 7 takes only direct children, since Ball and Pool sit under Group.
			Assert.Equal(7u, World.ChildCount);

			Assert.True(Ring.SetBounds(5, 6, 7, 8));
			Assert.True(Field.SetBounds(1, 2, 3, 4));
			Assert.True(Spot.SetPoint(9, 9, 9));
			Assert.True(Slope.SetBounds(0, 0, 0, 6, 0, 0, 0, 6, 0));
			// Traced: Ring's first value is X and its last is the size, giving X 5 and size 8.
			// Field's order is X1, X2, Y1, Y2, so Y1 is 3. Slope's third corner becomes (0, 6, 0).
			Assert.Equal(new[] { 8.0, 5, 3, 9, 6 }, new[] { Ring.Size, Ring.Pt.X, Field.Y1, Spot.Pt.Y, Slope.GetPoint(3).Y });
			// The centre is the mean of the corners: ((0+6+0)/3, (0+0+6)/3, 0) gives (2, 2, 0).
			Assert.Equal(new[] { 2.0f, 2, 0 }, new[] { Slope.CenterPoint.X, Slope.CenterPoint.Y, Slope.CenterPoint.Z });

			// Siblings are expected in the order they were added: Spot first, then Group, then
			// Ring.
			Assert.Equal(Spot.ID, World.Children.ID);
			Assert.Equal(Ring.ID, Group.Next.ID);
			Assert.Equal(Spot.ID, Group.Previous.ID);
			Assert.Equal(World.ID, Group.Parent.ID);
			Assert.Equal(Ball.ID, World.FindRegion("Ball").ID);
			Assert.True(Ball.IsDescendantOf(World.ID) && Ball.IsDescendantOf("TreeWorld.Group"));
			Assert.False(World.IsDescendantOf(Ball.FQN));
			Assert.True(Ball.Unique && Spot.AllPointsValid && World.IsCoordinateSystem && !Group.IsCoordinateSystem);
			// World carries the CoordinateSystem flag and Group does not, so Ball's coordinate
			// system is World.
			Assert.Equal(World.ID, Ball.CoordinateSystem.ID);
			Ball.Unique = false;
			Spot.AllPointsValid = false;
			Assert.False(Ball.Unique || Spot.AllPointsValid);

			uint BallID = Ball.ID;
			// Clearing Group drops Ball, so looking up its ID gives ID 0. Removing Crate zeroes
			// its own ID and leaves World with 6 children.
			Group.Clear();
			Assert.Equal(0u, Nav.GetRegion(BallID).ID);
			Crate.Remove();
			Assert.Equal(0u, Crate.ID);
			Assert.Equal(0u, Nav.GetRegion("TreeWorld.Crate").ID);
			Assert.Equal(6u, World.ChildCount);
		}

		[Fact]
		public void SpatialQueriesAnswerFromTheShapes()
		{
			Universe World = Nav.Tree.AddUniverse("SpaceWorld", 0);
			Box Crate = World.AddBox("Crate", 0, 10, 0, 10, 0, 10, 0);
			Sphere Ball = Crate.AddSphere("Ball", 5, 5, 5, 2, 0);
			Triangle Slope = World.AddTriangle("Slope", 20, 0, 0, 30, 0, 0, 20, 10, 0, 0);
			Prism Wedge = World.AddPrism("Wedge", 40, 0, 0, 50, 0, 5, 40, 10, 0, 0);
			Radius Ring = World.AddRadius("Ring", 0, 30, 0, 3, 0);

			// Slope and Ring are expected to hold points whose Z is far from theirs (99 and -50),
			// so they test only X and Y. Crate does test Z, so Z 11 falls outside its 0 to 10.
			Assert.True(Crate.Contains(1, 1, 1) && Ball.Contains(6, 5, 5) && Slope.Contains(21, 1, 99) && Ring.Contains(1, 31, -50));
			Assert.False(Ball.Contains(8, 5, 5) || Slope.Contains(29, 9, 0) || Wedge.Contains(41, 1, 6) || Crate.Contains(1, 1, 11));
			// Nearest points land on the surface: from (15,5,5) Crate's face is at X 10, and from
			// (5,5,0) Ball is met at Z 3, its centre Z 5 less radius 2.
			Assert.Equal(10, Crate.NearestPoint(15, 5, 5).X);
			Assert.Equal(3, Ball.NearestPoint(5, 5, 0).Z);
			Assert.Equal(Slope.ID, World.NearestChild(31, 1, 0).ID);

			// The deepest region holding the point is expected, and World itself when no child
			// holds it. The two-value call leaves Z out.
			Assert.Equal(Ball.ID, World.BestContainer(5, 5, 5).ID);
			Assert.Equal(Crate.ID, World.BestContainer(1, 1, 1).ID);
			Assert.Equal(Ball.ID, World.BestContainer(5, 6).ID);
			Assert.Equal(World.ID, World.BestContainer(100, 100, 100).ID);
			// The sphere of the given radius must fit inside the region: radius 1 about (5,5,5)
			// fits in Ball of radius 2, while radius 3 does not but fits within Crate's 0 to 10.
			Assert.Equal(Ball.ID, World.FullContainer(5, 5, 5, 1).ID);
			Assert.Equal(Crate.ID, World.FullContainer(5, 5, 5, 3).ID);

			// From (19,1,0), Slope's corner (20,0,0) is about 1.4 away and Crate's face at X 10 is
			// 9 away, while Ring is about 29 away.
			Assert.Equal(new[] { "Slope", "Crate" }, World.NearestChildren(19, 1, 0, 2).Select(Region => Region.Name));
			Assert.Equal(new[] { "Ring", "Crate" }, World.ChildrenWithin(5, 20, 5, 15).Select(Region => Region.Name));
			// From (5,5,8), Crate contains the point, and Ball's surface at Z 7 is 1 away, inside
			// 1.5.
			Assert.Equal(new[] { "Crate", "Ball" }, World.DescendantsWithin(5, 5, 8, 1.5).Select(Region => Region.Name));
		}

		[Fact]
		public void CustomValuesAreSetReadAndUnset()
		{
			Universe World = Nav.Tree.AddUniverse("CustomWorld", 0);
			Point Spot = World.AddPoint("Spot", 0, 0, 0, 0);
			Connection Link = World.Connect(Spot.ID);
			Assert.True(Spot.SetCustom("Level", "7") && Link.SetCustom("Kind", "door"));
			// Values are set as text and read back converted, so "7" comes back as the int 7. Once
			// unset, a read gives null.
			Assert.Equal(7, Spot.GetCustom<int>("Level"));
			Assert.Equal("door", Link.GetCustom<string>("Kind"));
			Assert.True(Spot.UnsetCustom("Level") && Link.UnsetCustom("Kind"));
			Assert.Null(Spot.GetCustom<string>("Level"));
			Assert.Null(Link.GetCustom<string>("Kind"));
		}

		[Fact]
		public void ExportThenImportGivesBackTheTree()
		{
			string File = System.IO.Path.GetTempFileName();
			Universe World = Nav.Tree.AddUniverse("ExportWorld", RegionFlags.CoordinateSystem);
			World.AddBox("Crate", 0, 1, 0, 2, 0, 3.5, RegionFlags.Unique).AddTriangle("Slope", 0, 0, 0, 1, 0, 0, 0, 1, 0, 0).SetCustom("Level", "7");
			Assert.True(World.ExportXML(File));
			Universe Copy = Nav.Tree.AddUniverse("ImportWorld", 0);
			Assert.True(Copy.ImportLSO(File));

			// The import puts the exported universe itself under Copy, so Crate's FQN gains
			// ImportWorld in front.
			Box Crate = new Box(Nav.GetRegion("ImportWorld.ExportWorld.Crate"));
			Triangle Slope = new Triangle(Crate.Children);
			Assert.True(new Universe(Crate.Parent).IsCoordinateSystem && Crate.Unique);
			Assert.Equal(3.5, Crate.Z2);
			Assert.Equal("triangle", Slope.Type);
			Assert.Equal(1, Slope.GetPoint(3).Y);
			Assert.Equal("7", Slope.GetCustom<string>("Level"));
		}

		[Fact]
		public void RulesTheTreeKeeps()
		{
			Universe World = Nav.Tree.AddUniverse("RuleWorld", 0);
			World.AddPoint("Spot", 0, 0, 0, RegionFlags.Unique);
			// A name already held by a Unique region cannot be reused, and a new Unique region
			// cannot take a name already in use. A dot makes a name invalid. Each refused add
			// gives a region with ID 0.
			Assert.Equal(0u, World.AddPoint("Spot", 1, 1, 1, 0).ID);
			World.AddPoint("Plain", 0, 0, 0, 0);
			Assert.NotEqual(0u, World.AddPoint("Plain", 1, 1, 1, 0).ID);
			Assert.Equal(0u, World.AddPoint("Plain", 2, 2, 2, RegionFlags.Unique).ID);
			Assert.Equal(0u, World.AddPoint("A.B", 0, 0, 0, 0).ID);

			// A query on a universe with no children gives null, not an empty list.
			Assert.Null(World.AddUniverse("Empty", 0).NearestChildren(0, 0, 0, 5));

			string File = System.IO.Path.GetTempFileName();
			// With true, the expectations show that only World's children travel: Copy ends with
			// as many children as World, including Empty, and holds no region named RuleWorld.
			Assert.True(World.ExportXML(File, true));
			Universe Copy = Nav.Tree.AddUniverse("RuleCopy", 0);
			Assert.True(Copy.ImportXML(File));
			Assert.Equal(World.ChildCount, Copy.ChildCount);
			Assert.Equal(0u, Copy.FindRegion("RuleWorld").ID);
		}
	}
}
