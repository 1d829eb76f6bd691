/*
 * Bevel tool settings, clamped into range whenever they are validated.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class BevelToolProperties : BaseToolProperties
	{
		[TooltipAttribute("The width of the bevel polygon.")]
		public float width = 0.0f;
		[TooltipAttribute("The number of segments. The greater the number of segments, the smoother the bevel.")]
		public int segments = 1;
		[TooltipAttribute("The side view of the bevel edge. This is between 0 and 1. 0.5 is completely flat. Values less than 0.5 gives concave bevel and values more than 0.5 gives convex bevel.")]
		public float profile = 0.625f;

		public override void OnValidate()
		{
			// Segments end up in 1..32, width in 0..100 and profile in 0..1, so a typed profile of
			// 1.4 becomes 1. The base validation runs after the clamps.
			segments = Mathf.Clamp(segments, 1, 32);
			width = Mathf.Clamp(width, 0, 100.0f);
			profile = Mathf.Clamp(profile, 0, 1);
			base.OnValidate();
		}
	}
}
