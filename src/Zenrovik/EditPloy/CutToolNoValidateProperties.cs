/*
 * Options the cut tool reads without validation: which halves survive, whether the upper half is
 * selected afterwards, and whether the cut opening gets cap polygons.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class CutToolNoValidateProperties : ScriptableObject
	{
		[Tooltip("<b>Single</b> - Removes the polygons below the custom plane.\n" +
				 "<b>Both</b> - Simply cuts a mesh and leaves all polygons.")]
		public ECutType type;

		[Tooltip("After cutting a mesh, selects all polygons above the custom plane.")]
		public bool		selectAbove; 

		[Tooltip("Fills facets with polygons.")]
		public bool	fillFacet = true;
	}
}
