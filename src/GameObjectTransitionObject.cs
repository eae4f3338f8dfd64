/*
 * Cross-fades between GameObjects by writing alpha into their materials. Blend gives the current
 * object alpha 1 - amount and the next object alpha amount, on the _Color and _TintColor of every
 * material under the object's renderers. SetNextObject and SetPrevObject slide the pair: the
 * object that drops out is deactivated, and the incoming one is activated at alpha 0. Start turns
 * every listed object off after the base setup, so only objects placed in the pair become visible.
 */
using UnityEngine;

public class GameObjectTransitionObject : MultistepKeyframeCurve<GameObject>, IMultistepKeyframeGameObject<GameObject>
{
    public bool m_debug;

    GameObject m_current;
    GameObject m_next;

    float m_prevAmount = 0;

    public override void Start()
    {
        base.Start();

        // start with all game objects off
        foreach (GameObject obj in m_dataObjects)
        {
            if (obj != null)
            {
                obj.SetActive(false);
            }
        }
    }

    public override void Update()
    {
        base.Update();
    }

    public override void Blend(float amount)
    {
        // An amount of 0.3 gives the current object alpha 0.7 and the next object 0.3.
        SetAlpha(m_current, 1 - amount);
        SetAlpha(m_next, amount);
        m_prevAmount = amount;
    }

    public void SetAlpha(GameObject obj, float f)
    {
        if (obj == null)
        {
            return;
        }

        // This only activates objects, above a small threshold, and never deactivates them. An
        // object faded to 0 stays active until the pair shifts it out.
        if (!obj.activeSelf && f > 0.01f)
        {
            obj.SetActive(true);
        }

        Renderer[] renderers = obj.transform.GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in renderers)
        {
            // In Unity, Renderer.materials returns instances owned by that renderer, so the alpha
            // change does not touch the shared material assets.
            foreach (Material material in renderer.materials)
            {
                if (material.HasProperty("_Color"))
                {
                    Color c = material.color;
                    c.a = f;
                    material.color = c;
                }

                if (material.HasProperty("_TintColor"))
                {
                    Color tc = material.GetColor("_TintColor");
                    tc.a = f;
                    material.SetColor("_TintColor", tc);
                }
            }
        }
    }

    #region IMultistepKeyframeGameObject implementation

    public override void SetNextObject(GameObject go)
    {
        if (m_current != null)
        {
            // The outgoing current object is hidden, the old next object becomes current and is
            // shown, and the new next object starts at alpha 0 so Blend can fade it in.
            m_current.SetActive(false);
        }

        m_current = m_next;
        m_next = go;

        if (m_current != null)
        {
            m_current.SetActive(true);
        }

        if (m_next != null)
        {
            m_next.SetActive(true);
            SetAlpha(m_next, 0.0f);
        }
    }

    public override void SetPrevObject(GameObject go)
    {
        // This mirrors SetNextObject: the old next object is hidden, the old current becomes next,
        // and the incoming object becomes current at alpha 0.
        if (m_next != null)
        {
            m_next.SetActive(false);
        }

        m_next = m_current;
        m_current = go;

        if (m_current != null)
        {
            m_current.SetActive(true);
            SetAlpha(m_current, 0.0f);
        }

        if (m_next != null)
        {
            m_next.SetActive(true);
        }
    }

    #endregion
}
