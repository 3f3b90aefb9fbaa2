/*
 * These tests drive a viewer Session with text commands, some of which let frames pass. They check
 * a route from destination 10 to 13: the path nodes it draws, how the custom line grows, how the
 * floors are shown, the log and itinerary sentences, and the camera rail. Each test builds its own
 * Session. Commands run in the order given, so every assertion sees the state left by the commands
 * before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RouteTests
{
    /// <summary>
    /// The route used by most tests, from destination 10 to destination 13; the log and itinerary
    /// name that end "Fleuriste" and "Florist".
    /// </summary>
    private const string RouteToFlorist = "BuildingObject FindPathFromJson {\"idDestinationStart\":10,\"idDestinationEnd\":13,\"repeatMode\":-1}";

    /// <summary>
    /// Reads the "_Alpha" float of the shared material on a floor's top renderer; floors are keyed
    /// by the strings "0" and "1".
    /// </summary>
    private static float Alpha(Session session, string floor)
    {
        return session.Building.FloorScripts[floor].Top.renderer.sharedMaterial.GetFloat("_Alpha");
    }

    [Fact]
    public void FindRouteDrawsNodesGrowsTheLineAndFramesIt()
    {
        var session = new Session();
        // Selecting the destination and waiting 90 frames first records a settled rail position,
        // so the assertion at the end of the test can show that the route moved the rail.
        session.Run("BuildingObject SelectDestination 13,true", "frames 90");
        Vector3 rail = session.Rail.position;
        var line = session.Building.GetComponent<CustomLineRenderer>();

        session.Run(RouteToFlorist);

        Transform parent = GameObject.Find("PathNodeParent").transform;
        // Only children named "PathNode_" count, because the arrow clone hangs under the same
        // parent.
        string[] nodes = parent.Cast<Transform>().Select(t => t.name).Where(n => n.StartsWith("PathNode_")).ToArray();
        // Seven nodes are expected, in route order, with the last one named "lastnode"; the line
        // below has one vertex for each of them.
        Assert.Equal(new[] { "PathNode_1", "PathNode_3", "PathNode_5", "PathNode_6", "PathNode_7", "PathNode_8", "PathNode_lastnode" }, nodes);
        Assert.Equal(7, line.Vertices.Count);
        Vector3 lastNode = GameObject.Find("PathNode_lastnode").transform.position;
        // The last node is expected at the x of the centre of block 5, to three decimals.
        Assert.Equal(session.Block(5).Center.x, lastNode.x, 3);
        Assert.Equal(new[] { "0", "1" }, session.Building.VisibleFloors);
        // While the route is shown, both floors stay visible at half alpha.
        Assert.Equal(0.5f, Alpha(session, "0"));
        Assert.Equal(0.5f, Alpha(session, "1"));
        Assert.Contains(session.Log, l => l.StartsWith("Allez tout droit.  ("));
        Assert.Contains("Vous êtes arrivé à Fleuriste. ", session.Log);
        Vector3 start = GameObject.Find("PathNode_1").transform.position;
        // Right after drawing, vertex 0 sits on the first node and every other vertex sits where
        // vertex 1 is, so the line has not grown yet.
        Assert.Equal(start, line.Vertices[0].position);
        Color NodeColour(GameObject node) { return node.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_MainColor"); }
        Assert.Equal(Color.green, NodeColour(GameObject.Find("PathNode_1")));
        Assert.NotEqual(Color.green, NodeColour(GameObject.Find("PathNode_3")));
        // Checking the prefab shows that the green of the first node is not written into the
        // prefab's shared material.
        Assert.NotEqual(Color.green, NodeColour(session.Building.GetComponent<PathWay>().PathWayNodePrefab));
        Assert.All(line.Vertices.Skip(1), v => Assert.Equal(line.Vertices[1].position, v.position));

        // After 30 frames, the arrow has left the start, the last vertex has moved and the rail
        // has moved.
        session.Frames(30);
        Transform arrow = parent.Cast<Transform>().Single(t => t.name == "Arrow(Clone)");
        Assert.NotEqual(start, arrow.position);
        Assert.NotEqual(start, line.Vertices[6].position);
        Assert.NotEqual(rail, session.Rail.position);

        // By 150 frames later, vertex 5 has reached PathNode_8, and 120 frames after that it is no
        // longer there.
        session.Frames(150);
        Vector3 florist = GameObject.Find("PathNode_8").transform.position;
        Assert.Equal(florist, line.Vertices[5].position);
        session.Frames(120);
        Assert.NotEqual(florist, line.Vertices[5].position);
    }

    [Fact]
    public void RouteFromCodeUnknownDestinationAndBadJson()
    {
        var session = new Session();
        var line = session.Building.GetComponent<CustomLineRenderer>();

        // FindPath takes the start id, the end id and a third number as separate words; from 11 to
        // 12 it draws four nodes.
        session.Run("BuildingObject FindPath 11 12 0");
        Assert.Equal(new[] { "PathNode_2", "PathNode_3", "PathNode_4", "PathNode_lastnode" },
                     GameObject.Find("PathNodeParent").transform.Cast<Transform>().Select(t => t.name).Where(n => n.StartsWith("PathNode_")));

        // An unknown end id removes the node parent and empties the line.
        session.Run("BuildingObject FindPath 11 999 0");
        Assert.Null(GameObject.Find("PathNodeParent"));
        Assert.Empty(line.Vertices);

        // JSON cut short is logged with -1 for all three fields, and no route is drawn.
        session.Run("BuildingObject FindPathFromJson {\"idDestinationStart\":10,\"idDestinationEnd\"");
        Assert.Contains("idDestinationStart: -1 | idDestinationEnd: -1 | repeatMode: -1", session.Log);
        Assert.Null(GameObject.Find("PathNodeParent"));
    }

    [Fact]
    public void ItinerarySendsTheSentencesOfTheAskedLanguage()
    {
        var session = new Session();
        session.Run(RouteToFlorist);

        // Language 2 gives the English sentences; the first is straight ahead, the last is the
        // arrival, and a floor change lies between them.
        session.Run("BuildingObject GetItinerary 2");
        string[] english = session.Calls.Where(c => c.StartsWith("SetItinerary ")).ToArray();
        Assert.Equal("SetItinerary Go straight ahead. ", english.First());
        Assert.Equal("SetItinerary You have arrived at Florist. ", english.Last());
        Assert.Contains("SetItinerary Go up to the First floor. ", english);

        session.Run("BuildingObject GetItinerary 0");
        // Calls keeps growing, so the English calls are skipped to leave only those sent for
        // language 0.
        string[] french = session.Calls.Where(c => c.StartsWith("SetItinerary ")).Skip(english.Length).ToArray();
        Assert.Equal(english.Length, french.Length);
        Assert.Equal("SetItinerary Vous êtes arrivé à Fleuriste. ", french.Last());

        int calls = session.Calls.Count;
        // Language 3 and a non-number send nothing.
        session.Run("BuildingObject GetItinerary 3", "BuildingObject GetItinerary x");
        Assert.Equal(calls, session.Calls.Count);
    }

    [Fact]
    public void FocusOnAStepOfTheRoute()
    {
        var session = new Session();
        session.Run(RouteToFlorist, "frames 90");
        Vector3 rail = session.Rail.position;

        // Step 99 is out of range and leaves the rail where it was.
        session.Run("BuildingObject FocusOnPathWay 99", "frames 60");
        Assert.Equal(rail, session.Rail.position);

        session.Run("BuildingObject FocusOnPathWay 1", "frames 60");
        Assert.NotEqual(rail, session.Rail.position);
        Vector3 forward = session.Camera.transform.forward;
        Vector3 toStair = GameObject.Find("PathNode_6").transform.position - session.Rail.position;
        // Step 1 turns the camera to within 25 degrees of PathNode_6.
        Assert.True(Vector3.Angle(forward, toStair) < 25f, "the camera looks at the second remarkable point");

        PathWay pathWay = session.Building.GetComponent<PathWay>();
        Bounds steps = pathWay.GetPathwayBounds(1, 2).Value;
        // Only x and z are tested, so the height of a node does not matter.
        bool Covers(string node) { Vector3 p = GameObject.Find(node).transform.position; return p.x >= steps.min.x && p.x <= steps.max.x && p.z >= steps.min.z && p.z <= steps.max.z; }
        Assert.True(Covers("PathNode_6"));
        Assert.False(Covers("PathNode_1"));
        // Steps 5 to 6 have no bounds, and once another destination is selected, the route's
        // bounds are gone.
        Assert.Null(pathWay.GetPathwayBounds(5, 6));
        session.Run("BuildingObject SelectDestination 11,true", "frames 10");
        Assert.Null(pathWay.GetPathwayBounds(1));
        Assert.Null(pathWay.GetPathwayBounds(1, 2));
    }
}
