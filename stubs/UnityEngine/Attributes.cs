// Stand-in for Unity's script attributes (UnityEngine): SerializeField, HideInInspector, RequireComponent.
using System;

namespace UnityEngine
{
	// Marks a private field that the engine saves and copies (Instantiate copies it).
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	// An inspector hint only: the field is still saved and copied.
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	// The components that must sit beside this one on its GameObject.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type required_component)
		{
		}
	}
}
