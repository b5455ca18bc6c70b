/*
 * Keeps a base target position plus a list of additive offsets, and always aims for the target
 * plus their sum. MoveToPosition tweens there through an IObjectTweener found on the same
 * GameObject and raises PositionChanged with the offset position when the tween ends. SetPosition
 * jumps there at once, without the event. Adding or removing an offset re-tweens to the unchanged
 * target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Architecture
{
    public class BasePositionController : MonoBehaviour, IModifiablePositionHolder
    {
        private List<Vector3> _positionModifiers;
        private Vector3 _targetPosition;
        private IObjectTweener _tweener;
        public Action<Vector3> PositionChanged { get; set; }

        private void Awake()
        {
            _tweener = GetComponent<IObjectTweener>();
            _positionModifiers = new List<Vector3>();
        }

        public void AddPositionModifier(Vector3 vector3)
        {
            _positionModifiers.Add(vector3);
            MoveToPosition(_targetPosition);
        }


        public void RemovePositionModifier(Vector3 vector3)
        {
            _positionModifiers.Remove(vector3);
            MoveToPosition(_targetPosition);
        }

        public Vector3 GetPosition()
        {
            return _targetPosition;
        }

        public Vector3 GetModifiedPosition()
        {
            // For example, target (1,0,0) with offsets (0,1,0) and (0,1,0) gives (1,2,0).
            Vector3 newPos = new(_targetPosition.x, _targetPosition.y, _targetPosition.z);
            foreach (var modifier in _positionModifiers) newPos += modifier;
            return newPos;
        }


        public void MoveToPosition(Vector3 position)
        {
            _targetPosition = position;
            // Dropping the handler before adding it keeps a single subscription when
            // MoveToPosition is called again before the tween ends.
            _tweener.OnTweenFinished -= TweenFinished;
            _tweener.OnTweenFinished += TweenFinished;
            _tweener.TweenToAsync(GetModifiedPosition());
        }

        public void SetPosition(Vector3 position)
        {
            _targetPosition = position;
            transform.position = GetModifiedPosition();
        }

        public Vector3 GetAddedModifiers()
        {
            Vector3 sumOfValue = Vector3.zero;
            foreach (var modifier in _positionModifiers) sumOfValue += modifier;
            return sumOfValue;
        }

        private void TweenFinished()
        {
            _tweener.OnTweenFinished -= TweenFinished;
            PositionChanged?.Invoke(GetModifiedPosition());
        }
    }
}
