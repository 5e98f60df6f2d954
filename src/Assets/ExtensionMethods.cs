/*
 * Unity helpers: one assigns a material across an object's renderers, and the other wraps an
 * integer into 0 to rangeMax - 1.
 */
using UnityEngine;

namespace Assets
{
	internal static class ExtensionMethods
	{
		internal static void SetObjectMaterial(this GameObject gameObject, Material material)
		{
			// Iterating through the Renderer components of the child GameObjects.
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
			{
				if (renderer.gameObject.tag != "LeaveMaterialAlone")
				{
					renderer.material = material;
				}
			}
		}

		internal static int WrapIntoRange(this int value, int rangeMax)
		{
			// Adding rangeMax corrects C#'s negative remainders; for example, -1 with rangeMax 5
			// gives (-1 + 5) % 5 = 4.
			return ((value % rangeMax) + rangeMax) % rangeMax;
		}
	}
}
