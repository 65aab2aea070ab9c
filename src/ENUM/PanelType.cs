/*
 * UI panel layers numbered from 0; Count comes last and equals the number of layers before it, 7.
 */
using UnityEngine;

namespace ENUM
{
    public enum PanelType
    {
        Top = 0,
        Bottom,
        Main,
        Sub,
        Popup,
        Background,
        //專門做Toast用。
        Toast,
        //計數用。
        Count,
    }
}
