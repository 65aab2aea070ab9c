using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace ElneRo
{
    /// <summary>
    /// Small helpers used all over the UI code: child lookups by path, lenient value reading
    /// (LoadInt/LoadString... accept boxed numbers, strings and obscured values), colour and alpha of
    /// whole UI branches, reflection reads of data fields by name, and time stamps.
    /// </summary>
    public static class Utility
    {
        #region Objects

        /// <summary>
        /// The T on the child at path (such as "Background_Image/Hp_Text") of go.
        /// </summary>
        public static T GetComponent<T>(this GameObject go, string path)
        {
            return go.transform.Find(path).GetComponent<T>();
        }

        /// <summary>
        /// The child at path of go.
        /// </summary>
        public static GameObject GetGameObject(this GameObject go, string path)
        {
            return go.transform.Find(path).gameObject;
        }

        /// <summary>
        /// The T on go, added when go has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        #endregion

        #region Values

        /// <summary>
        /// v as an int: a number (fractions cut off), a numeric string or an obscured int; def when
        /// v is null or not a number.
        /// </summary>
        public static int LoadInt(this object v, int def = 0)
        {
            double d;
            return ReadNumber(v, out d) ? (int)d : def;
        }

        public static long LoadLong(this object v, long def = 0)
        {
            object plain = Plain(v);
            long l;
            if (plain is string && long.TryParse((string)plain, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
            {
                return l;
            }
            double d;
            return ReadNumber(plain, out d) ? (long)d : def;
        }

        public static float LoadFloat(this object v, float def = 0f)
        {
            double d;
            return ReadNumber(v, out d) ? (float)d : def;
        }

        /// <summary>
        /// v as a bool: a bool, "true"/"false", or a number (non-zero is true); def otherwise.
        /// </summary>
        public static bool LoadBool(this object v, bool def = false)
        {
            object plain = Plain(v);
            if (plain is bool)
            {
                return (bool)plain;
            }
            bool b;
            if (plain is string && bool.TryParse(((string)plain).Trim(), out b))
            {
                return b;
            }
            double d;
            return ReadNumber(plain, out d) ? d != 0 : def;
        }

        /// <summary>
        /// v as text; def when v is null.
        /// </summary>
        public static string LoadString(this object v, string def = "")
        {
            object plain = Plain(v);
            if (plain == null)
            {
                return def;
            }
            IFormattable formattable = plain as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : plain.ToString();
        }

        /// <summary>
        /// True when s has text (not null, not empty).
        /// </summary>
        public static bool StringCheck(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// The public field (or property) name of obj as a T. The field may be an obscured type
        /// while T is the plain one, or the other way round; numbers convert between types.
        /// </summary>
        public static T GetValue<T>(object obj, string name)
        {
            if (obj == null || name == null)
            {
                return default(T);
            }
            Type type = obj.GetType();
            object value;
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                value = field.GetValue(obj);
            }
            else
            {
                PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || !property.CanRead)
                {
                    Debug.LogWarning("Utility.GetValue: " + type.Name + " has no field " + name);
                    return default(T);
                }
                value = property.GetValue(obj, null);
            }
            object converted = ConvertTo(value, typeof(T));
            return converted == null ? default(T) : (T)converted;
        }

        /// <summary>
        /// Writes value into the public field (or property) name of obj, converting it to the field's
        /// type (numbers, obscured types).
        /// </summary>
        public static void SetValue(object obj, string name, object value)
        {
            if (obj == null || name == null)
            {
                return;
            }
            Type type = obj.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                field.SetValue(obj, ConvertTo(value, field.FieldType));
                return;
            }
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite)
            {
                property.SetValue(obj, ConvertTo(value, property.PropertyType), null);
                return;
            }
            Debug.LogWarning("Utility.SetValue: " + type.Name + " has no field " + name);
        }

        /// <summary>
        /// An obscured value as its plain value (ObscuredInt as int...); anything else as it is.
        /// </summary>
        private static object Plain(object v)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v is decimal || v is Enum)
            {
                return v;
            }
            foreach (MethodInfo method in v.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name != "op_Implicit" || method.GetParameters().Length != 1 || method.GetParameters()[0].ParameterType != v.GetType())
                {
                    continue;
                }
                Type result = method.ReturnType;
                if (result.IsPrimitive || result == typeof(string) || result == typeof(decimal))
                {
                    return method.Invoke(null, new object[] { v });
                }
            }
            return v;
        }

        private static bool ReadNumber(object v, out double d)
        {
            d = 0;
            object plain = Plain(v);
            if (plain == null)
            {
                return false;
            }
            if (plain is string)
            {
                return double.TryParse(((string)plain).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            }
            if (plain is bool)
            {
                d = (bool)plain ? 1 : 0;
                return true;
            }
            if (plain is Enum)
            {
                d = Convert.ToInt64(plain, CultureInfo.InvariantCulture);
                return true;
            }
            if (plain is IConvertible)
            {
                try
                {
                    d = Convert.ToDouble(plain, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// value as a target: unchanged when it already is one, else through its plain value and,
        /// for an obscured target, through the target's conversion from a plain value.
        /// </summary>
        private static object ConvertTo(object value, Type target)
        {
            if (value == null)
            {
                return null;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            object plain = Plain(value);
            if (target.IsInstanceOfType(plain))
            {
                return plain;
            }
            object simple = ToSimple(plain, target);
            if (simple != null)
            {
                return simple;
            }
            foreach (MethodInfo method in target.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name != "op_Implicit" || method.ReturnType != target || method.GetParameters().Length != 1)
                {
                    continue;
                }
                object argument = ToSimple(plain, method.GetParameters()[0].ParameterType);
                if (argument != null)
                {
                    return method.Invoke(null, new object[] { argument });
                }
            }
            return value;
        }

        /// <summary>
        /// plain as a primitive, string or enum target; null when target is none of those or plain
        /// does not read as one.
        /// </summary>
        private static object ToSimple(object plain, Type target)
        {
            if (target.IsInstanceOfType(plain))
            {
                return plain;
            }
            if (target == typeof(string))
            {
                return LoadString(plain, null);
            }
            double d;
            if (target.IsEnum)
            {
                return ReadNumber(plain, out d) ? Enum.ToObject(target, (long)d) : null;
            }
            if (target == typeof(bool))
            {
                return LoadBool(plain);
            }
            if (!target.IsPrimitive && target != typeof(decimal))
            {
                return null;
            }
            if (!ReadNumber(plain, out d))
            {
                return null;
            }
            if (target == typeof(int) || target == typeof(long) || target == typeof(short) || target == typeof(byte)
                || target == typeof(uint) || target == typeof(ulong) || target == typeof(ushort) || target == typeof(sbyte))
            {
                d = Math.Truncate(d);
            }
            return Convert.ChangeType(d, target, CultureInfo.InvariantCulture);
        }

        public static void DebugLog(object msg)
        {
            Debug.Log(msg);
        }

        public static void MoveItemAtIndexToFront<T>(List<T> list, int index)
        {
            if (list == null || index <= 0 || index >= list.Count)
            {
                return;
            }
            T item = list[index];
            list.RemoveAt(index);
            list.Insert(0, item);
        }

        #endregion

        #region Colour

        /// <summary>
        /// "#RRGGBB", "#RRGGBBAA", "RRGGBB" or "rrggbbaa" (also the short "#RGB"/"#RGBA") as a Color;
        /// white when the text is not a colour.
        /// </summary>
        public static Color HexToColor(this string hex)
        {
            Color color;
            return ColorUtility.TryParseHtmlString("#" + (hex ?? string.Empty).Trim().TrimStart('#'), out color) ? color : Color.white;
        }

        /// <summary>
        /// Sets the alpha of every Graphic on t and under it, leaving out the children named in skip
        /// (with everything under them).
        /// </summary>
        public static void SetAlpha(this Transform t, float alpha, List<string> skip = null)
        {
            ForEachGraphic(t, skip, g =>
            {
                Color c = g.color;
                c.a = alpha;
                g.color = c;
            });
        }

        /// <summary>
        /// Sets the colour of every Graphic on t and under it, leaving out the children named in skip
        /// (with everything under them).
        /// </summary>
        public static void SetColor(this Transform t, Color color, List<string> skip = null)
        {
            ForEachGraphic(t, skip, g => g.color = color);
        }

        private static void ForEachGraphic(Transform t, List<string> skip, Action<Graphic> action)
        {
            if (t == null)
            {
                return;
            }
            foreach (Graphic graphic in t.GetComponents<Graphic>())
            {
                action(graphic);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (skip != null && skip.Contains(child.name))
                {
                    continue;
                }
                ForEachGraphic(child, skip, action);
            }
        }

        #endregion

        #region Time

        /// <summary>
        /// Now, in Unix seconds.
        /// </summary>
        public static long GetUtcTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// time in Unix seconds (a local or unspecified time is read as local time).
        /// </summary>
        public static long GetTimestamp(DateTime time)
        {
            if (time.Kind == DateTimeKind.Utc)
            {
                return new DateTimeOffset(time).ToUnixTimeSeconds();
            }
            return new DateTimeOffset(DateTime.SpecifyKind(time, DateTimeKind.Local)).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Unix seconds as local time (the times shown to the player and compared with DateTime.Now).
        /// </summary>
        public static DateTime ReturnTimestamp(this long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
        }

        public static DateTime ReturnTimestamp(this int timestamp)
        {
            return ReturnTimestamp((long)timestamp);
        }

        private static readonly Dictionary<string, float> s_Timers = new Dictionary<string, float>();

        /// <summary>
        /// Starts a countdown of seconds under key (the AP and SP regeneration countdowns).
        /// </summary>
        public static void ScheduleTimer(string key, int seconds)
        {
            if (key == null)
            {
                return;
            }
            s_Timers[key] = Time.realtimeSinceStartup + seconds;
        }

        /// <summary>
        /// Seconds left of the countdown under key; 0 when it has run out or was never started.
        /// </summary>
        public static double GetTimerInterval(string key)
        {
            float end;
            if (key == null || !s_Timers.TryGetValue(key, out end))
            {
                return 0;
            }
            return Math.Max(0.0, end - Time.realtimeSinceStartup);
        }

        public static TimeSpan GetCountdownTimeSpan(double seconds)
        {
            return TimeSpan.FromSeconds(Math.Max(0.0, seconds));
        }

        #endregion
    }
}
