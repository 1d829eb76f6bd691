/*
 * Uses VRTK's fallback controller for both Ximmerse system descriptions, index 0 and index 1.
 */
using UnityEngine;

namespace VRTK
{
	[SDK_Description(typeof(SDK_XimmerseSystem), 0)]
	[SDK_Description(typeof(SDK_XimmerseSystem), 1)]
	public class SDK_XimmerseController : SDK_FallbackController
	{
	}
}
