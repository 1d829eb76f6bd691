/*
 * Manages a text label paired with a DrawInput field. Both are instantiated from prefabs under
 * Resources on first use. The field is kept to the right of the label, and its position is shifted
 * whenever the label text changes length. Either lazy getter creates both objects together, so any
 * member can be used first.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputUtil
{

    private DrawInput drawInput;

    private Text label;

    /// <summary>
    /// The first access creates both the field and the label. The field's object is renamed
    /// "input_rect". Later calls return the cached component.
    /// </summary>
    public DrawInput InputField
    {
        get
        {
            if (drawInput == null)
            {
                GameObject input = Object.Instantiate(Resources.Load<GameObject>("WallLine2D/InputField"));
                GameObject lab = Object.Instantiate(Resources.Load<GameObject>("WallLine2D/label"));
                input.name = "input_rect";
                drawInput = input.GetComponent<DrawInput>();
                label = lab.GetComponent<Text>();
            }
            return drawInput;
        }
    }

    private Text Label
    {
        get
        {
            if (label == null)
            {
                GameObject input = Object.Instantiate(Resources.Load<GameObject>("WallLine2D/InputField"));
                GameObject lab = Object.Instantiate(Resources.Load<GameObject>("WallLine2D/label"));
                input.name = "input_rect";
                drawInput = input.GetComponent<DrawInput>();
                label = lab.GetComponent<Text>();
            }
            return label;
        }
    }


    public bool Active
    {
        get { return InputField.gameObject.activeSelf; }
        set
        {
            Label.gameObject.SetActive(value);
            InputField.gameObject.SetActive(value);
        }
    }

    public string InputText
    {
        get { return InputField.text; }
        set
        {
            // A null value puts a fixed prompt message into the field instead. Setting the text
            // always makes the field visible again.
            if (value != null) InputField.text = value;
            else
                InputField.text = "请输入正确参数";
            drawInput.gameObject.SetActive(true);
        }
    }

    public string LabelText
    {
        get { return Label.text; }
        set
        {
            if (value != null)
            {
                // Label width is 20 per character, and the field moves 18 per added character. For
                // example, going from 2 to 6 characters gives len 4, a width of 120, and a 72-unit
                // shift to the right.
                if (Label.text.Length != value.Length)
                {
                    int len = value.Length - Label.text.Length;
                    var size = Label.GetComponent<RectTransform>().sizeDelta;
                    Label.GetComponent<RectTransform>().sizeDelta = new Vector2(20 * value.Length, size.y);
                    InputTransform.anchoredPosition += len * new Vector2(18, 0);
                }
                Label.text = value;
            }
            label.gameObject.SetActive(true);
        }
    }

    public Vector3 Position
    {
        set
        {
            Label.GetComponent<RectTransform>().anchoredPosition = value;
            // The field sits 20 per label character plus half its own width to the right. With a
            // 3-character label and a field 100 wide, the offset is 60 + 50 = 110.
            InputTransform.anchoredPosition = value + new Vector3(Label.text.Length * 20 + InputTransform.sizeDelta.x / 2, 0f, 0f);
        }
    }

    public void SetParent(Transform trans, float scale = 0.8f)
    {
        InputField.gameObject.transform.SetParent(trans);
        Label.gameObject.transform.SetParent(trans);
        // Only the input field takes the given scale (0.8 by default). The label is reset to unit
        // scale.
        InputField.gameObject.transform.localScale = new Vector3(scale, scale, scale);
        Label.gameObject.transform.localScale = Vector3.one;
    }

    public RectTransform InputTransform { get { return InputField.GetComponent<RectTransform>(); } }

    public void SelectALL()
    {
        InputField.SelectALL();
    }

    public void Del()
    {
        Object.Destroy(InputField.gameObject);
    }
}
