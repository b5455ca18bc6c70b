/*
 * Returns the names of all sorting layers in the project as a lazily evaluated sequence.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Architecture
{
    public static class SortingLayerEx
    {
        public static IEnumerable GetAllLayerNames()
        {
            return SortingLayer.layers.Select(e => e.name);
        }
    }
}
