/*
 * Reveals the renderer's material upward each time the component is enabled: the shader's _MaxY is
 * animated from its _MinY to its original _MaxY along the curve, after which the line is shown and
 * the component disables itself.
 */
using UnityEngine;

public class InitialPinkShelterAnim : MonoBehaviour
{
    public float m_animDuration = 1f;
    public AnimationCurve m_animCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    float m_t;
    float minY;
    float maxY;

    void OnEnable()
    {
        minY = GetComponent<Renderer>().material.GetFloat("_MinY");
        maxY = GetComponent<Renderer>().material.GetFloat("_MaxY");

        // Collapses the visible range to nothing and starts the animation over.
        m_t = 0f;
        GetComponent<Renderer>().material.SetFloat("_MaxY", minY);
        GetComponent<Renderer>().material.SetFloat("_ShowLine", 0f);
    }


    void Update()
    {
        if (m_t <= 1f)
        {
            // With a 2 second duration, progress passes 1 after about 2 seconds.
            m_t += Time.deltaTime / m_animDuration;

            GetComponent<Renderer>().material.SetFloat("_MaxY", Mathf.Lerp(minY, maxY, m_animCurve.Evaluate(m_t)));
        }
        else
        {
            enabled = false;
            GetComponent<Renderer>().material.SetFloat("_ShowLine", 1f);
        }
    }
}
