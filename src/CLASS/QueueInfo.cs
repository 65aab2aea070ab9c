/*
 * Pairs a main callback with an optional update callback, which is null when the caller omits it.
 */
using ENUM;
using UnityEngine.Events;


namespace CLASS
{
    public class QueueInfo
    {
        public UnityAction action;
        public UnityAction updateAction;

        public QueueInfo(UnityAction _action, UnityAction _updateAction = null)
        {
            action = _action;
            updateAction = _updateAction;
        }
    }
}
