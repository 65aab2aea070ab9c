/*
 * Color channels a picker can edit: R, G, B, A, then Hue, Saturation and Value.
 */
namespace UnityEngine.UI.Extensions.ColorPicker
{
    public enum ColorValues
    {
        R,
        G,
        B,
        A,
        Hue,
        Saturation,
        Value
    }
}
