/*
 * Unit tests that run NamedValueRegistry through each value type it stores: int, bool, float,
 * string, object and texture. Each test stores entries and expects the set call to return
 * something non-null. It then reads the values back and checks that a missing key gives that
 * type's fallback (0, false, 0f, string.Empty or null). Removal returns true only for keys that
 * are present, and after removal the read falls back to the same default. The last test does the
 * same through the generic named-value API, with one registry shared across its blocks.
 */
using UnityEngine;
using UnitTest;


public class NamedValueRegistry_UnitTest : UnitTest.TestCase
{
	/// <summary>
	/// Each test builds its own registry, so no entries carry over between tests.
	/// </summary>
	[UnitTest.UnitTestMethod]
	public void test_int_registry()
	{
		NamedValueRegistry nvi = new NamedValueRegistry();

		// Keys containing spaces and punctuation are used to show that keys are matched as plain
		// strings.
		Assert.isNotNull( nvi.set_int( "Johnny ? Alive!",		5 ) );
		Assert.isNotNull( nvi.set_int( "Sum Game",				0 ) );
		// The int extremes are stored to check that they round-trip unchanged.
		Assert.isNotNull( nvi.set_int( "All the King's Men",	int.MaxValue ) );
		Assert.isNotNull( nvi.set_int( "Student Loan Debt",		int.MinValue ) );

		Assert.isEqual( 5,					nvi.get_int( "Johnny ? Alive!" ) );
		Assert.isEqual( 0,					nvi.get_int( "Sum Game" ) );
		Assert.isEqual( int.MaxValue,		nvi.get_int( "All the King's Men" ) );
		Assert.isEqual( int.MinValue,		nvi.get_int( "Student Loan Debt" ) );

		// A missing key reads as 0, the same as the stored 0 under "Sum Game", so get_int alone
		// cannot tell absent from zero.
		Assert.isEqual( 0,					nvi.get_int( "Not in the Registry" ) );

		// A successful removal returns true, and the key then reads like any missing key.
		Assert.isTrue( nvi.remove_int( "Johnny ? Alive!" ) );
		Assert.isEqual( 0,					nvi.get_int( "Johnny ? Alive!") );

		Assert.isTrue( nvi.remove_int( "Sum Game" ) );
		Assert.isEqual( 0,					nvi.get_int( "Sum Game" ) );

		Assert.isTrue( nvi.remove_int( "All the King's Men" ) );
		Assert.isEqual( 0,					nvi.get_int( "All the King's Men" ) );

		Assert.isTrue( nvi.remove_int( "Student Loan Debt" ) );
		Assert.isEqual( 0,					nvi.get_int( "Student Loan Debt" ) );

		// Removing a key that was never stored returns false rather than throwing.
		Assert.isFalse( nvi.remove_int( "Not in the Registry" ) );
		Assert.isEqual( 0,					nvi.get_int( "Not in the Registry" ) );
	}

	[UnitTest.UnitTestMethod]
	public void test_bool_registry()
	{
		NamedValueRegistry nvb = new NamedValueRegistry();

		Assert.isNotNull( nvb.set_bool( "Vegetables are Good for You", false ) );
		Assert.isNotNull( nvb.set_bool( "Candy for Dinner", true ) );

		// A stored false and a missing key both read as false.
		Assert.isFalse( nvb.get_bool( "Vegetables are Good for You" ) );
		Assert.isTrue( nvb.get_bool( "Candy for Dinner" ) );
		Assert.isFalse( nvb.get_bool( "Not in the Registry" ) );

		Assert.isTrue( nvb.remove_bool( "Vegetables are Good for You" ) );
		Assert.isFalse( nvb.get_bool("Vegetables are Good for You" ) );

		Assert.isTrue( nvb.remove_bool( "Candy for Dinner" ) );
		Assert.isFalse( nvb.get_bool("Candy for Dinner") );

		Assert.isFalse( nvb.remove_bool( "Not in the Registry" ) );
		Assert.isFalse( nvb.get_bool("Not in the Registry") );
	}

