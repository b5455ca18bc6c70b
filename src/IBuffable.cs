/*
 * Declares a holder that adds and removes buffs by BuffData, lists the current BuffInstance
 * values, and exposes added and removed callbacks that take a BuffInstance.
 */
using System;
using System.Collections.Generic;

namespace Architecture
{
    public interface IBuffable
    {
        Action<BuffInstance> BuffAdded { get; set; }
        Action<BuffInstance> BuffRemoved { get; set; }
        void AddBuff(BuffData buff);
        void RemoveBuff(BuffData buff);
        List<BuffInstance> GetBuffs();
    }
}
