using UnityEngine;

namespace Architecture
{
    public static class ComponentEx
    {
        public static bool IsNull(this Component component)
        {
            // Unity's overloaded == also treats destroyed components as null.
            return (component == null) || (component.gameObject == null);
        }

        /// <summary>
        /// Checks whether the component exists, if not, creates it and returns its link.
        /// </summary>
        public static TYPE GetOrAddComponent<TYPE>(this Component component) where TYPE : Component
        {
            // Looks for the component on this component's GameObject and adds one there when none
            // exists.
            var comp = component.GetComponent<TYPE>();
            if (comp != null) return comp;
            return component.gameObject.AddComponent<TYPE>();
        }
    }
}
