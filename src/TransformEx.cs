/*
 * Transform extensions that destroy all children, shift the local X position, and list the child
 * GameObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Architecture
{
    public static class TransformEx
    {
        public static Transform DestroyChildren(this Transform transform)
        {
            // Destroy takes effect at the end of the frame, so the children stay in place and
            // countable during the loop.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
            }

            return transform;
        }

        public static void ModifyLocalXBy(this Transform transform, float x)
        {
            var pos = transform.localPosition;
            pos.x += x;
            transform.localPosition = pos;
        }

        public static List<GameObject> GetGameObjectsChildren(this Transform transform)
        {
            var list = new List<GameObject>();
            // Walks indices downward, so the list holds children in reverse sibling order with the
            // last child first.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                list.Add(transform.GetChild(i).gameObject);
            }

            return list;
        }
    }
}
