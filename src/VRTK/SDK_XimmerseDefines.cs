/*
 * Defines the Ximmerse scripting symbol, which applies on Standalone and Android only when a type
 * named Ximmerse.InputSystem.XDevicePlugin is found in a loaded assembly.
 */
using UnityEngine;

namespace VRTK
{
	public static class SDK_XimmerseDefines
	{
		public const string ScriptingDefineSymbol = "VRTK_DEFINE_SDK_XIMMERSE";

		[SDK_ScriptingDefineSymbolPredicate("VRTK_DEFINE_SDK_XIMMERSE", "Standalone")]
		[SDK_ScriptingDefineSymbolPredicate("VRTK_DEFINE_SDK_XIMMERSE", "Android")]
		private static bool IsXimmerseAvailable()
		{
			return VRTK_SharedMethods.GetTypeUnknownAssembly("Ximmerse.InputSystem.XDevicePlugin") != null;
		}
	}
}
