/*
 * Marker component that makes sure an AudioListener is present.
 */
using UnityEngine;

namespace Architecture
{
    [RequireComponent(typeof(AudioListener))]
    public class AudioListenerHelperMono : MonoBehaviour
    {
    }
}
