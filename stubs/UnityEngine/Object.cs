// Stand-in for the Unity engine (UnityEngine.Object): identity, names, the "destroyed equals null" rule,
// Instantiate (a copy of a GameObject hierarchy with its serialized fields) and Destroy. Draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		private static int nextInstanceId = 1;
		private readonly int instanceId = nextInstanceId++;
		internal bool destroyed;
		private string objectName;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() { return instanceId; }

		public override string ToString() { return (name ?? string.Empty) + " (" + GetType().Name + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

		public override int GetHashCode() { return instanceId; }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.Destroy(obj, t);
		}

		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.sceneHandle = -1;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				T found = typeof(T) == typeof(GameObject) ? go as T : go.GetComponent<T>();
				if (found != null) return found;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
			}
			return list.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null, false); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			T copy = Instantiate(original, parent, false);
			Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null, false); }

		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceObject == null) return original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Cloner.CopyHierarchy(sourceObject, map);
			copy.name = sourceObject.name + "(Clone)";
			Cloner.CopyFields(map);
			copy.transform.SetParent(parent, worldPositionStays);
			Engine.Instantiated(copy);
			return map[original];
		}
	}

	// Makes the copy that Instantiate returns: the hierarchy first, then the serialized fields with references
	// inside the copied hierarchy pointed at their copies, as the engine does.
	internal static class Cloner
	{
		internal static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			copy.activeSelfValue = source.activeSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			foreach (Component c in source.components)
			{
				Component cc;
				if (c is Transform)
				{
					cc = copy.transform;
				}
				else
				{
					cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc.gameObject = copy;
					copy.components.Add(cc);
				}
				if (c is Behaviour b) ((Behaviour)cc).enabledValue = b.enabledValue;
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CopyHierarchy(child.gameObject, map);
				childCopy.transform.parentValue = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		/// <summary>As the engine's serializer does, a new component's serialized fields of serializable classes, lists and arrays are never null.</summary>
		internal static void FillSerializedFields(Component c)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					Type ft = f.FieldType;
					if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
				}
			}
		}

		internal static void CopyFields(Dictionary<Object, Object> map)
		{
			Dictionary<object, object> done = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
			{
				if (!(pair.Key is Component)) continue;
				for (Type t = pair.Key.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Namespace == "UnityEngine" || (t.Namespace ?? "").StartsWith("UnityEngine.") || t.Namespace == "uTools";
						if (!serialized) continue;
						f.SetValue(pair.Value, Copy(f.GetValue(pair.Key), map, done));
					}
				}
			}
		}

		/// <summary>A listener made of a lambda (a call with its argument, as the editor wires one): what it captured inside the copied hierarchy pointed at the copies.</summary>
		private static object Captured(object closure, Dictionary<Object, Object> map)
		{
			object copy = RuntimeHelpers.GetUninitializedObject(closure.GetType());
			foreach (FieldInfo f in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object value = f.GetValue(closure);
				if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
				else if (value != null && value.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) value = Captured(value, map);
				f.SetValue(copy, value);
			}
			return copy;
		}

		private static object Copy(object value, Dictionary<Object, Object> map, Dictionary<object, object> done)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Delegate d)
			{
				Delegate result = null;
				foreach (Delegate part in d.GetInvocationList())
				{
					Delegate copy = part;
					if (part.Target is Object target && map.TryGetValue(target, out Object newTarget))
					{
						copy = Delegate.CreateDelegate(part.GetType(), newTarget, part.Method);
					}
					else if (part.Target != null && part.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
					{
						copy = Delegate.CreateDelegate(part.GetType(), Captured(part.Target, map), part.Method);
					}
					result = Delegate.Combine(result, copy);
				}
				return result;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
			if (done.TryGetValue(value, out object already)) return already;
			if (value is Array array)
			{
				Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
				done[value] = newArray;
				for (int i = 0; i < array.Length; i++) newArray.SetValue(Copy(array.GetValue(i), map, done), i);
				return newArray;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList newList = (IList)Activator.CreateInstance(type);
				done[value] = newList;
				foreach (object item in (IList)value) newList.Add(Copy(item, map, done));
				return newList;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false)) return value;
			object clone = Activator.CreateInstance(type, true);
			done[value] = clone;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(clone, Copy(f.GetValue(value), map, done));
				}
			}
			return clone;
		}
	}
}
