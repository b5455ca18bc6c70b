/*
 * Keeps its RectTransform at zero scale; Update collapses it every frame, so ShowScrollBar makes
 * it visible only until the next Update.
 */
using UnityEngine;

namespace Architecture
{
    public class ShowScrollbarOnUsed : MonoBehaviour
    {
        void Update()
        {
            gameObject.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        }

        public void ShowScrollBar()
        {
            gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }
    }
}
