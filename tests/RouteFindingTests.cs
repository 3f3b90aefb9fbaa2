/*
 * Builds small node graphs on a map with two floors and four destinations. It checks the routes,
 * floors, instructions and distances that FindPath returns. Each test adds nodes with Node and
 * edges with Edge, then calls Find with destination ids; a destination is reached through the
 * nodes whose DestinationReference names it. Instructions come from the sample itinerary string
 * tables loaded in the constructor, with the map registered in VDPathDescriptor. xUnit makes a new
 * instance for each test, so each test starts from an empty graph.
 */
using System.Collections.Generic;
using File = System.IO.File;
using Path = VDMapUtils.Map.Path;
using System.Linq;
using UnityEngine;
using VDMapUtils;
using VDMapUtils.Map;
using VDConstants;
using VDUtils;
using Xunit;

public class RouteFindingTests
{
    private readonly MapDataJsonLight _map = new MapDataJsonLight();

    public RouteFindingTests()
    {
        // The floor names are 0 and 1. Every floor and destination text has its French translation
        // first and its English one second.
        _map.Building = new BuildingJson
        {
            Destinations = new Dictionary<int, DestinationLightJson>(),
            Floors = new[] { new FloorLightJson { TextResource = Texts("0", "ground") }, new FloorLightJson { TextResource = Texts("1", "first") } },
            NodePoints = new Dictionary<int, NodePoint>(),
            PathEdges = new Dictionary<int, Path>()
        };
        for (int id = 1; id <= 4; id++)
        {
            var destination = new DestinationLightJson { Id = id, Categories = new int[0], TextResource = Texts("d" + id, "shop " + id) };
            // Every destination points to a shape on floor 0 whose id is 40 plus the destination's
            // own id.
            destination.ShapeIndexes.ActualShapeList = new List<ShapeId> { new ShapeId { FloorId = 0, Id = 40 + id } };
            _map.Building.Destinations[id] = destination;
        }
        // The itinerary and map data are static in VDPathDescriptor, so each test sets them again.
        VDPathDescriptor.SetItinerary(File.ReadAllText(Paths.MapData("Itinerary", "itinerary.json")), null);
        VDPathDescriptor.SetMapData(_map);
    }

    private static Resource Texts(string name, string text)
    {
        return new Resource { Name = name, Translations = new[] { new ResourceCombo { Text = text + " fr" }, new ResourceCombo { Text = text + " en" } } };
    }

    private void Node(int id, int floor, float x, float y, float z, params int[] destinations)
    {
        _map.Building.NodePoints[id] = new NodePoint { Id = id, Name = "n" + id, Floor = floor, Position = new Vector3(x, y, z), DestinationReference = destinations.ToList() };
    }

    private void Edge(int start, int finish, DirectionOption direction = DirectionOption.BothWays)
    {
        // Ids follow creation order from 1, so PathEdges[1] is the first edge a test added.
        int id = _map.Building.PathEdges.Count + 1;
        _map.Building.PathEdges[id] = new Path { Id = id, StartPointId = start, FinishPointId = finish, PathDirection = direction };
    }

    /// <summary>
    /// Filled by Find through FindPath's distances output.
    /// </summary>
    private List<float> _distances;

    /// <summary>
    /// Find takes destination ids, not node ids, and discards the outputs the tests do not check.
    /// </summary>
    private PathwayPoint[] Find(int start, int end, out int[] floors, out List<List<string>> instructions, out float distance)
    {
        int? shapeId;
        List<List<string>> sms;
        int[] shapeIds;
        int remarkable;
        return _map.FindPath(start, end, out shapeId, out instructions, out sms, out floors, out shapeIds, out distance, out _distances, out remarkable, true, true);
    }

    [Fact]
    public void ShorterOfTwoWaysWins()
    {
        Node(1, 0, 0, 0, 0, 1);
        Node(2, 0, 10, 0, 0);
        Node(3, 0, 0, 0, 30);
        Node(4, 0, 10, 0, 10, 2);
        // Via node 3 the way is 30 plus √500 ≈ 22.36, about 52.36 in all. Via node 2 it is 10 plus
        // 10, so the expected route is 1, 2, 4 with distance 20.
        Edge(1, 3);
        Edge(3, 4);
        Edge(1, 2);
        Edge(2, 4);
        int[] floors;
        List<List<string>> instructions;
        float distance;

        PathwayPoint[] route = Find(1, 2, out floors, out instructions, out distance);

        Assert.Equal(new[] { 1, 2, 4 }, route.Select(p => p.NodeId));
        Assert.Equal(20f, distance, 3);
        Assert.Equal(new[] { 0 }, floors);
        // Both ends of the route are marked Remarkable, and the last French instruction names the
        // arrival shop.
        Assert.True(route.First().Remarkable && route.Last().Remarkable);
        Assert.StartsWith("Vous êtes arrivé à shop 2 fr", instructions[0].Last());
    }

