/*
 * Extends IPositionHolder with Vector3 modifiers that can be added and removed, and a getter for
 * the position with modifiers applied.
 */
using UnityEngine;

namespace Architecture
{
    public interface IModifiablePositionHolder : IPositionHolder
    {
        void AddPositionModifier(Vector3 vector3);
        void RemovePositionModifier(Vector3 vector3);
        Vector3 GetModifiedPosition();
    }
}
