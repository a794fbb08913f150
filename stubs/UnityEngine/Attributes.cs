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
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type required_component)
		{
			m_Type0 = required_component;
		}

		public RequireComponent(Type required_component, Type required_component2)
		{
			m_Type0 = required_component;
			m_Type1 = required_component2;
		}

		public RequireComponent(Type required_component, Type required_component2, Type required_component3)
		{
			m_Type0 = required_component;
			m_Type1 = required_component2;
			m_Type2 = required_component3;
		}
	}
}
