/*
 * Has no per-turn effect of its own, since Tick is empty. It exposes the data's percent and
 * remaining turns. At each turn end it takes one turn off the shared data and removes itself once
 * the count reaches zero or below.
 */
using UnityEngine;

namespace Architecture
{
    public class DamageDealtModifierBuffInstance : BuffInstance, ITurnDurationBuff, ITurnTickAbleBuff, IValueBuff
    {
        private DamageDealtModifierBuffData _damageBuffData;

        public void OnTurnStart()
        {
        }

        public void OnTurnEnd()
        {
            _damageBuffData.TurnDuration--;
            // For example, a duration of 1 is removed at the first turn end. Without a controller
            // the buff stays, and the count keeps falling.
            if (_damageBuffData.TurnDuration <= 0 && BuffController != null) BuffController.RemoveBuff(BuffData);
        }

        public void OnFullTurnStart()
        {
        }

        public void OnFullTurnEnd()
        {
        }

        public int GetRemainingDuration()
        {
            return _damageBuffData.GetRemainingDuration();
        }

        public void ModifyDuration(int i)
        {
            _damageBuffData.ModifyDuration(i);
        }

        public int GetValue()
        {
            return _damageBuffData.PercentModifier;
        }

        public override void Setup(GameObject gameObject, BuffData buffData)
        {
            base.Setup(gameObject, buffData);
            _damageBuffData = (DamageDealtModifierBuffData)buffData;
        }

        protected override void Tick()
        {
        }
    }
}
