/*
 * Counts its turns down and exposes the percent without acting itself, as Tick is empty. Each turn
 * end takes one turn from the shared data and, once the count is zero or below, removes the buff
 * through the controller.
 */
using UnityEngine;

namespace Architecture
{
    public class DamageTakenModifierBuffInstance : BuffInstance, ITurnDurationBuff, ITurnTickAbleBuff, IValueBuff
    {
        public DamageTakenModifierBuffData DamageBuffData;

        public void OnTurnStart()
        {
        }

        public void OnTurnEnd()
        {
            DamageBuffData.TurnDuration--;
            // Starting at 0 still allows one turn end, reaching -1, before removal. Removal needs
            // a controller to be set; otherwise the count only keeps dropping.
            if (DamageBuffData.TurnDuration <= 0 && BuffController != null) BuffController.RemoveBuff(BuffData);
        }

        public void OnFullTurnStart()
        {
        }

        public void OnFullTurnEnd()
        {
        }

        public int GetRemainingDuration()
        {
            return DamageBuffData.GetRemainingDuration();
        }

        public void ModifyDuration(int i)
        {
            DamageBuffData.ModifyDuration(i);
        }

        public int GetValue()
        {
            return DamageBuffData.PercentModifier;
        }

        public override void Setup(GameObject gameObject, BuffData buffData)
        {
            base.Setup(gameObject, buffData);
            // This is a public field filled here, so reads before Setup see null.
            DamageBuffData = (DamageTakenModifierBuffData)buffData;
        }

        protected override void Tick()
        {
        }
    }
}
