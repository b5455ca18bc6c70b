/*
 * Keeps the live buffs on one GameObject. AddBuff gets the matching instance type from
 * BuffFactory, binds the instance to this object and controller, stores it and raises BuffAdded.
 * RemoveBuff drops it and raises BuffRemoved.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Architecture
{
    public class BaseBuffController : MonoBehaviour, IBuffable
    {
        protected List<BuffInstance> BuffInstances;

        public virtual System.Action<BuffInstance> BuffAdded { get; set; }
        public virtual System.Action<BuffInstance> BuffRemoved { get; set; }

        protected virtual void Awake()
        {
            // The list is created here, so AddBuff and RemoveBuff need Awake to have run first.
            BuffInstances = new List<BuffInstance>();
        }

        public virtual void AddBuff(BuffData buff)
        {
            BuffInstance bi = BuffFactory.CreateInstance(buff);
            bi.Setup(gameObject, buff);
            bi.SetController(this);
            BuffInstances.Add(bi);
            BuffAdded?.Invoke(bi);
        }

        public virtual void RemoveBuff(BuffData buff)
        {
            // Matching is by reference to the BuffData object, so if the same data was added
            // twice, only the first instance found is removed. Unknown data does nothing and
            // raises no event.
            BuffInstance bi = GetBuffInstanceFromBuffData(buff);
            if (bi == null) return;
            BuffInstances.Remove(bi);
            BuffRemoved?.Invoke(bi);
        }

        public virtual List<BuffInstance> GetBuffs()
        {
            // Returns the live list, not a copy, so changes made by callers alter the controller's
            // buffs.
            return BuffInstances;
        }

        private BuffInstance GetBuffInstanceFromBuffData(BuffData buff)
        {
            foreach (BuffInstance bi in BuffInstances)
            {
                if (bi.BuffData == buff) return bi;
            }

            return null;
        }
    }
}