	[UnitTest.UnitTestMethod]
	public void test_float_registry()
	{
		NamedValueRegistry nvf = new NamedValueRegistry();

		// Exact float equality holds here because the value read back is the same 3.14f literal
		// that was stored.
		Assert.isNotNull( nvf.set_float( "Apple Pie",			3.14f ) );
		Assert.isNotNull( nvf.set_float( "Sum Game",			0 ) );
		Assert.isNotNull( nvf.set_float( "All the King's Men",	float.MaxValue ) );
		// float.MinValue is the most negative float, so this checks the negative extreme and not
		// the smallest positive value.
		Assert.isNotNull( nvf.set_float( "Student Loan Debt",	float.MinValue ) );

		Assert.isEqual( 3.14f,				nvf.get_float( "Apple Pie" ) );
		Assert.isEqual( 0f,					nvf.get_float( "Sum Game" ) );
		Assert.isEqual( float.MaxValue,		nvf.get_float( "All the King's Men" ) );
		Assert.isEqual( float.MinValue,		nvf.get_float( "Student Loan Debt" ) );

		Assert.isEqual( 0f,					nvf.get_float( "Not in the Registry" ) );

		Assert.isTrue( nvf.remove_float( "Apple Pie" ) );
		Assert.isEqual( 0f,					nvf.get_float( "Apple Pie") );

		Assert.isTrue( nvf.remove_float( "Sum Game" ) );
		Assert.isEqual( 0f,					nvf.get_float( "Sum Game" ) );

		Assert.isTrue( nvf.remove_float( "All the King's Men" ) );
		Assert.isEqual( 0f,					nvf.get_float( "All the King's Men" ) );

		Assert.isTrue( nvf.remove_float( "Student Loan Debt" ) );
		Assert.isEqual( 0f,					nvf.get_float( "Student Loan Debt" ) );

		Assert.isFalse( nvf.remove_float( "Not in the Registry" ) );
		Assert.isEqual( 0f, nvf.get_float( "Not in the Registry" ) );
	}

	[UnitTest.UnitTestMethod]
	public void test_string_registry()
	{
		NamedValueRegistry nvs = new NamedValueRegistry();

		Assert.isNotNull( nvs.set_string( "Secrets", "Lies" ) );
		// The empty string is accepted as a key.
		Assert.isNotNull( nvs.set_string( string.Empty, "Nothing!" ) );
		Assert.isNotNull( nvs.set_string( "Empty", string.Empty ) );
		// A stored null reads back as null while a missing key reads as string.Empty, so these two
		// cases stay distinguishable.
		Assert.isNotNull( nvs.set_string( "Null", null ) );
		Assert.isNotNull( nvs.set_string("Spaces and $p3ci!1 <h@r3c73r$", "!@#$% ^&*( )_+` -=[ ]\\; ',. /{}| :\"<>?" ) );

		Assert.isEqual( "Lies",			nvs.get_string( "Secrets" ) );
		Assert.isEqual( "Nothing!",		nvs.get_string( string.Empty ) );
		Assert.isEqual( string.Empty,	nvs.get_string( "Empty" ) );
		Assert.isEqual( (string)null,	nvs.get_string( "Null" ) );
		Assert.isEqual( "!@#$% ^&*( )_+` -=[ ]\\; ',. /{}| :\"<>?",	nvs.get_string( "Spaces and $p3ci!1 <h@r3c73r$") );

		Assert.isEqual( string.Empty,	nvs.get_string( "Not in the Registry" ) );

		Assert.isTrue( nvs.remove_string( "Secrets" ) );
		Assert.isEqual( string.Empty,	nvs.get_string( "Secrets" ) );

		Assert.isFalse( nvs.remove_string( "Not in the Registry" ) );
		Assert.isEqual( string.Empty,	nvs.get_string("Not in the Registry") );
	}

