// Stand-in for UnityEngine.Texture2D: a blank placeholder of the given size.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		internal Texture2D() : this(1, 1)
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		/// <summary>
		/// Pixel calls and Apply do nothing here, unlike Unity.
		/// </summary>
		public void SetPixel(int x, int y, Color color)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}
	}
}
