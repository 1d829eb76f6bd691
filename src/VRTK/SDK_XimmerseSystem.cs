/*
 * Registers two Ximmerse entries with fallback behaviour: Oculus on Standalone as index 0 and
 * Daydream on Android as index 1.
 */
namespace VRTK
{
	[SDK_Description("Ximmerse (Oculus)", "VRTK_DEFINE_SDK_XIMMERSE", "Oculus", "Standalone", 0)]
	[SDK_Description("Ximmerse (Daydream)", "VRTK_DEFINE_SDK_XIMMERSE", "Daydream", "Android", 1)]
	public class SDK_XimmerseSystem : SDK_FallbackSystem
	{
	}
}
