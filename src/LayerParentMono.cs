/*
 * A MonoBehaviour with no state whose Awake does nothing.
 */
using UnityEngine;
using Zenject;

namespace Architecture
{
    public class LayerParentMono : MonoBehaviour
    {
        private void Awake()
        {
        }
    }
}
