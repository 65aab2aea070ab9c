// Stand-in for Unity's inspector and serialization attributes (UnityEngine.SerializeField, Header, Range, ..., UnityEngine.Serialization.FormerlySerializedAs).
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute { }

	public sealed class HeaderAttribute : PropertyAttribute
	{
		public HeaderAttribute(string header) { }
	}

	public sealed class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute(float height) { }
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		/// <summary>
		/// The arguments are dropped in this stub, unlike Unity, whose RangeAttribute keeps them in
		/// its min and max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}
