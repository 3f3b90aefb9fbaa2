/*
 * Checks the map data loaders against the sample map under example/Assets/MapData. It also checks
 * the browser proxy's calls to its page and the byte and text helpers. The Windows Phone loader
 * reads relative to the current folder and the debug loader reads from a device folder. Each of
 * those tests puts its folder in place first and restores the previous state in a finally block.
 * AssertSampleMap holds what both loaders must agree on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VDMapUtils;
using Xunit;

public class LoaderAndHelperTests
{
    /// <summary>
    /// MapData lies in example/Assets/MapData, so going two parents up gives the example folder.
    /// </summary>
    private static string ExampleFolder { get { return Directory.GetParent(Directory.GetParent(Paths.MapData()).FullName).FullName; } }

    private static void AssertSampleMap(MapDataJsonLight map)
    {
        Assert.Equal(new[] { "0", "1" }, map.Building.Floors.Select(f => f.TextResource.Name));
        Assert.Equal(new[] { 4, 3 }, map.Floors.Select(f => f.Shapes.Count));
        Assert.Equal("_grandesEnseignes", map.HiddenTopics[100].TextResource.Name);
        Assert.Equal(new[] { 1, 2, 3 }, map.Categories.Keys.OrderBy(k => k));
    }

    [Fact]
    public void WindowsPhoneLoaderReadsTheAssetsFolder()
    {
        string current = Directory.GetCurrentDirectory();
        // The loader is expected to give the relative path Assets/MapData/..., so the working
        // directory must be the example folder. The finally block puts it back even when an
        // assertion fails.
        Directory.SetCurrentDirectory(ExampleFolder);
        try
        {
            MapDataJsonLight map = ProxyUnityToWP8.Instance.BuildMap();

            AssertSampleMap(map);
            Assert.Empty(map.Building.NodePoints);
            Assert.Empty(map.Building.PathEdges);
            Assert.Equal("Assets/MapData/Floors/1/Texture.png", ProxyUnityToWP8.Instance.GetFloorPath("1"));
            Color colour;
            Assert.True(ProxyUnityToWP8.Instance.GetWireframesColor(out colour));
            Assert.Equal(Color.green, colour);
            // This loader returns no floor texture and, as checked above, no nodes or edges.
            Assert.Null(ProxyUnityToWP8.Instance.GetFloorTexture("1"));
        }
        finally
        {
            Directory.SetCurrentDirectory(current);
        }
    }

    [Fact]
    public void DebugFolderLoaderReadsTheDeviceFolder()
    {
        const string root = "/storage/emulated/0/.MapData";
        // The folder is copied in only if it does not exist yet, and only a folder this test laid
        // is deleted afterwards.
        bool laid = !Directory.Exists(root);
        if (laid) CopyFolder(Paths.MapData(), root);
        try
        {
            DebugMapDataHandler handler = DebugMapDataHandler.Instance;
            MapDataJsonLight map = handler.BuildMap();

            AssertSampleMap(map);
            // Unlike the Windows Phone loader, this one reads the nine nodes and nine edges of the
            // sample.
            Assert.Equal(9, map.Building.NodePoints.Count);
            Assert.Equal(9, map.Building.PathEdges.Count);
            Assert.Contains("\"LanguageShortName\": \"en\"", handler.GetItineraryJson());
            Assert.Equal(File.ReadAllBytes(Paths.MapData("Destinations", "10", "MapLogo_0.png")), handler.GetDestinationMapLogo(10, 0));
            Assert.NotNull(handler.GetFloorTexture("0"));
            Assert.Equal(root + "/Floors/1/Texture.png", handler.GetFloorPath("1"));
            Assert.Null(handler.GetDestinationPhoto(10));
            Assert.Null(handler.GetTopicLogo(1, 0));
        }
        finally
        {
            if (laid) Directory.Delete(root, true);
        }
    }

    private static void CopyFolder(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            // GetRelativePath keeps each file's subfolder under the new root.
            string target = System.IO.Path.Combine(to, System.IO.Path.GetRelativePath(from, file));
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    [Fact]
    public void BrowserProxyCallsThePage()
    {
        // Engine state is reset, and every external call is recorded as its name followed by its
        // comma-joined arguments.
        Engine.Reset();
        var calls = new List<string>();
        Engine.ExternalCallHandler = (name, args) => calls.Add(name + " " + string.Join(",", args));
        var proxy = new GameObject("MapDatas").AddComponent<ProxyUnityToJavascript>();

        proxy.SelectDestination(10);
        proxy.GoToShopInfo(11);
        proxy.OnChangeFloor("1");
        // SetCurrentFloor is reported to the page as OnChangeFloor with the same floor.
        proxy.SetCurrentFloor(0);

        Assert.Equal(new[] { "SelectDestination 10", "GoToShopInfo 11", "OnChangeFloor 1", "OnChangeFloor 0" }, calls);
        Assert.Null(proxy.BuildMap().Building);
    }

    [Fact]
    public void VectorsAndColoursComeBackFromTheirBytes()
    {
        var v3 = new Vector3(1.5f, -2f, 3.25f);
        var v2 = new Vector2(-4f, 5.5f);
        var colour = new Color(0.1f, 0.2f, 0.3f, 0.4f);
        Color? none = null;

        Assert.Equal(v3, new Vector3().Deserialize(v3.Serialize()));
        Assert.Equal(v2, new Vector2().Deserialize(v2.Serialize()));
        Assert.Equal(new[] { v2, (Vector2)v3 }, new Vector2[0].Deserialize(new[] { v2, (Vector2)v3 }.Serialize()));
        Assert.Equal(colour, new Color().Deserialize(colour.Serialize()));
        // A nullable colour survives the same round trip, and null serializes to null.
        Assert.Equal(colour, ((Color?)null).Deserialize(((Color?)colour).Serialize()));
        Assert.Null(none.Serialize());
        // Deserialize also reads a parsed JSON object with X, Y and Z fields.
        Assert.Equal(new Vector3(1, 2, 3), new Vector3().Deserialize(SimpleJSON.JSON.Parse("{\"X\":1,\"Y\":2,\"Z\":3}")));
    }

    [Fact]
    public void TextHelpers()
    {
        Assert.Equal("Cinéma", "Cin&#233;ma".DecodeHtmlChars());
        Assert.Equal("Cinéma é", " Cin\\u00e9ma &#233; ".DecodeHtmlChars());
        // é is expected as %E9 and € as %20AC, while the space is left as it is.
        Assert.Equal("Caf%E9 %20AC", "Café €".EncodeToUtf8());
    }
}
