/*
 * Groups clips under a tag that the audio library matches ignoring case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Architecture
{
    [Serializable]
    public class SoundThemeClipCollection
    {
        public string stringTag;
        public List<AudioClip> audioClips;
    }
}
