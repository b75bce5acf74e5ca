// Stand-in for UnityEngine.MonoBehaviour: a script component; its callbacks and messages are found by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal static readonly object NoArgument = new object();
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		internal bool awoken;
		internal bool started;
		bool live;

		public bool useGUILayout { get; set; } = true;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			Host.coroutines.Add(c);
			c.Step();
			return c;
		}

		/// <summary>
		/// StopAllCoroutines is internal in this stub, whereas Unity makes it public to scripts.
		/// </summary>
		internal void StopAllCoroutines()
		{
			foreach (Coroutine c in Host.coroutines.FindAll(x => (object)x.owner == this))
			{
				c.Stop();
			}
		}

		public void Invoke(string methodName, float time)
		{
			Host.invokes.Add((this, methodName, Time.now + time));
		}

		public void CancelInvoke()
		{
			Host.invokes.RemoveAll(i => (object)i.owner == this);
		}

		public void CancelInvoke(string methodName)
		{
			Host.invokes.RemoveAll(i => (object)i.owner == this && i.method == methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return Host.invokes.Exists(i => (object)i.owner == this && i.method == methodName);
		}

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Call("Awake");
			}
			if (enabled && !live && !destroyed && gameObject.activeInHierarchy)
			{
				live = true;
				Call("OnEnable");
			}
		}

		internal void Sleep()
		{
			live = false;
			StopAllCoroutines();
		}

		/// <summary>
		/// Disabling only clears live here, and Sleep and DestroyNow call no OnDisable either,
		/// unlike Unity, which sends OnDisable when a script is disabled, deactivated or destroyed.
		/// </summary>
		internal override void EnabledChanged()
		{
			if (!enabled)
			{
				live = false;
			}
			else if (awoken && gameObject.inScene)
			{
				Wake();
			}
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			Sleep();
			if (awoken)
			{
				Call("OnDestroy");
			}
			base.DestroyNow();
		}

		internal object Call(string methodName)
		{
			MethodInfo m = Find(GetType(), methodName, null);
			return m == null ? null : Run(m, null);
		}

		internal bool Receive(string methodName, object value)
		{
			bool hasArgument = value != NoArgument;
			MethodInfo m = Find(GetType(), methodName, hasArgument ? value == null ? typeof(void) : value.GetType() : null);
			if (m != null)
			{
				Run(m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			return m != null;
		}

		object Run(MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// The most-derived declaration wins; argumentType null means no argument, typeof(void) a null argument.
		static MethodInfo Find(Type type, string methodName, Type argumentType)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, methodName, argumentType), out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] p = m.GetParameters();
					if (m.Name != methodName || m.IsGenericMethodDefinition)
					{
						continue;
					}
					if (p.Length == 1 && argumentType != null && (argumentType == typeof(void) ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsAssignableFrom(argumentType)))
					{
						found = m;
						break;
					}
					if (p.Length == 0)
					{
						found = m;
					}
				}
			}
			methods[(type, methodName, argumentType)] = found;
			return found;
		}
	}
}
