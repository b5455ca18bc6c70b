/*
 * Defines ID-keyed stock entries and a ScriptableObject base that keeps them in an edited list.
 * Lookups fall back to the entry whose ID equals DefaultID. Runtime lookups use a dictionary keyed
 * by upper-cased ID, built from Entries on first access and reused after that; the editor path
 * searches the list directly. Both paths fall back to the default entry and log an error if that
 * is missing too.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using UnityEngine;

namespace Architecture
{
    [Serializable]
    public abstract class StockEntryBase : IId
    {
        public string Id;

        /// <summary>
        /// The base check only needs an ID; subclasses add their own required fields on top of it.
        /// </summary>
        public virtual bool HasNullProperties()
        {
            return string.IsNullOrEmpty(Id);
        }

        public string GetID()
        {
            return Id;
        }
    }

    [Serializable]
    public abstract class NamedStockEntryBase : StockEntryBase
    {
        public string Name;

        /// <summary>
        /// Named entries also need a non-empty name to count as complete.
        /// </summary>
        public override bool HasNullProperties()
        {
            return string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Id);
        }
    }

    public abstract class StockBase<TStockEntry> : ScriptableObject, IStockBase<TStockEntry>
        where TStockEntry : StockEntryBase
    {
        [SerializeField] private bool UseDefaultValue;

        /// <summary>
        /// Compared to entry IDs without regard to case.
        /// </summary>
        [SerializeField] private string DefaultID = "default";

        public List<TStockEntry> Entries;

        /// <summary>
        /// Returns entries as dictionary that is initialized after game started to improve performance (dictionaries are faster than searchig in list / etc) 
        ///  - Lookup operations are faster (order of 1)
        /// </summary>
        private Dictionary<string, TStockEntry> _entriesRuntimeDictionary;

        /// <summary>
        /// Built only while the backing field is null, so later edits to Entries do not show up in
        /// an already built dictionary.
        /// </summary>
        public Dictionary<string, TStockEntry> entriesRuntimeDictionary
        {
            get
            {
                if (_entriesRuntimeDictionary == null)
                {
                    OnRuntimeInitializeEntriesRuntimeDictionary();
                }

                return _entriesRuntimeDictionary;
            }
            private set => _entriesRuntimeDictionary = value;
        }

        private void OnRuntimeInitializeEntriesRuntimeDictionary()
        {
            _entriesRuntimeDictionary = new Dictionary<string, TStockEntry>();

            foreach (var entry in Entries)
            {
                // Keys are upper-cased, so "Rock" and "ROCK" collide and Add throws; an entry with
                // a null ID also throws here.
                _entriesRuntimeDictionary.Add(entry.Id.ToUpperInvariant(), entry);
            }
        }

        /// <summary>
        /// A missing ID or a stored null value gives the default entry on either path.
        /// </summary>
        public TStockEntry GetLibraryEntryByIDOrDefault(string id, bool useEditorList = false)
        {
            // Upper-cases the argument to match the dictionary keys; a null id throws before
            // either path runs.
            id = id.ToUpperInvariant();
            if (useEditorList == false)
            {
                if (entriesRuntimeDictionary.TryGetValue(id, out var foundRuntimeEntry))
                {
                    // A key found with a null value still gives the default entry instead of null.
                    return foundRuntimeEntry ?? GetDefaultLibraryEntry();
                }
            }
            else
            {
                var foundEntry = Entries.ToList()
                    .FirstOrDefault(e => string.Equals(e.Id, id, StringComparison.OrdinalIgnoreCase));
                // The fallback here uses the runtime default lookup, so even the editor path
                // builds the dictionary when no ID matches.
                return foundEntry ?? GetDefaultLibraryEntry();
            }

            return GetDefaultLibraryEntry();
        }

        public TStockEntry GetDefaultLibraryEntry(bool useEditorList = false)
        {
            if (useEditorList)
            {
                var foundEntry = Entries.FirstOrDefault(e =>
                    string.Equals(e.Id, DefaultID, StringComparison.OrdinalIgnoreCase));
                if (foundEntry != null)
                {
                    return foundEntry;
                }

                Debug.LogError("Can't find default library entry in " + GetType());
                return default;
            }

            // Scans the dictionary values instead of doing a key lookup, so DefaultID matches
            // case-insensitively; when nothing matches, the empty pair's Value is null.
            var foundEntryRuntime = entriesRuntimeDictionary
                .FirstOrDefault(e =>
                    string.Equals(e.Value.Id, DefaultID,
                        StringComparison.OrdinalIgnoreCase)).Value;
            if (foundEntryRuntime == null)
            {
                Debug.LogError("Can't find library entry of default in " + GetType());
            }

            return foundEntryRuntime;
        }


        public IEnumerable<TStockEntry> GetStockEntries()
        {
            // Returns the list itself, so changes a caller makes to it change the asset's entries.
            return Entries;
        }

        public Dictionary<string, TStockEntry> GetEntriesRuntimeDictionary()
        {
            return entriesRuntimeDictionary;
        }
    }
}
