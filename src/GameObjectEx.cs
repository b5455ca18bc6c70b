using UnityEngine;

namespace Architecture
{
    public static class GameObjectEx
    {
        /// <summary>
        /// True for objects at the top of the scene hierarchy.
        /// </summary>
        public static bool IsRootGO(this GameObject gameObject)
        {
            return gameObject.transform.parent == null;
        }

        /// <summary>
        /// Uses Unity's == operator, so destroyed objects also count as null.
        /// </summary>
        public static bool IsNull(this GameObject go)
        {
            return go == null;
        }

        /// <summary>
        /// Checks whether the component exists, if not, creates it and returns its link.
        /// </summary>
        public static TYPE GetOrAddComponent<TYPE>(this GameObject gameObject) where TYPE : Component
        {
            // Returns the existing component when there is one, so at most one component is ever
            // added.
            var comp = gameObject.GetComponent<TYPE>();
            if (comp != null) return comp;
            return gameObject.AddComponent<TYPE>();
        }
    }
}
