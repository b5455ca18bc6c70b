using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Architecture
{
    /// <summary>
    /// A named input action that reports whether it can fire and shows its keys as text.
    /// </summary>
    public abstract class KeyAction
    {
        /// <summary>
        /// Has no setter and no constructor sets it, so it stays null for every subclass shown.
        /// </summary>
        public string ActionName { get; }
        public abstract bool CanExecute();
        public abstract void Execute();
        public abstract string GetVisibleStringOfKeys(string seperator = " + ");
    }
    
    /// <summary>
    /// Returns true when all keys are pressed
    /// </summary>
    public class KeyboardKeyAction : KeyAction
    {
        private readonly Key[] _keyCodes;
        private readonly Action _callback;

        public KeyboardKeyAction(Action callback,params Key[] keys)
        {
            _keyCodes = keys;
            _callback = callback;
        }
        public override bool CanExecute()
        {
            // Every key must be down and one of them must have gone down this frame, so a held
            // combination fires once; an empty key list never fires.
            return _keyCodes.All(key => Keyboard.current[key].isPressed) &&
                   _keyCodes.Any(key => Keyboard.current[key].wasPressedThisFrame);
        }

        public override void Execute()
        {
            _callback?.Invoke();
        }

        /// <summary>
        /// Joins key names with the separator, e.g. LeftCtrl + S.
        /// </summary>
        public override string GetVisibleStringOfKeys(string seperator = " + ")
        {
            var sb = new StringBuilder();
            foreach (Key keyCode in _keyCodes)
            {
                sb.Append(keyCode);

                // Compares against the last key's value, so a key repeated earlier in the list
                // stops the loop early, e.g. A, B, A gives just "A".
                if (_keyCodes.Last() == keyCode)
                {
                    break;
                }
                
                sb.Append(seperator);
            }

            return sb.ToString();
        }
    }
}
