/*
 * Collects key-action packages in a list and raises OnActionsUpdated after each addition so
 * listeners can reread it.
 */
using System.Collections.Generic;

namespace Architecture
{
public class ActionManager
{
    public List<KeyActionsPackage> KeyActionPackages = new();
    public System.Action OnActionsUpdated;

    public void AddKeyActionsPackage(KeyActionsPackage keyActionsPackage)
    {
        KeyActionPackages.Add(keyActionsPackage);
        OnActionsUpdated?.Invoke();
    }
}
}
