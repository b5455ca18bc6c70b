/*
 * Declares a place that hands out its GameObject, takes a VideoClip to play, and offers a callback
 * for when playback finishes.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

namespace Architecture
{
    public interface ILayerVideoPlaceProvider
    {
        Action OnVideoFinishedPlaying { get; set; }
        GameObject GetGameObject();
        void SetVideoAndPlay(VideoClip videoClip);
    }
}
