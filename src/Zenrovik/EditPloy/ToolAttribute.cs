/*
 * Marks a class as an editor tool and carries its registration data: group, priority, shortcut,
 * texts and flags. Identifier combines group and priority. instance creates a ScriptableObject of
 * the tool type on first access and caches it. Clone copies the settings but not the cached
 * instance, so a clone creates its own instance on first use.
 */
using System;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ToolAttribute : Attribute
	{
		public ToolIdentifier Identifier
		{
			get
			{
				return new ToolIdentifier(this.group, this.priority);
			}
		}

		public BaseTool instance
		{
			get
			{
				if (this.instance_ == null)
				{
					// If type does not produce a BaseTool, the as cast gives null, nothing is
					// cached, and every access tries again.
					this.instance_ = (ScriptableObject.CreateInstance(this.type) as BaseTool);
				}
				return this.instance_;
			}
		}

		/// <summary>
		/// Only group, enable and tool tip come from the constructor; the other settings are set as
		/// named arguments.
		/// </summary>
		public ToolAttribute(EToolGroup _group, bool _enable = true, string _tool_tip = "")
		{
			this.group = _group;
			this.enable = _enable;
			this.toolTip = _tool_tip;
		}

		public ToolAttribute Clone()
		{
			return new ToolAttribute(this.group, this.enable, this.toolTip)
			{
				priority = this.priority,
				secondaryPriority = this.secondaryPriority,
				shortcutKeycode = this.shortcutKeycode,
				shortcutModifiers = this.shortcutModifiers,
				type = this.type,
				name = this.name,
				desc = this.desc,
				docwebsite = this.docwebsite,
				visible = this.visible,
				displayName = this.displayName,
				multipleSelection = this.multipleSelection
			};
		}

		public bool enable = true;

		public EToolGroup group;

		public string toolTip;

		public int priority;

		public int secondaryPriority;

		public bool visible = true;

		public string displayName = string.Empty;

		public bool multipleSelection;

		public string name;

		public string desc = string.Empty;

		public string docwebsite = string.Empty;

		public KeyCode shortcutKeycode;

		public EventModifiers shortcutModifiers;

		public Type type;

		private BaseTool instance_;
	}
}
