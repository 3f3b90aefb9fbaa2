/*
 * These tests run Sessions on the Windows player, where the start waits 200 frames instead of
 * waiting for Launch. They check the tester panel opened with key M and what its toggles stop
 * drawing, and that without tester mode the key does nothing. They also check that pause freezes
 * time, the camera rail and the route arrow, and that resume restores them. The last test checks
 * that beacons without an address are dropped. Clicks are given as mouse down and up at one screen
 * point, followed by ten frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TesterPauseBeaconTests
{
    // Toggle rows of the open panel on a 480 x 854 screen (pixels, y from the bottom).
    private const string UseRendererOption = "80 569", DrawFloor = "80 459", DrawBlocks = "80 404", DrawWireframes = "80 349", DrawBlocksText = "80 294";

    /// <summary>
    /// A press and release at the same point, then ten frames so the panel can react.
    /// </summary>
    private static void Click(Session session, string point)
    {
        session.Run("mouse down " + point, "mouse up " + point, "frames 10");
    }

    [Fact]
    public void TesterPanelOpensAndItsTogglesSwitchWhatIsDrawn()
    {
        var session = new Session(RuntimePlatform.WindowsPlayer);
        RendererSettings settings = RendererSettings.Instance;
        Floor floor = session.Building.FloorScripts["0"];
        // The FPS counter reads above 25 in tester mode; without tester mode it stays at 0.
        Assert.True(session.Building.GetComponent<FPSCounter>().FPS > 25f);

        session.Run("key M", "frames 30");
        Assert.True(settings.IsUiSettingIsDisplay);
        // While the panel is open, a floor change to Up leaves floor 0 current.
        session.Run("BuildingObject OnClicEventReceiver Up");
        Assert.Equal("0", session.Building.CurrentFloor);
        Vector3 rail = session.Rail.position;
        // A drag across the screen does not move the rail while the panel is open.
        session.Run("mouse down 240 100", "mouse move 300 100", "mouse move 360 100", "mouse move 420 100", "mouse up 420 100", "frames 10");
        Assert.Equal(rail, session.Rail.position);

        Click(session, UseRendererOption);
        Assert.True(settings.UseRendererOptions);
        Click(session, DrawFloor);
        MeshRenderer[] floorRenderers = floor.transform.Cast<Transform>().Select(t => t.GetComponent<MeshRenderer>()).Where(r => r != null).ToArray();
        // Three mesh renderers are expected among the floor's children, and this toggle disables
        // all of them.
        Assert.Equal(3, floorRenderers.Length);
        Assert.All(floorRenderers, r => Assert.False(r.enabled));
        Click(session, DrawBlocks);
        Assert.All(floor.BlocksScript, b => Assert.False(b.renderer.enabled));
        Assert.NotNull(GameObject.Find("Boulangerie_text3D"));
        Click(session, DrawBlocksText);
        Assert.Null(GameObject.Find("Boulangerie_text3D"));
        Click(session, DrawWireframes);
        Assert.False(settings.DrawWireframes);

        // A second click on each toggle brings back what the first click switched off.
        Click(session, DrawFloor);
        Click(session, DrawBlocks);
        Click(session, DrawBlocksText);
        Click(session, DrawWireframes);
        Assert.True(floor.Top.renderer.enabled);
        Assert.All(floor.BlocksScript, b => Assert.True(b.renderer.enabled));
        Assert.NotNull(GameObject.Find("Boulangerie_text3D"));
        Assert.True(settings.DrawWireframes);

        session.Run("key M", "frames 30");
        Assert.False(settings.IsUiSettingIsDisplay);
        // With the panel closed, six releases in the corner at 20,20 open it again.
        session.Run(Enumerable.Repeat("mouse up 20 20", 6).ToArray());
        Assert.True(settings.IsUiSettingIsDisplay);
    }

    [Fact]
    public void WithoutTesterModeTheKeyDoesNothing()
    {
        var session = new Session(RuntimePlatform.WindowsPlayer, false);

        session.Run("key M", "frames 30");

        Assert.False(RendererSettings.Instance.IsUiSettingIsDisplay);
        Assert.Equal(0f, session.Building.GetComponent<FPSCounter>().FPS);
    }

    [Fact]
    public void PauseStopsCameraAndArrowUntilResumed()
    {
        var session = new Session();
        // The same route as the JSON command, given as separate words.
        session.Run("BuildingObject FindPath 10 13 -1", "frames 90");
        Transform arrow = GameObject.Find("Arrow(Clone)").transform;

        // The move is asked for just before the pause; while paused the rail stays where it was,
        // and on resume it reaches 10,50,-20.
        session.Run("Camera3D Move 10,50,-20", "BuildingObject SetPause true");
        Vector3 rail = session.Rail.position, arrowAt = arrow.position;
        session.Run("frames 30");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(rail, session.Rail.position);
        Assert.Equal(arrowAt, arrow.position);

        // A value that is neither true nor false leaves the pause as it was.
        session.Run("BuildingObject SetPause maybe");
        Assert.Equal(0f, Time.timeScale);

        session.Run("BuildingObject SetPause false", "frames 30");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new Vector3(10, 50, -20), session.Rail.position);
        Assert.NotEqual(arrowAt, arrow.position);
    }

    [Fact]
    public void BeaconsWithAnAddressAreKeptInOrder()
    {
        var session = new Session();

        // The middle beacon has no address and is dropped; the other two keep their order and
        // their fields.
        session.Run("BuildingObject SetNewBunchOfBeacons [{\"address\":\"AA:01\",\"distance\":1.5,\"txPower\":-59,\"rssi\":-70},{\"distance\":2},{\"address\":\"AA:02\",\"distance\":3.25,\"txPower\":-60,\"rssi\":-80}]");
        var beacons = session.Building.Beacons;
        Assert.Equal(new[] { "AA:01", "AA:02" }, beacons.Select(b => b.AddressMac));
        Assert.Equal(1.5f, beacons[0].Distance);
        Assert.Equal(-59, beacons[0].TxPower);
        Assert.Equal(-80, beacons[1].Rssi);

        // A single object instead of an array gives an empty beacon list.
        session.Run("BuildingObject SetNewBunchOfBeacons {\"address\":\"AA:03\"}");
        Assert.Empty(session.Building.Beacons);
    }
}
