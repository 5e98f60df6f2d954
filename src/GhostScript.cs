/*
 * Holds one ghost's identity, mode, position, speed and per-ghost materials, and counts down a
 * start delay each frame. InitialiseGhost sets the name first and then applies the matching
 * material, so it should run before GetMaterialForGhost or GetScatterLocation are relied on. Both
 * lookups switch on GhostName.
 */
using Assets;
using UnityEngine;

public class GhostScript : MonoBehaviour
{
    public Material BlinkyMaterial;
    public Material PinkyMaterial;
    public Material InkyMaterial;
    public Material ClydeMaterial;
    public Material SueMaterial;
    public Material FunkyMaterial;
    public Material SpunkyMaterial;
    public Material GhostFrightened;

    /// <summary>
    /// Lowered by frame time in Update, and nothing here clamps it, so it keeps going below zero.
    /// </summary>
    internal float StartDelay;

    public enum GhostModes
    {
        Chase,
        Frightened,
        Eaten
    }
    /// <summary>
    /// Declaration order matters: InitialiseGhost compares against Sue and multiplies by the enum's
    /// integer value.
    /// </summary>
    public enum GhostNames
    {
        Blinky,
        Pinky,
        Inky,
        Clyde,
        Sue,
        Funky,
        Spunky
    }
    internal GhostNames GhostName { get; set; }
    internal GhostModes GhostMode { get; set; }
    internal Vector3 GhostPositionVector;
    internal Vector3 GhostMovementVector { get; set; }
    internal float Speed { get; set; } = 3.0f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        StartDelay -= Time.deltaTime;
    }

    /// <summary>
    /// Starts the ghost in Chase mode at (startx, 0, startz) and then applies its material through
    /// SetObjectMaterial.
    /// </summary>
    internal void InitialiseGhost(GhostNames ghostName, int startx, int startz)
    {

        GhostName = ghostName;
        GhostMode = GhostModes.Chase;
        // Blinky through Clyde are enum values 0 to 3 and slow by 0.1 each, so Blinky 3.0, Pinky
        // 2.9, Inky 2.8 and Clyde 2.7.
        if (ghostName < GhostNames.Sue)
        {
            Speed = 3.0f - ((int)GhostName * 0.1f);
        }
        else
        {
            if (ghostName == GhostNames.Sue)
            {
                Speed = 3.02f;
            }
            else
            {
                // Funky and Spunky keep the base speed of 3.0.
                Speed = 3.0f;
            }
        }
        GhostPositionVector = new Vector3(startx, 0, startz);
        gameObject.SetObjectMaterial(GetMaterialForGhost());
    }

    internal Material GetMaterialForGhost()
    {
        switch (GhostName)
        {
            case GhostNames.Blinky:
                { return BlinkyMaterial; }
            case GhostNames.Pinky:
                { return PinkyMaterial; }
            case GhostNames.Inky:
                { return InkyMaterial; }
            case GhostNames.Clyde:
                { return ClydeMaterial; }
            case GhostNames.Sue:
                { return SueMaterial; }
            case GhostNames.Funky:
                { return FunkyMaterial; }
            case GhostNames.Spunky:
                { return SpunkyMaterial; }
            // Only reached for an integer cast to GhostNames that matches no declared name.
            default: { throw new System.Exception($"Unknown ghost name: {GhostName}"); }
        }
    }

    internal Vector3 GetScatterLocation()
    {
        switch (GhostName)
        {
            case GhostNames.Blinky:
                {
                    return new Vector3(12f, 0f, 17f);
                }
            case GhostNames.Pinky:
                {
                    return new Vector3(2f, 0f, 17f);
                }
            case GhostNames.Inky:
                {
                    return new Vector3(12f, 0f, 2f);
                }
            case GhostNames.Clyde:
                {
                    return new Vector3(2f, 0f, 2f);
                }
            case GhostNames.Spunky:
                {
                    return new Vector3(8f, 0f, 17f);
                }
            // Sue and Funky have no case of their own, so they get (-1, 0, -1) here.
            default:
                {
                    return new Vector3(-1f, 0f, -1f);

                }
        }
    }
}
