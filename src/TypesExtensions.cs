/*
 * True when the type is MonoBehaviour or derives from it, and false for null.
 */
using System;
using UnityEngine;

namespace Architecture
{
    public static class TypesExtensions
    {
        public static bool IsMonoBehaviour(this Type t)
        {
            return typeof(MonoBehaviour).IsAssignableFrom(t);
        }
    }
}