	[UnitTest.UnitTestMethod]
	public void test_object_registry()
	{
		NamedValueRegistry nvo = new NamedValueRegistry();
		// Creates a real scene object, which is destroyed at the end of the test.
		GameObject test_object = new GameObject();

		Assert.isNotNull( nvo.set_object( "Monobehavior", test_object ) );
		// A null object is still stored as an entry, which is why removing "Null Object" later
		// returns true.
		Assert.isNotNull( nvo.set_object( "Null Object", null ) );

		// Uses == so that Unity's object equality decides whether the same GameObject came back.
		Assert.isTrue( test_object == nvo.get_object( "Monobehavior" ) );
		Assert.isNull( nvo.get_object( "Null Object" ) );

		Assert.isNull( nvo.get_object( "Not in the Registry" ) );

		Assert.isTrue( nvo.remove_object( "Monobehavior" ) );
		Assert.isNull( nvo.get_object( "Monobehavior" ) );

		Assert.isTrue( nvo.remove_object( "Null Object" ) );
		Assert.isNull( nvo.get_object( "Null Object" ) );

		Assert.isFalse( nvo.remove_object( "Not in the Registry" ) );
		Assert.isNull( nvo.get_object( "Not in the Registry" ) );

		GameObject.Destroy( test_object );
	}

	[UnitTest.UnitTestMethod]
	public void test_texture_registry()
	{
		NamedValueRegistry nvt = new NamedValueRegistry();
		// Textures are read back through get_named_value and an as-cast, because this test has no
		// typed getter for textures.
		Texture test_texture = new Texture();

		Assert.isNotNull( nvt.set_texture( "Rough", test_texture ) );
		// An entry holding a null texture still yields a non-null NamedValueTexture whose Value is
		// null, whereas a missing key yields null from the cast.
		Assert.isNotNull( nvt.set_texture( "Null Object", null ) );

		NamedValueTexture texture_0 = nvt.get_named_value( "Rough" ) as NamedValueTexture;
		Assert.isNotNull( texture_0 );
		Assert.isTrue( test_texture == texture_0.Value );

		texture_0 = nvt.get_named_value( "Null Object" ) as NamedValueTexture;
		Assert.isNotNull( texture_0 );
		Assert.isNull( texture_0.Value );

		texture_0 = nvt.get_named_value( "Not in the Registry" ) as NamedValueTexture;
		Assert.isNull( texture_0 );

		Assert.isTrue( nvt.remove_texture( "Rough" ) );
		texture_0 = nvt.get_named_value( "Rough" ) as NamedValueTexture;
		Assert.isNull( texture_0 );

		Assert.isTrue( nvt.remove_texture( "Null Object" ) );
		texture_0 = nvt.get_named_value( "Null Object" ) as NamedValueTexture;
		Assert.isNull( texture_0 );

		Assert.isFalse( nvt.remove_texture( "Not in the Registry" ) );
		texture_0 = nvt.get_named_value( "Not in the Registry" ) as NamedValueTexture;
		Assert.isNull( texture_0 );
	}

