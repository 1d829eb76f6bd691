/*
 * Panel whose toggles each broadcast an OnTagTogg message carrying that toggle on every value
 * change, whether on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using Enums;
namespace script.ManMachine
{
    public class UITagBase : UIBase
    {
        public Toggle[] m_togg;
        public GridLayoutGroup m_grid;


        public override bool Init(UIData data)
        {
            return true;
        }

        protected override void Start()
        {
            base.Start();

            for (int i = 0; i < m_togg.Length; i++)
            {
                // Copying to a local gives each closure its own toggle; capturing i directly would
                // read its final value, m_togg.Length.
                var tog = m_togg[i];
                tog.onValueChanged.RemoveAllListeners();
                tog.onValueChanged.AddListener((a) =>
                {
                    MessageInterface<MessageDef.OnTagTogg>.Dispatch(new MessageDef.OnTagTogg() { arg_togg = tog });
                });
            }
        }

        public override void Close()
        {
            base.Close();
        }
    }
}
