using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Architecture.Tests
{
    public class HPTests : EngineTest
    {
        /// <summary>A fighter as a scene holds it: buff controller, HP holder and HP setter on one object.</summary>
        internal static GameObject Fighter(int hp)
        {
            var go = new GameObject("Fighter");
            go.SetActive(false);
            go.AddComponent<BaseBuffController>();
            go.AddComponent<HPHolderMono>();
            Set(go.AddComponent<HPHolderSetter>(), "startingValue", hp);
            go.SetActive(true);
            return go;
        }

        private string _events = "";

        private HPHolderMono Listen(GameObject go)
        {
            var hp = go.GetComponent<HPHolderMono>();
            hp.ValueChanged += () => _events += "C";
            hp.ValueExtinguished += () => _events += "E";
            hp.ValueMaximized += () => _events += "M";
            return hp;
        }

        [Fact]
        public void SetterFillsHpAndDamageHealAndSetsRaiseTheirEvents()
        {
            var hp = Listen(Fighter(10));
            Assert.Equal(10f, hp.GetMapHpValue());
            Assert.Equal(10f, hp.GetHpValue());

            hp.TakeDamage(2.4f);
            Assert.Equal(8f, hp.GetHpValue());
            hp.Heal(1.6f);
            Assert.Equal(10f, hp.GetHpValue());
            hp.SetHpValue(0f);
            Assert.True(hp.IsZero());
            hp.SetMaxHpValue(20f, true);
            Assert.Equal(20f, hp.GetHpValue());
            Assert.Equal("CCMCECCM", _events);
        }

        [Fact]
        public void DamageTakenBuffsScaleTheRoundedDamageAndNeverHeal()
        {
            var go = Fighter(100);
            var hp = go.GetComponent<HPHolderMono>();
            var buffs = go.GetComponent<BaseBuffController>();
            buffs.AddBuff(new DamageTakenModifierBuffData(3, 20));
            buffs.AddBuff(new DamageTakenModifierBuffData(3, 30));
            buffs.AddBuff(new DamageDealtModifierBuffData(3, 100));

            hp.TakeDamage(2.4f);
            Assert.Equal(97f, hp.GetHpValue());

            buffs.AddBuff(new DamageTakenModifierBuffData(3, -200));
            hp.TakeDamage(10f);
            Assert.Equal(97f, hp.GetHpValue());
        }

        [Fact]
        public void EventsFollowDirectionToleranceAndThresholds()
        {
            var hp = Listen(Fighter(10));
            _events = "";

            hp.SetHpValue(10.005f);
            hp.Heal(-5f);
            Assert.Equal("CM", _events);
            hp.SetMaxHpValue(10f, true);
            hp.SetHpValue(5f);
            hp.SetMaxHpValue(4f, false);
            Assert.Equal("CMCCM", _events);
            hp.TakeDamage(9f);
            hp.TakeDamage(1f);
            hp.SetHpValue(4f);
            Assert.Equal("CMCCMCECECM", _events);
            hp.hpBarValue.MaxVal.AddModifier(2f);
            Assert.False(hp.IsFull());
        }

        [Fact]
        public void SliderFollowsTheBarAndRaisesItsEventOnChanges()
        {
            var hp = Fighter(10).GetComponent<HPHolderMono>();
            var ui = new GameObject("Bar");
            ui.SetActive(false);
            var slider = ui.AddComponent<Slider>();
            var connector = ui.AddComponent<BarToSliderConnectorMono>();
            var changed = new UnityEvent();
            int raised = 0;
            changed.AddListener(() => raised++);
            Set(connector, "barValue", hp);
            Set(connector, "slider", slider);
            Set(connector, "corSpeed", 10f);
            Set(connector, "onValueChangedUE", changed);
            ui.SetActive(true);

            Assert.True(Frames.RunUntil(() => Math.Abs(slider.value - 10f) <= 0.01f && Math.Abs(slider.maxValue - 10f) <= 0.01f, 200));
            Assert.Equal(0, raised);

            hp.TakeDamage(4f);
            Assert.Equal(1, raised);
            Frames.Step();
            Assert.InRange(slider.value, 6.01f, 9.99f);
            Assert.True(Frames.RunUntil(() => Math.Abs(slider.value - 6f) <= 0.01f, 200));

            connector.enabled = false;
            hp.TakeDamage(1f);
            connector.enabled = true;
            hp.SetMaxHpValue(8f, false);
            Assert.Equal(2, raised);
            Assert.True(Frames.RunUntil(() => Math.Abs(slider.value - 5f) <= 0.01f && Math.Abs(slider.maxValue - 8f) <= 0.01f, 200));
        }
    }
}
