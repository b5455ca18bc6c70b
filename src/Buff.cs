/*
 * Turn-counted mark and stun buffs count their data's TurnDuration down at turn ends and ask the
 * BuffController to remove that data once it reaches zero. Setup casts the generic BuffData to the
 * concrete type and must run before any turn callback, since those read the cast field. Duration
 * queries and changes are forwarded to the data, so instance and data share one counter.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Architecture
{
public class MarkBuffInstance : BuffInstance,ITurnDurationBuff,ITurnTickAbleBuff
{
    private MarkBuffData _markBuffData;

    //ITurnTickAbleBuff
    public void OnTurnStart()
    {
        
    }
    
    public void OnTurnEnd()
    {
        // A mark with TurnDuration 2 drops to 1 at the first turn end and to 0 at the second,
        // where it is removed; without a controller it stays and keeps counting below zero.
        _markBuffData.TurnDuration--;
        if (_markBuffData.TurnDuration <= 0 && BuffController != null)
        {
            BuffController.RemoveBuff(_markBuffData);
        }
    }

    public void OnFullTurnStart()
    {
           
    }

    public void OnFullTurnEnd()
    {

    }
    
    //ITurnDurationBuff
    
    public int GetRemainingDuration()
    {
        return _markBuffData.GetRemainingDuration();
    }

    public void ModifyDuration(int i)
    {
        _markBuffData.ModifyDuration(i);
    }
    
    public override void Setup(GameObject gameObject, BuffData buffData)
    {
        base.Setup(gameObject, buffData);
        _markBuffData = (MarkBuffData)buffData;
    }

    protected override void Tick()
    {

    }
}

public class StunBuffData : BuffData,ITurnDurationBuff,IValueBuff
{
    public int TurnDuration;
    public StunBuffData(int turnDuration)
    {
        TurnDuration = turnDuration;
        name = "Stun";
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
        return TurnDuration;
    }
}

public class StunBuffInstance : BuffInstance,ITurnDurationBuff,ITurnTickAbleBuff
{
    private StunBuffData _stunBuffData;
    private int _turnsPassed;
    
    public void OnTurnStart()
    {
        
    }
    
    public void OnTurnEnd()
    {
        // The first OnTurnEnd after creation only counts, so a stun of 1 survives that end and is
        // taken to 0 and removed at the second.
        if(_turnsPassed > 0)
        {
            _stunBuffData.TurnDuration--;
            if (_stunBuffData.TurnDuration <= 0 && BuffController != null)
            {
                BuffController.RemoveBuff(_stunBuffData);
            }
        }
        
        _turnsPassed++;
    }

    public void OnFullTurnStart()
    {

    }

    public void OnFullTurnEnd()
    {

    }
    
    public int GetRemainingDuration()
    {
        return _stunBuffData.GetRemainingDuration();
    }

    public void ModifyDuration(int i)
    {
        _stunBuffData.ModifyDuration(i);
    }
    
    public override void Setup(GameObject gameObject, BuffData buffData)
    {
        base.Setup(gameObject, buffData);
        
        
        _stunBuffData = (StunBuffData)buffData;
    }

    protected override void Tick()
    {

    }
}
}
