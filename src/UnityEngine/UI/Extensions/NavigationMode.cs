/*
 * Navigation modes, with Auto = 0 as the default and Manual = 1.
 */
namespace UnityEngine.UI.Extensions
{
    public enum NavigationMode
    {
        Auto,
        Manual
    }
}
