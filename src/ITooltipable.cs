/*
 * Declares an object that supplies a TooltipDataContainer and its own GameObject.
 */
using UnityEngine;

namespace Architecture
{
    public interface ITooltipable
    {
        TooltipDataContainer GetTooltip();
        GameObject GetGameObject();
    }
}
