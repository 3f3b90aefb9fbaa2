/*
 * Serves the viewer's data requests from files under one data folder and reports the viewer's
 * calls back through two delegates that the caller supplies. Each file lookup joins its path
 * segments under the folder and gives null when the file is absent, so a missing asset shows up as
 * a null result rather than an exception. The building and floor getters return their JSON and
 * also pass it to the send delegate, addressed to DebugMenuHandler. The callback methods only
 * format a line for the print delegate, and most setting getters return fixed values.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Example
{
    /// <summary>
    /// The phone app's Java side, as the viewer reaches it through AndroidJavaObject: it serves the
    /// map data folder, answers the building and floor requests by message on a later frame (as
    /// UnitySendMessage does), and prints every call back from the viewer.
    /// </summary>
    public class AppSide
    {
        private readonly string _data;
        private readonly Action<string, string, string> _sendMessage;
        private readonly Action<string> _print;

        public AppSide(string dataFolder, Action<string, string, string> sendMessage, Action<string> print)
        {
            _data = dataFolder;
            _sendMessage = sendMessage;
            _print = print;
            // Tester mode starts on, so EnableTesterMode answers true unless a caller sets
            // TesterMode to false.
            TesterMode = true;
        }

        /// <summary>What EnableTesterMode answers.</summary>
        public bool TesterMode { get; set; }

        /// <summary>
        /// Instance and currentActivity both return this object, so calls land on the same instance
        /// whichever entry point is used.
        /// </summary>
        public AppSide Instance() { return this; }

        public AppSide currentActivity { get { return this; } }

        /// <summary>
        /// For example, Text("Floors", "F1", "F1.json") reads &lt;data&gt;/Floors/F1/F1.json, or
        /// gives null if that file does not exist.
        /// </summary>
        private string Text(params string[] path)
        {
            string file = Path.Combine(_data, Path.Combine(path));
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        private byte[] Bytes(params string[] path)
        {
            string file = Path.Combine(_data, Path.Combine(path));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        /// <summary>
        /// The version is ignored.
        /// </summary>
        public void SetUnityCodeVersion(string version) { }

        public string GetBuildingJson()
        {
            string json = Text("building.json");
            // The message goes out even when the file is missing, and it then carries a null
            // argument.
            _sendMessage("DebugMenuHandler", "SetBuilding", json);
            return json;
        }

        public string GetFloorJson(string name)
        {
            string json = Text("Floors", name, name + ".json");
            // The argument is "name;json". For a missing file it is just "name;", because
            // concatenating a null string adds nothing.
            _sendMessage("DebugMenuHandler", "SetFloor", name + ";" + json);
            return json;
        }

        public string GetTopicJson(int id) { return Text("Topics", id.ToString(), id + ".json"); }
        public string GetHiddenTopicJson(int id) { return Text("HiddenTopics", id.ToString(), id + ".json"); }
        public string GetCategoryJson(int id) { return Text("Categories", id.ToString(), id + ".json"); }
        public string GetNodePointsJson() { return Text("Nodes", "nodes.json"); }
        public string GetPathEdgesJson() { return Text("PathEdges", "pathedges.json"); }
        public string GetItineraryJson() { return Text("Itinerary", "itinerary.json"); }
        public byte[] GetDestinationPhoto(int id) { return Bytes("Destinations", id.ToString(), "Photo.png"); }
        public byte[] GetDestinationMapLogo(int id, int langId) { return Bytes("Destinations", id.ToString(), "MapLogo_" + langId + ".png"); }
        public byte[] GetTopicLogo(int id, int langId) { return Bytes("Topics", id.ToString(), "Logo_" + langId + ".png"); }
        public byte[] GetFloorTexture(string id) { return Bytes("Floors", id, "Texture.png"); }
        /// <summary>
        /// Unlike GetFloorTexture, this builds the path without checking that the file exists.
        /// </summary>
        public string GetFloorPath(string id) { return Path.Combine(_data, "Floors", id, "Texture.png"); }
        /// <summary>
        /// The ".." segment reaches one level above the data folder.
        /// </summary>
        public byte[] GetShopInfoButtonTextureRaw() { return Bytes("..", "Blank.png"); }
        public byte[] GetDefaultLogo() { return Bytes("..", "Blank.png"); }
        public float[] GetCameraRailDefaultOrientation() { return new float[] { 0f, 0f, 0f }; }
        public float[] GetWireframesColor() { return new float[] { 0f, 1f, 0f, 1f }; }
        public float[] GetUnityBackgroundColor() { return new float[] { 1f, 1f, 1f, 1f }; }
        public int[] GetImportantCategoriesId() { return new int[] { 1, 3 }; }
        public long GetFloorTextureSizeMax() { return 4L; }
        public bool EnableDrawWireframe() { return true; }
        public bool EnableDrawJustTopWireframe() { return false; }
        public bool EnableTesterMode() { return TesterMode; }
        public bool EnableClickOnLogo() { return true; }
        public float GetSelectionDestinationZoomCoef() { return 1f; }
        public float GetSelectionPathZoomCoef() { return 1f; }

        public void Launch() { _print("Launch"); }
        public void OnChangeFloor(string id) { _print("OnChangeFloor " + id); }
        public void OnSelectDestination(int id) { _print("OnSelectDestination " + id); }
        public void GoToShopInfo(int id) { _print("GoToShopInfo " + id); }

        public void SetItinerary(string[] instructions)
        {
            // Prints one line per instruction, so an empty array prints nothing.
            foreach (string sentence in instructions) _print("SetItinerary " + sentence);
        }
    }
}
