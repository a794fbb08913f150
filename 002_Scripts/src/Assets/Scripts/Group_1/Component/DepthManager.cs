using UnityEngine;

public class DepthManager : MonoBehaviour 
{
	/// <summary>
	/// Values go straight into Material.renderQueue; 1000/2000/3000/4000 match Unity's Background,
	/// Geometry, Transparent and Overlay queues, and higher values draw later.
	/// </summary>
	public enum DepthValues
	{
		// Background.
		DEPTH_BACKGROUND = 1000,
		
		// Geometry...
		DEPTH_GEOMETRY = 2000,
		DEPTH_WATER = 2001,
		DEPTH_ABOVE_WATER = 2002,
		
		DEPTH_TRANSPARENT = 3000,
		
		DEPTH_INGAME_UI = 3010,
		DEPTH_INGAME_UI2 = 3011,
		DEPTH_INGAME_UI3 = 3012,
		
		DEPTH_UI = 3020,
		DEPTH_UI2 = 3030,
		DEPTH_UI3 = 3040,
		DEPTH_UI3_5 = 3045,
		DEPTH_UI4 = 3050,
		DEPTH_UI5 = 3060,	// Mission over layer!
		DEPTH_UI6 = 3070,	// Mission complete!
		DEPTH_UI7 = 3080,	// Mission instructions!
		DEPTH_UI8 = 3085,	// - CRANE -
		DEPTH_UI9 = 3090,
		DEPTH_UI10 = 3095,
		
		DEPTH_OVERLAY = 4000,
		DEPTH_OVERLAY2 = 4010,
		DEPTH_OVERLAY3 = 4015,
	}
	
	
	public static void setup_render_queue( GameObject game_object, DepthValues depth_value )
	{
		if( game_object )
		{
			setup_render_queue( game_object.GetComponent<Renderer>(), depth_value );
		}
	}	// End of function setup_render_queue()

	public static void setup_render_queue( Renderer renderer, DepthValues depth_value )
	{
		if( renderer )
		{
			// Renderer.material returns this renderer's own material instance, so the shared
			// material's queue is unchanged.
			setup_render_queue( renderer.material, depth_value );
		}
	}	// End of function setup_render_queue()
	
	public static void setup_render_queue( Material material, DepthValues depth_value )
	{
		if( material )
		{
			material.renderQueue = (int)depth_value;
		}
		
	}	// End of function setup_render_queue()

}	// End of DepthManager Class
