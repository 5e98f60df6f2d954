/*
 * Spawns, spins and expires one collectible bonus at a time, chosen from a set of GameObject
 * templates. ActivateBonusType maps a BonusTypes value to a template and score, clones the
 * template at the stored BonusPosition and keeps the clone in CurrentBonusDetails. Update spins
 * that clone and counts down its ActiveTime, and CollectBonus or the timer's expiry removes it
 * through DestroyCurrentBonusObject. Callers should set the position with SetBonusPosition before
 * activating, because the clone is placed only when it is created.
 */
using UnityEngine;

public class FruitBonusScript : MonoBehaviour
{
    public GameObject Cherry;
    public GameObject Apple;
    public GameObject Bananas;
    public GameObject Candy;
    public GameObject IceCream;
    public GameObject Burger;
    public GameObject Mug;
    public GameObject Bell;
    public GameObject Key;
    public GameObject Diamond;
    public GameObject Heart;
    public GameObject Spaceship;
    public GameObject SpeedUpPellet;
    public GameObject ScoreUpPellet;

    public float worldXRotation = 10; // degrees to tilt the FruitBonus on x-axis in world-space.
    public float localYRotationSpeed = 45; // degrees per second to rotate the FruitBonus on y-axis within local-space as it spins.

    /// <summary>
    /// None is 0, so a default-initialised BonusTypes value means no bonus.
    /// </summary>
    public enum BonusTypes { None = 0, Cherry, Apple, Bananas, Candy, IceCream, Burger, Mug, Bell, Key, Diamond, Heart, Spaceship, SpeedUpPellet, ScoreUpPellet }

    // local details
    BonusDetails CurrentBonusDetails;
    /// <summary>
    /// Defaults to Vector3.zero until SetBonusPosition is called; moving it later does not move a
    /// clone that already exists.
    /// </summary>
    Vector3 BonusPosition { get; set; }

