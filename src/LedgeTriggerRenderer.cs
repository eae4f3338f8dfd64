/*
 * Shows a ledge trigger's BoxCollider as a half-transparent yellow cube, created as a
 * collider-less child on Start and destroyed with its material on destroy.
 */
using UnityEngine;

public class LedgeTriggerRenderer : MonoBehaviour
{
	private GameObject m_cube;

	private void Start()
	{
		Setup();
	}

	private void Setup()
	{
		m_cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
		m_cube.name = "LedgeTrigger_visual";
		Destroy(m_cube.collider);
		m_cube.transform.position = transform.position;
		m_cube.transform.rotation = transform.rotation;

		Color c = Color.yellow;
		m_cube.renderer.material = new Material(Shader.Find("Particles/Alpha Blended"));
		m_cube.renderer.material.SetColor("_TintColor", new Color(c.r, c.g, c.b, 0.5f));

		m_cube.transform.parent = transform;
		var col = gameObject.GetComponent<BoxCollider>();
		// As a child, the cube's local scale and position equal the collider's size and center, so
		// it covers the trigger volume.
		m_cube.transform.localScale = col.size;
		m_cube.transform.localPosition = col.center;
	}

	private void OnDestroy()
	{
		if (m_cube != null)
		{
			Destroy(m_cube.renderer.material);
			Destroy(m_cube);
		}
	}
}
