/*
 * A vector with additive modifiers summed component by component: base (1,0,0) with modifiers
 * (0,1,0) and (0,0,2) gives (1,1,2). An empty list leaves the base unchanged.
 */
using UnityEngine;

namespace Architecture
{
    [System.Serializable]
    public class Vector3ModVal : ModVal<Vector3>
    {
        public override Vector3 GetAddedModifiersCombinedValue()
        {
            var combinedValue = Vector3.zero;
            foreach (var modifier in Modifiers)
            {
                combinedValue += modifier;
            }
            return combinedValue;
        }

        public override Vector3 GetModifiedValue()
        {
            return new Vector3(Value.x, Value.y, Value.z) + GetAddedModifiersCombinedValue();
        }

        public override void ModifyValue(Vector3 amount)
        {
            Value = Value + amount;
        }
    }
}
