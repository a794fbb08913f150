/*
 * Extension methods that read and write a NamedValueTexture's value and do nothing when the target
 * is null, so callers need no null check of their own.
 */
using UnityEngine;

public static class NamedValueTextureExtensions
{
	/// <summary>
	/// Goes through set_time_tracked_value_internal rather than setting Value directly; a null
	/// source is ignored.
	/// </summary>
	public static void set_time_tracked_value( this NamedValueTexture source, Texture new_value )
	{
		if ( !UnitTest.UnitTestManager.IsUnitTestingActive ) {
		}

		if ( source != null ) {
			source.set_time_tracked_value_internal( new_value );
		}
	}

	/// <summary>
	/// A null source gives null, which looks the same as a texture entry that holds null.
	/// </summary>
	public static Texture get_value( this NamedValueTexture source )
	{
		if ( !UnitTest.UnitTestManager.IsUnitTestingActive ) {
		}

		if ( source != null ) {
			return source.Value;
		} else {
			return ( null );
		}
	}

	public static void set_value( this NamedValueTexture source, Texture new_value )
	{
		if ( !UnitTest.UnitTestManager.IsUnitTestingActive ) {
		}

		if ( source != null ) {
			source.Value = new_value;
		}
	}
}
