/*
 * Drifts an object steadily in a set direction, bobs it up and down on a sine wave, and wraps its
 * horizontal position back toward where it started. Start records the start position and works out
 * the wrap distances from the renderer's world bounds and the material's texture tiling. Update
 * moves the object, wraps it, and sets its height from those stored values.
 */
using UnityEngine;

public class IceMistScript : MonoBehaviour
{
    public Vector3 driftDirection = new Vector3(1f, 0f, 0f);
    public float speed = 1f;

    [Header("Vertical Bobbing (Y Axis)")]
    public float bobbingAmplitude = 0.5f;
    public float bobbingFrequency = 1f;

    private Vector3 startPosition;
    private float resetDistanceX;
    private float resetDistanceZ;
    private Renderer rend;

    void Start()
    {
        startPosition = transform.position;

        rend = GetComponent<Renderer>();
        Vector3 scale = rend.bounds.size;
        Vector2 tileScale = rend.material.mainTextureScale;

        // Estimate how far fog moves to reveal full tileable texture
        resetDistanceX = tileScale.x != 0 ? scale.x / tileScale.x : 0;
        // Size over tiling is the world length of one texture repeat: bounds 20 wide with tiling 4
        // gives 5 units.
        resetDistanceZ = tileScale.y != 0 ? scale.z / tileScale.y : 0;
    }

    void Update()
    {
        // Move across X and Z
        Vector3 horizontalMovement = driftDirection.normalized * speed * Time.deltaTime;
        transform.position += horizontalMovement;

        // Wraparound seamlessly
        Vector3 offset = transform.position - startPosition;
        Vector3 newPos = transform.position;

        if (Mathf.Abs(driftDirection.x) > 0 && Mathf.Abs(offset.x) >= resetDistanceX)
        {
            // C# remainder keeps the offset's sign. An offset of 5.3 with a distance of 5 gives
            // 0.3, and -5.3 gives -0.3, so drift either way restarts one repeat back.
            float overflow = offset.x % resetDistanceX;
            newPos.x = startPosition.x + overflow;
        }

        if (Mathf.Abs(driftDirection.z) > 0 && Mathf.Abs(offset.z) >= resetDistanceZ)
        {
            float overflow = offset.z % resetDistanceZ;
            newPos.z = startPosition.z + overflow;
        }

        // Oscillate along Y using Sine
        float bobbingOffset = Mathf.Sin(Time.time * bobbingFrequency) * bobbingAmplitude;
        // Height is rebuilt from the start each frame, so any Y part of the drift direction is
        // discarded.
        newPos.y = startPosition.y + bobbingOffset;

        transform.position = newPos;
    }
}