	[UnitTest.UnitTestMethod]
	public void test_named_value_registry()
	{
		// A single registry serves every block below; each block removes its own key before the
		// next block starts.
		NamedValueRegistry nvt = new NamedValueRegistry();

		// int
		{
			NamedValue<int> nvi = new NamedValue<int>( "EyesFingersToes", 21011 );

			// set_named_value returns the base type, so an as-cast checks that the stored entry
			// kept its concrete generic type.
			NamedValue<int> nvi2 = nvt.set_named_value( nvi ) as NamedValue<int>;
			Assert.isNotNull( nvi2 );
			// The explicit conversion on NamedValue<int> is compared with the Value property of
			// the returned entry.
			Assert.isEqual( (int)nvi, (int)nvi2.Value );

			nvi2 = nvt.get_named_value( "EyesFingersToes" ) as NamedValue<int>;
			Assert.isNotNull( nvi2 );
			Assert.isEqual( (int)nvi, (int)nvi2.Value );

			// Removal by name works for any entry type through remove_named_value.
			Assert.isTrue( nvt.remove_named_value( "EyesFingersToes" ) );
			nvi2 = nvt.get_named_value( "EyesFingersToes" ) as NamedValue<int>;
			Assert.isNull( nvi2 );
		}

		// bool
		{
			NamedValue<bool> nvb = new NamedValue<bool>( "False", true );

			NamedValue<bool> nvb2 = nvt.set_named_value( nvb ) as NamedValue<bool>;
			Assert.isNotNull( nvb2 );
			Assert.isEqual( (bool)nvb, nvb2.Value );

			nvb2 = nvt.get_named_value( "False" ) as NamedValue<bool>;
			Assert.isNotNull( nvb2 );
			Assert.isEqual( (bool)nvb, nvb2.Value );

			Assert.isTrue( nvt.remove_named_value( "False" ) );
			nvb2 = nvt.get_named_value( "False" ) as NamedValue<bool>;
			Assert.isNull( nvb2 );
		}

		// float
		{
			NamedValue<float> nvf = new NamedValue<float>( "FloatationDevice", float.MaxValue );

			NamedValue<float> nvf2 = nvt.set_named_value( nvf ) as NamedValue<float>;
			Assert.isNotNull( nvf2 );
			Assert.isEqual( (float)nvf, nvf2.Value );

			nvf2 = nvt.get_named_value( "FloatationDevice" ) as NamedValue<float>;
			Assert.isNotNull( nvf2 );
			Assert.isEqual( (float)nvf, nvf2.Value );

			Assert.isTrue( nvt.remove_named_value( "FloatationDevice" ) );
			nvf2 = nvt.get_named_value( "FloatationDevice" ) as NamedValue<float>;
			Assert.isNull( nvf2 );
		}

		// string
		{
			NamedValue<string> nvs = new NamedValue<string>( "BestRacer", "DogRacer" );

			NamedValue<string> nvs2 = nvt.set_named_value( nvs ) as NamedValue<string>;
			Assert.isNotNull( nvs2 );
			Assert.isEqual( (string)nvs, nvs2.Value );

			nvs2 = nvt.get_named_value( "BestRacer" ) as NamedValue<string>;
			Assert.isNotNull( nvs2 );
			Assert.isEqual( (string)nvs, nvs2.Value );

			Assert.isTrue( nvt.remove_named_value( "BestRacer" ) );
			nvs2 = nvt.get_named_value( "BestRacer" ) as NamedValue<string>;
			Assert.isNull( nvs2 );
		}

		// object
		{
			GameObject go = new GameObject();
			// Objects use NamedValueObject rather than a generic NamedValue of GameObject, so the
			// as-casts below target that class.
			NamedValueObject nvo = new NamedValueObject( "WatterBottle", go );

			NamedValueBase nvb = nvt.set_named_value( nvo );
			Assert.isNotNull( nvb );
			NamedValueObject nvo2 = nvb as NamedValueObject;
			Assert.isNotNull( nvo2 );
			Assert.isEqual( go, nvo2.Value );

			nvb = nvt.get_named_value( "WatterBottle" );
			Assert.isNotNull( nvb );
			nvo2 = nvb as NamedValueObject;
			Assert.isNotNull( nvo2 );
			Assert.isEqual( go, nvo2.Value );

			Assert.isTrue( nvt.remove_named_value( "WatterBottle" ) );
			nvb = nvt.get_named_value( "WatterBottle" );
			Assert.isNull( nvb );

			// Destroys the GameObject created for this block.
			GameObject.Destroy( go );
		}

		// texture
		{
			Texture tex = new Texture();
			// Textures likewise use their own NamedValueTexture class, and the entry is read
			// through the base type and cast back.
			NamedValueTexture nvtex = new NamedValueTexture( "Smooth", tex );

			var nvb = nvt.set_named_value( nvtex );
			Assert.isNotNull( nvb );
			NamedValueTexture nvo2 = nvb as NamedValueTexture;
			Assert.isNotNull( nvo2 );
			Assert.isEqual( tex, nvo2.Value );

			nvb = nvt.get_named_value( "Smooth" );
			Assert.isNotNull( nvb );
			NamedValueTexture nvo3 = nvb as NamedValueTexture;
			Assert.isNotNull( nvo3 );
			Assert.isEqual( tex, nvo3.Value );

			Assert.isTrue( nvt.remove_named_value( "Smooth" ) );
			nvb = nvt.get_named_value( "Smooth" );
			Assert.isNull( nvb );
		}
	}
}
