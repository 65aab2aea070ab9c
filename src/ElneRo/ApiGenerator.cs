/*
 * Fills objects with values from a JSON text by reflection. Both entry points strip block
 * comments, rewrite compact nulls, parse with SimpleJSON and wrap a top-level array under the key
 * entries. They then set each public instance field of the response type through
 * GetValueFromJSONNode, which picks a conversion by the field's type and recurses for arrays,
 * lists, nested ApiResponseData objects and dictionaries. JSONPopulate creates the object and
 * reports success through a callback, while JSONPopulateAsync fills a given object as a coroutine,
 * one field per frame. A field typed as an ApiTemplate subclass pushes its type onto the shared
 * typeList, and the next Dictionary<string, object> field builds each entry as the last pushed
 * type and removes it, which is how Dict<T> gets typed values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Array = System.Array;

namespace ElneRo
{
    /// <summary>
    /// Reached through the inherited singleton Instance, so typeList below is shared by every call
    /// made on that one component.
    /// </summary>
    public class ApiGenerator : MonoBehaviourSingleton<ApiGenerator>
    {
        /// <summary>
        /// Stack of ApiTemplate types recorded during conversion: the ApiTemplate branch pushes a
        /// type and the Dictionary&lt;string, object&gt; branch reads the last one and removes it,
        /// so a nested Dict inside a template's fields pushes and removes its own type without
        /// disturbing the outer one.
        /// </summary>
        private List<Type> typeList = new List<Type>();

        #region Non-Async

        /// <summary>
        /// Creates a new responseObjectType with its parameterless constructor and fills its public
        /// fields. It returns that object and calls onComplete(true), or returns null and calls
        /// onComplete(false) when parsing or any field conversion throws. The constructor call sits
        /// before the try, so a type with no usable parameterless constructor throws to the caller
        /// instead of reporting false.
        /// </summary>
        public object JSONPopulate(string responseData, Type responseObjectType, OnComplete onComplete = null)
        {
            object createdObject;
            createdObject = Activator.CreateInstance(responseObjectType);

            var jsonText = responseData;

            try
            {
                // Removes block comments; the lazy .*? stops at the first closing marker, and
                // Singleline lets one comment span several lines.
                var regexRemoveComments = new Regex(@"\/\*.*?\*\/", RegexOptions.Singleline);
                jsonText = regexRemoveComments.Replace(jsonText, string.Empty);

                // Rewrites a null written with no space around the colon into the string "null",
                // e.g. "a":null becomes "a": "null". Because \w? does not match whitespace, "a":
                // null is left unchanged. A string field mapped to such a key then receives the
                // text null.
                var regexReplaceNulls = new Regex(@"('|"")\w?:\w?null", RegexOptions.Singleline);
                jsonText = regexReplaceNulls.Replace(jsonText, @""": ""null""");

                SimpleJSON.JSONNode rootNote = SimpleJSON.JSON.Parse(jsonText);

                SimpleJSON.JSONNode nodeToUse;

                // Looks at the first character of the cleaned text, so whitespace before the
                // bracket skips the wrap. Wrapping lets a response type receive a top-level array
                // through a public field named entries, e.g. [1,2] is read as {"entries":[1,2]}.
                if (jsonText.StartsWith("["))
                {
                    var dummyNode = new SimpleJSON.JSONClass();
                    dummyNode.Add("entries", rootNote);
                    nodeToUse = dummyNode;
                }
                else
                {
                    nodeToUse = rootNote;
                }

                // Tests the parsed root rather than the wrapper, so an empty object or empty array
                // also counts as corrupt; the throw is caught below and reported as failure.
                if (rootNote == null || rootNote.Count <= 0)
                    throw new Exception("Json corrupted");

                // Each field is looked up in the JSON by its exact field name, and the first
                // exception from any field stops the rest and leads to the null return.
                var publicFields = responseObjectType.GetFields(BindingFlags.Public | BindingFlags.Instance);
                foreach (FieldInfo publicField in publicFields)
                    publicField.SetValue(createdObject,
                        GetValueFromJSONNode(nodeToUse, publicField.Name, publicField.FieldType));
            }
            catch
            {
                onComplete?.Invoke(false);
                return null;
            }

            onComplete?.Invoke(true);
            return createdObject;
        }

        #endregion


        #region Async

        /// <summary>
        /// Receives the filled target object when JSONPopulateAsync reaches its end.
        /// </summary>
        public delegate void OnFinish(object obj);

        /// <summary>
        /// Coroutine, to be run with StartCoroutine, that fills an existing targetObject instead of
        /// creating one; SetValue needs targetObject to be of responseObjectType or derived from
        /// it. It has no try block and no empty-root check, so an exception during conversion ends
        /// the coroutine and onFinish is not called.
        /// </summary>
        public IEnumerator JSONPopulateAsync(object targetObject, string responseData, Type responseObjectType,
            OnFinish onFinish)
        {
            var tempObject = targetObject;

            var jsonText = responseData;

            var regexRemoveComments = new Regex(@"\/\*.*?\*\/", RegexOptions.Singleline);
            jsonText = regexRemoveComments.Replace(jsonText, string.Empty);

            var regexReplaceNulls = new Regex(@"('|"")\w?:\w?null", RegexOptions.Singleline);
            jsonText = regexReplaceNulls.Replace(jsonText, @""": ""null""");

            SimpleJSON.JSONNode rootNote = SimpleJSON.JSON.Parse(jsonText);

            SimpleJSON.JSONNode nodeToUse;

            // Same top-level array wrapping as JSONPopulate, putting the array under entries.
            if (jsonText.StartsWith("["))
            {
                var dummyNode = new SimpleJSON.JSONClass();
                dummyNode.Add("entries", rootNote);
                nodeToUse = dummyNode;
            }
            else
            {
                nodeToUse = rootNote;
            }


            var publicFields = responseObjectType.GetFields(BindingFlags.Public | BindingFlags.Instance);
            // Template list private to this run; it is kept across fields, so a template recorded
            // for one field is still on top when a later Dictionary<string, object> field reads
            // it.
            var ownTypeList = new List<Type>();
            foreach (FieldInfo publicField in publicFields)
            {
                // Yields before each field, so filling spreads one field per frame and other code,
                // including other runs on this singleton, can execute between fields.
                yield return null;

                // The private list is swapped in only around the conversion and the shared one is
                // restored in finally, even on an exception, so interleaved coroutines and
                // JSONPopulate calls never see each other's template types.
                var sharedTypeList = typeList;
                typeList = ownTypeList;
                try
                {
                    publicField.SetValue(tempObject,
                        GetValueFromJSONNode(nodeToUse, publicField.Name, publicField.FieldType));
                }
                finally
                {
                    typeList = sharedTypeList;
                }
            }

            // tempObject is never reassigned after the start, so a non-null target satisfies this
            // wait on its first check.
            yield return new WaitUntil(() => tempObject != null);

            onFinish?.Invoke(tempObject);
        }

        #endregion

        /// <summary>
        /// Converts one JSON node into a value of fieldType. With a fieldName it reads
        /// node[fieldName]; with null it converts node itself, which is how array elements and
        /// dictionary values recurse. Branches are tried in order and the first matching type wins;
        /// a type matched by none gives null, as do the array, list, object and dictionary branches
        /// when the node is not of that JSON kind.
        /// </summary>
        protected object GetValueFromJSONNode(SimpleJSON.JSONNode node, string fieldName, Type fieldType)
        {
            SimpleJSON.JSONNode nodeToLookFor;

            if (fieldName != null)
                nodeToLookFor = node[fieldName];
            else
                nodeToLookFor = node;

            // Template fields get no value: the type is pushed onto typeList and the field is set
            // to null. Example: for Dict<Item> with Item an ApiTemplate, the template field pushes
            // Item so that the following data_Dict field builds Item objects.
            if (typeof(ApiTemplate).IsAssignableFrom(fieldType))
            {
                typeList.Add(fieldType);
                return null;
            }

            // Each Obscured type is made by a cast from the matching plain SimpleJSON accessor, so
            // Value becomes an ObscuredString, AsInt an ObscuredInt, and so on for bool, float,
            // double and long.
            if (typeof(ObscuredString).IsAssignableFrom(fieldType))
            {
                return (ObscuredString) nodeToLookFor.Value;
            }

            if (typeof(string).IsAssignableFrom(fieldType))
            {
                return nodeToLookFor.Value;
            }

            if (typeof(ObscuredInt).IsAssignableFrom(fieldType))
            {
                return (ObscuredInt) nodeToLookFor.AsInt;
            }

            if (typeof(int).IsAssignableFrom(fieldType))
            {
                return nodeToLookFor.AsInt;
            }


            if (typeof(ObscuredBool).IsAssignableFrom(fieldType))
            {
                return (ObscuredBool) nodeToLookFor.AsBool;
            }

            if (typeof(bool).IsAssignableFrom(fieldType))
            {
                return nodeToLookFor.AsBool;
            }


            if (typeof(ObscuredFloat).IsAssignableFrom(fieldType))
            {
                return (ObscuredFloat) nodeToLookFor.AsFloat;
            }

            if (typeof(float).IsAssignableFrom(fieldType))
            {
                return nodeToLookFor.AsFloat;
            }

            if (typeof(ObscuredDouble).IsAssignableFrom(fieldType))
            {
                return (ObscuredDouble) nodeToLookFor.AsDouble;
            }

            if (typeof(double).IsAssignableFrom(fieldType))
            {
                return nodeToLookFor.AsDouble;
            }

            if (typeof(long).IsAssignableFrom(fieldType))
            {
                return nodeToLookFor.AsLong;
            }

            if (typeof(ObscuredLong).IsAssignableFrom(fieldType))
            {
                return (ObscuredLong) nodeToLookFor.AsLong;
            }


            // Handles arrays of any element type, jagged ones included, by converting every
            // element recursively with the element type. Example: [[1,2],[3]] read as int[][]
            // gives an outer array of length 2 holding an int[2] and an int[1].
            if (typeof(Array).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONArray tempArray = nodeToLookFor.AsArray;

                if (tempArray == null)
                    return null;

                var createdArray = Array.CreateInstance(fieldType.GetElementType()
                    , tempArray.Count);

                for (var i = 0; i < tempArray.Count; i++)
                {
                    createdArray.SetValue(GetValueFromJSONNode(tempArray[i], null, fieldType.GetElementType()), i);
                }

                return createdArray;
            }

            // A list is built as an array first and then passed to the List<T> constructor that
            // copies from an IEnumerable<T>, e.g. ["a","b"] read as List<string> gives a list of
            // two items.
            if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
            {
                SimpleJSON.JSONArray tempArray = nodeToLookFor.AsArray;

                if (tempArray == null)
                    return null;

                var tempArray2 = Array.CreateInstance(fieldType.GetGenericArguments()[0], tempArray.Count);

                for (int i = 0; i < tempArray.Count; i++)
                {
                    tempArray2.SetValue(GetValueFromJSONNode(tempArray[i], null, fieldType.GetGenericArguments()[0]), i);
                }

                Type actualListType = typeof(List<>).MakeGenericType(fieldType.GetGenericArguments()[0]);
                var actualList = Activator.CreateInstance(actualListType, tempArray2);

                return actualList;
            }


            // Nested response objects are created with their parameterless constructor and filled
            // field by field from the child JSON object, the same way the top level is filled;
            // Dict<T> takes this path.
            if (typeof(ApiResponseData).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass tempObject = nodeToLookFor.AsObject;
                if (tempObject == null)
                    return null;

                var createdObject = Activator.CreateInstance(fieldType);
                var publicFields = fieldType.GetFields(BindingFlags.Public | BindingFlags.Instance);
                foreach (FieldInfo publicField in publicFields)
                {
                    publicField.SetValue(createdObject, GetValueFromJSONNode(tempObject, publicField.Name,
                        publicField.FieldType));
                }

                return createdObject;
            }

            // Each dictionary branch from here on matches one exact key and value type pair, walks
            // the child JSON object's own keys through m_Dict and converts each value recursively
            // with a null fieldName; a dictionary type not listed falls through to null.
            if (typeof(Dictionary<string, string[]>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass arrayDict = nodeToLookFor.AsObject;
                if (arrayDict == null)
                    return null;

                var arrayOfDict = new Dictionary<string, string[]>();

                foreach (string keyInArrayDict in arrayDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = arrayDict[keyInArrayDict];
                    arrayOfDict.Add(keyInArrayDict,
                        (string[]) GetValueFromJSONNode(tempObject, null, typeof(string[])));
                }

                return arrayOfDict;
            }

            if (typeof(Dictionary<string, float[]>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass arrayDict = nodeToLookFor.AsObject;
                if (arrayDict == null)
                    return null;

                var arrayOfDict = new Dictionary<string, float[]>();

                foreach (string keyInArrayDict in arrayDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = arrayDict[keyInArrayDict];
                    arrayOfDict.Add(keyInArrayDict,
                        (float[]) GetValueFromJSONNode(tempObject, null, typeof(float[])));
                }

                return arrayOfDict;
            }

            if (typeof(Dictionary<string, ObscuredString[]>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass arrayDict = nodeToLookFor.AsObject;
                if (arrayDict == null)
                    return null;

                var arrayOfDict = new Dictionary<string, ObscuredString[]>();

                foreach (string keyInArrayDict in arrayDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = arrayDict[keyInArrayDict];
                    arrayOfDict.Add(keyInArrayDict,
                        (ObscuredString[]) GetValueFromJSONNode(tempObject, null, typeof(ObscuredString[])));
                }

                return arrayOfDict;
            }

            if (typeof(Dictionary<string, int[]>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass arrayDict = nodeToLookFor.AsObject;
                if (arrayDict == null)
                    return null;

                var arrayOfDict = new Dictionary<string, int[]>();

                foreach (string keyInArrayDict in arrayDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = arrayDict[keyInArrayDict];
                    arrayOfDict.Add(keyInArrayDict,
                        (int[]) GetValueFromJSONNode(tempObject, null, typeof(int[])));
                }

                return arrayOfDict;
            }

            if (typeof(Dictionary<string, ObscuredInt[]>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass arrayDict = nodeToLookFor.AsObject;
                if (arrayDict == null)
                    return null;

                var arrayOfDict = new Dictionary<string, ObscuredInt[]>();

                foreach (string keyInArrayDict in arrayDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = arrayDict[keyInArrayDict];
                    arrayOfDict.Add(keyInArrayDict,
                        (ObscuredInt[]) GetValueFromJSONNode(tempObject, null, typeof(ObscuredInt[])));
                }

                return arrayOfDict;
            }


            // Jagged values go through the array branch one level at a time, e.g.
            // {"k":[[1],[2,3]]} maps k to an int[][] whose inner arrays have lengths 1 and 2.
            if (typeof(Dictionary<string, int[][]>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass arrayDict = nodeToLookFor.AsObject;
                if (arrayDict == null)
                    return null;

                var arrayOfDict = new Dictionary<string, int[][]>();

                foreach (string keyInArrayDict in arrayDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = arrayDict[keyInArrayDict];
                    arrayOfDict.Add(keyInArrayDict,
                        (int[][]) GetValueFromJSONNode(tempObject, null, typeof(int[][])));
                }

                return arrayOfDict;
            }

            if (typeof(Dictionary<string, int[][][]>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass arrayDict = nodeToLookFor.AsObject;
                if (arrayDict == null)
                    return null;

                var arrayOfDict = new Dictionary<string, int[][][]>();

                foreach (string keyInArrayDict in arrayDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = arrayDict[keyInArrayDict];
                    arrayOfDict.Add(keyInArrayDict,
                        (int[][][]) GetValueFromJSONNode(tempObject, null, typeof(int[][][])));
                }

                return arrayOfDict;
            }

            if (typeof(Dictionary<string, ObscuredInt[][][]>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass arrayDict = nodeToLookFor.AsObject;
                if (arrayDict == null)
                    return null;

                var arrayOfDict = new Dictionary<string, ObscuredInt[][][]>();

                foreach (string keyInArrayDict in arrayDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = arrayDict[keyInArrayDict];
                    arrayOfDict.Add(keyInArrayDict,
                        (ObscuredInt[][][]) GetValueFromJSONNode(tempObject, null,
                            typeof(ObscuredInt[][][])));
                }

                return arrayOfDict;
            }



            if (typeof(Dictionary<string, int>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass intDict = nodeToLookFor.AsObject;
                if (intDict == null)
                    return null;

                var interDict = new Dictionary<string, int>();

                foreach (string keyInIntDict in intDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = intDict[keyInIntDict];
                    // The unboxing cast relies on the int branch returning a boxed int for the
                    // value node.
                    interDict.Add(keyInIntDict, (int) GetValueFromJSONNode(tempObject, null, typeof(int)));
                }

                return interDict;
            }

            if (typeof(Dictionary<string, float>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass floatDict = nodeToLookFor.AsObject;
                if (floatDict == null)
                    return null;

                var interDict2 = new Dictionary<string, float>();

                foreach (string keyInFloatDict in floatDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = floatDict[keyInFloatDict];
                    interDict2.Add(keyInFloatDict, (float) GetValueFromJSONNode(tempObject, null, typeof(float)));
                }

                return interDict2;
            }

            if (typeof(Dictionary<ObscuredString, ObscuredFloat>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass floatDict = nodeToLookFor.AsObject;
                if (floatDict == null)
                    return null;

                var interDict2 = new Dictionary<ObscuredString, ObscuredFloat>();

                // The foreach cast turns each string key into an ObscuredString, which converts
                // back to string for the SimpleJSON indexer on the next line.
                foreach (ObscuredString keyInFloatDict in floatDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = floatDict[keyInFloatDict];
                    interDict2.Add(keyInFloatDict,
                        (ObscuredFloat) GetValueFromJSONNode(tempObject, null, typeof(ObscuredFloat)));
                }

                return interDict2;
            }


            if (typeof(Dictionary<string, ObscuredInt>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass intDict = nodeToLookFor.AsObject;
                if (intDict == null)
                    return null;

                var interDict = new Dictionary<string, ObscuredInt>();

                foreach (string keyInIntDict in intDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = intDict[keyInIntDict];
                    interDict.Add(keyInIntDict,
                        (ObscuredInt) GetValueFromJSONNode(tempObject, null, typeof(ObscuredInt)));
                }

                return interDict;
            }


            if (typeof(Dictionary<ObscuredString, ObscuredInt>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass intDict = nodeToLookFor.AsObject;
                if (intDict == null)
                    return null;

                var interDict = new Dictionary<ObscuredString, ObscuredInt>();

                foreach (ObscuredString keyInIntDict in intDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = intDict[keyInIntDict];
                    interDict.Add(keyInIntDict,
                        (ObscuredInt) GetValueFromJSONNode(tempObject, null, typeof(ObscuredInt)));
                }

                return interDict;
            }

            if (typeof(Dictionary<string, bool>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass intDict = nodeToLookFor.AsObject;
                if (intDict == null)
                    return null;

                var interDict = new Dictionary<string, bool>();

                foreach (string keyInBoolDict in intDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = intDict[keyInBoolDict];
                    interDict.Add(keyInBoolDict, Utility.LoadBool(GetValueFromJSONNode(tempObject, null, typeof(bool)), false));
                }

                return interDict;
            }

            if (typeof(Dictionary<string, string>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass stringDict = nodeToLookFor.AsObject;
                if (stringDict == null)
                    return null;

                var interDict = new Dictionary<string, string>();

                foreach (string keyInStringDict in stringDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = stringDict[keyInStringDict];
                    interDict.Add(keyInStringDict,
                        (string) GetValueFromJSONNode(tempObject, null, typeof(string)));
                }

                return interDict;
            }


            if (typeof(Dictionary<string, ObscuredString>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass intDict = nodeToLookFor.AsObject;
                if (intDict == null)
                    return null;

                var interDict = new Dictionary<string, ObscuredString>();

                foreach (string keyInIntDict in intDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = intDict[keyInIntDict];
                    interDict.Add(keyInIntDict,
                        (ObscuredString) GetValueFromJSONNode(tempObject, null, typeof(ObscuredString)));
                }

                return interDict;
            }


            // Each inner object recurses into the Dictionary<string, int> branch, e.g.
            // {"a":{"x":1}} maps a to a dictionary mapping x to 1.
            if (typeof(Dictionary<string, Dictionary<string, int>>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass tempObject = nodeToLookFor.AsObject;
                if (tempObject == null)
                    return null;

                var createdDict = new Dictionary<string, Dictionary<string, int>>();
                foreach (string childKey in tempObject.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode childTempObject = tempObject[childKey];
                    createdDict.Add(childKey, (Dictionary<string, int>) GetValueFromJSONNode(childTempObject, null,
                        typeof(Dictionary<string, int>)));
                }


                return createdDict;
            }



            if (typeof(Dictionary<string, Dictionary<string, ObscuredInt>>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass tempObject = nodeToLookFor.AsObject;
                if (tempObject == null)
                    return null;

                var createdDict = new Dictionary<string, Dictionary<string, ObscuredInt>>();
                foreach (string childKey in tempObject.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode childTempObject = tempObject[childKey];
                    createdDict.Add(childKey, (Dictionary<string, ObscuredInt>) GetValueFromJSONNode(childTempObject,
                        null, typeof(Dictionary<string, ObscuredInt>)));
                }

                return createdDict;
            }

            // Unlike the other branches this reads node, the object that holds the field, not
            // node[fieldName], so every key of the enclosing object becomes an entry, each built
            // as the type last pushed by an ApiTemplate field. Example: with Item pushed,
            // {"a":{...},"b":{...}} yields a and b mapped to filled Item objects.
            if (typeof(Dictionary<string, object>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass tempObject = node.AsObject;
                var dict = new Dictionary<string, object>();

                if (typeList.Count > 0)
                    foreach (string childKey in tempObject.m_Dict.Keys)
                    {
                        SimpleJSON.JSONNode childTempObject = tempObject[childKey];
                        // Always uses the top of the stack; a nested Dict inside Item pushes and
                        // removes its own type during the inner calls, leaving Item on top for the
                        // next key.
                        var createdChildObject = Activator.CreateInstance(typeList[typeList.Count - 1]);
                        var publicFields =
                            typeList[typeList.Count - 1].GetFields(BindingFlags.Public | BindingFlags.Instance);
                        foreach (FieldInfo publicField in publicFields)
                        {
                            publicField.SetValue(createdChildObject,
                                GetValueFromJSONNode(childTempObject, publicField.Name, publicField.FieldType));
                        }

                        dict.Add(childKey, createdChildObject);
                    }

                // Removes the used template type, so the next Dictionary<string, object> field
                // needs a new template field ahead of it.
                typeList.Remove(typeList[typeList.Count - 1]);
                return dict;
            }


            if (typeof(Dictionary<string, float[][]>).IsAssignableFrom(fieldType))
            {
                SimpleJSON.JSONClass arrayDict = nodeToLookFor.AsObject;
                if (arrayDict == null)
                    return null;

                var arrayOfDict = new Dictionary<string, float[][]>();

                foreach (string keyInArrayDict in arrayDict.m_Dict.Keys)
                {
                    SimpleJSON.JSONNode tempObject = arrayDict[keyInArrayDict];
                    arrayOfDict.Add(keyInArrayDict,
                        (float[][]) GetValueFromJSONNode(tempObject, null, typeof(float[][])));
                }

                return arrayOfDict;
            }

            // Field types matched by no branch end here with null.
            return null;
        }

        #region Abstract

        /// <summary>
        /// Marker base for the entry types of a Dict&lt;T&gt;: a field of a derived type is never
        /// filled, only recorded in typeList.
        /// </summary>
        public abstract class ApiTemplate
        {
        }

        /// <summary>
        /// Keyed collection read from a JSON object. template must come before data_Dict in the
        /// order GetFields returns, since data_Dict is built from the type the template field
        /// records. With T derived from ApiTemplate, template stays null after filling and
        /// data_Dict maps each key of the object to a T.
        /// </summary>
        public class Dict<T> : ApiResponseData
        {
            public T template;
            public Dictionary<string, object> data_Dict;

            /// <summary>
            /// Looks up key and casts to T; a missing key, a null data_Dict or a wrong cast is
            /// logged as an error and gives default(T).
            /// </summary>
            public T GetData(string key)
            {
                try
                {
                    return (T) data_Dict[key];
                }
                catch
                {
                    Debug.LogError(string.Format("Error in getting data from {0} with key: {1}. Possibly wrong Type Cast", typeof(T), key));
                    return default(T);
                }
            }

            /// <summary>
            /// Returns the key at a position in the dictionary's enumeration order, or logs and
            /// returns an empty string when index is out of range or data_Dict is null.
            /// </summary>
            public string GetKeyByIndex(int index)
            {
                try
                {
                    var pair = data_Dict.ElementAt(index);
                    return pair.Key;
                }
                catch
                {
                    Debug.Log("No Key");
                    return "";
                }
            }

            /// <summary>
            /// Returns -99, not -1, when key is absent or data_Dict is null, so callers must test
            /// for that value.
            /// </summary>
            public int GetIndexByKey(string key)
            {
                try
                {
                    for (int i = 0; i < data_Dict.Count; i++)
                    {
                        if (data_Dict.ElementAt(i).Key == key)
                            return i;
                    }
                    return -99;
                }
                catch
                {
                    Debug.Log("No Key");
                    return -99;
                }
            }

            /// <summary>
            /// Finds the key by position as GetKeyByIndex does, then casts its value as GetData
            /// does; any error is logged and gives default(T).
            /// </summary>
            public T GetDataByIndex(int index)
            {

                try
                {
                    var pair = data_Dict.ElementAt(index).Key;

                    return (T) data_Dict[pair];
                }
                catch
                {
                    Debug.LogError(string.Format("Error in getting data from {0} with index: {1}. Possibly wrong Type Cast", typeof(T), index));
                    return default(T);
                }
            }
            
            /// <summary>
            /// Not inside a try, so a null data_Dict throws here, as it also does in Count.
            /// </summary>
            public bool ContainsKey(string key)
            {
                return data_Dict.ContainsKey(key);
            }

            
            public int Count => data_Dict.Count;
        }

        /// <summary>
        /// Marker base for nested objects: a field of a derived type is created and filled from its
        /// own public fields.
        /// </summary>
        public abstract class ApiResponseData
        {
        }

        /// <summary>
        /// Gets true after JSONPopulate fills every field and false when it returns null.
        /// </summary>
        public delegate void OnComplete(bool isSuccess);

        #endregion
    }
}
