/*
 * Gradient direction choices and a Global or Local mode, each with its first member as the
 * default.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public enum GradientDir { Vertical, Horizontal, DiagonalLeftToRight, DiagonalRightToLeft }
    public enum GradientMode { Global, Local }
}
