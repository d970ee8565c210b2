// Stand-in for the engine's drawing assets: Sprite, Texture, Texture2D, RenderTexture, Material,
// Shader and Font. They keep the sizes, names and values that the game sets and reads back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		RenderTexture()
		{
		}
	}

	public enum SpriteMeshType { FullRect = 0, Tight = 1 }

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		float pixelsPerUnit = 100f;

		Sprite()
		{
		}

		// The sprite's size in world units.
		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		Shader()
		{
		}

		// Every name gives a shader of that name, the same one each time.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!shaders.TryGetValue(name, out shader))
			{
				shader = new Shader { name = name };
				shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Vector2 mainTextureOffset;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			mainTextureOffset = source.mainTextureOffset;
			name = source.name;
			foreach (KeyValuePair<string, object> pair in source.values)
			{
				values[pair.Key] = pair.Value;
			}
		}

		// A property that has been set, as the shaders' own properties are not known.
		public bool HasProperty(string name)
		{
			return values.ContainsKey(name);
		}

		public float GetFloat(string name)
		{
			object value;
			return values.TryGetValue(name, out value) && value is float ? (float)value : 0f;
		}

		public void SetFloat(string name, float value)
		{
			values[name] = value;
		}

		public Color GetColor(string name)
		{
			object value;
			return values.TryGetValue(name, out value) && value is Color ? (Color)value : Color.clear;
		}

		public void SetColor(string name, Color value)
		{
			values[name] = value;
		}
	}

	public class Font : Object
	{
	}
}
