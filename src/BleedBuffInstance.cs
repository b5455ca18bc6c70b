/*
 * Applies bleed at each turn end. It deals damage through the owner's IHPHolder first, then takes
 * one turn off the shared data, and removes itself through the controller once the turns reach
 * zero or below. A duration of 2 therefore deals damage twice.
 */
using UnityEngine;

namespace Architecture
{
    public class BleedBuffInstance : BuffInstance, ITurnDurationBuff, ITurnTickAbleBuff
    {
        private BleedBuffData _bleedBuffData;

        public void OnTurnStart()
        {
        }

        public void OnTurnEnd()
        {
            Tick();
            _bleedBuffData.turnDuration--;
            if (_bleedBuffData.turnDuration <= 0 && BuffController != null) BuffController.RemoveBuff(BuffData);
        }

        public void OnFullTurnStart()
        {
        }

        public void OnFullTurnEnd()
        {
        }

        public int GetRemainingDuration()
        {
            return _bleedBuffData.GetRemainingDuration();
        }

        public void ModifyDuration(int i)
        {
            _bleedBuffData.ModifyDuration(i);
        }

        public override void Setup(GameObject gameObject, BuffData buffData)
        {
            base.Setup(gameObject, buffData);
            // The cast shares the data object, so duration changes show in BuffData too. Any other
            // data type throws InvalidCastException.
            _bleedBuffData = (BleedBuffData)buffData;
        }

        protected override void Tick()
        {
            GameObject.GetComponent<IHPHolder>().TakeDamage(_bleedBuffData.damagePerTurn);
        }
    }
}
