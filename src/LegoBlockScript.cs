/*
 * Applies a material to this block and returns it: the material passed in, or, when none is given,
 * one of the three block materials picked at random.
 */
using Assets;
using System;
using UnityEngine;

public class LegoBlockScript : MonoBehaviour
{
    public Material LegoBlockBlue;
    public Material LegoBlockRed;
    public Material LegoBlockWhite;

    internal Material SetMaterial(Material targetMaterial = null)
    {
        if (targetMaterial == null)
        {
            // The integer overload of Range excludes the max, so this yields 0, 1 or 2, one per
            // case below.
            var no = UnityEngine.Random.Range(0, 3);
            switch (no)
            {
                case 0: targetMaterial = LegoBlockBlue; break;
                case 1: targetMaterial = LegoBlockRed; break;
                case 2: targetMaterial = LegoBlockWhite; break;
                default: throw new Exception("Unknown material selected");
            }
        }

        gameObject.SetObjectMaterial(targetMaterial);
        return targetMaterial;
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
