// Stand-in for the Lighting Box 2 asset's lighting profile (LB_LightingProfile), written for this project: the settings
// asset that the lighting tool reads. The project only holds a reference to one; nothing is read from it.
using UnityEngine;

public class LB_LightingProfile : ScriptableObject
{
}
