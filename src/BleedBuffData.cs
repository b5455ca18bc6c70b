/*
 * Serializable bleed settings: remaining turns and damage per turn, with the name fixed to
 * "Bleed". The instance reads and counts down these fields directly.
 */
using System;
using UnityEngine;

namespace Architecture
{
    [Serializable]
    public class BleedBuffData : BuffData, ITurnDurationBuff, IValueBuff
    {
        public int turnDuration;
        public int damagePerTurn;

        public BleedBuffData(int turnDuration, int damagePerTurn)
        {
            this.turnDuration = turnDuration;
            this.damagePerTurn = damagePerTurn;


            name = "Bleed";
        }

        public void ModifyDuration(int i)
        {
            // The change is signed; for example, 3 plus -1 leaves 2.
            turnDuration += i;
        }

        public int GetRemainingDuration()
        {
            return turnDuration;
        }

        public int GetValue()
        {
            return damagePerTurn;
        }
    }
}
