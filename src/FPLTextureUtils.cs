using UnityEngine;
using System.IO;

// This code is from an example in the Unity Forums: 
// http://forum.unity3d.com/threads/110429-Save-image-on-the-disk-at-runtime
public sealed class FPLTextureUtils {

	private const float BYTES_PER_MEGABYTE = 1048576f;
	
	/// <summary>
	/// The path is relative to the persistent data path.
	/// </summary>
	public static bool SavePNG(Texture2D texture, string relativePath) {
		string filePath = GetFilePathForPNG (relativePath);
		return SaveTextureAsPNG (texture, filePath);
	}
	public static Texture2D LoadPNG(string relativePath) {
		string filePath = GetFilePathForPNG (relativePath);
		return LoadPNGAsTexture (filePath);
	}

	//Save usage:
	//
	//SaveTextureAsPNG(YouTextureToBeSaved, DataPath + FileName + ".png");
 
	public static bool SaveTextureAsPNG (Texture2D texture, string fullPath) {
		try {
			// Any IO or encode failure is logged and reported as false.
			File.WriteAllBytes(fullPath, texture.EncodeToPNG());
			Debug.Log(string.Format("texture was successfuly saved at path = {0}", fullPath));
			return true;
		}
		catch(System.Exception ex) {
			Debug.LogError("Can not save png, error = " + ex);
		}
		return false;
	}

    //Load usage:
    //
    //LoadPNGAsTexture (DataPath + FileName + ".png");

    public static Texture2D LoadPNGAsTexture (string fullPath) {
		try{
			byte[] fileData = File.ReadAllBytes(fullPath);
			return TextureFromBytes(fileData, fullPath);
		}
		catch(System.Exception ex) {
			Debug.LogWarning("Can not load png, error = " + ex);
		}
		return null;
	}

	/// <summary>
	/// Path.Combine ignores the persistent data path if relativePath is rooted.
	/// </summary>
	public static string GetFilePathForPNG(string relativePath){
		return Path.Combine(Application.persistentDataPath, relativePath);
	}

	public static void DeletePNG( string relativePath ){
		string fullpath = GetFilePathForPNG(relativePath);
		if (File.Exists(fullpath)){
			File.Delete(fullpath);
		}
	}

	public static bool ExistsPNG(string relativePath){
		string fullpath = GetFilePathForPNG(relativePath);
		return File.Exists(fullpath);
	}

	// Convert an array of bytes into a Unity texture
	public static Texture2D TextureFromBytes (byte[] bytes, string name) {
		// Create a Texture2D object to store the texture in
		var texture = new Texture2D (1, 1, TextureFormat.ARGB32, false);
		texture.name = name;
		// Initialize the texture using the bytes array provided
    	texture.LoadImage (bytes);
    
    	return texture;
	}

	//returns if it is that special image Unity returns when a web request fails
	public static bool IsErrorImage( Texture2D texture ){
		if (texture.width < 16 && texture.height < 16)
		{
			GameObject.DestroyImmediate( texture, true );
			return true;
		}
		return false;
	}

	/// <summary>
	/// The active render texture is reset to null afterwards, not to what it was before.
	/// </summary>
	public static void CopyRenderTextureToTexture2D( RenderTexture renderTexture, Texture2D texture, Rect origin, Vector2 dest ){
		RenderTexture.active = renderTexture;
    	texture.ReadPixels(origin, (int)dest.x, (int)dest.y, false);
    	texture.Apply(false, false);
		RenderTexture.active = null;
	}

	/// <summary>
	/// Only mip level 0 is copied, and the texture must be readable for GetPixels.
	/// </summary>
	public static Texture2D CloneTexture( Texture2D texture ){
		var clone = new Texture2D(texture.width, texture.height, texture.format, false);
		clone.name = texture.name + "_clone";
		clone.SetPixels( texture.GetPixels(0), 0);
		clone.Apply(false, false);
		return clone;
	}

