/*
 * Tests a fighter's buff controller. Buff data objects added to it become instances of their
 * mapped types, which count down at turn ends, apply effects such as bleed damage and leave with a
 * removal event. EndTurn ticks every buff by hand and then steps a frame. _events records each
 * addition by instance type and each removal by data name, which gives the order checks below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Architecture.Tests
{
    public class BuffTests : EngineTest
    {
        private readonly List<string> _events = new List<string>();
        private BaseBuffController _buffs;
        private HPHolderMono _hp;

        private void Build(int hp)
        {
            // HPTests.Fighter gives an object carrying both the buff controller and the HP holder.
            var go = HPTests.Fighter(hp);
            _buffs = go.GetComponent<BaseBuffController>();
            _hp = go.GetComponent<HPHolderMono>();
            _buffs.BuffAdded += b => _events.Add("+" + b.GetType().Name);
            _buffs.BuffRemoved += b => _events.Add("-" + b.BuffData.name);
        }

        private void EndTurn()
        {
            // The list is copied so the loop never walks the controller's own list if a turn end
            // removes a buff. Every buff added in these tests must implement ITurnTickAbleBuff, or
            // the cast throws.
            foreach (var buff in _buffs.GetBuffs().ToList()) ((ITurnTickAbleBuff)buff).OnTurnEnd();
            Frames.Step();
        }

        [Fact]
        public void AddBuffMakesTheMappedInstanceAndRemoveBuffDropsIt()
        {
            Build(10);
            var bleed = new BleedBuffData(2, 1);
            var stun = new StunBuffData(1);
            _buffs.AddBuff(bleed);
            _buffs.AddBuff(stun);
            _buffs.AddBuff(new MarkBuffData(1));
            _buffs.AddBuff(new DamageDealtModifierBuffData(1, 10));
            _buffs.AddBuff(new DamageTakenModifierBuffData(1, 10));
            // Adding the same data again makes a second instance rather than merging.
            _buffs.AddBuff(bleed);

            // Removing bleed drops the earlier of its two instances, since stun moves to index 0.
            // A fresh StunBuffData with the same duration removes nothing and raises no event, so
            // removal matches the data object, not its values.
            _buffs.RemoveBuff(bleed);
            _buffs.RemoveBuff(new StunBuffData(1));
            Assert.Equal(new[] { "+BleedBuffInstance", "+StunBuffInstance", "+MarkBuffInstance", "+DamageDealtModifierBuffInstance",
                "+DamageTakenModifierBuffInstance", "+BleedBuffInstance", "-Bleed" }, _events);
            Assert.Equal(5, _buffs.GetBuffs().Count);
            Assert.Same(bleed, _buffs.GetBuffs().Last().BuffData);
            Assert.Same(stun, _buffs.GetBuffs()[0].BuffData);
        }

        [Fact]
        public void BleedDealsItsDamageEachTurnThenLeaves()
        {
            Build(20);
            // Bleed(2, 3) does 3 damage at each of two turn ends, 20 → 17 → 14. After that it is
            // gone, and a third end does nothing.
            _buffs.AddBuff(new BleedBuffData(2, 3));

            EndTurn();
            Assert.Equal(17f, _hp.GetHpValue());
            EndTurn();
            Assert.Equal(14f, _hp.GetHpValue());
            Assert.Empty(_buffs.GetBuffs());
            EndTurn();
            Assert.Equal(14f, _hp.GetHpValue());
            Assert.Equal("-Bleed", _events.Last());
        }

        [Fact]
        public void DurationsCountDownOverTurnEndsAndCanBeModified()
        {
            Build(10);
            _buffs.AddBuff(new StunBuffData(2));
            _buffs.AddBuff(new MarkBuffData(1));
            _buffs.AddBuff(new DamageDealtModifierBuffData(2, 10));
            _buffs.AddBuff(new DamageTakenModifierBuffData(3, -10));
            _buffs.AddBuff(new BleedBuffData(1, 0));
            // Durations after the changes below: stun 2, mark 1 + 1 = 2, dealt modifier 2, taken
            // modifier 3 − 2 = 1, bleed 1 + 2 = 3.
            var b = _buffs.GetBuffs().ToList();
            ((MarkBuffInstance)b[1]).ModifyDuration(1);
            ((DamageTakenModifierBuffInstance)b[3]).ModifyDuration(-2);
            ((BleedBuffInstance)b[4]).ModifyDuration(2);
            _events.Clear();

            EndTurn();
            // After one end the test expects stun still at 2, while mark and the dealt modifier
            // drop to 1 and the taken modifier, at 1, leaves.
            Assert.Equal(2, ((StunBuffInstance)b[0]).GetRemainingDuration());
            Assert.Equal(1, ((MarkBuffInstance)b[1]).GetRemainingDuration());
            Assert.Equal(1, ((DamageDealtModifierBuffInstance)b[2]).GetRemainingDuration());
            Assert.Equal(new[] { "-Damage taken modifier" }, _events);
            EndTurn();
            // Mark and the dealt modifier leave at the second end, in the order they were added.
            Assert.Equal(new[] { "-Damage taken modifier", "-Mark", "-Damage dealt modifier" }, _events);
            ((StunBuffInstance)b[0]).ModifyDuration(1);
            EndTurn();
            EndTurn();
            // Bleed, at 3, and stun, given one more turn, are both gone after the fourth end.
            Assert.Equal(new[] { "-Damage taken modifier", "-Mark", "-Damage dealt modifier", "-Bleed", "-Stun" }, _events);
        }

        [Fact]
        public void UnmappedBuffDataIsRefusedAndNothingIsAdded()
        {
            Build(10);
            // Plain BuffData has no mapped instance type, and a subclass of MarkBuffData is
            // refused even though its base is mapped. Both throw and leave no buff and no event.
            Assert.ThrowsAny<Exception>(() => _buffs.AddBuff(new BuffData()));
            Assert.ThrowsAny<Exception>(() => _buffs.AddBuff(new DerivedMark()));
            Assert.Empty(_buffs.GetBuffs());
            Assert.Empty(_events);
        }

        private class DerivedMark : MarkBuffData
        {
            public DerivedMark() : base(1)
            {
            }
        }
    }
}
