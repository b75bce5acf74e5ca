// Stand-in for UnityEngine.Rect (engine value type).
namespace UnityEngine
{
	public struct Rect
	{
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		public Rect(float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
		{
			return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		}

		public void Set(float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public float x { get { return _x; } set { _x = value; } }
		public float y { get { return _y; } set { _y = value; } }
		public float width { get { return _width; } set { _width = value; } }
		public float height { get { return _height; } set { _height = value; } }

		/// <summary>
		/// This is read-only here, unlike Unity, where setting center moves the rect.
		/// </summary>
		public Vector2 center { get { return new Vector2(_x + _width / 2f, _y + _height / 2f); } }

		public float xMin { get { return _x; } set { float max = xMax; _x = value; _width = max - _x; } }
		public float yMin { get { return _y; } set { float max = yMax; _y = value; _height = max - _y; } }
		public float xMax { get { return _x + _width; } set { _width = value - _x; } }
		public float yMax { get { return _y + _height; } set { _height = value - _y; } }

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public override string ToString()
		{
			return "(x:" + Mathf.Format(_x) + ", y:" + Mathf.Format(_y) + ", width:" + Mathf.Format(_width) + ", height:" + Mathf.Format(_height) + ")";
		}
	}
}
