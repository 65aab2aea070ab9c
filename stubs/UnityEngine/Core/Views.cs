// Stand-in for what Unity's prefab/scene data gives a script (DESIGN section 4, "views"): null serialized fields of UnityEngine.Object types get a child object named after the field, or a blank placeholder asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Views
	{
		internal const int ListSize = 12;
		const int MaxDepth = 24;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		/// <summary>Engine stand-in types (UnityEngine.*, but not the UI extensions in src) hold their own state; views fill only scripts.</summary>
		internal static bool IsEngineType(Type t)
		{
			string ns = t.Namespace ?? "";
			return ns == "UnityEngine" || (ns.StartsWith("UnityEngine.") && !ns.StartsWith("UnityEngine.UI.Extensions"));
		}

		/// <summary>A field Unity would serialize: public or [SerializeField], not static, readonly, const or [NonSerialized].</summary>
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		/// <summary>The type's own fields and its bases', down to (not including) the engine's Component classes.</summary>
		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared)) yield return f;
			}
		}

		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
				&& !type.ContainsGenericParameters && !typeof(Transform).IsAssignableFrom(type);
		}

		internal static Transform MakeChild(Transform parent, string name)
		{
			GameObject child = new GameObject(name, true);
			child.isAsset = false;
			child.transform.parentTf = parent;
			parent.children.Add(child.transform);
			if (made != null) made.Add(child);
			return child.transform;
		}

		internal static int filling;
		/// <summary>While a view's scripts are added: array sizes by field name (else ListSize), and the path under a
		/// script's object where a field's objects are made (else that object itself).</summary>
		internal static Dictionary<string, int> sizes;
		internal static Dictionary<string, string> parents;
		static List<GameObject> made;

		/// <summary>Fills the script's fields; returns the child objects made for them.</summary>
		internal static List<GameObject> Fill(Component c)
		{
			if (!(c is MonoBehaviour) || IsEngineType(c.GetType())) return null;
			int depth = 0;
			for (Transform t = c.transform; (object)t != null; t = t.parentTf) depth++;
			if (depth > MaxDepth) return null;
			List<GameObject> outer = made;
			made = new List<GameObject>();
			filling++;
			try
			{
				FillFields(c, c.GetType(), c.transform, 0);
				return made;
			}
			finally
			{
				filling--;
				made = outer;
			}
		}

		static void FillFields(object target, Type type, Transform owner, int level)
		{
			foreach (FieldInfo f in Fields(type))
			{
				if (IsEngineType(f.DeclaringType) || !IsSerialized(f) || f.IsDefined(typeof(HideInInspector), false)) continue;
				object current = f.GetValue(target);
				if (current == null)
				{
					string parent;
					Transform at = level == 0 && parents != null && parents.TryGetValue(f.Name, out parent) ? owner.Find(parent) : owner;
					int count;
					if (sizes == null || !sizes.TryGetValue(f.Name, out count)) count = ListSize;
					object value = Make(f.FieldType, f.Name, at, level, count);
					if (value != null) f.SetValue(target, value);
					continue;
				}
				// an array or list made by the field's initializer (new GameObject[6]): its empty slots are filled
				Type element = ElementType(f.FieldType);
				IList list = current as IList;
				if (element == null || list == null || !typeof(Object).IsAssignableFrom(element)) continue;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] == null) list[i] = MakeObject(element, f.Name + "[" + i + "]", owner);
				}
			}
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		static object Make(Type type, string name, Transform owner, int level, int count = ListSize)
		{
			if (type == typeof(string)) return "";
			Type element = ElementType(type);
			if (element != null)
			{
				IList list = type.IsArray ? (IList)Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++)
				{
					object item = Make(element, name + "[" + i + "]", owner, level);
					if (item == null && element.IsValueType) item = Activator.CreateInstance(element);
					if (type.IsArray) list[i] = item; else list.Add(item);
				}
				return list;
			}
			if (typeof(Object).IsAssignableFrom(type)) return MakeObject(type, name, owner);
			if (!type.IsValueType && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && level < 3 && !(type.Namespace ?? "").StartsWith("System")
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object inner = Activator.CreateInstance(type, true);
				FillFields(inner, type, owner, level + 1);
				return inner;
			}
			return null;
		}

		/// <summary>The field's object is owner's child of that name: one already there (made for a view's "in" path) or a new one.</summary>
		static Object MakeObject(Type type, string name, Transform owner)
		{
			if (type == typeof(GameObject)) return owner.Find(name).gameObject;
			if (typeof(Transform).IsAssignableFrom(type)) return owner.Find(name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				// a field of an abstract engine type (LayoutGroup) holds some concrete one in the prefab
				if (type.IsAbstract && IsEngineType(type)) type = Concrete(type);
				if (type == null || !CanAdd(type)) return null;
				if (typeof(MonoBehaviour).IsAssignableFrom(type) && !IsEngineType(type))
				{
					// a script already on this object or above it is reused, so views never recurse forever
					for (Transform t = owner; (object)t != null; t = t.parentTf)
					{
						Component mine = t.go.Find(type);
						if ((object)mine != null) return mine;
					}
				}
				Transform child = owner.Find(name);
				return child.go.Find(type) ?? child.gameObject.AddComponent(type);
			}
			return Placeholder(type, name);
		}

		/// <summary>The first (by name) concrete type of the same assembly deriving from an abstract one, or null.</summary>
		static Type Concrete(Type type)
		{
			Type found = null;
			foreach (Type t in type.Assembly.GetTypes())
			{
				if (!t.IsAbstract && type.IsAssignableFrom(t) && (found == null || string.CompareOrdinal(t.Name, found.Name) < 0)) found = t;
			}
			return found;
		}

		/// <summary>A blank asset (Sprite, Texture2D, AudioClip, Material...) named as given, or null for types that cannot be made.</summary>
		internal static Object Placeholder(Type type, string name)
		{
			if (type.IsAbstract || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			if (type.GetConstructor(Type.EmptyTypes) == null && !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		/// <summary>A type by class name or full name, from the loaded assemblies.</summary>
		internal static Type FindType(string name)
		{
			Type found;
			lock (typesByName)
			{
				if (typesByName.TryGetValue(name, out found)) return found;
			}
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t != null && (t.FullName == name || t.Name == name) && typeof(Object).IsAssignableFrom(t)) { found = t; break; }
				}
				if (found != null) break;
			}
			lock (typesByName) typesByName[name] = found;
			return found;
		}
	}
}
