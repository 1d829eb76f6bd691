// Stand-in for the Unity engine's UI InputField, written for this project: keeps its text, validates it by content type and raises its events.
// Focus (isFocused) starts at once on ActivateInputField or selection; typing comes from UIDriver.Type or Input's typed text and keys.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] InputType m_InputType = InputType.Standard;
        [SerializeField] char m_AsteriskChar = '*';
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] bool m_ReadOnly;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = "";

        bool m_AllowInput;
        bool m_WasCanceled;
        string m_OriginalText = "";
        int m_CaretPosition, m_SelectAnchor;

        protected InputField() { }

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get { return m_AllowInput; } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        public char asteriskChar { get { return m_AsteriskChar; } set { m_AsteriskChar = value; UpdateLabel(); } }
        public bool multiLine { get { return m_LineType != LineType.SingleLine; } }
        public int caretPosition
        {
            get { return m_CaretPosition; }
            set { m_CaretPosition = m_SelectAnchor = Mathf.Clamp(value, 0, m_Text.Length); }
        }
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) m_Text = m_Text.Substring(0, m_CharacterLimit);
                ClampCaret();
                UpdateLabel();
            }
        }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; EnforceContentType(); } }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; SetToCustomIfContentTypeIsNot(ContentType.Standard, ContentType.Autocorrected); } }
        public InputType inputType { get { return m_InputType; } set { m_InputType = value; SetToCustom(); UpdateLabel(); } }
        public CharacterValidation characterValidation { get { return m_CharacterValidation; } set { m_CharacterValidation = value; SetToCustom(); } }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            value = (value ?? "").Replace("\0", string.Empty);
            if (m_LineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (m_CharacterValidation != CharacterValidation.None)
            {
                m_Text = "";
                int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                for (int i = 0; i < count; i++)
                {
                    char c = Validate(m_Text, m_Text.Length, value[i]);
                    if (c != 0) m_Text += c;
                }
            }
            else m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            ClampCaret();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        void ClampCaret()
        {
            m_CaretPosition = Mathf.Clamp(m_CaretPosition, 0, m_Text.Length);
            m_SelectAnchor = Mathf.Clamp(m_SelectAnchor, 0, m_Text.Length);
        }

        void EnforceContentType()
        {
            switch (m_ContentType)
            {
                case ContentType.Standard: m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.Autocorrected: m_InputType = InputType.AutoCorrect; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.IntegerNumber: Single(InputType.Standard, CharacterValidation.Integer); break;
                case ContentType.DecimalNumber: Single(InputType.Standard, CharacterValidation.Decimal); break;
                case ContentType.Alphanumeric: Single(InputType.Standard, CharacterValidation.Alphanumeric); break;
                case ContentType.Name: Single(InputType.Standard, CharacterValidation.Name); break;
                case ContentType.EmailAddress: Single(InputType.Standard, CharacterValidation.EmailAddress); break;
                case ContentType.Password: Single(InputType.Password, CharacterValidation.None); break;
                case ContentType.Pin: Single(InputType.Password, CharacterValidation.Integer); break;
            }
            UpdateLabel();
        }
        void Single(InputType input, CharacterValidation validation) { m_LineType = LineType.SingleLine; m_InputType = input; m_CharacterValidation = validation; }
        void SetToCustom() { if (m_ContentType != ContentType.Custom) m_ContentType = ContentType.Custom; }
        void SetToCustomIfContentTypeIsNot(params ContentType[] allowed) { if (Array.IndexOf(allowed, m_ContentType) < 0) SetToCustom(); }

        // Unity's per-character validation for the built-in content types.
        protected char Validate(string text, int pos, char ch)
        {
            if (m_CharacterValidation == CharacterValidation.None || !enabled) return ch;
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Integer:
                case CharacterValidation.Decimal:
                    bool beforeDash = pos == 0 && text.Length > 0 && text[0] == '-';
                    if (beforeDash) return (char)0;
                    if (ch >= '0' && ch <= '9') return ch;
                    if (ch == '-' && pos == 0) return ch;
                    if (ch == '.' && m_CharacterValidation == CharacterValidation.Decimal && !text.Contains(".")) return ch;
                    return (char)0;
                case CharacterValidation.Alphanumeric:
                    return ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9' ? ch : (char)0;
                case CharacterValidation.Name:
                    if (char.IsLetter(ch)) return pos == 0 || text[pos - 1] == ' ' ? char.ToUpper(ch) : char.ToLower(ch);
                    if (ch == '\'' && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'' && !text.Contains("'")) return ch;
                    if (ch == ' ' && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'') return ch;
                    return (char)0;
                case CharacterValidation.EmailAddress:
                    if (ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9') return ch;
                    if (ch == '@' && text.IndexOf('@') == -1) return ch;
                    if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) != -1) return ch;
                    if (ch == '.' && (pos == 0 || text[pos - 1] != '.')) return ch;
                    return (char)0;
            }
            return ch;
        }

        // The label shows the text (asterisks for a password); the placeholder shows while the text is empty.
        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        public void ForceLabelUpdate() { UpdateLabel(); }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Text == null) m_Text = "";
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public void ActivateInputField()
        {
            if (m_AllowInput || !IsActive() || !IsInteractable()) return;
            // Focus begins here at once; Unity only sets a flag and activates the field in its
            // next LateUpdate, so isFocused stays false until then.
            m_AllowInput = true;
            m_OriginalText = m_Text;
            m_WasCanceled = false;
            EventSystem es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
            SelectAll();
            UpdateLabel();
        }

        // Ends editing: a cancel restores the text from before; onEndEdit gets the text either way.
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (m_WasCanceled && IsInteractable()) text = m_OriginalText;
            m_CaretPosition = m_SelectAnchor = 0;
            m_OnEndEdit.Invoke(m_Text);
            UpdateLabel();
        }

        protected void SelectAll() { m_CaretPosition = m_Text.Length; m_SelectAnchor = 0; }
        public void MoveTextEnd(bool shift) { m_CaretPosition = m_Text.Length; if (!shift) m_SelectAnchor = m_CaretPosition; }
        public void MoveTextStart(bool shift) { m_CaretPosition = 0; if (!shift) m_SelectAnchor = 0; }

        // Typing one character at the caret, replacing the selection, as a key press would.
        internal void Append(char c)
        {
            if (m_ReadOnly || !m_AllowInput) return;
            int start = Math.Min(m_CaretPosition, m_SelectAnchor), end = Math.Max(m_CaretPosition, m_SelectAnchor);
            if (c == '\b')
            {
                if (start == end && start > 0) start--;
                Replace(start, end, "");
                return;
            }
            if (m_CharacterLimit > 0 && m_Text.Length - (end - start) >= m_CharacterLimit) return;
            if (m_LineType == LineType.SingleLine && (c == '\n' || c == '\t')) return;
            string before = m_Text.Substring(0, start);
            char v = Validate(before, start, c);
            if (v != 0) Replace(start, end, v.ToString());
        }

        void Replace(int start, int end, string insert)
        {
            string value = m_Text.Substring(0, start) + insert + m_Text.Substring(end);
            if (value == m_Text) return;
            m_Text = value;
            m_CaretPosition = m_SelectAnchor = start + insert.Length;
            m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        // Keys while focused: typed text, backspace, Return ends editing (a single line), Escape cancels.
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            // Only typed text from Input.inputString, Backspace, Return or Enter, and Escape are
            // handled; Unity reads key events and also handles arrow keys, Delete, Home and End,
            // and the copy, cut, paste and select-all shortcuts.
            if (!isFocused) return;
            string typed = Input.inputString ?? "";
            foreach (char c in typed)
            {
                if (!m_AllowInput) break;
                if (c == '\r' || c == '\n') { if (m_LineType != LineType.MultiLineNewline) { DeactivateInputField(); break; } Append('\n'); }
                else Append(c);
            }
            if (!m_AllowInput) { eventData.Use(); return; }
            if (Input.GetKeyDown(KeyCode.Escape)) { m_WasCanceled = true; DeactivateInputField(); }
            else if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && typed.IndexOfAny(new[] { '\r', '\n' }) < 0)
            {
                if (m_LineType != LineType.MultiLineNewline) DeactivateInputField(); else Append('\n');
            }
            else if (Input.GetKeyDown(KeyCode.Backspace) && typed.IndexOf('\b') < 0) Append('\b');
            eventData.Use();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        /// <summary>
        /// A click only focuses the field; Unity's field also moves the caret to the clicked
        /// character on pointer down.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) ActivateInputField();
        }
    }
}
