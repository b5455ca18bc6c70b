using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Architecture.Tests
{
    public class ModValTests
    {
        [Fact]
        public void FloatModValSumsModifiersOverItsValue()
        {
            var val = new FloatModVal();
            var heard = new List<float>();
            val.OnChanged += heard.Add;
            val.SetValue(10f);
            val.AddModifier(2f);
            val.AddModifier(2f);
            val.AddModifier(-5f);
            val.RemoveModifier(2f);
            val.ModifyValue(1f);

            Assert.Equal(11f, val.GetValue());
            Assert.Equal(8f, val.GetModifiedValue());
            Assert.Equal(new[] { 2f, -5f }, val.Modifiers);
            Assert.Equal(new[] { 10f }, heard);
        }

        [Fact]
        public void StringModValAppendsModifiersInOrder()
        {
            var val = new StringModVal();
            var heard = new List<string>();
            val.OnChanged += heard.Add;
            val.SetValue("sword");
            val.AddModifier(" of");
            val.AddModifier(" fire");
            val.ModifyValue("+1");
            Assert.Equal("sword+1 of fire", val.GetModifiedValue());
            val.RemoveModifier(" of");
            Assert.Equal("sword+1 fire", val.GetModifiedValue());
            Assert.Equal(new[] { "sword" }, heard);
        }

        [Fact]
        public void Vector3ModValAddsModifiersComponentWise()
        {
            var val = new Vector3ModVal();
            var heard = new List<Vector3>();
            val.OnChanged += heard.Add;
            val.SetValue(new Vector3(1f, 2f, 3f));
            val.AddModifier(Vector3.one);
            val.AddModifier(new Vector3(0f, 0f, -3f));
            val.ModifyValue(new Vector3(1f, 0f, 0f));
            val.RemoveModifier(Vector3.one);

            Assert.Equal(new Vector3(2f, 2f, 3f), val.GetValue());
            Assert.Equal(new Vector3(2f, 2f, 0f), val.GetModifiedValue());
            Assert.Equal(new[] { new Vector3(1f, 2f, 3f) }, heard);
        }
    }
}
