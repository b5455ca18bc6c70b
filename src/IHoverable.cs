/*
 * Declares a hover target with Hover and UnHover calls and callbacks that take a GameObject.
 */
using System;
using UnityEngine;

namespace Architecture
{
    public interface IHoverable
    {
        Action<GameObject> Hovered { get; set; }
        Action<GameObject> UnHovered { get; set; }
        void Hover();
        void UnHover();
    }
}
