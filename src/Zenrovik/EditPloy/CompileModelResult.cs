/*
 * Carries a materials array, which the constructor stores as the same array reference it receives.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	// cpp_modeler : class CCompileModelResult
	public class CompileModelResult
    {
		public Material[] materials;

		public CompileModelResult(Material[] materials)
		{
			this.materials = materials;
		}
	}
}
