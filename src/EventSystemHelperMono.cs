/*
 * Empty component with no behaviour of its own.
 */
using UnityEngine;

namespace Architecture
{
    public class EventSystemHelperMono : MonoBehaviour
    {
    }
}
