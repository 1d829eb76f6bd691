using System;
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// Frame hooks of a camera: what others hang on its Update, its post-render drawing and its
    /// destruction, and the static events that the windows and tools share.
    /// </summary>
    public class UFrame : MonoBehaviour
    {
        public static UFrame inst;

        public static Action DrawGridEvt;
        public static Action DrawSizeLineEvt;
        public static Action DrawHouseLineEvt;
        public static Action AttachHltEvt;
        public static Action EdgeQuadsEvt;
        public static Action OnLineHighLightEvt;
        public static Action OnPostREvt;
        public static Action UpdateEvt;
        public static Action DestroyEvt;

        public static Action<EnumList.CabinetsShow, bool> YiGuiCabinetsShowEvt;
        public static Action<bool> SelectModelEvt;
        public static Action<float, float> IsWaitForProgressEvt;

        public static void ZDebug(params object[] args)
        {
            Debug.Log(string.Join(" ", args));
        }

        protected virtual void Awake()
        {
            if (inst == null)
            {
                inst = this;
            }
        }

        void Update()
        {
            // Only the main camera's hooks run the frame handlers; a capture camera's are there for its drawing.
            if (inst == this)
            {
                UpdateEvt?.Invoke();
            }
        }

        void OnPostRender()
        {
            DrawGridEvt?.Invoke();
            DrawSizeLineEvt?.Invoke();
            DrawHouseLineEvt?.Invoke();
            AttachHltEvt?.Invoke();
            EdgeQuadsEvt?.Invoke();
            OnLineHighLightEvt?.Invoke();
            OnPostREvt?.Invoke();
        }

        void OnDestroy()
        {
            DestroyEvt?.Invoke();
            if (inst == this)
            {
                inst = null;
            }
        }
    }
}
