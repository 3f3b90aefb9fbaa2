/*
 * Feeds hand-written JSON to MapBuilder and checks the objects its Get methods return. The
 * building case covers which destinations are kept. The full-floor case covers how X is mirrored
 * and how packed colours and title baselines are read. Other cases cover how nodes and path edges
 * read optional values, and how hidden topics, categories and topics read their colour. Texts come
 * from one template, so every resource carries a name and a French translation.
 */
using System.Linq;
using UnityEngine;
using VDMapUtils.Map;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MapBuilderTests
{
    /// <summary>
    /// Res swaps the name into {0} with Replace, because string.Format would fail on the template's
    /// own JSON braces.
    /// </summary>
    private const string Texts = "{\"Name\":\"{0}\",\"Translations\":[{\"Abbreviation\":\"fr\",\"Text\":\"{0} fr\"}]}";

    private static string Res(string name) { return Texts.Replace("{0}", name); }

    /// <summary>
    /// The constructor takes the JSON by ref, so it is handed a local copy.
    /// </summary>
    private static MapBuilder Builder(string json) { return new MapBuilder(ref json); }

    [Fact]
    public void BuildingKeepsGoodDestinationsFloorsAndIds()
    {
        // Destination 2 has no texts and is dropped. Destination 3 has texts and an empty
        // ShapeIndexes, and it is kept.
        string json = "{\"Destinations\":[" +
            "{\"Key\":1,\"Value\":{\"Id\":1,\"Categories\":[3],\"Topics\":[],\"Description\":" + Res("d") + ",\"TextResource\":" + Res("one") +
                ",\"ShapeIndexes\":{\"ActualShapeList\":[{\"FloorId\":1,\"Id\":7}]}}}," +
            "{\"Key\":2,\"Value\":{\"Id\":2}}," +
            "{\"Key\":3,\"Value\":{\"Id\":3,\"Description\":" + Res("d") + ",\"TextResource\":" + Res("three") + ",\"ShapeIndexes\":{}}}]," +
            "\"Floors\":[{\"TextResource\":" + Res("0") + "},{\"TextResource\":" + Res("1") + "}]," +
            "\"TopicsId\":[4,5],\"HiddenTopicsId\":[6],\"CategoriesId\":[3],\"TextResource\":" + Res("mall") + "}";

        BuildingJson building = Builder(json).GetBuilding();

        Assert.Equal(new[] { 1, 3 }, building.Destinations.Keys.OrderBy(k => k));
        DestinationLightJson one = building.Destinations[1];
        Assert.Equal("one fr", one.TextResource.Translations[0].Text);
        Assert.Equal(new[] { 3 }, one.Categories);
        Assert.Empty(one.Topics);
        // A missing HiddenTopics list stays null, while an empty Topics list reads as empty.
        Assert.Null(one.HiddenTopics);
        Assert.Equal(1, one.ShapeIndexes.ActualShapeList[0].FloorId);
        Assert.Equal(7, one.ShapeIndexes.ActualShapeList[0].Id);
        // An empty ShapeIndexes object gives a null ActualShapeList.
        Assert.Null(building.Destinations[3].ShapeIndexes.ActualShapeList);
        Assert.Equal(new[] { "0", "1" }, building.Floors.Select(f => f.TextResource.Name));
        Assert.Equal(new[] { 4, 5 }, building.TopicsId);
        Assert.Equal(new[] { 6 }, building.HiddenTopicsId);
        Assert.Equal(new[] { 3 }, building.CategoriesId);
        Assert.Equal("mall", building.TextResource.Name);
    }

    [Fact]
    public void FullFloorMirrorsXAndReadsColoursAndBaselines()
    {
        string json = "{\"LowerPoint\":{\"X\":-10,\"Y\":-20},\"UpperPoint\":{\"X\":30,\"Y\":40},\"Position\":{\"X\":1,\"Y\":2.5,\"Z\":3}," +
            "\"Color\":{\"packedValue\":\"4294901760\"},\"TextResource\":" + Res("1") + ",\"Shapes\":[" +
            "{\"Key\":8,\"Value\":{\"Id\":8,\"Center\":{\"X\":0,\"Y\":0,\"Z\":0},\"CenterModifier\":{\"X\":0,\"Y\":0,\"Z\":0}," +
                "\"Color\":{\"packedValue\":\"2164195328\"},\"Height\":4.5,\"NodesAssigned\":[2],\"Selectable\":true," +
                "\"ShapePoints\":[{\"X\":1.5,\"Y\":2},{\"X\":3,\"Y\":4}],\"TitleBaseline\":{\"PointList\":[{\"X\":1,\"Y\":1},{\"X\":2,\"Y\":1}]}}}," +
            "{\"Key\":9,\"Value\":{\"Id\":9,\"Center\":{\"X\":0,\"Y\":0,\"Z\":0},\"CenterModifier\":{\"X\":0,\"Y\":0,\"Z\":0}," +
                "\"Color\":{\"packedValue\":\"255\"},\"Height\":1,\"Selectable\":false,\"ShapePoints\":[]}}]}";

        FloorFullJson floor = Builder(json).GetFullFloor();

        // Only X changes sign, so -10 becomes 10 and 30 becomes -30. Y and the floor's Position
        // are kept as given.
        Assert.Equal(new Vector2(10, -20), floor.LowerPoint);
        Assert.Equal(new Vector2(-30, 40), floor.UpperPoint);
        Assert.Equal(new Vector3(1, 2.5f, 3), floor.Position);
        Assert.Equal(new Color(1, 0, 0, 1), floor.Color);
        Shape shape = floor.Shapes[8];
        // Shape 8's packed colour is expected as red with an alpha of 128/255. Shape 9's is
        // expected as blue with zero alpha.
        Assert.Equal(new Color(1, 0, 0, 128 / 255f), shape.Color);
        Assert.Equal(4.5f, shape.Height);
        Assert.True(shape.Selectable);
        // Shape points and the title baseline are mirrored the same way, so 1.5 becomes -1.5.
        Assert.Equal(new[] { new Vector2(-1.5f, 2), new Vector2(-3, 4) }, shape.ShapePoints);
        Assert.Equal(new[] { new Vector2(-1, 1), new Vector2(-2, 1) }, shape.TitleBaseline);
        // A shape without TitleBaseline gets null.
        Assert.Null(floor.Shapes[9].TitleBaseline);
        Assert.False(floor.Shapes[9].Selectable);
        Assert.Equal(new Color(0, 0, 1, 0), floor.Shapes[9].Color);
    }

    [Fact]
    public void NodesAndPathEdges()
    {
        var nodes = Builder("[{\"Id\":1,\"Name\":\"a\",\"Floor\":1,\"Position\":{\"X\":4,\"Y\":5,\"Z\":6},\"DestinationReference\":[10,11]}," +
                            "{\"Id\":2,\"Name\":\"b\",\"Floor\":0,\"Position\":{\"X\":0,\"Y\":0,\"Z\":0},\"SinglePathReference\":11}," +
                            "{\"Id\":3,\"Name\":\"c\",\"Floor\":0,\"Position\":{\"X\":0,\"Y\":0,\"Z\":0},\"SinglePathReference\":null}]").GetNodePoints();
        var edges = Builder("[{\"Id\":3,\"StartPointId\":1,\"FinishPointId\":2,\"PathDirection\":2,\"AccesibleToDisabledPeople\":true,\"UsableTillHour\":18,\"UsableFromDay\":null}]").GetPathEdges();

        // Node positions are mirrored too, so X 4 becomes -4.
        Assert.Equal(new Vector3(-4, 5, 6), nodes[1].Position);
        Assert.Equal(new[] { 10, 11 }, nodes[1].DestinationReference);
        Assert.Equal(1, nodes[1].Floor);
        Assert.Equal("a", nodes[1].Name);
        // A node with no SinglePathReference gets null, and an explicit null also stays null. A
        // node with no DestinationReference gets an empty list.
        Assert.Null(nodes[1].SinglePathReference);
        Assert.Empty(nodes[2].DestinationReference);
        Assert.Equal(11, nodes[2].SinglePathReference);
        Assert.Null(nodes[3].SinglePathReference);
        Path edge = edges[3];
        Assert.Equal(1, edge.StartPointId);
        Assert.Equal(2, edge.FinishPointId);
        // PathDirection 2 reads as FinishToStart. The missing UsableFromHour and the null
        // UsableFromDay both read as null.
        Assert.Equal(DirectionOption.FinishToStart, edge.PathDirection);
        Assert.True(edge.AccesibleToDisabledPeople);
        Assert.Null(edge.UsableFromDay);
        Assert.Null(edge.UsableFromHour);
        Assert.Equal(18, edge.UsableTillHour);
    }

    [Fact]
    public void HiddenTopicAndCategory()
    {
        HiddenTopic topic = Builder("{\"Id\":100,\"Color\":{\"packedValue\":\"16777215\"},\"TextResource\":" + Res("_grandesEnseignes") + "}").GetHiddenTopic();
        Category category = Builder("{\"Id\":3,\"Priority\":2,\"TextResource\":" + Res("store") + "}").GetCategory();
        TopicJson noColour = Builder("{\"Id\":4,\"TextResource\":" + Res("t") + "}").GetTopic();

        Assert.Equal(100, topic.Id);
        Assert.Equal("_grandesEnseignes", topic.TextResource.Name);
        // The hidden topic's colour is expected as white with zero alpha, and a topic without
        // Color keeps Color null.
        Assert.Equal(new Color(1, 1, 1, 0), topic.Color);
        Assert.Equal(3, category.Id);
        Assert.Equal(2, category.Priority);
        Assert.Equal("store fr", category.TextResource.Translations[0].Text);
        Assert.Null(noColour.Color);
    }
}