	/// <summary>
	/// An estimate. For example a 1024x1024 RGB24 texture is 3 MB, or about 3.99 MB with mipmaps.
	/// Formats not listed, and textures that are not Texture2D, are taken as 4 bytes per pixel.
	/// </summary>
	public static float GetTextureMegabytes(Texture texture)
	{
		var texture2D = texture as Texture2D;
		var bytesPerPixel = 4f;
		if( texture2D != null ) 
		{
			switch( texture2D.format ) {
				case TextureFormat.Alpha8:
					bytesPerPixel = 1;
					break;
				case TextureFormat.ARGB32:
					bytesPerPixel = 4;
					break;
				case TextureFormat.RGB24:
					bytesPerPixel = 3f;
					break;
				case TextureFormat.ARGB4444:
					bytesPerPixel = 2;
					break;
				case TextureFormat.ATC_RGB4:
					bytesPerPixel = 3f / 2f;
					break;
				case TextureFormat.ATC_RGBA8:
					bytesPerPixel = 4;
					break;
				case TextureFormat.ATF_RGB_DXT1:
					bytesPerPixel = 1f/2f;
					break;
				case TextureFormat.ATF_RGBA_JPG:
					bytesPerPixel = 1;
					break;
				case TextureFormat.ATF_RGB_JPG:
					bytesPerPixel = 1;
					break;
				case TextureFormat.BGRA32:
					bytesPerPixel = 4;
					break;
				case TextureFormat.DXT1:
					bytesPerPixel = 1f/2f;
					break;
				case TextureFormat.DXT5:
					bytesPerPixel = 1;
					break;
				case TextureFormat.ETC_RGB4:
					bytesPerPixel = 3f / 2f;
					break;
				case TextureFormat.PVRTC_RGB2:
					bytesPerPixel = 1f/4f;
					break;
				case TextureFormat.PVRTC_RGB4:
					bytesPerPixel = 1f/2f;
					break;
				case TextureFormat.PVRTC_RGBA2:
					bytesPerPixel = 1f/4f;
					break;
				case TextureFormat.PVRTC_RGBA4:
					bytesPerPixel = 1f/2f;
					break;
				case TextureFormat.RGB565:
					bytesPerPixel = 2;
					break;
				case TextureFormat.RGBA32:
					bytesPerPixel = 4;
					break;
				default:
					//just assume 32 bits in this case, don't throw an exception
					break;
			}
		}
        if (texture2D != null && texture2D.mipmapCount > 1)
        {
            //we have mip maps? add about 33% per the TexturePackerGUI
            return (texture.width*texture.height * bytesPerPixel * 1.33f ) / BYTES_PER_MEGABYTE;
        }
        return (texture.width*texture.height * bytesPerPixel ) / BYTES_PER_MEGABYTE;
	}

	public static Texture2D ScaleTexture( Texture2D source, int targetWidth, int targetHeight ) 
    {  
        Texture2D copyOfTexture = new Texture2D( targetWidth, targetHeight, TextureFormat.ARGB32, false );
        copyOfTexture.name = source.name + "_scale";
        Color[] pixels = copyOfTexture.GetPixels(0);
        
        // This reduces to 1/targetWidth, so u runs from 0 toward 1 across the target. For a width
        // of 4, u is 0, 0.25, 0.5 and 0.75.
        float scaleU = (1f / source.width) * ( (float)source.width / targetWidth );
        float scaleV = (1f / source.height) * ((float)source.height / targetHeight );
        for (int i = 0; i < pixels.Length; i++ ) 
        {
            //This will scale our index to our image size, Modding
            //will prevent it going over.
            float u = scaleU * (i % targetWidth);
            
            //We need to divide this instead of Modding to prevent and lines
            //Which would happen if we did index / width % height
            float v = scaleV * Mathf.Floor(i/ targetWidth);
             
            // Uses bilinear sampling, so the source must be readable.
            pixels[i] = source.GetPixelBilinear(u, v);
        } 
        copyOfTexture.SetPixels(pixels, 0);
        copyOfTexture.Apply();
        return copyOfTexture;
    }
}
