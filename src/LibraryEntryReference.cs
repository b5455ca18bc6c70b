/*
 * Holds a hand-picked list of library entries and draws random ones from it, caching each pick so
 * the next draw can be made against it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Architecture
{
    [Serializable]
    public abstract class LibraryEntryReference<DataType, LibraryEntry>
        where LibraryEntry : BaseLibraryEntry<DataType>
    {
        [SerializeField] private List<DataType> entries;

        public List<LibraryEntry> referenced;

        public BaseDataLibrary<DataType, LibraryEntry> library;
        LibraryEntry _cachedLast;

        public IList<LibraryEntry> GetList()
        {
            return referenced;
        }

        public LibraryEntry GetRandom()
        {
            // Every draw, this one included, overwrites the cached pick.
            _cachedLast = Randomizer.GetRandom(referenced);
            return _cachedLast;
        }

        public LibraryEntry GetRandomDifferentThanCached()
        {
            // The previous pick goes to the helper along with the list, and whatever the helper
            // returns becomes the new cached pick.
            _cachedLast = Randomizer.GetRandomDifferent(referenced, _cachedLast);
            return _cachedLast;
        }
    }


    /// <summary>
    /// Concrete non-generic subclass for audio clips, so the reference can be declared as a
    /// serialized field.
    /// </summary>
    [Serializable]
    public class AudioLibraryEntryReference : LibraryEntryReference<AudioClip, AudioLibraryEntry>
    {
    }
}
