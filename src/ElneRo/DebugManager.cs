/*
 * Keeps one persistent debug collector: eight timed message slots, a StringBuilder of debug text
 * and a list of event buttons naming a target object and function. The static methods reach the
 * state through Instance and record nothing outside play mode. OnAwake sets IsDrawDebugInfo to
 * false, so messages and text are dropped until that flag is turned on.
 */
using System;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

namespace ElneRo
{
    public class DebugManager : MonoBehaviourSingleton<DebugManager>
    {
        /// <summary>
        /// One event button entry: its title, the target object, the function name and an optional
        /// argument.
        /// </summary>
        private class EventData
        {
            public EventData(string title, GameObject target, string functionName, object obj) 
            {
                this.title = title;
                this.target = target;
                this.functionName = functionName;
                this.obj = obj;
            }

            public string title { get; private set; }
            public GameObject target { get; private set; }
            public string functionName { get; private set; }
            public object obj { get; private set; }
        }

        private const int BOX_MAX = 8;//装飾箱の最大表示数

        /// <summary>
        /// The true initializer is overridden to false in OnAwake.
        /// </summary>
        public bool IsDrawDebugInfo = true;
        public bool IsDrawMemory;

        public int FontSize = 14;
        public Color FontColor = Color.white;
        
        /// <summary>
        /// Each key is a message and each value its expiry time, Time.time plus interval. An empty
        /// key marks a free slot.
        /// </summary>
        private KeyValuePair<string, float>[] _debugMessageList;

        private StringBuilder _debugString;
        private StringBuilder _cacheString;
        private List<EventData> _eventList;
        private Vector2 _eventScrollPos;

        protected override void OnAwake()
        {
            // DontDestroyOnLoad keeps the collector and its stored output across scene loads.
            DontDestroyOnLoad(gameObject);
            _debugMessageList = new KeyValuePair<string, float>[BOX_MAX];
            _debugString = new StringBuilder();
            IsDrawDebugInfo = false;
            _eventList = new List<EventData>();
        }

        //イベントボタン追加
        public static void AddEventButton(string title, GameObject target, string functionName)
        {
            Instance._AddEventButton(title, target, functionName, null);
        }

        public static void AddEventButton(string title, GameObject target, string functionName, System.Object obj)
        {
            Instance._AddEventButton(title, target, functionName, obj);
        }

        private void _AddEventButton(string title, GameObject target, string functionName, System.Object obj)
        {
            // Entries are not checked for duplicates, so adding the same title twice lists it
            // twice.
            _eventList.Add(new EventData(title, target, functionName, obj));
        }

        public static void DrawDebugMessageBox(string msg, float interval)
        {
            if (!Application.isPlaying) 
            {
                return;
            }

            if(Instance.IsDrawDebugInfo)
            {
                // Finds the first free slot. For example, with slots 0 to 2 filled, the message
                // goes into slot 3. When all eight slots are taken, the message is dropped.
                int i = 0;
                for (; i < BOX_MAX; i++)
                {
                    if (string.IsNullOrEmpty(Instance._debugMessageList[i].Key))
                    {
                        break;
                    }
                }

                if (i >= BOX_MAX)
                {
                    return;
                }
                 
                Instance._debugMessageList[i] = new KeyValuePair<string, float>(msg, Time.time + interval);
            }
        }

        public static void AddDebugText(string msg)
        {
            if (!Application.isPlaying)
            {
                return;
            }

            if (Instance.IsDrawDebugInfo)
            {
                // AppendLine puts each message on its own line, and the text keeps growing with
                // every call.
                Instance._debugString.AppendLine(msg);
            }
        }

        private void Start()
        {

        }
    }
}
