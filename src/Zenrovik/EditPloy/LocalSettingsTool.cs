/*
 * Registers a Misc-group tool that allows multiple selection and adds nothing to BaseTool except
 * that Cancel returns to the default tool and OnInspectorGUI returns false.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(
        EToolGroup.Misc, true, "", multipleSelection = true,
        desc = "Sets up local variables.",
        docwebsite = "https://tooldocs.example/misctools.html#local-settings-tool", priority = 7
    )]
    public class LocalSettingsTool : BaseTool
    {
        public LocalSettingsTool() { }

        protected override void Cancel()
        {
            EditPolyEx.SwitchToolToDefault();
        }

        public override bool OnInspectorGUI(bool display = true)
        {
            return false;
        }
    };
}
