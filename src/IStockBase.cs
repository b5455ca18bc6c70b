/*
 * Declares a covariant source of stock entries, looked up by ID with a default fallback or
 * enumerated; out is allowed because entries appear only as return types.
 */
using System.Collections.Generic;

namespace Architecture
{
    public interface IStockBase<out TStockEntry>
    {
        TStockEntry GetLibraryEntryByIDOrDefault(string id, bool useEditorList = false);
        TStockEntry GetDefaultLibraryEntry(bool useEditorList = false);
        IEnumerable<TStockEntry> GetStockEntries();
    }
}
