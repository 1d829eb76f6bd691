/*
 * Holds a bevel option in a plain ScriptableObject, with no clamping step of its own.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class BevelToolPropertiesNoValidate : ScriptableObject
	{
		[TooltipAttribute("When selected, the bevel amount isn’t allowed to go larger than an amount that causes overlapping collisions with other geometry.")]
		public bool clampOverlap;
	}
}
