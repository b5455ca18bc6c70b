/*
 * Sprite stock asset whose entries pair an ID with a sprite. Lookups check sprite references
 * against the edited list and match sprite asset names against the runtime dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Architecture
{
    [Serializable]
    public class SpriteStockEntry : StockEntryBase
    {
        public Sprite Sprite;

        /// <summary>
        /// An entry counts as incomplete when either its ID or its sprite is missing.
        /// </summary>
        public override bool HasNullProperties()
        {
            if (base.HasNullProperties())
            {
                return true;
            }

            if (Sprite == null)
            {
                return true;
            }

            return false;
        }
    }

    [Serializable]
    [CreateAssetMenu(fileName = "SpriteStock", menuName = "SO/Stock/SpriteStock")]
    public class SpriteStock : StockBase<SpriteStockEntry>
    {
        [Tooltip("I.E. Assets || Assets/Folder")]
        [SerializeField]
        protected List<string> folderWatch;

        public bool IsEntryExist(Sprite sprite)
        {
            // Scans the edited Entries list, not the runtime dictionary, comparing sprite
            // references.
            return Entries.Any(e => e.Sprite == sprite);
        }

        [CanBeNull]
        public SpriteStockEntry GetLibraryEntryByName(string backgroundName)
        {
            // Matches the argument against sprite asset names, ignoring case, not against IDs.
            // With no match, FirstOrDefault gives an empty pair whose Value is null; every entry
            // must have a sprite, since its name is read.
            return GetEntriesRuntimeDictionary()
                .FirstOrDefault(e => e.Value.Sprite.name.Equals(backgroundName, StringComparison.OrdinalIgnoreCase))
                .Value;
        }
    }
}
