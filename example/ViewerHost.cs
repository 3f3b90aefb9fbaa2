using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Plays the engine's part around the viewer's scripts: it registers the layers, the screen and
    /// the platform, builds the scenes in code as their assets would, runs the frames, delivers the
    /// app's messages a frame later and turns command lines into messages and user input.
    /// </summary>
    public class ViewerHost
    {
        /// <summary>
        /// Each frame passes 1/30 s to Engine.Frame, so 30 frames advance about one second of
        /// unscaled time.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>
        /// Each entry holds target object name, method name and argument, in the order AppSide sent
        /// them.
        /// </summary>
        private readonly List<string[]> _messages = new List<string[]>();

        public AppSide App { get; private set; }

        /// <summary>Every call back from the viewer to the app, in order.</summary>
        public List<string> AppCalls { get; } = new List<string>();

        public ViewerHost(string dataFolder, RuntimePlatform platform)
        {
            // Resetting first drops objects and scenes from any earlier host, since the engine's
            // state is static.
            Engine.Reset();
            // Layer names are positional: the empty strings hold slots 3, 6 and 7, so Viewer_Block
            // is index 8 through Viewer_PathNodes at 11. This must happen before BuildViewerScene
            // looks the layers up by name.
            Engine.Layers.AddRange(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
                                           "Viewer_Block", "Viewer_Floors", "Viewer_Billboards", "Viewer_PathNodes" });
            // A portrait screen of 480 by 854 pixels.
            Screen.width = 480;
            Screen.height = 854;
            Application.platform = platform;
            // The send delegate only queues a message, while calls back from the viewer go
            // straight to AppCall.
            App = new AppSide(dataFolder, (target, method, argument) => _messages.Add(new[] { target, method, argument }), AppCall);
            // MapDatas and Viewer are registered as builders but are built only when something
            // loads them by name.
            Engine.JavaSide = App;
            Engine.Scenes["DebugMenu"] = () => new GameObject("DebugMenuHandler").AddComponent<DebugMenuHandler>();
            Engine.Scenes["MapDatas"] = () => new GameObject("MapDatas").AddComponent<MapDatas>();
            Engine.Scenes["Viewer"] = BuildViewerScene;
        }

        private void AppCall(string call)
        {
            // The lock serialises additions to AppCalls, and each call is also echoed to the
            // console.
            lock (AppCalls) AppCalls.Add(call);
            Console.WriteLine("app: " + call);
        }

        /// <summary>Loads the first scene, as the engine does when the app starts it.</summary>
        public void Start()
        {
            Engine.LoadScene("DebugMenu");
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Taking a copy and then clearing means that messages queued during delivery, such
                // as those from a handler that requests a floor, wait for the next frame.
                List<string[]> due = _messages.ToList();
                _messages.Clear();
                foreach (string[] m in due)
                {
                    // A message for an object that cannot be found is dropped without any error.
                    GameObject target = GameObject.Find(m[0]);
                    if (target != null) target.SendMessage(m[1], m[2]);
                }
                // Messages are delivered before the frame runs, so their effects are visible to
                // that frame's Update calls.
                Engine.Frame(FrameTime);
                // The worker threads are real: give them a moment each frame.
                Thread.Sleep(1);
            }
        }

        #region Scenes

        private static Mesh PlaneMesh()
        {
            // A unit square in the XZ plane centred on the origin, made of two triangles, 0-2-1
            // and 0-3-2.
            var mesh = new Mesh { name = "Plane" };
            mesh.vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f) };
            mesh.triangles = new[] { 0, 2, 1, 0, 3, 2 };
            return mesh;
        }

        private static Mesh CubeMesh()
        {
            var mesh = new Mesh { name = "Cube" };
            var vertices = new List<Vector3>();
            // Bits 0, 1 and 2 of i choose x, y and z. For example, i = 5 (binary 101) gives (0.5,
            // -0.5, 0.5). No triangles are set, so the cube has vertices only.
            for (int i = 0; i < 8; i++) vertices.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
            mesh.vertices = vertices.ToArray();
            return mesh;
        }

        private static GameObject Child(GameObject parent, string name, int layer = 0)
        {
            var go = new GameObject(name) { layer = layer };
            go.transform.parent = parent.transform;
            return go;
        }

        /// <summary>Gives an object a mesh, a renderer with a blank material and, if asked, a collider.</summary>
        private static void Visible(GameObject go, Mesh mesh, bool collider)
        {
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = go.name };
            if (collider) go.AddComponent<MeshCollider>().sharedMesh = mesh;
        }

        /// <summary>
        /// The objects made with Engine.Prefab serve only as templates wired into the scripts. Only
        /// BuildingObject and CameraRail, with their children, are scene objects.
        /// </summary>
        private void BuildViewerScene()
        {
            int blockLayer = LayerMask.NameToLayer("Viewer_Block"), floorLayer = LayerMask.NameToLayer("Viewer_Floors");
            int billboardLayer = LayerMask.NameToLayer("Viewer_Billboards"), nodeLayer = LayerMask.NameToLayer("Viewer_PathNodes");
            Mesh plane = PlaneMesh(), cube = CubeMesh();

            GameObject billboard = Engine.Prefab("Billboard");
            billboard.layer = billboardLayer;
            Visible(billboard, plane, true);
            GameObject sign = Child(billboard, "ShopInfoSign", billboardLayer);
            // The offset places the sign just beyond the plane's edge at -0.5 on z.
            sign.transform.localPosition = new Vector3(0, 0, -0.6f);
            Visible(sign, plane, true);
            billboard.transform.localScale = new Vector3(8, 1, 8);
            billboard.AddComponent<Billboard>().Child = sign;

            GameObject text3D = Engine.Prefab("Text3D");
            text3D.AddComponent<TextMesh>().fontSize = 40;
            text3D.AddComponent<MeshRenderer>();
            text3D.AddComponent<Block3DText>().TextMaterial = new Material { name = "Text" };

            GameObject block = Engine.Prefab("Block");
            GameObject shape = Child(block, "BlockShape", blockLayer);
            // The block shape starts with an empty mesh that its renderer and collider share.
            Visible(shape, new Mesh { name = "Block" }, true);
            shape.AddComponent<Animation>();
            Block blockScript = shape.AddComponent<Block>();
            blockScript.BillboardPrefab = billboard;
            blockScript.Text3DPrefab = text3D;
            blockScript.WireframeMaterial = new Material { name = "Wireframe" };

            GameObject container = Engine.Prefab("BlocksContainer");
            // Unlike the other visible prefabs, the container gets no collider.
            Visible(container, new Mesh { name = "Blocks" }, false);
            container.AddComponent<MeshMerger>();

            GameObject floor = Engine.Prefab("Floor");
            GameObject top = Child(floor, "Top", floorLayer);
            // Top sits 0.5 up in the floor's local space.
            top.transform.localPosition = new Vector3(0, 0.5f, 0);
            Visible(top, plane, true);
            Floor floorScript = floor.AddComponent<Floor>();
            floorScript.Top = top.transform;
            floorScript.BlocksContainer = container.transform;
            floorScript.BlockPrefab = block;

            GameObject node = Engine.Prefab("PathNode");
            node.layer = nodeLayer;
            Visible(node, cube, false);
            GameObject arrow = Engine.Prefab("Arrow");
            arrow.layer = nodeLayer;
            Visible(arrow, cube, false);

            GameObject building = new GameObject("BuildingObject");
            building.AddComponent<Building>().FloorPrefab = floor.transform;
            PathWay pathWay = building.AddComponent<PathWay>();
            pathWay.PathWayNodePrefab = node;
            pathWay.ArrowPrefab = arrow;
            pathWay.WireframeMaterial = new Material { name = "Wireframe" };
            building.AddComponent<CustomLineRenderer>().LineMaterial = new Material { name = "Line" };
            building.AddComponent<ViewerInputHandler>();
            UiOptionsPanel panel = building.AddComponent<UiOptionsPanel>();
            panel.scrollViewStyle = new GUIStyle();
            panel._toogleStyle = new GUIStyle { fontSize = 14, contentOffset = new Vector2(25, 0) };
            panel._labelStyle = new GUIStyle { fontSize = 14 };
            building.AddComponent<TwistGesture>();
            building.AddComponent<ZoomGesture>();
            building.AddComponent<DragGesture>();
            building.AddComponent<SphereCollider>();
            building.AddComponent<FPSCounter>();
            building.AddComponent<PauseHandler>();

            // The building updates before the camera, so the camera's first move is the floor's.
            GameObject rail = new GameObject("CameraRail");
            // The camera is a child of the rail, so moving the rail carries the camera along.
            // Having a Camera on the same object is also what makes the engine call OnPostRender
            // on VDCamera.
            GameObject cameraObject = Child(rail, "Camera3D");
            Camera camera = cameraObject.AddComponent<Camera>();
            VDCamera vdCamera = cameraObject.AddComponent<VDCamera>();
            vdCamera.SelectedCamera = camera;
            vdCamera.WireframeMaterial = new Material { name = "Wireframe" };
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs one command line, then one frame; returns what it prints.
        /// </summary>
        public string Execute(string line)
        {
            // Empty entries are removed, so repeated spaces do not shift the word positions.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string output = string.Empty;
            // Blank lines and lines starting with # return at once and run no frame.
            if (words.Length == 0 || words[0].StartsWith("#")) return output;
            switch (words[0])
            {
                case "frames":
                    // Returning here skips the trailing Frames(1), so "frames 3" runs exactly
                    // three frames. A missing count throws IndexOutOfRangeException, and a
                    // non-number throws FormatException.
                    Frames(int.Parse(words[1]));
                    return output;
                case "show":
                    // Show runs before this command's frame, so it reports the state as it was
                    // before that frame.
                    output = Show();
                    break;
                case "platform":
                    Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), words[1], true);
                    break;
                case "mouse":
                    // Every action word moves the pointer, but only "down" and "up" register
                    // button 0, so "move" just repositions it.
                    Input.mousePosition = new Vector3(Number(words[2]), Number(words[3]), 0);
                    if (words[1] == "down") Input.mouseButtonsDown.Add(0);
                    if (words[1] == "up") Input.mouseButtonsUp.Add(0);
                    break;
                case "wheel":
                    Input.mouseScrollWheel = Number(words[1]);
                    break;
                case "key":
                    // The key name is parsed ignoring case and recorded as released this frame.
                    Input.keysUp.Add((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    break;
                case "touch":
                    // touch <phase> x y [dx dy] [<phase> x y dx dy]: one or two fingers.
                    var touches = new List<Touch>();
                    // Each finger takes five words. For "touch moved 10 20 1 2 moved 30 40 -1 0"
                    // (11 words), i = 1 gives (10,20) with delta (1,2), i = 6 gives (30,40) with
                    // delta (-1,0), and at i = 11 the loop stops. "touch began 10 20" gives one
                    // finger with a zero delta.
                    for (int i = 1; i + 2 < words.Length; i += 5)
                    {
                        touches.Add(new Touch
                        {
                            fingerId = touches.Count,
                            phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), words[i], true),
                            position = new Vector2(Number(words[i + 1]), Number(words[i + 2])),
                            deltaPosition = i + 4 < words.Length ? new Vector2(Number(words[i + 3]), Number(words[i + 4])) : Vector2.zero
                        });
                    }
                    // The fingerId of each touch is its index in this array.
                    Input.touches = touches.ToArray();
                    break;
                default:
                    // Any other first word names an object, the second word names a method, and
                    // the remaining words are rejoined with single spaces to form the argument.
                    Send(words[0], words.Length > 1 ? words[1] : null, words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                    break;
            }
            // Every command that reaches this point advances exactly one frame.
            Frames(1);
            return output;
        }

        private static float Number(string text)
        {
            // The invariant culture makes "1.5" parse the same whatever the machine's locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Calls a method of a behaviour of the named object with the argument converted to its
        /// parameter types; a failure inside is logged, as the engine logs it.
        /// </summary>
        public void Send(string objectName, string methodName, string argument)
        {
            GameObject target = GameObject.Find(objectName);
            if (target == null)
            {
                Debug.LogError("No active object named " + objectName);
                return;
            }
            // The first try passes the whole argument as one parameter, or no parameters when it
            // is null. For example, argument "1 2" first tries one-parameter methods with "1 2"
            // and then two-parameter methods with "1" and "2".
            var candidates = new List<string[]>();
            candidates.Add(argument == null ? new string[0] : new[] { argument });
            if (argument != null) candidates.Add(argument.Split(' '));
            foreach (string[] args in candidates)
            {
                // The first method whose arguments convert is the one called, searching behaviours
                // in component order and then that type's methods. Overloads whose conversion
                // fails are passed over.
                foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
                {
                    foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                                 .Where(m => m.Name == methodName && m.GetParameters().Length == args.Length))
                    {
                        object[] values;
                        if (!TryConvert(args, method.GetParameters(), out values)) continue;
                        try
                        {
                            method.Invoke(behaviour, values);
                        }
                        catch (TargetInvocationException e)
                        {
                            // An exception thrown inside the method is logged. The return after it
                            // still runs, so no "has no method" error follows.
                            Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
                        }
                        return;
                    }
                }
            }
            // This is reached only when no method of that name and arity accepted the converted
            // arguments.
            Debug.LogError(string.Format("{0} has no method {1} that takes '{2}'", objectName, methodName, argument));
        }

        private static bool TryConvert(string[] args, ParameterInfo[] parameters, out object[] values)
        {
            // Convert.ChangeType passes strings through unchanged and parses numbers and booleans
            // with the invariant culture. A parameter type it cannot convert to makes it throw,
            // which rejects that method.
            values = new object[args.Length];
            try
            {
                for (int i = 0; i < args.Length; i++)
                    values[i] = Convert.ChangeType(args[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        /// <summary>What the screen would show.</summary>
        public string Show()
        {
            var lines = new List<string>();
            GameObject buildingObject = GameObject.Find("BuildingObject");
            Building building = buildingObject == null ? null : buildingObject.GetComponent<Building>();
            // Until the Viewer scene exists and the building has set FloorScripts, the only output
            // is "viewer: not open".
            if (building == null || building.FloorScripts == null)
            {
                return "viewer: not open";
            }
            // A null VisibleFloors prints as an empty list.
            lines.Add("floor: " + building.CurrentFloor + " | visible: " + string.Join(",", building.VisibleFloors ?? new string[0]));
            lines.Add("selected: " + (building.SelectedBlock == null ? "none" : building.SelectedBlock.name));
            VDCamera camera = building.RefVDCamera;
            lines.Add("rail: " + camera.SelectedCameraRail.position + " angles " + camera.SelectedCameraRail.eulerAngles);
            lines.Add("camera: angles " + camera.SelectedCamera.transform.eulerAngles + " background " + camera.SelectedCamera.backgroundColor);
            CustomLineRenderer line = buildingObject.GetComponent<CustomLineRenderer>();
            lines.Add("route nodes: " + line.Vertices.Count);
            lines.Add("time scale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
            RendererSettings s = RendererSettings.Instance;
            // Reads the RendererSettings singleton's flags in a fixed order.
            lines.Add(string.Format("renderer: tester {0} | panel {1} | options {2} | floor {3} | texture {4} | blocks {5} | wireframes {6} | text {7}",
                                    s.IsTesterMode, s.IsUiSettingIsDisplay, s.UseRendererOptions, s.DrawFloor, s.DrawFloorTexture,
                                    s.DrawBlocks, s.DrawWireframes, s.DrawBlocksText));
            return string.Join(Environment.NewLine, lines);
        }
    }
}
