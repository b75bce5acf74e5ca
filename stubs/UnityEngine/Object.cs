// Stand-in for UnityEngine.Object: base of every engine object; equals null once destroyed; cloning, destruction and scene queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";
		static int lastInstanceID;
		int instanceID = ++lastInstanceID;

		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null ? c.gameObject.name : objectName;
			}
			set
			{
				Component c = this as Component;
				if (c != null)
				{
					c.gameObject.name = value;
				}
				else
				{
					objectName = value;
				}
			}
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return instanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static implicit operator bool(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (!a || !b)
			{
				return !a && !b;
			}
			return (object)a == (object)b;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj)
			{
				Host.destroys.Add((obj, Time.now + t));
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj)
			{
				obj.DestroyNow();
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// Any object gets the keep flag here, unlike Unity, which warns and ignores
			// DontDestroyOnLoad on a GameObject that has a parent.
			GameObject g = target as GameObject ?? ((Component)target).gameObject;
			g.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindSceneObjectsOfType(Type type)
		{
			return FindObjectsOfType(type);
		}

		/// <summary>
		/// This is private in this stub, while Unity's FindObjectsOfType is public.
		/// </summary>
		static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in GameObject.scene)
			{
				if (!g.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(g))
				{
					found.Add(g);
				}
				foreach (Component c in g.components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if ((object)source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceID = ++lastInstanceID;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
					if (pair.Key is Behaviour)
					{
						((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
					}
				}
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.localRotation = position.HasValue ? rotation : source.transform.rotation;
			root.Wake();
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(source.name);
			map[source] = g;
			map[source.transform] = g.transform;
			g.tag = source.tag;
			g.layer = source.layer;
			g.hideFlags = source.hideFlags;
			g.SetActive(source.activeSelf);
			g.transform.Attach(parent);
			g.transform.localPosition = source.transform.localPosition;
			g.transform.localRotation = source.transform.localRotation;
			g.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.gameObject = g;
					g.components.Add(n);
					map[c] = n;
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, g.transform, map);
			}
			return g;
		}

		// Scripts keep what Unity would serialize; engine components and engine helper objects copy all their fields.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			bool engine = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool kept = !f.IsDefined(typeof(NonSerializedAttribute), false);
					// Script fields are copied only when public here, unlike Unity, which also
					// serializes private fields marked with SerializeField and so carries them
					// into the clone.
					if (engine ? kept : kept && f.IsPublic && !f.IsInitOnly && Serializable(f.FieldType))
					{
						f.SetValue(to, Copy(f.GetValue(from), map));
					}
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			}
			if (t.IsGenericType)
			{
				return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			}
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Assembly == typeof(Object).Assembly)
				|| (t.IsDefined(typeof(SerializableAttribute), false) && !t.FullName.StartsWith("System."));
		}

		static object Copy(object value, Dictionary<object, object> map)
		{
			object copy;
			if (value == null)
			{
				return null;
			}
			if (map.TryGetValue(value, out copy))
			{
				return copy;
			}
			Type t = value.GetType();
			if (value is Object || value is string || value is Delegate || value is Type || t.IsValueType)
			{
				return value;
			}
			if (value is Array)
			{
				Array a = (Array)((Array)value).Clone();
				map[value] = a;
				if (a.Rank == 1)
				{
					for (int i = 0; i < a.Length; i++)
					{
						a.SetValue(Copy(a.GetValue(i), map), i);
					}
				}
				return a;
			}
			if (value is IDictionary)
			{
				IDictionary d = (IDictionary)Activator.CreateInstance(t);
				map[value] = d;
				foreach (DictionaryEntry e in (IDictionary)value)
				{
					d[Copy(e.Key, map)] = Copy(e.Value, map);
				}
				return d;
			}
			MethodInfo add = t.IsGenericType && value is IEnumerable ? t.GetMethod("Add", t.GetGenericArguments()) : null;
			if (add != null)
			{
				object c = Activator.CreateInstance(t);
				map[value] = c;
				foreach (object item in (IEnumerable)value)
				{
					add.Invoke(c, new object[] { Copy(item, map) });
				}
				return c;
			}
			if (t.FullName.StartsWith("System."))
			{
				return value;
			}
			copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			map[value] = copy;
			CopyFields(value, copy, map);
			return copy;
		}
	}
}
