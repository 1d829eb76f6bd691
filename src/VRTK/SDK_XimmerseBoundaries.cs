/*
 * Uses VRTK's fallback boundaries for both Ximmerse system descriptions, index 0 and index 1.
 */
namespace VRTK
{
	[SDK_Description(typeof(SDK_XimmerseSystem), 0)]
	[SDK_Description(typeof(SDK_XimmerseSystem), 1)]
	public class SDK_XimmerseBoundaries : SDK_FallbackBoundaries
	{
	}
}
