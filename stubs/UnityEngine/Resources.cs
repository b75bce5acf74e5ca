// Stand-in for UnityEngine.Resources: loads Assets/Resources/<path>.xml|.txt as TextAsset and .prefab (plain XML) as a prefab; art without a file is a blank placeholder (a texture is 1x1).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Type[] art = { typeof(Texture), typeof(AudioClip), typeof(Mesh), typeof(AnimationClip), typeof(Material), typeof(Font) };
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Host.ResourcesRoot ?? "", Path.GetDirectoryName(path));
			string name = Path.GetFileName(path);
			Object asset;
			// Only .prefab, .xml and .txt files count here, read straight from disk and cached by
			// file path; Unity also loads .json, .bytes and other text as TextAsset, and images,
			// sounds and models from their own files.
			foreach (string file in Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0])
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				Type kind = ext == ".prefab" ? typeof(GameObject) : ext == ".xml" || ext == ".txt" ? typeof(TextAsset) : null;
				if (kind == null || !systemTypeInstance.IsAssignableFrom(kind) || !string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				if (!cache.TryGetValue(file, out asset))
				{
					asset = kind == typeof(TextAsset) ? new TextAsset { name = name, text = File.ReadAllText(file) } : LoadPrefab(file, name);
					cache[file] = asset;
				}
				return asset;
			}
			// When no file matches, art types get a blank placeholder, cached per path and type,
			// and other types get null; Unity returns null whenever nothing is at the path.
			if (!Array.Exists(art, a => a.IsAssignableFrom(systemTypeInstance)))
			{
				return null;
			}
			string key = path + ":" + systemTypeInstance.FullName;
			if (!cache.TryGetValue(key, out asset))
			{
				asset = (Object)Activator.CreateInstance(systemTypeInstance.IsAbstract || systemTypeInstance == typeof(Texture) ? typeof(Texture2D) : systemTypeInstance, true);
				asset.name = name;
				cache[key] = asset;
			}
			return asset;
		}

		/// <summary>
		/// Does nothing here; Unity's frees assets nothing references and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}

		internal static void ClearCache()
		{
			cache.Clear();
		}

		// <GameObject name tag layer active position rotation scale> holds <Component type="Class" member="value"/> and child <GameObject>s.
		static GameObject LoadPrefab(string file, string name)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			List<(Component, XmlElement)> members = new List<(Component, XmlElement)>();
			GameObject root = Build(doc.DocumentElement, null, members);
			if (root.name == "")
			{
				root.name = name;
			}
			cache[file] = root;
			foreach ((Component c, XmlElement e) in members)
			{
				SetMembers(c, e, root);
			}
			return root;
		}

		static GameObject Build(XmlElement e, Transform parent, List<(Component, XmlElement)> members)
		{
			GameObject g = new GameObject(e.GetAttribute("name"), false);
			int layer;
			g.transform.Attach(parent);
			g.tag = e.HasAttribute("tag") ? e.GetAttribute("tag") : g.tag;
			g.layer = !e.HasAttribute("layer") ? 0 : int.TryParse(e.GetAttribute("layer"), out layer) ? layer : LayerMask.NameToLayer(e.GetAttribute("layer"));
			g.SetActive(!e.HasAttribute("active") || bool.Parse(e.GetAttribute("active")));
			g.transform.localPosition = e.HasAttribute("position") ? (Vector3)Parse(e.GetAttribute("position"), typeof(Vector3), g) : Vector3.zero;
			g.transform.localRotation = e.HasAttribute("rotation") ? (Quaternion)Parse(e.GetAttribute("rotation"), typeof(Quaternion), g) : Quaternion.identity;
			g.transform.localScale = e.HasAttribute("scale") ? (Vector3)Parse(e.GetAttribute("scale"), typeof(Vector3), g) : Vector3.one;
			List<Component> listed = new List<Component>();
			foreach (XmlNode n in e.ChildNodes)
			{
				if (n.Name == "GameObject")
				{
					Build((XmlElement)n, g.transform, members);
				}
				else if (n.Name == "Component")
				{
					Type type = FindType(((XmlElement)n).GetAttribute("type"));
					Component c = g.components.Find(x => x.GetType() == type && !listed.Contains(x)) ?? g.AddComponent(type);
					listed.Add(c);
					members.Add((c, (XmlElement)n));
				}
			}
			return g;
		}

		static Type FindType(string name)
		{
			Type t = typeof(Object).Assembly.GetType("UnityEngine." + name) ?? Type.GetType(name + ", Assembly-CSharp");
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = t ?? a.GetType(name);
			}
			if (t == null)
			{
				throw new TypeLoadException("No type " + name);
			}
			return t;
		}

		static void SetMembers(object target, XmlElement e, GameObject root)
		{
			foreach (XmlAttribute a in e.Attributes)
			{
				if (!(target is Component && a.Name == "type"))
				{
					SetMember(target, a.Name, a.Value, null, root);
				}
			}
			foreach (XmlNode n in e.ChildNodes)
			{
				if (n is XmlElement)
				{
					SetMember(target, n.Name, null, (XmlElement)n, root);
				}
			}
		}

		static void SetMember(object target, string name, string text, XmlElement e, GameObject root)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members);
				PropertyInfo p = f == null ? t.GetProperty(name, Members) : null;
				if (f != null)
				{
					f.SetValue(target, e == null ? Parse(text, f.FieldType, root) : Read(e, f.FieldType, root));
					return;
				}
				if (p != null && p.CanWrite)
				{
					p.SetValue(target, e == null ? Parse(text, p.PropertyType, root) : Read(e, p.PropertyType, root));
					return;
				}
			}
			throw new MissingMemberException(target.GetType().Name, name);
		}

		// A member written as an element: a list of <Item> elements, a nested object's members, or a plain value as text.
		static object Read(XmlElement e, Type type, GameObject root)
		{
			Type item = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (item != null)
			{
				List<object> values = new List<object>();
				foreach (XmlNode n in e.ChildNodes)
				{
					if (n is XmlElement)
					{
						values.Add(Read((XmlElement)n, item, root));
					}
				}
				return Collection(type, item, values);
			}
			if (type == typeof(string) || type.IsPrimitive || type.IsEnum || typeof(Object).IsAssignableFrom(type) || type.IsValueType && type.Assembly == typeof(Object).Assembly)
			{
				return Parse(e.InnerText, type, root);
			}
			object o = Activator.CreateInstance(type, true);
			SetMembers(o, e, root);
			return o;
		}

		static object Collection(Type type, Type item, List<object> values)
		{
			IList list = type.IsArray ? Array.CreateInstance(item, values.Count) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < values.Count; i++)
			{
				if (type.IsArray)
				{
					list[i] = values[i];
				}
				else
				{
					list.Add(values[i]);
				}
			}
			return list;
		}

		static object Parse(string s, Type type, GameObject root)
		{
			if (type == typeof(string))
			{
				return s;
			}
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				List<object> values = new List<object>();
				foreach (string part in s.Length == 0 ? new string[0] : s.Split(';'))
				{
					values.Add(Parse(part.Trim(), item, root));
				}
				return Collection(type, item, values);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, s.Replace('|', ','), true);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return Reference(s, type, root);
			}
			if (type.IsPrimitive)
			{
				return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
			}
			object[] n = Array.ConvertAll(s.Split(','), x => (object)float.Parse(x, CultureInfo.InvariantCulture));
			return type == typeof(Quaternion) && n.Length == 3 ? Quaternion.Euler((float)n[0], (float)n[1], (float)n[2]) : Activator.CreateInstance(type, n);
		}

		// "@Child/Sub" is a GameObject of this prefab ("@" its root), "@Child/Sub:Type" a component of it, "res:Path" another resource.
		// "res:Path" for a component type is that component on the prefab at Path.
		static Object Reference(string s, Type type, GameObject root)
		{
			if (s.Length == 0)
			{
				return null;
			}
			if (s.StartsWith("res:") && typeof(Component).IsAssignableFrom(type))
			{
				return ((GameObject)Load(s.Substring(4), typeof(GameObject))).GetComponent(type);
			}
			if (s.StartsWith("res:"))
			{
				return Load(s.Substring(4), type);
			}
			if (!s.StartsWith("@"))
			{
				throw new FormatException("Not a reference: " + s);
			}
			string[] parts = s.Substring(1).Split(':');
			Transform t = parts[0].Length == 0 ? root.transform : root.transform.Find(parts[0]);
			if (t == null)
			{
				throw new FormatException("No object " + s + " in " + root.name);
			}
			Type want = parts.Length > 1 ? FindType(parts[1]) : type;
			return typeof(Component).IsAssignableFrom(want) ? t.gameObject.GetComponent(want) : t.gameObject;
		}
	}
}
