/*
 * Debug reports on memory use by loaded textures and audio clips, logged as warnings and returned
 * as strings. Textures are gathered by two searches: Resources.FindObjectsOfTypeAll, which also
 * finds assets not in any scene, and Object.FindObjectsOfType, which finds only loaded active
 * objects. Sizes are estimates from FPLTextureUtils.GetTextureMegabytes, and textures named in the
 * built-in list are left out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

	
public class FPLMemoryProfileUtils
{
	/// <summary>
	/// Exact, case-sensitive names matched by List.Contains; a texture whose name matches any
	/// entry, including an unnamed one, is left out of listings.
	/// </summary>
	private static readonly List< string > UNITY_TEXTURES_NAMES = new List< string >{
		"",
		"Font Texture" ,
		"box",
		"button active" ,
		"button hover" ,
		"button on hover" ,
		"button on" ,
		"button" ,
		"horizontal scrollbar thumb" ,
		"horizontal scrollbar",
		"horizontalslider",
		"slider thumb active",
		"slider thumb",
		"slider thumb hover",
		"toggle active" ,
		"toggle hover" ,
		"toggle on hover" ,
		"toggle on" ,
		"toggle on active" ,
		"toggle" ,
		"vertical scrollbar thumb" ,
		"vertical scrollbar" ,
		"verticalslider",
 		"window on",
		"window",
		"textfield",
		"textfield on",
		"textfield hover",
		"textfield hover",
		"UnityWatermark-dev"
	};
	
	
	/// <summary>
	/// Empty body; calling it does nothing.
	/// </summary>
	public static void CheckTargetTexturesMemory( float targetMegabytes )
	{
	}
	
	/// <summary>
	/// Textures found by both searches are listed under both, but counted once in the total.
	/// </summary>
	public static string ListLoadedTextures()
	{
		// Includes inactive objects and loaded assets not referenced by any scene.
		UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll( typeof( Texture ) );
		string debugString = "LISTING LOADED TEXTURES";
		float megabytes = 0;
		debugString += "\n\nListing Resource Textures: \n";
		for( int i = 0; i < textures.Length; i++ )
		{
			Texture texture = textures[ i ] as Texture;
			string texInfo = GetTextureInfo( texture );
			if( texInfo != null )
			{
				debugString += texInfo + "\n";
				megabytes += FPLTextureUtils.GetTextureMegabytes( texture );
			}
		}
		debugString += "\n\nListing Game Object Textures: \n";
		UnityEngine.Object[] textures2 = UnityEngine.Object.FindObjectsOfType( typeof( Texture ) );
		for( int i = 0; i < textures2.Length; i++ )
		{
			Texture texture = textures2[ i ] as Texture;
			string texInfo = GetTextureInfo( texture );
			if( texInfo != null )
			{
				debugString += texInfo + "\n";
				// Array.IndexOf is a linear scan, so 500 textures in the first array and 100 in
				// the second cost up to 50,000 comparisons.
				if( Array.IndexOf( textures, texture ) < 0 )
					megabytes += FPLTextureUtils.GetTextureMegabytes( texture );
			}
		}
		debugString += "\nTotal textures megabytes = '" + megabytes + "'\n\n";
		Debug.LogWarning( debugString );
		return debugString;
	}
	
	private static string GetTextureInfo( Texture texture )
	{
		// A match returns null, and callers then neither list nor count that texture.
		if (!UNITY_TEXTURES_NAMES.Contains(texture.name))
		{
			float megabytes = FPLTextureUtils.GetTextureMegabytes( texture );
			Texture2D t2D = texture as Texture2D;
			// Non-2D textures, such as render textures, report format Unknown and no mipmaps and
			// are sized at 4 bytes per pixel; for example, a 1024x1024 RGBA32 Texture2D with
			// mipmaps is 1024*1024*4*1.33/1048576 = 5.32 MB.
			string format = t2D != null ? t2D.format.ToString() : "Unknown";
			string width_height = texture.width + "X" + texture.height;
			// A mipmapCount above 1 means a mip chain exists beyond the base level.
			string mipmaps = t2D != null ? (t2D.mipmapCount > 1).ToString() : "False";
			return "NAME = '" + texture.name + 
				"' SIZE = '" + width_height +
					"' FORMAT = '" + format + 
						"' hasMipmaps = '" + mipmaps +
							"' MEGABYTES = '" + megabytes + "'";
		}
		return null;
	}
	
	/// <summary>
	/// The second loop counts only textures the first search did not find, so none is counted twice.
	/// </summary>
	public static float GetAllTexturesMegabytes()
	{
		UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll( typeof( Texture ) );
		float megabytes = 0;
		for( int i = 0; i < textures.Length; i++ )
		{
			Texture texture = textures[ i ] as Texture;
			if (!UNITY_TEXTURES_NAMES.Contains(texture.name))
			{
				megabytes += FPLTextureUtils.GetTextureMegabytes( texture );
			}
		}
		UnityEngine.Object[] textures2 = UnityEngine.Object.FindObjectsOfType( typeof( Texture ) );
		for( int i = 0; i < textures2.Length; i++ )
		{
			// Unlike the first loop, this loop applies no name filter; it only skips objects
			// already in the first array.
			if( Array.IndexOf( textures, textures2[ i ] ) >= 0 )
				continue;
			megabytes += FPLTextureUtils.GetTextureMegabytes( textures2[ i ] as Texture );
		}
		
		return megabytes;
	}
	
	public static string ListLoadedAudio()
	{
		// Clips found by both searches appear in both lists; no size total is computed.
		UnityEngine.Object[] audios = Resources.FindObjectsOfTypeAll( typeof( AudioClip ) );
		string debugString = "LISTING LOADED AUDIOS";
		debugString += "\n\nListing Resource Audios: \n";
		for( int i = 0; i < audios.Length; i++ )
		{
			AudioClip audio = audios[ i ] as AudioClip;
			// GetAudioInfo ends with an open quote after SAMPLES, and this line closes it.
			debugString += GetAudioInfo( audio ) + "'\n";
		}
		debugString += "\n\nListing GameObject Audios: \n";
		UnityEngine.Object[] audios2 = UnityEngine.Object.FindObjectsOfType( typeof( AudioClip ) );
		for( int i = 0; i < audios2.Length; i++ )
		{
			AudioClip audio = audios2[ i ] as AudioClip;
			debugString += GetAudioInfo( audio ) + "'\n";
		}
		debugString += "\n\n";
		Debug.LogWarning( debugString );
		return debugString;
	}
	
	private static string GetAudioInfo( AudioClip audio )
	{
		return "NAME = '" + audio.name + "' SECONDS = '" + audio.length + "' SAMPLES = '" + audio.samples;
	}
}
