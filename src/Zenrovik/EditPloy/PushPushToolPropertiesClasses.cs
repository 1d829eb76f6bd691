/*
 * Holds the push/pull settings: a height entered as text in thousandths, plus the borderCheck and
 * continuous flags.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class PushPullToolProperties : BaseToolProperties
    {
        public float height;

        public PushPullToolProperties() : base()
        {
        }

        public bool SetProperties(string str_)
        {
            float dist = 0;

            if (float.TryParse(str_, out dist))
            {
                // Text is in thousandths: "250" gives 0.25, and unparsable text gives 0.
                height = dist / 1000f;

                return true;
            }

            height = 0;

            return false;
        }
    }

    public class PushPullToolPropertiesNoValidate : ScriptableObject
    {
        public bool borderCheck = true;
        public bool continuous = true;
    }
}
