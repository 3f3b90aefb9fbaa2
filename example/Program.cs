using System;
using System.IO;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the viewer as the Android app does and reads commands from standard input, one a line:
    /// "&lt;GameObject&gt; &lt;method&gt; [argument]", "mouse move|down|up x y", "wheel d", "key M",
    /// "touch &lt;phase&gt; x y [dx dy] [&lt;phase&gt; x y dx dy]", "platform &lt;name&gt;", "frames N", "show".
    /// Options: --platform &lt;name&gt; (Android by default), --data &lt;folder&gt;.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = Path.Combine(AppContext.BaseDirectory, "Assets", "MapData");
            var platform = RuntimePlatform.Android;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = args[i + 1];
                if (args[i] == "--platform") platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1], true);
            }

            var host = new ViewerHost(data, platform);
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string output = host.Execute(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
        }
    }
}
