/*
 * Turns a dish about its vertical axis toward random headings. It starts facing one, and every 2–5
 * seconds it picks a new target and turns toward it at 60 degrees per second.
 */
using UnityEngine;

public class SatelliteDishScript : MonoBehaviour
{
    float minDelay = 2f;
    float maxDelay = 5f;
    float rotationSpeed = 60f;
    private float currentDelay;
    Quaternion targetRotation;

    void Start()
    {
        var rndValue = UnityEngine.Random.Range(0f, 360f);
        targetRotation = Quaternion.Euler(0, rndValue, 0);
        transform.rotation = targetRotation;
        currentDelay = Random.Range(minDelay, maxDelay);
    }

    void Update()
    {

        currentDelay -= Time.deltaTime;

        // A new heading can be drawn before the dish reaches the old one; it then simply turns
        // toward the new one.
        if (currentDelay <= 0f)
        {
            var rndValue = UnityEngine.Random.Range(0f, 360f);
            targetRotation = Quaternion.Euler(0, rndValue, 0);
            currentDelay = UnityEngine.Random.Range(minDelay, maxDelay);
        }

        // Rotate towards target
        if (Quaternion.Angle(transform.rotation, targetRotation) > 0.1f)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }

    }
}
