/*
 * Objects a box selection can mark hold selected and preSelected flags and expose their Transform.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public interface IBoxSelectable
    {
        bool selected { get; set; }

        bool preSelected { get; set; }

        Transform transform { get; }
    }
}
