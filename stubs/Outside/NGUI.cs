// Stand-in for the NGUI user-interface package: only the label text and the destroy helper that
// the engine scripts call.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public static class NGUITools
{
	public static void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}
}
