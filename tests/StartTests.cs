using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLoadsTheMapBuildsEveryFloorAndFramesTheFirst()
    {
        var session = new Session();

        Assert.True(session.Calls.IndexOf("OnChangeFloor 0") < session.Calls.IndexOf("Launch"));
        Building building = session.Building;
        Assert.Equal(new[] { "0", "1" }, building.FloorScripts.Keys);
        foreach (Floor floor in building.FloorScripts.Values)
        {
            Assert.True(floor.BlocksBuilded);
            Assert.Equal(floor.FloorDetails.Shapes.Count, floor.Blocks.Length);
        }
        Assert.Equal(new[] { 1, 2, 3, 4 }, building.FloorScripts["0"].BlocksScript.Select(b => b.ShapeId).OrderBy(i => i));
        Assert.Equal("0", building.CurrentFloor);

        RaycastHit hit;
        Ray centre = session.Camera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
        Assert.True(Physics.Raycast(centre, out hit, Mathf.Infinity));
        Transform floorOfHit = hit.collider.transform;
        while (floorOfHit.parent != building.transform) floorOfHit = floorOfHit.parent;
        Assert.Equal("Floor_0", floorOfHit.name);
    }
}
