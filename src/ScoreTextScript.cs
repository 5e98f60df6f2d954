/*
 * Makes score text rise 0.5 units per second, fade out during its fifth second and destroy itself
 * after five seconds.
 */
using TMPro;
using UnityEngine;

public class ScoreTextScript : MonoBehaviour
{

    private float totalDeltaTime;
    private TextMeshPro textMeshPro;

    void Start()
    {
        textMeshPro = gameObject.GetComponent<TextMeshPro>();
    }

    void Update()
    {
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + Time.deltaTime * 0.5f, gameObject.transform.position.z);

        totalDeltaTime += Time.deltaTime;
        if (totalDeltaTime > 4f)
        {
            // Alpha falls from 1 at 4 s to 0 at 5 s, e.g. 0.5 at 4.5 s.
            var newAlpha = 5f - totalDeltaTime;
            textMeshPro.color = new Color(textMeshPro.color.r, textMeshPro.color.g, textMeshPro.color.b, newAlpha);

        }
        if (totalDeltaTime > 5f)
        {
            Destroy(gameObject);
        }

    }
}
