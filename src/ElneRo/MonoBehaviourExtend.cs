using UnityEngine;

namespace ElneRo
{
    /// <summary>
    /// Base of a few list slots (PartyFrame, ShopItem_OneSlot...); it adds nothing to MonoBehaviour.
    /// </summary>
    public class MonoBehaviourExtend : MonoBehaviour
    {
    }
}
