/*
 * Keeps a list of raw data items that is edited on the asset, plus a matching list of named
 * wrapper entries, and answers lookups by ID, by name or with a fallback entry named "default".
 * Each time the asset is validated, the raw list loses its duplicates and nulls and the wrapper
 * list loses its duplicates. Wrappers whose data is missing or absent from the raw list are then
 * logged, and a new wrapper is appended for each raw item that has none. Public lookups scan the
 * wrapper list case-insensitively. A separate name-keyed dictionary is built from that same list
 * the first time it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using UnityEngine;

namespace Architecture
{
    /// <summary>
    /// TLibraryEntry needs a public constructor that takes one data argument, because validation
    /// creates wrappers through Activator with the raw item as that argument.
    /// </summary>
    public abstract class BaseDataLibrary<TDataType, TLibraryEntry> : ScriptableObject,
        IBaseDataLibrary<TDataType, TLibraryEntry> where TLibraryEntry : BaseLibraryEntry<TDataType>
    {
        /// <summary>
        /// Raw data items; validation strips duplicates and nulls from this list.
        /// </summary>
        public List<TDataType> entries;

        [Space]
        public List<TLibraryEntry> entriesInitializedList;

        /// <summary>
        /// Not serialized by Unity; it stays null until first read through
        /// EntriesRuntimeDictionary.
        /// </summary>
        private Dictionary<string, BaseLibraryEntry<TDataType>> entriesRuntimeDictionary;

        /// <summary>
        /// Reading it builds the dictionary when it is null, so setting it to null forces a rebuild
        /// from the wrapper list on the next read.
        /// </summary>
        protected Dictionary<string, BaseLibraryEntry<TDataType>> EntriesRuntimeDictionary
        {
            get
            {
                if (entriesRuntimeDictionary == null)
                {
                    OnRuntimeInitializeEntriesRuntimeDictionary();
                }

                return entriesRuntimeDictionary;
            }
            set => entriesRuntimeDictionary = value;
        }

        public virtual void OnValidate()
        {
            // Runs before the wrapper checks, so those checks compare against a list that already
            // has no duplicates or nulls.
            OnValidateEntries();
            OnValidateInitializeList();
        }

        private void OnValidateEntries()
        {
            // Example: [A, A, null, B] becomes [A, null, B] after Distinct and [A, B] after the
            // null filter.
            entries = entries
                .Distinct()
                .ToList();
            entries = entries
                .Where(sp => sp != null)
                .ToList();
        }

        private void OnValidateInitializeList()
        {
            if (entriesInitializedList == null)
            {
                entriesInitializedList = new List<TLibraryEntry>();
            }

            entriesInitializedList = entriesInitializedList
                .Distinct()
                .ToList();

            // Only logs: a wrapper whose data left the raw list stays in place and keeps its ID.
            LogInitializedEntriesWithDataMissingInEntriesList();
            LogInitilizedPresetEntriesWithMissingData(entriesInitializedList, "InitializeList");

            // Runs last, so each remaining raw item gets at most one new wrapper. Example: raw [A,
            // B] with only A wrapped appends one wrapper for B.
            AddMissingInitializedEntriesFromEntries();
        }

        private void LogInitializedEntriesWithDataMissingInEntriesList()
        {
            // The raw list holds no nulls by this point, so a wrapper with empty data is always
            // reported here as well.
            entriesInitializedList
                .Where(e => !IsDataContainedInList(e.Data, entries))
                .ToList()
                .ForEach(e => Debug.LogError(GetType() +
                                             " Has list item data in Initialized entries  of Name: " + e.Name +
                                             " and is missing the same Data assigned in Entries list." +
                                             " Assign data item in Entries List or remove the entry in Initialized List. Removing item will remove the assigned ID",
                    this));
        }

        private void LogInitilizedPresetEntriesWithMissingData(List<TLibraryEntry> list,
            string debugLogListName = "")
        {
            list
                .Where(preset => preset.HasNullProperties())
                .ToList()
                .ForEach(preset =>
                    Debug.LogError(
                        $"List item {preset.Name} is missing assigned data. {(string.IsNullOrEmpty(debugLogListName) ? "" : " List name + " + debugLogListName)}",
                        this));
        }

        private void AddMissingInitializedEntriesFromEntries()
        {
            entries
                .Where(
                    (data) => !IsDataContainedInList(data, entriesInitializedList))
                .ToList()
                .ForEach(presetEntryDataToAdd =>
                {
                    // Picks the wrapper constructor that matches the data argument; if
                    // TLibraryEntry has no such constructor, Activator throws.
                    var newEntry = (TLibraryEntry)Activator.CreateInstance(typeof(TLibraryEntry),
                        presetEntryDataToAdd);
                    entriesInitializedList.Add(newEntry);
                });
        }


        private void OnRuntimeInitializeEntriesRuntimeDictionary()
        {
            if (entriesRuntimeDictionary != null &&
                entriesRuntimeDictionary.Select(e => e.Value).Equals(entriesInitializedList))
            {
                return;
            }

            // Keys are entry names; repeated names get a numeric suffix so Add never meets a
            // duplicate key.
            entriesRuntimeDictionary = new Dictionary<string, BaseLibraryEntry<TDataType>>();

            foreach (var entry in entriesInitializedList)
            {
                var suffix = 0;
                var key = entry.Name;
                // Example: three entries named "a" get the keys "a", "a0" and "a1"; the third
                // tries "a" and "a0" before landing on "a1".
                while (entriesRuntimeDictionary.TryGetValue(key, out var _))
                {
                    key = entry.Name + suffix;
                    suffix++;
                }

                entriesRuntimeDictionary.Add(key, entry);
            }
        }

        private void LogDicEntriesMissingData()
        {
            // Reports entries that lack data, a name or an ID; the message prints the data value,
            // which is blank when the data is the missing part.
            EntriesRuntimeDictionary.Where(sp =>
                    sp.Value.Data == null || string.IsNullOrEmpty(sp.Value.Name) ||
                    string.IsNullOrEmpty(sp.Value.ID))
                .ToList()
                .ForEach(r =>
                    Debug.LogError("preset dictionary entry missing data " + r.Value.Data,
                        this));
        }

        /// <summary>
        /// Expects every dictionary entry to have data, because Equals is called on each stored
        /// value.
        /// </summary>
        private bool IsAddedToEntriesDictionary(TDataType entry)
        {
            var isAdded = false;
            foreach (var e in EntriesRuntimeDictionary)
            {
                if (e.Value.Data.Equals(entry))
                {
                    isAdded = true;
                    break;
                }
            }
            return isAdded;
        }

        private void RemoveEmptyInDictionary()
        {
            // The log covers entries with null properties or with an ID or name not found in the
            // wrapper list, but the loop below removes only those with null properties.
            EntriesRuntimeDictionary
                .Where(e =>
                    e.Value.HasNullProperties() ||
                    !IsIdContainedInList(e.Value.ID, entriesInitializedList) ||
                    !IsNameContainedInList(e.Value.Name, entriesInitializedList)
                )
                .ToList()
                .ForEach(r => Debug.Log(
                    "Removing library entry " + r.Value.ID + " " + r.Value.Name + " " +
                    r.Value.Data + " in " + GetType(),
                    this));

            // ToList takes a snapshot, because removing keys from a Dictionary while enumerating
            // it directly throws.
            foreach (var emptyKeyValuePair in EntriesRuntimeDictionary.ToList().Where(e => e.Value.HasNullProperties()))
            {
                EntriesRuntimeDictionary.Remove(emptyKeyValuePair.Key);
            }
        }

        private bool IsIdContainedInList(string id, IEnumerable<TLibraryEntry> list)
        {
            return list.Any(e => e.ID == id);
        }

        private bool IsNameContainedInList(string entryName, IEnumerable<TLibraryEntry> list)
        {
            return list.Any(e => e.Name == entryName);
        }

        private bool IsDataContainedInList(TDataType data, IEnumerable<TDataType> list)
        {
            // Compares through object.Equals, so an initialized entry with an empty data slot
            // matches nothing instead of throwing.
            return list.Any(e => Equals(e, data));
        }

        private bool IsDataContainedInList(TDataType data, List<TLibraryEntry> list)
        {
            return IsDataContainedInList(data, list.Select(e => e.Data).ToList());
        }

        private void RemoveOrReassignWrongDataInDictionary()
        {
            // Same removal as RemoveEmptyInDictionary, but it logs only the entries it actually
            // removes.
            EntriesRuntimeDictionary
                .Where(e => e.Value.HasNullProperties())
                .ToList()
                .ForEach(r => Debug.Log(
                    "Removing library entry " + r.Value.ID + " " + r.Value.Name + " " +
                    r.Value.Data + " in " + GetType(),
                    this));

            foreach (var emptyKeyValuePair in EntriesRuntimeDictionary.ToList().Where(e => e.Value.HasNullProperties()))
            {
                EntriesRuntimeDictionary.Remove(emptyKeyValuePair.Key);
            }
        }


        /// <summary>
        /// Without a match and without the default fallback, this gives default(TDataType), which
        /// is null for Unity object types.
        /// </summary>
        public TDataType GetDataByName(string entryName, bool getDefaultOnNull = false)
        {
            var entry = GetLibraryEntryByName(entryName, getDefaultOnNull);
            if (entry != null)
            {
                return entry.Data;
            }

            return default;
        }

        public TDataType GetDataByID(string id, bool getDefaultOnNull = false)
        {
            var entry = GetLibraryEntryByID(id, getDefaultOnNull);
            // Unlike the name lookup, an entry found with empty data also gives
            // default(TDataType).
            if (entry != null && entry.Data != null)
            {
                return entry.Data;
            }

            return default;
        }

        public TDataType GetDefaultData()
        {
            var entry = GetDefaultLibraryEntry();
            if (entry != null && entry.Data != null)
            {
                return entry.GetData();
            }

            return default;
        }

        public TLibraryEntry GetLibraryEntryByIDOrName(string idOrName, bool getDefaultLibraryEntryOnNull = false)
        {
            // Tries ID first and name second, both without the fallback, so a name match still
            // wins over the default entry. Example: "Hero" with no ID match is found by name
            // before getDefaultLibraryEntryOnNull is checked.
            var entry = GetLibraryEntryByID(idOrName);
            if (entry == null)
            {
                entry = GetLibraryEntryByName(idOrName);
            }

            if (entry == null)
            {
                if (getDefaultLibraryEntryOnNull)
                {
                    entry = GetDefaultLibraryEntry();
                }
            }

            return entry;
        }

        public TLibraryEntry GetLibraryEntryByID(string id, bool getDefaultLibraryEntryOnNull = false)
        {
            // Compares after ToLowerInvariant on both sides, so a null id argument or an entry
            // with a null ID throws; the search runs over a copy of the wrapper list.
            var foundEntry = entriesInitializedList.ToList()
                .FirstOrDefault(e => e.ID.ToLowerInvariant() == id.ToLowerInvariant());
            if (foundEntry != null)
            {
                return foundEntry;
            }

            return GetDefaultLibraryEntryIfAllowed(getDefaultLibraryEntryOnNull);
        }

        public TLibraryEntry GetLibraryEntryByName(string entryName, bool getDefaultLibraryEntryOnNull = false)
        {
            // Same case-insensitive comparison as the ID lookup, applied to names, with the same
            // need for non-null names.
            var foundEntry = entriesInitializedList.ToList()
                .FirstOrDefault(e => e.Name.ToLowerInvariant() == entryName.ToLowerInvariant());
            if (foundEntry == null)
            {
                foundEntry = GetDefaultLibraryEntryIfAllowed(getDefaultLibraryEntryOnNull);
            }

            return foundEntry;
        }

        private TLibraryEntry GetDefaultLibraryEntryIfAllowed(bool getDefaultLibraryEntryOnNull = false,
            bool logWarning = false)
        {
            if (getDefaultLibraryEntryOnNull)
            {
                // The warning appears only when logWarning is passed as true; otherwise the
                // fallback happens silently.
                if (logWarning)
                {
                    Debug.LogWarning("Can't find library entry, using default ");
                }

                return GetDefaultLibraryEntry();
            }

            return default;
        }

        public TLibraryEntry GetDefaultLibraryEntry()
        {
            // Unlike the other lookups, this match is case-sensitive and needs the exact name
            // "default"; when it is missing, an error is logged and null is returned.
            var foundEntry = entriesInitializedList.FirstOrDefault(e => e.Name == "default");
            if (foundEntry != null)
            {
                return foundEntry;
            }

            Debug.LogError("Can't find library entry of default in " + GetType());
            return default;
        }
    }
}
