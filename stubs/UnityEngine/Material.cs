// Stand-in for UnityEngine.Material: keeps its shader and property values; a property exists once it has a value.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps property values in a dictionary keyed by name, with texture offsets kept apart.
	/// </summary>
	public class Material : Object
	{
		public Shader shader;
		public int renderQueue;
		private Dictionary<string, object> _values = new Dictionary<string, object>();
		private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		internal Renderer owner;

		internal Material() : this((Shader)null)
		{
		}

		/// <summary>
		/// Each material made from a shader starts with _Color and _MainTex, unlike Unity, where
		/// the shader decides which properties exist.
		/// </summary>
		public Material(Shader shader)
		{
			this.shader = shader;
			_values["_Color"] = Color.white;
			_values["_MainTex"] = null;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			_values = new Dictionary<string, object>(source._values);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return Get<Texture>("_MainTex", null); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get
			{
				Vector2 offset;
				_offsets.TryGetValue("_MainTex", out offset);
				return offset;
			}
			set { SetTextureOffset("_MainTex", value); }
		}

		public bool HasProperty(string propertyName)
		{
			return _values.ContainsKey(propertyName);
		}

		private T Get<T>(string propertyName, T otherwise)
		{
			object value;
			return _values.TryGetValue(propertyName, out value) && value is T ? (T)value : otherwise;
		}

		public void SetColor(string propertyName, Color color)
		{
			_values[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			return Get(propertyName, new Color());
		}

		public void SetFloat(string propertyName, float value)
		{
			_values[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			return Get(propertyName, 0f);
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			_values[propertyName] = texture;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			_offsets[propertyName] = offset;
		}
	}
}
