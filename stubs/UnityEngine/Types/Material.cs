// Stand-in for Unity's UnityEngine.Material and Shader: named placeholders (nothing is drawn, so a material's
// shader and settings are not kept).
namespace UnityEngine
{
	public class Material : Object
	{
		public Material() { }

		public Material(Shader shader) { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// The project's shaders are built into the player; here any name finds a placeholder shader
		/// of that name, the same one each time.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name ?? "", out s))
			{
				s = new Shader { name = name ?? "" };
				found[s.name] = s;
			}
			return s;
		}

		static readonly System.Collections.Generic.Dictionary<string, Shader> found = new System.Collections.Generic.Dictionary<string, Shader>();
	}
}
