/*
 * Maps each BuffData subclass to the BuffInstance subclass that runs it, and creates instances by
 * reflection through their parameterless constructors. Both lookups match the exact runtime type,
 * so a subclass of a mapped data type finds nothing and gets null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Architecture
{
    public class BuffFactory
    {
        private static readonly Dictionary<Type, Type> BuffDataToBuffInstanceTypeMapper =
            new()
            {
                { typeof(BleedBuffData), typeof(BleedBuffInstance) },
                { typeof(StunBuffData), typeof(StunBuffInstance) },
                { typeof(DamageTakenModifierBuffData), typeof(DamageTakenModifierBuffInstance) },
                { typeof(DamageDealtModifierBuffData), typeof(DamageDealtModifierBuffInstance) },
                { typeof(MarkBuffData), typeof(MarkBuffInstance) }
            };

        public static Type GetTypeFromBuffDataType(Type buffDataType)
        {
            foreach (var mapping in BuffDataToBuffInstanceTypeMapper)
                if (mapping.Key == buffDataType)
                    return mapping.Value;

            // Return null if no mapping found
            return null;
        }

        public static Type GetTypeFromBuffData(BuffData buffData)
        {
            return BuffDataToBuffInstanceTypeMapper.Where(item => item.Key == buffData.GetType())
                .Select(item => item.Value)
                .FirstOrDefault();
        }

        public static BuffInstance CreateInstance(BuffData bData)
        {
            // With no mapping the type is null, and Activator.CreateInstance throws
            // ArgumentNullException. The as cast gives null if the mapped type is not a
            // BuffInstance.
            return Activator.CreateInstance(GetTypeFromBuffData(bData)) as BuffInstance;
        }
    }
}
