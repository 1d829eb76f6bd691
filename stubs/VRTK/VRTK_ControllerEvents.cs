// Stand-in for VRTK's controller events (VRTK 3.x), written for this project: the trigger and button-two events a controller raises.
using UnityEngine;

namespace VRTK
{
    /// <summary>What a controller event reports; the project's handlers read none of it.</summary>
    public struct ControllerInteractionEventArgs
    {
    }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public event ControllerInteractionEventHandler TriggerPressed;
        public event ControllerInteractionEventHandler TriggerReleased;
        public event ControllerInteractionEventHandler ButtonTwoPressed;
        public event ControllerInteractionEventHandler ButtonTwoReleased;

        public virtual void OnTriggerPressed(ControllerInteractionEventArgs e)
        {
            TriggerPressed?.Invoke(this, e);
        }

        public virtual void OnTriggerReleased(ControllerInteractionEventArgs e)
        {
            TriggerReleased?.Invoke(this, e);
        }

        public virtual void OnButtonTwoPressed(ControllerInteractionEventArgs e)
        {
            ButtonTwoPressed?.Invoke(this, e);
        }

        public virtual void OnButtonTwoReleased(ControllerInteractionEventArgs e)
        {
            ButtonTwoReleased?.Invoke(this, e);
        }
    }
}
