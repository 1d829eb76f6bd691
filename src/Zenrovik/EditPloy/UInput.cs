/*
 * Keeps a static pool of numeric input fields in the bottom bar, one per label and value pair.
 * SetText grows the pool as needed, hides fields beyond the requested count, fills the rest and
 * focuses the first. OnEnter joins the visible fields' text with commas and passes the result to
 * EditPolyEx.OnPropertiesChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// One label and its value, handed to SetText.
    /// </summary>
    public class InputPair
    {
        public string label = string.Empty;
        public string text = string.Empty;
        public InputPair(string label, string text)
        {
            this.label = label;
            this.text = text;
        }
    }

    public class UInput
    {
        private static List<InputUtil> inputUtils = new List<InputUtil>();
        /// <summary>
        /// The focused field, shared by both Switch overloads.
        /// </summary>
        public static int SelectedIndex { get; private set; } = 0;

        public static void SetText(params InputPair[] strs)
        {
            // Fields are only ever added. Each new field sits 130 units right of the previous one,
            // so field 0 is at x=380 and field 1 at x=510.
            while (inputUtils.Count < strs.Length)
            {
                var inputUtil = new InputUtil();
                inputUtil.SetParent(CommonUtils.SetCanvas().Find("UIComm/FloorTile/m_bottom"), 0.95f);

                inputUtil.InputTransform.sizeDelta = new Vector2(90, 30);
                inputUtil.InputTransform.anchorMin = new Vector2(0, 0.5f);
                inputUtil.InputTransform.anchorMax = new Vector2(0, 0.5f);
                inputUtil.Position = new Vector3(380+130* inputUtils.Count, 0, 0);

                inputUtil.InputField.characterLimit = 0; //리미트 없애기
                // Accepts decimal numbers only.
                inputUtil.InputField.contentType = InputField.ContentType.DecimalNumber;
                inputUtil.InputField.textComponent.alignment = TextAnchor.MiddleLeft;
                inputUtils.Add(inputUtil);
            }

            if (inputUtils.Count > strs.Length)
            {
                for (int i = strs.Length; i < inputUtils.Count; i++)
                {
                    inputUtils[i].Active = false;
                }
            }

            for (int i = 0; i < strs.Length; i++)
            {
                inputUtils[i].InputText = strs[i].text;
                inputUtils[i].LabelText = strs[i].label;
            }

            // Lets the current tool react before focus moves to the first field.
            EditPolyEx.CurrentTool.OnInputRefresh();
            Switch(0);
        }

        public static void SetActiveAll(bool b)
        {            
            for (int i = 0; i < inputUtils.Count; i++)
            {
                inputUtils[i].Active = b;
            }
        }

        /// <summary>
        /// Hidden fields are left out. Example: visible fields "1" and "2.5" give "1,2.5".
        /// </summary>
        public static void OnEnter()
        {
            string str = string.Empty;
            for (int i = 0; i < inputUtils.Count; i++)
            {
                if (!inputUtils[i].Active) continue;
                if (i == 0)
                {
                    str = inputUtils[i].InputText;
                }
                else
                {
                    str += ","+ inputUtils[i].InputText;
                }
            }
            EditPolyEx.OnPropertiesChanged(str);
        }

        public static void Switch()
        {
            // Cycles focus and wraps to the first field. Hidden fields are skipped, and an
            // empty list throws.
            for (int n = 0; n < inputUtils.Count; n++)
            {
                SelectedIndex = (SelectedIndex + 1) % inputUtils.Count;
                if (inputUtils[SelectedIndex].Active) break;
            }
            inputUtils[SelectedIndex].SelectALL();
        }

        public static void Switch(int index)
        {
            // The index wraps, so asking for 4 with 3 fields selects field 1.
            SelectedIndex = index % inputUtils.Count;
            inputUtils[SelectedIndex].SelectALL();
        }
    }
}