    /// <summary>
    /// The templates are hidden so that only the clones made in ActivateBonusType show up in the
    /// scene.
    /// </summary>
    void Start()
    {
        // hide all bonus gameobject templates
        Cherry.SetActive(false);
        Apple.SetActive(false);
        Bananas.SetActive(false);
        Candy.SetActive(false);
        IceCream.SetActive(false);
        Burger.SetActive(false);
        Key.SetActive(false);
        Mug.SetActive(false);
        Bell.SetActive(false);
        Diamond.SetActive(false);
        Heart.SetActive(false);
        Spaceship.SetActive(false);
        SpeedUpPellet.SetActive(false);
        ScoreUpPellet.SetActive(false);

        // delete all sprites
        foreach (Transform child in transform)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    internal void ActivateBonusType(int durationSeconds, BonusTypes bonusType)
    {
        // Only one bonus exists at a time, so any bonus already showing is removed before the new
        // one is chosen.
        if (CurrentBonusDetails != null)
        {
            // destroy this bonus instance
            DestroyCurrentBonusObject();
        }

        // setup bonus gameobject template
        GameObject template = null;
        int score = 0;
        switch (bonusType)
        {
            // Returns before anything is created, so passing None simply clears whatever bonus was
            // showing.
            case BonusTypes.None:
                template = null;
                score = 0; // deliberate (not used)
                return;
            case BonusTypes.Cherry:
                template = Cherry;
                score = 1000;
                break;
            case BonusTypes.Apple:
                template = Apple;
                score = 4000;
                break;
            case BonusTypes.Candy:
                template = Candy;
                score = 4000;
                break;
            case BonusTypes.Bananas:
                template = Bananas;
                score = 5000;
                break;
            case BonusTypes.Mug:
                template = Mug;
                score = 5000;
                break;
            case BonusTypes.Bell:
                template = Bell;
                score = 7000;
                break;
            case BonusTypes.Key:
                template = Key;
                score = 8000;
                break;
            case BonusTypes.IceCream:
                template = IceCream;
                score = 8000;
                break;
            case BonusTypes.Burger:
                template = Burger;
                score = 7000;
                break;
            case BonusTypes.Spaceship:
                template = Spaceship;
                score = 7650;
                break;
            case BonusTypes.Diamond:
                template = Diamond;
                score = 10000;
                break;
            case BonusTypes.Heart:
                template = Heart;
                score = 10000;
                break;
            case BonusTypes.SpeedUpPellet:
                template = SpeedUpPellet;
                score = 1000;
                break;
            case BonusTypes.ScoreUpPellet:
                template = ScoreUpPellet;
            score = 7650;
                break;
            // Any value outside the declared enum members, such as a cast integer, ends up here.
            default:
                throw new System.Exception($"Unknown bonus type: {bonusType}");
        }

        // create new bonus
        CurrentBonusDetails = new BonusDetails
        {
            ActiveTime = durationSeconds,
            BonusType = bonusType,
            BonusGameObjectTemplate = template,
            Score = score,
        };
        // The clone, not the template, is what Update spins and what DestroyCurrentBonusObject
        // removes, so the template stays hidden and can be reused.
        CurrentBonusDetails.BonusGameObjectInstance = Instantiate(CurrentBonusDetails.BonusGameObjectTemplate);
        CurrentBonusDetails.BonusGameObjectInstance.gameObject.transform.position = BonusPosition;
        // The tilt is applied once, in world space, at spawn; Update then spins around the clone's
        // own tilted Y axis.
        CurrentBonusDetails.BonusGameObjectInstance.gameObject.transform.Rotate(worldXRotation, 0, 0, Space.World);
        CurrentBonusDetails.BonusGameObjectInstance.SetActive(true);
    }

    void Update()
    {
        if (CurrentBonusDetails == null)
        {
            return;
        }

        // slowly rotate object
        CurrentBonusDetails.BonusGameObjectInstance.gameObject.transform.Rotate(0, localYRotationSpeed * Time.deltaTime, 0, Space.Self);

        // reduce time the bonus remains active
        CurrentBonusDetails.ActiveTime -= Time.deltaTime;
        // For example, a duration of 10 is removed on the first frame after the elapsed time
        // reaches 10 s, and a duration of 0 or less is removed on the first Update.
        if (CurrentBonusDetails.ActiveTime <= 0)
        {
            DestroyCurrentBonusObject();
        }
    }

    internal void SetBonusPosition(Vector3 position)
    {
        BonusPosition = position;
    }

    internal Vector3 GetBonusPosition()
    {
        return BonusPosition;
    }

    /// <summary>
    /// The returned object holds Score and BonusType; once the bonus is collected or expires, this
    /// returns null.
    /// </summary>
    internal BonusDetails GetCurrentBonusDetails()
    {
        return CurrentBonusDetails;
    }

    /// <summary>
    /// Drops the details along with the clone, so a score has to be read through
    /// GetCurrentBonusDetails before this call.
    /// </summary>
    internal void CollectBonus()
    {
        if (CurrentBonusDetails != null)
        {
            DestroyCurrentBonusObject();
        }
    }

    /// <summary>
    /// Callers must check that CurrentBonusDetails is not null first. Clearing it is what makes
    /// Update return early until the next activation.
    /// </summary>
    private void DestroyCurrentBonusObject()
    {
        Destroy(CurrentBonusDetails.BonusGameObjectInstance);
        CurrentBonusDetails.BonusGameObjectInstance = null;
        CurrentBonusDetails = null;
    }

    /// <summary>
    /// Holds the state of the active bonus; ActiveTime is the number of seconds left and goes down
    /// each frame.
    /// </summary>
    internal class BonusDetails
    {
        internal BonusTypes BonusType;
        internal float ActiveTime;
        internal GameObject BonusGameObjectTemplate;
        internal GameObject BonusGameObjectInstance;
        internal int Score;
    }
}
