// Stand-in for Unity's Material and Shader (UnityEngine): the properties the code sets and reads back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private int m_render_queue = -1;

		// The renderer that made this material as its own copy, if one did.
		internal Renderer m_owner;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = (object)shader == null ? "" : shader.name;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			m_render_queue = source.m_render_queue;
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }

		// -1 means the shader's own queue (the geometry queue, 2000).
		public int renderQueue
		{
			get { return m_render_queue >= 0 ? m_render_queue : 2000; }
			set { m_render_queue = value; }
		}
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		private Shader()
		{
		}

		// Every shader name is found: the player has no shader list to check against.
		public static Shader Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader) || !shader)
			{
				shader = new Shader();
				shader.name = name;
				s_shaders[name] = shader;
			}
			return shader;
		}
	}
}
