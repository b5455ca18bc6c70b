/*
 * A ScriptableObject listing window prefabs. A lookup by type returns the first prefab whose
 * GameObject has a component of that type, or null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Architecture
{
    [CreateAssetMenu(fileName = "WindowsStock", menuName = "Stocks/WindowsStock")]
    public class WindowsStock : ScriptableObject
    {
        #region Exposed To Editor

        public List<WindowMono> entries;

        #endregion


        public WindowMono GetWindowPrefabByType(System.Type type)
        {
            return entries.Find(e => e.GetComponent(type) != null);
        }
    }
}
