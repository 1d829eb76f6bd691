/*
 * Two switches read by CylinderTool. borderCheck enables the opposite-polygon search and height
 * capping while raising, and glue chooses base-class registration over simply moving the preview
 * polygons into the mesh.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class CylinderToolPropertiesNoValidate : DiskToolPropertiesNoValidate
	{
		[Tooltip("If this is enabled, the ray cast will run and it checks if the created cylinder is beyond the other polygons. It might cause a stop for a second at the beginning.")]
		public bool borderCheck = true;

		[Tooltip(" The cylinder with this property enabled will be glued to the polygon where it started to be created. It means that the hidden part of the floor polygon by the created cylinder is removed.")]
		public bool glue = true;
	}
}
