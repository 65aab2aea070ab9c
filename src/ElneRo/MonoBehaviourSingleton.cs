/*
 * Gives each MonoBehaviour type T one shared instance. Awake keeps the first component and
 * destroys the game object of any later one, Instance finds an existing T in the scene or creates
 * a game object carrying one, and OnDestroy clears the stored reference.
 */
using UnityEngine;

#region MonoBehaviourSingleton

namespace ElneRo
{
    public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        #region Methods

        protected virtual void OnAwake() { }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Awake is private, so derived classes hook their start-up through OnAwake, which runs
        /// only for the kept instance.
        /// </summary>
        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                _instance = GetComponent<T>();
                OnAwake();
            }
        }

        #endregion


        #region Properties

        public static T Instance
        {
            get
            {
                if (!HasInstance)
                {
                    // Runs only while nothing is stored; _instance is static per closed generic
                    // type, so each T keeps its own instance.
                    _instance = (T) FindObjectOfType(typeof(T));
                    if (!HasInstance)
                        _instance = CreateInstance();
                }

                return _instance;
            }
        }
        
        public static T GetInstance => Instance;

        private static T CreateInstance()
        {
            if (HasInstance)
                return _instance;

            var globalObject = new GameObject("_Singleton " + typeof(T));
            _instance = globalObject.AddComponent<T>();

            return _instance;
        }
        
        /// <summary>
        /// Value to check either HasInstance
        /// </summary>
        private static bool HasInstance => _instance != null;

        #endregion



        #region Fields

        protected static T _instance;

        #endregion
    }
}

#endregion
