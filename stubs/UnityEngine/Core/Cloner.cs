// Stand-in for Unity's Object.Instantiate: clones a whole hierarchy with its components, copying serialized fields and remapping references that point inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 8;
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Transform parent, bool worldStays)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if ((object)src == null && original is Component) src = ((Component)original).gameObject;
			if ((object)src == null)
			{
				// MemberwiseClone makes a shallow copy, so list and array fields stay shared with
				// the original, unlike Unity, whose Instantiate of a non-GameObject asset copies
				// its serialized data into new objects.
				Object asset = (Object)memberwise.Invoke(original, null);
				asset.NewId();
				asset.name = original.name + "(Clone)";
				return asset;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if ((object)from != null) CopyComponent(from, (Component)pair.Value, map);
			}
			copy.name = src.name + "(Clone)";

			// place it: under the parent or at the root of the active scene
			Transform t = copy.transform, st = src.transform;
			copy.isAsset = false;
			if ((object)parent != null)
			{
				t.parentTf = parent;
				parent.children.Add(t);
			}
			else
			{
				SceneManagement.SceneManager.AddRoot(copy);
			}
			if ((object)parent == null || worldStays)
			{
				t.position = st.position;
				t.rotation = st.rotation;
			}
			if (copy.activeInHierarchy) Lifecycle.HierarchyActiveChanged(copy, true);
			object result;
			return map.TryGetValue(original, out result) ? (Object)result : copy;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(src.name, true);
			copy.activeSelfFlag = src.activeSelfFlag;
			copy.tag = src.tag;
			copy.layer = src.layer;
			map[src] = copy;
			map[src.transform] = copy.transform;
			foreach (Component c in src.components)
			{
				if (c.destroyed || c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CopyTree(child.go, map);
				cc.isAsset = false;
				cc.transform.parentTf = copy.transform;
				copy.transform.children.Add(cc.transform);
			}
			return copy;
		}

		static void CopyComponent(Component from, Component to, Dictionary<object, object> map)
		{
			Transform ft = from as Transform;
			if ((object)ft != null)
			{
				((Transform)to).CopyLocal(ft);
				return;
			}
			Behaviour fb = from as Behaviour;
			if ((object)fb != null) ((Behaviour)to).enabledFlag = fb.enabledFlag;
			CopyFields(from, to, from.GetType(), map, 0);
		}

		/// <summary>Scripts keep what Unity serializes; engine stand-in types keep all their state (but no delegates: runtime listeners are not copied).</summary>
		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Views.Fields(type))
			{
				if (f.IsStatic || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				bool engine = Views.IsEngineType(f.DeclaringType);
				if (!engine && !Views.IsSerialized(f)) continue;
				object value = f.GetValue(from);
				bool ok;
				object copied = CopyValue(value, engine, map, depth, out ok);
				if (ok) f.SetValue(to, copied);
			}
		}

		static object CopyValue(object value, bool engine, Dictionary<object, object> map, int depth, out bool ok)
		{
			ok = true;
			if (value == null) return null;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			if (value is Object) return value;
			Type type = value.GetType();
			// Structs are copied by value only, so a serialized struct field holding a list or
			// array still shares it with the original, unlike Unity, which also copies the
			// struct's serialized contents.
			if (type.IsValueType || value is string) return value;
			if (value is Delegate) { ok = false; return null; }
			if (depth >= MaxDepth) { ok = engine; return value; }

			Array array = value as Array;
			if (array != null)
			{
				Array a = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = a;
				for (int i = 0; i < array.Length; i++)
				{
					bool itemOk;
					object item = CopyValue(array.GetValue(i), engine, map, depth + 1, out itemOk);
					if (itemOk) a.SetValue(item, i);
				}
				return a;
			}
			if (type.IsGenericType && value is IList && type.GetConstructor(Type.EmptyTypes) != null)
			{
				IList list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (object element in (IList)value)
				{
					bool itemOk;
					object item = CopyValue(element, engine, map, depth + 1, out itemOk);
					if (itemOk) list.Add(item);
				}
				return list;
			}
			if (value is IDictionary && type.GetConstructor(Type.EmptyTypes) != null)
			{
				if (!engine) { ok = false; return null; }
				IDictionary dict = (IDictionary)Activator.CreateInstance(type);
				map[value] = dict;
				foreach (DictionaryEntry e in (IDictionary)value)
				{
					bool kOk, vOk;
					object k = CopyValue(e.Key, engine, map, depth + 1, out kOk);
					object v = CopyValue(e.Value, engine, map, depth + 1, out vOk);
					if (kOk && vOk && k != null) dict[k] = v;
				}
				return dict;
			}
			bool system = (type.Namespace ?? "").StartsWith("System");
			if (!system && (type.IsDefined(typeof(SerializableAttribute), false) || Views.IsEngineType(type)))
			{
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyAllOrSerialized(value, copy, type, engine || Views.IsEngineType(type), map, depth + 1);
				return copy;
			}
			ok = engine; // engine state is shared as is; Unity does not serialize such script fields
			return value;
		}

		static void CopyAllOrSerialized(object from, object to, Type type, bool engine, Dictionary<object, object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && !Views.IsSerialized(f)) continue;
					bool ok;
					object v = CopyValue(f.GetValue(from), engine, map, depth, out ok);
					if (ok) f.SetValue(to, v);
				}
			}
		}
	}
}
