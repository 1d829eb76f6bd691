// Stand-in for the Unity engine's UI input, written for this project: the Player host drives the UI by object, as Unity's pointer input module would.
// The driver is a pointer of its own (apart from the mouse that StandaloneInputModule follows): it stays over what it last entered or clicked.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UIDriver
    {
        static PointerState pointer;

        static PointerState Pointer { get { return pointer ?? (pointer = new PointerState(null, -1)); } }

        static PointerEventData Data(GameObject go)
        {
            PointerEventData data = Pointer.data;
            data.button = PointerEventData.InputButton.Left;
            data.delta = Vector2.zero;
            data.scrollDelta = Vector2.zero;
            data.position = ScreenCenter(go);
            data.pointerCurrentRaycast = new RaycastResult { gameObject = go, screenPosition = data.position, worldPosition = go.transform.position };
            return data;
        }

        static Vector2 ScreenCenter(GameObject go)
        {
            if (!(go.transform is RectTransform rt)) return Input.mousePosition;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Vector3 c = (corners[0] + corners[2]) / 2f;
            return new Vector2(c.x, c.y);
        }

        static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        // Pointer enter, down, up and click on the object, each going up the hierarchy to the first handler, as a mouse click would.
        // Returns false when the object is inactive, blocked by a CanvasGroup, or nothing in its hierarchy takes the press.
        public static bool Click(GameObject go)
        {
            if (!Reachable(go)) return false;
            Data(go);
            Pointer.Hover(go);
            bool pressed = Pointer.Press(go);
            Pointer.Release(go);
            return pressed;
        }

        public static bool Enter(GameObject go)
        {
            if (!Reachable(go)) return false;
            Data(go);
            Pointer.Hover(go);
            return true;
        }

        // Pointer exit for the object and its parents (the driver's pointer leaves the UI).
        public static bool Exit(GameObject go)
        {
            if (go == null) return false;
            PointerEventData data = Data(go);
            if (data.pointerEnter != null && data.pointerEnter.transform.IsChildOf(go.transform)) { Pointer.Hover(null); return true; }
            for (Transform t = go.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            return true;
        }

        static InputField Field(GameObject go)
        {
            if (go == null) return null;
            InputField f = go.GetComponent<InputField>();
            return f != null ? f : go.GetComponentInChildren<InputField>();
        }

        // Selects the input field and replaces its text as typing would (validated, cut to its limit), raising onValueChanged.
        public static bool Type(GameObject go, string text)
        {
            InputField field = Field(go);
            if (field == null || !Reachable(field.gameObject) || !field.IsActive() || !field.IsInteractable() || field.readOnly) return false;
            EventSystem es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != field.gameObject) es.SetSelectedGameObject(field.gameObject, Data(field.gameObject));
            field.ActivateInputField();
            field.text = text ?? "";
            return true;
        }

        // Ends editing of the input field (as Return would), raising onEndEdit with its text.
        public static bool EndEdit(GameObject go)
        {
            InputField field = Field(go);
            if (field == null || !field.IsActive() || !field.IsInteractable()) return false;
            field.ActivateInputField();
            field.DeactivateInputField();
            return true;
        }

        // Sets a control's value as the user would choose it: Toggle (on/off/true/false/1/0), Slider and Scrollbar (number),
        // Dropdown (option index or option text), InputField (text, as Type). Raises the control's events.
        public static bool SetValue(GameObject go, string value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                if (!toggle.IsInteractable()) return false;
                string v = (value ?? "").Trim().ToLowerInvariant();
                toggle.isOn = v == "on" || v == "true" || v == "1";
                return true;
            }
            Slider slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                if (!slider.IsInteractable() || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return false;
                slider.value = f;
                return true;
            }
            Dropdown dropdown = go.GetComponent<Dropdown>();
            if (dropdown != null)
            {
                if (!dropdown.IsInteractable()) return false;
                int index = dropdown.options.FindIndex(o => o.text == value);
                if (index < 0 && !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out index)) return false;
                if (index < 0 || index >= dropdown.options.Count) return false;
                dropdown.value = index;
                dropdown.Hide();
                return true;
            }
            ScrollRect scroll = go.GetComponent<ScrollRect>();
            if (scroll != null)
            {
                if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float n)) return false;
                if (scroll.vertical) scroll.verticalNormalizedPosition = n; else scroll.horizontalNormalizedPosition = n;
                return true;
            }
            return Type(go, value);
        }

        // A short line of the object's UI state for the host's tree command; empty when it has none.
        public static string Describe(GameObject go)
        {
            if (go == null) return "";
            var parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                string disabled = c is Selectable s && !s.interactable ? " disabled" : "";
                switch (c)
                {
                    case InputField f: parts.Add("input " + Quote(f.text) + (f.isFocused ? " focused" : "") + disabled); break;
                    case Text t: if (t.enabled) parts.Add("text " + Quote(t.text)); break;
                    case Toggle t: parts.Add("toggle " + (t.isOn ? "on" : "off") + disabled); break;
                    case Slider sl: parts.Add("slider " + sl.value.ToString("0.###", CultureInfo.InvariantCulture) + disabled); break;
                    case Dropdown d:
                        string caption = d.options.Count > 0 ? d.options[Mathf.Clamp(d.value, 0, d.options.Count - 1)].text : "";
                        parts.Add("dropdown " + d.value + " " + Quote(caption) + (d.IsExpanded ? " open" : "") + disabled); break;
                    case Button _: parts.Add("button" + disabled); break;
                    case Image i: if (i.sprite != null) parts.Add("image " + i.sprite.name); break;
                    case RawImage r: if (r.texture != null) parts.Add("rawimage " + r.texture.name); break;
                    case MeshFilter m: if (m.sharedMesh != null) parts.Add("mesh " + m.sharedMesh.vertexCount + " vertices " + m.sharedMesh.triangles.Length / 3 + " triangles"); break;
                }
            }
            return string.Join(", ", parts);
        }

        static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }
    }
}
