/*
 * These tests check how the viewer starts. Every floor of the map is built with one block per
 * shape before Launch, and the first floor is framed at the centre of the screen. They also check
 * the floor scale taken from its corners, that a floor finishes its blocks while hidden, and that
 * block labels turn to follow the camera rail. Some tests use a full Session; others reset the
 * engine and build only the objects they need.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLoadsTheMapBuildsEveryFloorAndFramesTheFirst()
    {
        var session = new Session();

        // The app must hear OnChangeFloor 0 before Launch.
        Assert.True(session.Calls.IndexOf("OnChangeFloor 0") < session.Calls.IndexOf("Launch"));
        Building building = session.Building;
        Assert.Equal(new[] { "0", "1" }, building.FloorScripts.Keys);
        foreach (Floor floor in building.FloorScripts.Values)
        {
            Assert.True(floor.BlocksBuilded);
            // Each floor must have exactly one block for each shape in its data.
            Assert.Equal(floor.FloorDetails.Shapes.Count, floor.Blocks.Length);
        }
        Assert.Equal(new[] { 1, 2, 3, 4 }, building.FloorScripts["0"].BlocksScript.Select(b => b.ShapeId).OrderBy(i => i));
        Assert.Equal("0", building.CurrentFloor);

        RaycastHit hit;
        // A ray through the centre of the screen must hit something; walking up the parents to the
        // building's direct child shows which floor it belongs to.
        Ray centre = session.Camera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
        Assert.True(Physics.Raycast(centre, out hit, Mathf.Infinity));
        Transform floorOfHit = hit.collider.transform;
        while (floorOfHit.parent != building.transform) floorOfHit = floorOfHit.parent;
        Assert.Equal("Floor_0", floorOfHit.name);
    }

    [Fact]
    public void AFloorIsAsLargeAsTheSpanOfItsCorners()
    {
        // Corners (10,5) and (30,25): the x and z scales are expected as lower minus upper, 10−30
        // and 5−25, each −20.
        string json = "{\"LowerPoint\":{\"X\":10,\"Y\":5},\"UpperPoint\":{\"X\":30,\"Y\":25},\"Position\":{\"X\":0,\"Y\":0,\"Z\":0}," +
                      "\"Color\":{\"packedValue\":\"4294967295\"},\"TextResource\":{\"Name\":\"2\",\"Translations\":[]},\"Shapes\":[]}";
        Engine.Reset();
        Floor floor = new GameObject("Floor").AddComponent<Floor>();

        floor.Init(new MapBuilder(ref json).GetFullFloor(), null);

        Assert.Equal(new Vector3(-20, 5, -20), floor.transform.localScale);
    }

    [Fact]
    public void AFloorHiddenWhileItBuildsStillBuildsItsBlocks()
    {
        ViewerHost host = Session.NewHost(RuntimePlatform.Android);
        host.Start();
        GameObject upper = null;
        // Waits up to 600 frames for Floor_1 to exist, then checks that its blocks are not built
        // yet.
        for (int i = 0; i < 600 && upper == null; i++) { host.Frames(1); upper = GameObject.Find("Floor_1"); }
        Floor floor = upper.GetComponent<Floor>();
        Assert.False(floor.BlocksBuilded);

        // The floor is hidden mid-build; 60 frames later, its blocks are done and it is still
        // inactive.
        floor.SetEnable(false);
        host.Frames(60);

        Assert.True(floor.BlocksBuilded);
        Assert.False(upper.activeSelf);
    }

    [Fact]
    public void ABlockLabelLiesAlongItsBaselineAndTurnsOnlyPastAQuarterTurn()
    {
        Engine.Reset();
        Transform rail = new GameObject("CameraRail").transform;
        var label = new GameObject("Text3D");
        label.AddComponent<TextMesh>();
        label.AddComponent<MeshRenderer>();
        Block3DText text = label.AddComponent<Block3DText>();
        text.CameraRail = rail;
        // A baseline 30 degrees off the x axis, towards +z.
        var baseline = new Vector3((float)Math.Sqrt(3) / 2, 0, 0.5f);
        text.BaseLineTitle = new[] { Vector2.zero, new Vector2(baseline.x, baseline.z) };

        // With the rail unturned, the label's right vector runs along the baseline.
        Engine.Frame(1f / 30f);
        Assert.True(Vector3.Angle(label.transform.right, baseline) < 1f);

        // At 340 degrees, a turn of less than a quarter, the label keeps its direction.
        rail.eulerAngles = new Vector3(0, 340, 0);
        for (int i = 0; i < 30; i++) Engine.Frame(1f / 30f);
        Assert.True(Vector3.Angle(label.transform.right, baseline) < 1f);

        // At 180 degrees the label flips and runs along the reversed baseline.
        rail.eulerAngles = new Vector3(0, 180, 0);
        for (int i = 0; i < 30; i++) Engine.Frame(1f / 30f);
        Assert.True(Vector3.Angle(label.transform.right, -baseline) < 1f);
    }
}
