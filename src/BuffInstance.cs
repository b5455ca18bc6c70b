/*
 * Runtime half of a buff. Setup binds it to the affected GameObject and its data, and
 * SetController binds it to the owning controller. Subclasses override Setup to keep a typed view
 * of the data, and Tick for their effect.
 */
using UnityEngine;

namespace Architecture
{
    public abstract class BuffInstance
    {
        protected BaseBuffController BuffController;

        protected GameObject GameObject;
        public BuffData BuffData { get; private set; }

        public virtual void Setup(GameObject gameObject, BuffData buffData)
        {
            GameObject = gameObject;
            BuffData = buffData;
        }

        public void SetController(BaseBuffController buffController)
        {
            BuffController = buffController;
        }

        protected abstract void Tick();

        public static string GetBuffIncreasedDecreasedBasedOnModifier(float modifier)
        {
            // Zero counts as decreased here.
            if (modifier > 0) return "Increased";
            return "Decreased";
        }

        public static bool IsPositive(float modifier)
        {
            return modifier > 0;
        }
    }
}
