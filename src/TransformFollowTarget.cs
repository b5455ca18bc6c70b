/*
 * Each LateUpdate moves this transform to the followed Transform's position plus optional offsets:
 * the gap captured in Awake and a Vector3ModVal value. It either snaps, eases with Lerp, or steps
 * with MoveTowards.
 */
using UnityEngine;

namespace Architecture
{

    public class TransformFollowTarget : MonoBehaviour
    {
        [SerializeField] Transform objectToFollow;
        [SerializeField] bool smooth;
        [SerializeField] bool lerp;
        [SerializeField] float speed;
        [Space(20)][SerializeField] bool ApplyOffset;
        public Vector3ModVal offsetVal;
        
        [Space(20)][SerializeField] bool ApplyStartingOffset;
        Vector3 startingOffset;
        
        private void Awake()
        {
            if (objectToFollow ==null) return;
            // Captured once, so a target assigned after Awake leaves this offset at zero.
            startingOffset = transform.position - objectToFollow.position;
        }
        
        private void LateUpdate()
        {
            if (objectToFollow == null) return;

            Vector3 targetPosition = objectToFollow.transform.position;

            if (ApplyStartingOffset) targetPosition += startingOffset;
            
            if (ApplyOffset) targetPosition += offsetVal.GetModifiedValue();

            if (smooth)
            {
                // Lerp moves a fraction deltaTime*speed of the remaining gap; for example, speed 5
                // at 60 fps closes about 8% per frame. Vector3.Lerp clamps the fraction at 1.
                if (lerp)
                    transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * speed);
                else
                    transform.position =
                        Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * speed);
            }
            else
            {
                transform.position = targetPosition;
            }
        }
    }
}
