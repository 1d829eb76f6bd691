/*
 * Unclamped box options. borderCheck turns on the opposite-polygon height limit, and glue selects
 * registration that glues the box into its floor polygon.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class BoxToolPropertiesNoValidate : ScriptableObject
	{
		[TooltipAttribute("If on, the ray cast will run and it checks if the created box is beyond the opposite polygons. It might cause a stop for a second at the beginning.")]
		public bool borderCheck = true;
		[TooltipAttribute("The box with this property enabled will be glued to the polygon where it started to be created. It means that the hidden part of the floor polygon by the created box is removed.")]
		public bool glue = true;
	}
}
