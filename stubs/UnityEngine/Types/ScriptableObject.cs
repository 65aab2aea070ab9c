// Stand-in for Unity's UnityEngine.ScriptableObject: a script-defined data asset, made by class name.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// <summary>
		/// A new instance of the ScriptableObject class with that name (searched in the loaded
		/// assemblies); null, with an error logged, when there is no such class.
		/// </summary>
		public static ScriptableObject CreateInstance(string className)
		{
			Type t = Views.FindType(className);
			if (t != null && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
			{
				return (ScriptableObject)Activator.CreateInstance(t, true);
			}
			Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
			return null;
		}
	}
}
