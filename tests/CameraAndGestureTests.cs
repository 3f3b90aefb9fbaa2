/*
 * Drives a Session with scripted command lines and checks the camera rail that results. The lines
 * are app messages such as "BuildingObject ..." and "Camera3D ...", plus "frames", "mouse",
 * "wheel" and "touch" input. Button zoom and rotation are checked against fixed limits. App
 * commands are checked against the camera's view, pitch, resolution, colour, culling mask and
 * active state. Pointer input is checked for drag, glide, wheel zoom, pinch and twist. Each test
 * creates its own Session and compares Session.Rail before and after each step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraAndGestureTests
{
    /// <summary>
    /// Sends the same command line the given number of times in one Run call.
    /// </summary>
    private static void Repeat(Session session, string line, int times)
    {
        session.Run(Enumerable.Repeat(line, times).ToArray());
    }

    [Fact]
    public void ZoomAndRotateButtonsStopAtTheLimits()
    {
        var session = new Session();
        Vector3 before = session.Rail.position;

        // One ZoomIn press must move the rail 0.5 units, within one degree of the camera's forward
        // axis.
        session.Run("BuildingObject OnClicEventReceiver ZoomIn");
        Vector3 step = session.Rail.position - before;
        Assert.True(Vector3.Angle(step, session.Camera.transform.forward) < 1f);
        Assert.Equal(0.5f, step.magnitude, 2);

        // Too low: within 55 of the floor; too high: at the top of the floor's view bounds.
        Repeat(session, "BuildingObject OnClicEventReceiver ZoomIn", 44);
        // With the first press this makes 45 ZoomIn steps of 0.5 units. The expected height of 57
        // to 57.5 is where the lower limit holds the rail.
        float lowest = session.Rail.position.y;
        Assert.InRange(lowest, 57f, 57.5f);
        Repeat(session, "BuildingObject OnClicEventReceiver ZoomOut", 90);
        float highest = session.Rail.position.y;
        Assert.InRange(highest, 77.5f, 78f);
        // Once the upper limit is reached, a further ZoomOut leaves the height exactly unchanged.
        session.Run("BuildingObject OnClicEventReceiver ZoomOut");
        Assert.Equal(highest, session.Rail.position.y);

        session.Run("BuildingObject OnClicEventReceiver RotateIn");
        // One RotateIn press turns the yaw back by 20 times the frame time, and eulerAngles
        // reports that negative angle wrapped below 360. Two RotateOut presses then land the same
        // amount on the other side of zero, so every press is a step of equal size.
        Assert.Equal(360f - 20f * ViewerHostFrame, session.Rail.eulerAngles.y, 2);
        session.Run("BuildingObject OnClicEventReceiver RotateOut", "BuildingObject OnClicEventReceiver RotateOut");
        Assert.Equal(20f * ViewerHostFrame, session.Rail.eulerAngles.y, 2);
    }

    /// <summary>
    /// Being const, FrameTime on Example.ViewerHost must itself be a compile-time constant.
    /// </summary>
    private const float ViewerHostFrame = Example.ViewerHost.FrameTime;

    [Fact]
    public void ViewsMovesAndSettingsFromTheApp()
    {
        var session = new Session();
        // After 20 frames the rail must sit on exactly the coordinates given to Move.
        session.Run("Camera3D Move 10,50,-20", "frames 20");
        Assert.Equal(new Vector3(10, 50, -20), session.Rail.position);
        Vector3 start = session.Rail.position;

        // Global view moves the rail away and turns the camera to within one degree of the centre
        // of floor 0's bounds. Turning it off brings the rail back near where it started.
        session.Run("BuildingObject ToogleGlobalView true", "frames 90");
        Vector3 centre = session.Building.FloorScripts["0"].Bounds.center;
        Assert.NotEqual(start, session.Rail.position);
        Assert.True(Vector3.Angle(session.Camera.transform.forward, centre - session.Rail.position) < 1f);
        session.Run("BuildingObject ToogleGlobalView false", "frames 90");
        Assert.True(Session.Near(start, session.Rail.position));

        // Top view pitches the camera to 90 degrees, and leaving it returns the pitch to 45.
        session.Run("BuildingObject ToogleTopView true", "frames 60");
        Assert.Equal(90f, session.Camera.transform.eulerAngles.x, 1);
        session.Run("BuildingObject ToogleTopView false", "frames 60");
        Assert.Equal(45f, session.Camera.transform.eulerAngles.x, 1);

        // A position written with a semicolon and only two parts is expected to leave the rail at
        // the origin.
        session.Run("Camera3D Move 10;50", "frames 20");
        Assert.Equal(Vector3.zero, session.Rail.position);

        // SetMatrix writes the static VDCamera.Resolution from its first two numbers. A text that
        // is not numbers is expected to give (1, 1).
        session.Run("Camera3D SetMatrix 800,600,0");
        Assert.Equal(new Vector2(800, 600), VDCamera.Resolution);
        session.Run("Camera3D SetMatrix wide");
        Assert.Equal(new Vector2(1, 1), VDCamera.Resolution);

        session.Run("Camera3D SetBackgroundColor 0.1,0.2,0.3,1");
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1f), session.Camera.backgroundColor);
        // An unreadable colour name keeps the colour that was set just before.
        session.Run("Camera3D SetBackgroundColor grey");
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1f), session.Camera.backgroundColor);

        session.Run("Camera3D Show3DElements false");
        // Hiding 3D elements sets the culling mask to the bit of the layer named "Nothing".
        // Showing them sets bits 0, 8 and 9, which add up to 769.
        Assert.Equal(1 << LayerMask.NameToLayer("Nothing"), session.Camera.cullingMask);
        session.Run("Camera3D Show3DElements true");
        Assert.Equal((1 << 9) + (1 << 8) + 1, session.Camera.cullingMask);

        Camera camera = session.Camera;
        // An unknown camera name leaves the selected camera as it was.
        session.Run("Camera3D ChangeSelectedCamera NoSuchCamera");
        Assert.Same(camera, session.Camera);
        session.Run("Camera3D Activate false");
        Assert.False(camera.gameObject.activeSelf);
        // Reactivates the camera object that Activate false just disabled, so it is not left
        // inactive after the test.
        camera.gameObject.SetActive(true);
    }

    [Fact]
    public void MouseDragGlidesAndWheelZooms()
    {
        // Mouse input is tested with the session set to the Windows player platform.
        var session = new Session(RuntimePlatform.WindowsPlayer);
        Vector3 start = session.Rail.position;

        // The pointer moves 80 pixels to the right in 20-pixel steps. By the release the rail x
        // must fall by more than 3. Over the next 30 frames it must fall by more than 20 more, and
        // the drag must select no block.
        session.Run("mouse down 240 400", "mouse move 260 400", "mouse move 280 400", "mouse move 300 400", "mouse up 320 400");
        float released = session.Rail.position.x;
        Assert.True(released < start.x - 3, "the scene follows the pointer to the right");
        session.Run("frames 30");
        Assert.True(session.Rail.position.x < released - 20, "the release glides on");
        Assert.Null(session.Building.SelectedBlock);

        float height = session.Rail.position.y;
        // Wheel -0.1 raises the rail by more than 5 units within 20 frames, and wheel 0.1 brings
        // it back below that mark.
        session.Run("wheel -0.1", "frames 20");
        Assert.True(session.Rail.position.y > height + 5);
        session.Run("wheel 0.1", "frames 20");
        Assert.True(session.Rail.position.y < height + 5);
    }

    [Fact]
    public void TouchDragPinchAndTwist()
    {
        var session = new Session();
        Vector3 start = session.Rail.position;

        // Each touch line gives, for each finger, a phase, the screen x and y and, for moves, the
        // delta. Three moves of 20 pixels to the right start a drag.
        session.Run("touch Began 240 400", "touch Moved 260 400 20 0", "touch Moved 280 400 20 0", "touch Moved 300 400 20 0");
        Assert.True(ViewerInputHandler.DragGestureController.IsItDragging);
        // A second finger beginning ends the drag controller's drag.
        session.Run("touch Moved 320 400 20 0 Began 100 400", "frames 15");
        Assert.False(ViewerInputHandler.DragGestureController.IsItDragging);
        Vector3 dragged = session.Rail.position;
        Assert.True(dragged.x < start.x - 10, "one finger drags the scene");
        // While both fingers move together, the rail may move by no more than 0.1.
        session.Run("touch Moved 340 400 20 0 Moved 120 400 20 0", "touch Moved 360 400 20 0 Moved 140 400 20 0", "frames 15");
        Assert.True(Session.Near(dragged, session.Rail.position, 0.1f), "a second finger stops the drag");

        session.Run("frames 30");
        float height = session.Rail.position.y;
        // The fingers start 80 pixels apart and spread to 120, which must lower the rail by more
        // than 2. Closing them to 100 must raise it again by more than 2.
        session.Run("touch Began 200 400 0 0 Began 280 400", "touch Moved 190 400 -10 0 Moved 290 400 10 0", "touch Moved 180 400 -10 0 Moved 300 400 10 0", "frames 10");
        Assert.True(session.Rail.position.y < height - 2, "fingers apart zoom in");
        height = session.Rail.position.y;
        session.Run("touch Moved 185 400 5 0 Moved 295 400 -5 0", "touch Moved 190 400 5 0 Moved 290 400 -5 0", "frames 10");
        Assert.True(session.Rail.position.y > height + 2, "fingers together zoom out");

        float yaw = session.Rail.eulerAngles.y;
        // Moving the two fingers 10 pixels vertically in opposite directions twists the view and
        // must change the rail's yaw.
        session.Run("touch Moved 190 410 0 10 Moved 290 390 0 -10", "touch Moved 190 420 0 10 Moved 290 380 0 -10");
        Assert.NotEqual(yaw, session.Rail.eulerAngles.y);
    }
}
