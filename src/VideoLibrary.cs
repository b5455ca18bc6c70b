/*
 * Video library whose wrappers hold a VideoClip, take the clip's asset name as their default name
 * and count as incomplete with no clip assigned; it adds nothing else to the base library.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

namespace Architecture
{
    [Serializable]
    public class VideoLibraryEntry : BaseLibraryEntry<VideoClip>
    {
        /// <summary>
        /// Library validation calls this object-typed constructor through Activator when it wraps a
        /// newly added clip.
        /// </summary>
        public VideoLibraryEntry(object data) : base(data)
        {
        }

        public override string GetDefaultCreationDataTypeName()
        {
            return Data.name;
        }

        public override bool HasNullPropertiesInternal()
        {
            return Data == null;
        }
    }


    [CreateAssetMenu(fileName = "VideoLibrary", menuName = "SO/Library/VideoLibrary")]
    public class VideoLibrary : BaseDataLibrary<VideoClip, VideoLibraryEntry>
    {
    }
}
