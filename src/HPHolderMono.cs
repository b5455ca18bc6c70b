/*
 * Unity component that serves IHPHolder by forwarding every call and event property to one
 * HPBarValue, which Awake initialises with this object's IBuffable component. Handlers set through
 * the three Action properties are stored on that HPBarValue, so subscribers and the bar share the
 * same delegates.
 */
using System;
using UnityEngine;

namespace Architecture
{
public class HPHolderMono : MonoBehaviour , IHPHolder
{
    public HPBarValue hpBarValue = new();
    
    public Action ValueChanged { get => hpBarValue.ValueChanged;set => hpBarValue.ValueChanged = value; }
    public Action ValueExtinguished { get => hpBarValue.ValueExtinguished;set => hpBarValue.ValueExtinguished = value; }
    public Action ValueMaximized { get => hpBarValue.ValueMaximized;set => hpBarValue.ValueMaximized = value; }

    private void Awake()
    {
        hpBarValue.Init(GetComponent<IBuffable>(), true);
    }


    public float GetHpValue() => hpBarValue.GetHpValue();

    public float GetMapHpValue() => hpBarValue.GetMapHpValue();

    public void Heal(float value) => hpBarValue.Heal(value);

    public bool IsFull() => hpBarValue.IsFull();

    public bool IsZero() => hpBarValue.IsZero();

    public void SetHpValue(float value) => hpBarValue.SetHpValue(value);

    public void SetMaxHpValue(float value, bool healMax) => hpBarValue.SetMaxHpValue(value, healMax);

    public void TakeDamage(float value) => hpBarValue.TakeDamage(value);
}
}
