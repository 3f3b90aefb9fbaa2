using System;
using System.IO;

/// <summary>Where the example's sample map data lies in the repository.</summary>
public static class Paths
{
    public static string MapData(params string[] parts)
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(System.IO.Path.Combine(dir, "example", "Assets", "MapData"))) dir = Directory.GetParent(dir).FullName;
        return System.IO.Path.Combine(System.IO.Path.Combine(dir, "example", "Assets", "MapData"), System.IO.Path.Combine(parts));
    }
}
