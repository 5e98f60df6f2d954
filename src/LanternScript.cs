/*
 * Flickers a light: each frame its intensity drifts randomly by up to 0.4, clamped to 3–6.
 */
using UnityEngine;

public class LanternScript : MonoBehaviour
{
    private float intensity = 5;
    public Light Light;

    void Start()
    {

    }

    void Update()
    {
        intensity += Random.Range(-0.4f, 0.4f);
        intensity = Mathf.Clamp(intensity, 3f, 6f);
        Light.intensity = intensity;
    }
}
