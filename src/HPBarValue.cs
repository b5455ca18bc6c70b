/*
 * Tracks hit points as current and max modifiable floats and raises changed, reached-zero and
 * reached-full events. Init sets the rounding flag and the buff source; until Init runs, amounts
 * are not rounded and no buffs apply. Damage and healing change only the base of CurrentVal, while
 * IsZero and IsFull compare modified values.
 */
using System;
using System.Linq;

namespace Architecture
{
    [System.Serializable]
    public class HPBarValue : BarValue<float>, IHPHolder
    {
        /// <summary>
        /// Damage is rounded first when _useInt is set, then changed by the buff source's percent.
        /// </summary>
        public void TakeDamage(float value)
        {
            var modResultDmg = _useInt ? (float)Math.Round(value) : value;

            if (this._buffAble != null)
            {
                var dmgTakenPercentMod = _buffAble.GetBuffs().Where(e => e is DamageTakenModifierBuffInstance).Cast<DamageTakenModifierBuffInstance>().Sum(e => e.DamageBuffData.GetValue());
                // With buffs summing 50, 10 damage becomes 50/100*10+10 = 15. A sum of -100 or
                // less gives zero or negative damage, which the next line floors at zero.
                modResultDmg = dmgTakenPercentMod / 100f * modResultDmg + modResultDmg;
            }

            if (modResultDmg < 0) modResultDmg = 0;

            CurrentVal.ModifyValue(-modResultDmg);
            ValueChanged?.Invoke();

            if (IsZero()) { ValueExtinguished?.Invoke(); }
        }

        public void Heal(float value)
        {
            var modifiedVal = _useInt ? (float)Math.Round(value) : value;
            if (modifiedVal < 0) modifiedVal = 0;

            // The added amount is not limited by MaxVal; IsFull only reports whether the modified
            // current reaches the modified max.
            CurrentVal.ModifyValue(modifiedVal);
            ValueChanged?.Invoke();
            if (IsFull()) { ValueMaximized?.Invoke(); }
        }

        public void SetHpValue(float value)
        {
            // Changes smaller than 0.01 are ignored, and no events fire for them.
            if (Math.Abs((value - CurrentVal.Value)) < 0.01) { return; }
            var isIncrease = value > CurrentVal.Value;
            CurrentVal.SetValue(value);
            ValueChanged?.Invoke();

            // Only a decrease can raise the zero event, and only an increase can raise the full
            // event.
            if (isIncrease is false && IsZero()) { ValueExtinguished?.Invoke(); return; }
            if (isIncrease is true && IsFull()) { ValueMaximized?.Invoke(); }
        }

        public float GetHpValue() { return CurrentVal.GetModifiedValue(); }

        // healMax - when true, current hp is set to the new max value.
        public void SetMaxHpValue(float value, bool healMax = false)
        {
            if (Math.Abs((value - MaxVal.Value)) < 0.01) { return; }
            MaxVal.SetValue(value);
            ValueChanged?.Invoke();

            // With healMax, SetHpValue raises its own events, and the checks below are skipped.
            if (healMax) { SetHpValue(value); return; }

            if (IsZero()) { ValueExtinguished?.Invoke(); }
            if (IsFull()) { ValueMaximized?.Invoke(); }
        }

        public float GetMapHpValue() { return MaxVal.GetModifiedValue(); }

        public bool IsZero() { return CurrentVal.GetModifiedValue() <= 0f; }

        public bool IsFull() { return (CurrentVal.GetModifiedValue() >= MaxVal.GetModifiedValue()); }

        private IBuffable _buffAble;
        private bool _useInt;

        public void Init(IBuffable buffAble, bool useInt = true)
        {
            this._buffAble = buffAble;
            this._useInt = useInt;
        }
    }
}
