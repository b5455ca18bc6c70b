/*
 * Data for a percent change to damage dealt over a number of turns. The percent is fixed at
 * construction, while TurnDuration stays public so the instance can count it down. The description
 * text is built once from the starting percent.
 */
namespace Architecture
{
    public class DamageDealtModifierBuffData : BuffData, ITurnDurationBuff, IValueBuff
    {
        public readonly int PercentModifier;

        public int TurnDuration;

        public DamageDealtModifierBuffData(int turnDuration, int percentModifier)
        {
            TurnDuration = turnDuration;
            PercentModifier = percentModifier;
            name = "Damage dealt modifier";
            // Zero reads as an increase, e.g. 25 gives "Increase damage dealt by 25%" and -10
            // gives "Decrease damage dealt by 10%".
            description = percentModifier >= 0 ? "Increase " : "Decrease ";
            // Math.Abs throws OverflowException for int.MinValue.
            description += "damage dealt by " + System.Math.Abs(percentModifier) + "%";
        }

        public void ModifyDuration(int i)
        {
            TurnDuration += i;
        }

        public int GetRemainingDuration()
        {
            return TurnDuration;
        }

        public int GetValue()
        {
            return PercentModifier;
        }
    }
}
