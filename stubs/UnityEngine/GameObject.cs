// Stand-in for UnityEngine.GameObject: a named, tagged, layered entity with a Transform and components, in the scene or in a prefab.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps its components in a list with the Transform first, wakes or sleeps behaviours as
	/// activity changes, and answers lookups only through objects that are active.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool inScene;
		internal bool keepOnLoad;
		bool activeFlag = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (inScene)
			{
				scene.Add(this);
			}
		}

		public Transform transform { get; private set; }

		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which rejects a tag not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is accepted as a layer here, unlike Unity, which logs an error for a layer
		/// outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return activeFlag; }
		}

		public bool activeInHierarchy
		{
			get { return activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			activeFlag = value;
			ActiveChanged(was);
		}

		internal void ActiveChanged(bool was)
		{
			if (was != activeInHierarchy)
			{
				if (was)
				{
					Sleep();
				}
				else
				{
					Wake();
				}
			}
		}

		internal void Wake()
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed && inScene && activeInHierarchy)
				{
					b.Wake();
				}
			}
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.Wake();
			}
		}

		void Sleep()
		{
			foreach (Component c in components)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null)
				{
					b.Sleep();
				}
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Sleep();
			}
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			foreach (Component c in components.ToArray())
			{
				c.DestroyNow();
			}
			transform.Attach(null);
			scene.Remove(this);
			destroyed = true;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.m_Type0) == null)
				{
					AddComponent(r.m_Type0);
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && inScene && activeInHierarchy)
			{
				b.Wake();
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> found = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				Collect(found, includeInactive);
			}
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive) where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					found.Add((T)c);
				}
			}
			foreach (Transform child in transform.children)
			{
				if (includeInactive || child.gameObject.activeSelf)
				{
					child.gameObject.Collect(found, includeInactive);
				}
			}
		}

		public void SendMessage(string methodName)
		{
			Send(methodName, MonoBehaviour.NoArgument, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Send(methodName, MonoBehaviour.NoArgument, options);
		}

		public void SendMessage(string methodName, object value)
		{
			Send(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Send(methodName, value, options);
		}

		// Reaches disabled scripts, but nothing on an inactive object.
		void Send(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && activeInHierarchy && b.Receive(methodName, value))
				{
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
			foreach (GameObject g in scene)
			{
				if (g.name == parts[0] && g.activeInHierarchy && (!name.StartsWith("/") || g.transform.parent == null))
				{
					Transform t = parts.Length == 1 ? g.transform : g.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy)
					{
						return t.gameObject;
					}
				}
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag just finds nothing here, unlike Unity, which throws for a tag not
			// defined in the project.
			return scene.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}
	}
}
