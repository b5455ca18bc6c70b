/*
 * Data for a percent change to damage taken, lasting a number of turns. PercentModifier is
 * readonly, TurnDuration is public for the instance to count down, and the description is set once
 * from the starting percent.
 */
namespace Architecture
{
    public class DamageTakenModifierBuffData : BuffData, ITurnDurationBuff, IValueBuff
    {
        public readonly int PercentModifier;

        public int TurnDuration;

        public DamageTakenModifierBuffData(int turnDuration, int percentModifier)
        {
            TurnDuration = turnDuration;
            PercentModifier = percentModifier;
            name = "Damage taken modifier";
            // Zero reads as an increase; the word carries the sign, e.g. -10 gives "Decrease
            // damage taken by 10%".
            description = percentModifier >= 0 ? "Increase " : "Decrease ";
            // Math.Abs throws OverflowException for int.MinValue, so that percent cannot be built.
            description += "damage taken by " + System.Math.Abs(percentModifier) + "%";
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
