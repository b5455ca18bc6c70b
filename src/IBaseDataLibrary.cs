/*
 * Declares lookups that return either a library entry or its TDataType data, found by ID or by
 * name, with an optional fallback to a default entry when nothing is found.
 */
namespace Architecture
{
    /// <summary>
    /// The constraint ties TLibraryEntry to BaseLibraryEntry of the same TDataType, so entry and
    /// data lookups share one data type.
    /// </summary>
    public interface IBaseDataLibrary<TDataType, TLibraryEntry> where TLibraryEntry : BaseLibraryEntry<TDataType>
    {
        TDataType GetDataByID(string id, bool getDefaultOnNull = false);
        TDataType GetDataByName(string entryName, bool getDefaultOnNull = false);
        TDataType GetDefaultData();
        TLibraryEntry GetDefaultLibraryEntry();
        TLibraryEntry GetLibraryEntryByID(string id, bool getDefaultLibraryEntryOnNull = false);
        TLibraryEntry GetLibraryEntryByName(string entryName, bool getDefaultLibraryEntryOnNull = false);
    }
}
