/*
 * Either keeps this block or swaps it for a copy of one of its alternate prefabs. The chosen block
 * is then given a uniform scale and a random rotation.
 */
using UnityEngine;

public class IceblockScript : MonoBehaviour
{
    public GameObject[] AlternateBlocks;
    internal int SelectedBlockIndex;


    internal int SetObject(int targetBlockIndex = -1, float scale = 1f)
    {
        // Passing -1 picks a random index. The int form of Random.Range excludes the upper bound,
        // so index 0, this object itself, can be chosen, and an empty array yields 0.
        if (targetBlockIndex == -1)
        {
            targetBlockIndex = UnityEngine.Random.Range(0, AlternateBlocks.Length);
        }
        GameObject instantiatedBlock;

        // A nonzero index hides this object and spawns the prefab at its position.
        if (targetBlockIndex != 0)
        {
            gameObject.SetActive(false);
            instantiatedBlock = GameObject.Instantiate(
                AlternateBlocks[targetBlockIndex],
                transform.position,
                Quaternion.identity);
        }
        else
        {
            instantiatedBlock = gameObject;
            gameObject.SetActive(true);
        }

        instantiatedBlock.transform.localScale = new Vector3(scale, scale, scale);
        
        float randomRotation = UnityEngine.Random.Range(0f, 360f);
        // Random pitch and yaw with no roll.
        Quaternion targetRotation = Quaternion.Euler(UnityEngine.Random.Range(0f, 360f), randomRotation, 0);
        instantiatedBlock.transform.rotation = targetRotation;


        // Returning the index lets a caller repeat the same choice.
        return targetBlockIndex;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
