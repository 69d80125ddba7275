// Shows a short message (a Toast) on top of the canvas for some seconds of real time.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Managers
{
    public class ToastManager : Manager
    {
        public Toast toastPrefab;

        /// <summary>
        /// Each call makes its own copy of toastPrefab and starts its own timer, so several toasts
        /// can be on screen at once, and a later one is drawn above earlier ones.
        /// </summary>
        public void ShowToast(string message, float seconds)
        {
            Toast toast = Instantiate(toastPrefab);
            toast.text.text = message;
            toast.PrepareToShow(true);
            StartCoroutine(Hide(toast.gameObject, seconds));
        }

        /// <summary>
        /// WaitForSecondsRealtime ignores Time.timeScale, so a toast still goes away while the game
        /// is paused.
        /// </summary>
        private IEnumerator Hide(GameObject toast, float seconds)
        {
            yield return new WaitForSecondsRealtime(seconds);
            Destroy(toast);
        }
    }

    public class TopNotification : MonoBehaviour
    {
        public Text text;

        /// <summary>
        /// Passing false to SetParent keeps the prefab's local layout under the canvas, and being
        /// the last sibling draws it over the canvas's other children.
        /// </summary>
        public virtual void PrepareToShow(bool setAtTop)
        {
            transform.SetParent(Manager.Get<CanvasManager>().canvas.transform, false);
            if (setAtTop)
            {
                transform.SetAsLastSibling();
            }
        }
    }
}
