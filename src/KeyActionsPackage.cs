/*
 * A bundle of key actions; Create appends the given actions, keeping earlier ones and duplicates.
 */
using System.Collections.Generic;

namespace Architecture
{
    public class KeyActionsPackage
    {
        public List<KeyAction> _keyActions = new();

        public void Create(params KeyAction[] keyActions)
        {
            _keyActions.AddRange(keyActions);
        }
    }
}
