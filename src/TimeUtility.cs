using System;
using ElneRo;

/// <summary>
/// Clock helpers.
/// </summary>
public static class TimeUtility
{
    /// <summary>
    /// Now, in Unix seconds (as Utility.GetTimestamp(DateTime.Now)); unsigned, like the close times
    /// it is compared with.
    /// </summary>
    public static ulong GetLocalUnix()
    {
        return (ulong)Utility.GetTimestamp(DateTime.Now);
    }
}
