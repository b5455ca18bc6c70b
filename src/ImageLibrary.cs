/*
 * Image library whose wrappers hold a Sprite, take the sprite's asset name as their default name
 * and count as incomplete when no sprite is assigned.
 */
using System;
using UnityEngine;

namespace Architecture
{
    [Serializable]
    public class ImageLibraryEntry : BaseLibraryEntry<Sprite>
    {
        /// <summary>
        /// This object-typed constructor is the one library validation calls through Activator when
        /// it wraps a newly added sprite.
        /// </summary>
        public ImageLibraryEntry(object data) : base(data)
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

    [CreateAssetMenu(fileName = "ImageLibrary", menuName = "SO/Library/ImageLibrary")]
    public class ImageLibrary : BaseDataLibrary<Sprite, ImageLibraryEntry>
    {
        public float transitionDefaultSpeed = 4;
    }
}
