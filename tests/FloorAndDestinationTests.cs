/*
 * Checks floor changes and destination selection through a Session. It drives the Up and Down
 * buttons, the app's SelectDestination message with its id and camera flag, and picking with a
 * mouse click or a tap. Each check reads the Building's current and visible floors and its
 * selected block, along with that block's mesh colours, animation and billboard. It also reads the
 * rail position and the calls recorded in Session.Calls or the text in Session.Log. Blocks are
 * fetched by index with Session.Block, and destinations 11, 12 and 13 are expected on blocks 2, 4
 * and 5.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FloorAndDestinationTests
{
    [Fact]
    public void UpAndDownButtonsChangeFloor()
    {
        var session = new Session();
        Building building = session.Building;
        float startHeight = session.Rail.position.y;

        // After 90 frames, Up must show only floor 1 and leave its texture state past Null. It
        // must also raise the rail by 40 units and tell the app with OnChangeFloor.
        session.Run("BuildingObject OnClicEventReceiver Up");
        session.Frames(90);

        Assert.Equal("1", building.CurrentFloor);
        Assert.Equal(new[] { "1" }, building.VisibleFloors);
        Assert.NotEqual(Floor.TextureState.Null, building.FloorScripts["1"].IsTextureLoaded);
        Assert.Equal(startHeight + 40, session.Rail.position.y, 1);
        Assert.Contains("OnChangeFloor 1", session.Calls);

        session.Run("BuildingObject OnClicEventReceiver Down");
        session.Frames(90);
        Assert.Equal("0", building.CurrentFloor);
        Assert.Equal(startHeight, session.Rail.position.y, 1);
        int calls = session.Calls.Count;

        // Down on floor 0 is ignored: the floor stays and no call is recorded.
        session.Run("BuildingObject OnClicEventReceiver Down");
        Assert.Equal("0", building.CurrentFloor);
        Assert.Equal(calls, session.Calls.Count);

        // After the M key and 30 frames, Up no longer changes the floor.
        session.Run("key M", "frames 30", "BuildingObject OnClicEventReceiver Up");
        Assert.Equal("0", building.CurrentFloor);
    }

    [Fact]
    public void SelectDestinationFromTheApp()
    {
        var session = new Session();
        Building building = session.Building;
        Vector3 railBefore = session.Rail.position;

        // The text holds the destination id and a flag. With true the camera travels to the block,
        // while the test below with false leaves the rail where it was.
        session.Run("BuildingObject SelectDestination 13,true");
        session.Frames(90);

        Block florist = session.Block(5);
        Assert.Same(florist, building.SelectedBlock);
        Assert.Equal("1", building.CurrentFloor);
        Assert.Contains("1", building.VisibleFloors);
        // Selection colours every vertex of the block's own mesh red, plays its SelectedBlock
        // animation and spawns a billboard named after the destination id.
        Assert.All(florist.GetComponent<MeshFilter>().sharedMesh.colors, c => Assert.Equal(Color.red, c));
        Assert.True(florist.GetComponent<Animation>().IsPlaying("SelectedBlock"));
        Assert.NotNull(GameObject.Find("13_Billboard(Clone)"));
        Floor floor = building.FloorScripts["1"];
        // The floor's merged Floor_1_DynamicBlocks mesh keeps a vertex range for each block. The
        // first vertex of block 5's range must turn red with zero alpha.
        MeshMerger merged = floor.transform.Cast<Transform>().Single(t => t.name == "Floor_1_DynamicBlocks").GetComponent<MeshMerger>();
        int[] range = merged.VerticesIndex[5];
        Assert.Equal(new Color(1, 0, 0, 0), merged.GetComponent<MeshFilter>().sharedMesh.colors[range[0]]);
        Assert.NotEqual(railBefore, session.Rail.position);
        // The camera must look at the block. Walking from the rail along the forward axis for the
        // rail-to-centre distance must end within one unit of the block's bounds centre.
        Assert.True(Session.Near(session.Rail.position + session.Camera.transform.forward * Vector3.Distance(session.Rail.position, florist.Bounds.center), florist.Bounds.center, 1f));
        Assert.Contains("OnSelectDestination 13", session.Calls);

        // Selecting destination 10 moves the view to floor 0 and undoes each mark on the previous
        // block: its mesh colour returns to ShapeColor, its animation stops and its billboard is
        // removed.
        session.Run("BuildingObject SelectDestination 10,true");
        session.Frames(10);
        Assert.Equal(florist.ShapeColor, florist.GetComponent<MeshFilter>().sharedMesh.colors[0]);
        Assert.False(florist.GetComponent<Animation>().isPlaying);
        Assert.Null(GameObject.Find("13_Billboard(Clone)"));
        Assert.Equal("0", building.CurrentFloor);
    }

    [Fact]
    public void SelectionRulesForAnimationUnknownIdsAndBadText()
    {
        var session = new Session();
        Building building = session.Building;
        Vector3 rail = session.Rail.position;

        // With the flag false the block is selected and the app is told, but the rail does not
        // move.
        session.Run("BuildingObject SelectDestination 11,false", "frames 30");
        Assert.Same(session.Block(2), building.SelectedBlock);
        Assert.Equal(rail, session.Rail.position);
        Assert.Contains("OnSelectDestination 11", session.Calls);

        // An unknown id clears the selection and stops the old block's animation without moving
        // the rail.
        session.Run("BuildingObject SelectDestination 999,true", "frames 30");
        Assert.Null(building.SelectedBlock);
        Assert.False(session.Block(2).GetComponent<Animation>().isPlaying);
        Assert.Equal(rail, session.Rail.position);

        int calls = session.Calls.Count;
        // Text that is not a number makes no app call, and the log quotes that text.
        session.Run("BuildingObject SelectDestination abc", "frames 5");
        Assert.Null(building.SelectedBlock);
        Assert.Equal(calls, session.Calls.Count);
        Assert.Contains(session.Log, line => line.Contains("'abc'"));
    }

    [Fact]
    public void PickWithTheMouse()
    {
        var session = new Session(RuntimePlatform.WindowsPlayer);
        // Selecting 11 is expected to leave its block under the screen centre, and 999 then clears
        // the selection. The click at the centre must therefore pick block 2 again.
        session.Run("BuildingObject SelectDestination 11,true", "frames 90", "BuildingObject SelectDestination 999,true", "frames 5");
        Assert.Null(session.Building.SelectedBlock);

        session.Run("mouse down " + session.ScreenCentre, "mouse up " + session.ScreenCentre, "frames 5");
        Assert.Same(session.Block(2), session.Building.SelectedBlock);

        // Off Android the proxy calls the app for neither, so the click on the billboard shows in the log.
        string billboard = session.ScreenPoint(GameObject.Find("11_Billboard(Clone)").transform.position);
        session.Run("frames 10", "mouse down " + billboard, "mouse up " + billboard, "frames 5");
        Assert.Contains("Click on billboard go to shopinfo with id: '11'", session.Log);

        session.Run("BuildingObject SelectDestination 999,true", "frames 10");
        // A click on a floor point away from any block leaves nothing selected.
        string bareFloor = session.ScreenPoint(new Vector3(0, 5, 20));
        session.Run("mouse down " + bareFloor, "mouse up " + bareFloor, "frames 5");
        Assert.Null(session.Building.SelectedBlock);
    }

    [Fact]
    public void PickWithATap()
    {
        var session = new Session();
        session.Run("BuildingObject SelectDestination 12,true", "frames 90", "BuildingObject SelectDestination 999,true", "frames 5");

        session.Run("touch Began " + session.ScreenCentre, "touch Ended " + session.ScreenCentre, "frames 5");

        Assert.Same(session.Block(4), session.Building.SelectedBlock);
        // OnSelectDestination 12 is recorded twice: once for the app command and once for the tap.
        Assert.Equal(2, session.Calls.Count(c => c == "OnSelectDestination 12"));

        string billboard = session.ScreenPoint(GameObject.Find("12_Billboard(Clone)").transform.position);
        // On the default Session platform, a tap on the billboard reaches the app as GoToShopInfo.
        session.Run("frames 10", "touch Began " + billboard, "touch Ended " + billboard, "frames 5");
        Assert.Contains("GoToShopInfo 12", session.Calls);
    }
}
