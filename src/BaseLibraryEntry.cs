/*
 * Holds a typed data object with a name and a random GUID string as its ID, and subclasses supply
 * the default name and extra checks used by HasNullProperties.
 */
using System;

namespace Architecture
{
    [Serializable]
    public abstract class BaseLibraryEntry<T>
    {
        public string Name;
        public string ID;

        public T Data;

        /// <summary>
        /// Returns the default name of the data object.
        /// </summary>
        public abstract string GetDefaultCreationDataTypeName();

        public T GetData()
        {
            return Data;
        }

        public BaseLibraryEntry(object data)
        {
            Data = (T) data;
            // This virtual call runs from the base constructor, so the subclass constructor body
            // has not yet run when it returns the name.
            Name = GetDefaultCreationDataTypeName();
            ID = Guid.NewGuid().ToString();
        }

        public virtual bool HasNullProperties()
        {
            return string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(ID) ||
                   Data == null || HasNullPropertiesInternal();
        }

        public abstract bool HasNullPropertiesInternal();
    }
}
