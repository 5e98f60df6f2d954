/*
 * Sways the object by rotating each axis on its own sine wave, at most 19, 14 and 5 degrees.
 */
using UnityEngine;

public class LogoScript : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {
        float x = Mathf.Sin(Time.time * 0.47f) * 19f;
        float y = Mathf.Sin(Time.time * 0.7f) * 14f;
        float z = Mathf.Sin(Time.time * 0.2f) * 5f;
        transform.rotation = Quaternion.Euler(x, y, z);
    }
}
