namespace AlmeFen 
{
    using UnityEngine;

    /// <summary>
    /// Switch for the library's per-file trace. Off by default; when on, each download and load of
    /// an entry is written to the log.
    /// </summary>
    public class Verbose {

        public static bool IsEnabled = false;

        public static void Log(string msg) {
            if (!IsEnabled) {
                return;
            }

            Debug.Log("[AlmeFen] " + msg);
        }
    }
}
