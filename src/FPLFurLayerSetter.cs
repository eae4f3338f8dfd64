/*
 * MonoBehaviour with an empty Start; attaching it has no effect.
 */
using UnityEngine;

public class FPLFurLayerSetter : MonoBehaviour {

	void Start()
	{
	}
}
