/*
 * Declares a Vector3 position that can be read, set or moved to, with a PositionChanged callback
 * that takes a Vector3.
 */
using System;
using UnityEngine;

namespace Architecture
{
    public interface IPositionHolder
    {
        Action<Vector3> PositionChanged { get; set; }
        Vector3 GetPosition();
        void SetPosition(Vector3 position);
        void MoveToPosition(Vector3 position);
    }
}
