/*
 * Declares a tweener whose move toward a target Vector3 returns an awaitable Task, plus a finish
 * callback.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Architecture
{
    public interface IObjectTweener
    {
        Task TweenToAsync(Vector3 targetPosition);

        Action OnTweenFinished { get; set; }
    }
}
