using Assembly_CSharp;
using System;
using UnityEngine;

public class PickupScript : MonoBehaviour
{
    private int floatPosX;
    private int floatPosZ;

    void Start()
    {

    }

    void Update()
    {
        // as the item move through the level they need to be animated using their original board position, even as the block moves due to layout changes
        float floatYValue = (Mathf.Sin(Time.time * 2f + floatPosX + floatPosZ)) * 0.1f + 0.05f;
        // Only Y is overwritten, giving a height between -0.05 and 0.15; x and z stay wherever the
        // layout puts the item.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, floatYValue, gameObject.transform.position.z);
    }

    /// <summary>
    /// The board coordinates are used only as a phase offset, so neighbouring pickups bob out of
    /// step.
    /// </summary>
    internal void SetFloatCoordinate(int x, int z)
    {
        floatPosX = x;
        floatPosZ = z;
    }
}
