/*
 * Reads map-data JSON files from relative paths under Assets/MapData and returns their whole text,
 * or an empty string if opening or reading throws. The methods share no state and need no call
 * order. Per-item files sit in a folder named after the key, e.g. id 7 reads Categories/7/7.json.
 */
using System;
using System.IO;

namespace ProxyUnityToWindowsPhone
{
    public class Proxy
    {
        public static string GetBuildingJson()
        {
            try
            {
                using (var fileStream = File.OpenRead("Assets/MapData/building.json"))
                {
                    var sr = new StreamReader(fileStream);
                    return sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
                // Any exception lands here, so a caller cannot tell a missing or unreadable file
                // from an empty one.
                return "";
            }
        }
        public static string GetFloorJson(string name)
        {
            var directoryName = name;
            try
            {
                // The name fills both placeholders as given, so "Ground" opens
                // Floors/Ground/Ground.json.
                using (var fileStream = File.OpenRead(String.Format("Assets/MapData/Floors/{0}/{0}.json", directoryName)))
                {
                    var sr = new StreamReader(fileStream);
                    return sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
        public static string GetHiddenTopicJson(int id)
        {
            try
            {
                // The integer id is formatted into the folder and file name, e.g. 3 gives
                // HiddenTopics/3/3.json.
                using (var fileStream = File.OpenRead(String.Format("Assets/MapData/HiddenTopics/{0}/{0}.json", id)))
                {
                    var sr = new StreamReader(fileStream);
                    return sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
        public static string GetCategoriesJson(int id)
        {
            try
            {
                using (var fileStream = File.OpenRead(String.Format("Assets/MapData/Categories/{0}/{0}.json", id)))
                {
                    var sr = new StreamReader(fileStream);
                    return sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