    [Fact]
    public void OneWayEdgeIsNotWalkedBackwards()
    {
        Node(1, 0, 0, 0, 0, 1);
        Node(2, 0, 10, 0, 0, 2);
        Node(3, 0, 5, 0, 40);
        // Edge 1 runs only from node 1 to node 2. Going back must therefore take the detour 2, 3,
        // 1, about 80.6 units.
        Edge(1, 2, DirectionOption.StartToFinish);
        Edge(2, 3);
        Edge(3, 1);
        int[] floors;
        List<List<string>> instructions;
        float distance;

        Assert.Equal(new[] { 1, 2 }, Find(1, 2, out floors, out instructions, out distance).Select(p => p.NodeId));
        Assert.Equal(new[] { 2, 3, 1 }, Find(2, 1, out floors, out instructions, out distance).Select(p => p.NodeId));

        // Flipping the first edge to FinishToStart allows the direct step from 2 to 1.
        _map.Building.PathEdges[1].PathDirection = DirectionOption.FinishToStart;
        Assert.Equal(new[] { 2, 1 }, Find(2, 1, out floors, out instructions, out distance).Select(p => p.NodeId));
    }

    [Fact]
    public void RouteAcrossTwoFloorsListsBothAndSaysTheChange()
    {
        Node(1, 0, 0, 5, 0, 1);
        Node(2, 0, 20, 5, 0);
        Node(3, 1, 20, 45, 0);
        Node(4, 1, 20, 45, 20, 3);
        Edge(1, 2);
        Edge(2, 3);
        Edge(3, 4);
        int[] floors;
        List<List<string>> instructions;
        float distance;

        PathwayPoint[] route = Find(1, 3, out floors, out instructions, out distance);

        // The route crosses from floor 0 to floor 1, so both floors are listed, and the French and
        // English lists both say to go up.
        Assert.Equal(new[] { 1, 2, 3, 4 }, route.Select(p => p.NodeId));
        Assert.Equal(new[] { 0, 1 }, floors);
        Assert.Contains("Montez au first fr. ", instructions[0]);
        Assert.Contains("Go up to the first en. ", instructions[2]);
        // For this route, the list at index 1 is expected to equal the one at index 0.
        Assert.Equal(instructions[1], instructions[0]);
    }

    [Fact]
    public void NoRouteGivesNull()
    {
        Node(1, 0, 0, 0, 0, 1);
        Node(2, 0, 10, 0, 0, 2);
        Node(3, 0, 20, 0, 0);
        Edge(1, 3);
        int[] floors;
        List<List<string>> instructions;
        float distance;

        Assert.Null(Find(1, 2, out floors, out instructions, out distance));
        // Destination 4 has no node at all. The outputs are then empty, with a distance of zero.
        Assert.Null(Find(1, 4, out floors, out instructions, out distance));
        Assert.Empty(floors);
        Assert.Empty(instructions);
        Assert.Equal(0f, distance);
    }

    [Fact]
    public void ATurnAfterAStraightRunStartsItsOwnDistance()
    {
        // The route runs 30 units along X, then turns to run 20 along Z. The second instruction
        // list holds three entries, and the distances are expected as 20 and 20.
        Node(1, 0, 0, 0, 0, 1);
        Node(2, 0, 10, 0, 0);
        Node(3, 0, 20, 0, 0);
        Node(4, 0, 30, 0, 0);
        Node(5, 0, 30, 0, 10);
        Node(6, 0, 30, 0, 20, 2);
        for (int id = 1; id < 6; id++) Edge(id, id + 1);
        int[] floors;
        List<List<string>> instructions;
        float distance;

        Find(1, 2, out floors, out instructions, out distance);

        Assert.Equal(3, instructions[1].Count);
        Assert.Equal(new[] { 20f, 20f }, _distances);
    }

    [Fact]
    public void ALevelRouteThatRisesSaysGoUp()
    {
        Node(1, 0, 0, 5, 0, 1);
        Node(2, 1, 10, 5, 0);
        Node(3, 1, 10, 5, 10, 2);
        // All three nodes share height 5, so the up or down wording comes from the level numbers
        // in the node names. Going from _level_0 to _level_1 says go up.
        _map.Building.NodePoints[1].Name = "_level_0";
        _map.Building.NodePoints[2].Name = "_changeLevel";
        _map.Building.NodePoints[3].Name = "_level_1";
        Edge(1, 2);
        Edge(2, 3);
        int[] floors;
        List<List<string>> instructions;
        float distance;

        Find(1, 2, out floors, out instructions, out distance);
        Assert.Contains("Montez au first fr. ", instructions[1]);

        // Renaming the start to _level_2 makes the same route say go down.
        _map.Building.NodePoints[1].Name = "_level_2";
        Find(1, 2, out floors, out instructions, out distance);
        Assert.Contains("Descendez au first fr. ", instructions[1]);
    }

    [Fact]
    public void StringTablesSkipAnUnknownLanguageAndOneWithoutCondensedSentences()
    {
        var tables = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Paths.MapData("Itinerary", "itinerary.json"))).AsArray();
        // The second table loses its condensed sentences, and an unknown language xx is put first,
        // which shifts the French table to index 1.
        tables[1].AsObject().Remove("ItineraryCondensed");
        tables.Insert(0, new System.Text.Json.Nodes.JsonObject { ["LanguageShortName"] = "xx" });
        VDPathDescriptor.SetItinerary(tables.ToJsonString(), null);
        Node(1, 0, 0, 0, 0, 1);
        Node(2, 0, 10, 0, 0, 2);
        Edge(1, 2);
        int[] floors;
        List<List<string>> instructions;
        float distance;

        Find(1, 2, out floors, out instructions, out distance);

        // Only two instruction lists come back, the French one says go straight, and French maps
        // to table index 1.
        Assert.Equal(2, instructions.Count);
        Assert.Equal("Allez tout droit. ", instructions[1][0]);
        Assert.Equal(1, VDPathDescriptor.LanguagesById[Constants.LanguageIndex.French]);
    }
}
