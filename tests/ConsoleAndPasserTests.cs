/*
 * Checks input, logging and event-forwarding components by running them through simulated frames.
 * It covers a key-chord action run each frame, the in-build console's text and the loggers'
 * debug-build rule, and small components that pass engine callbacks on to their UnityEvents and C#
 * events. The console's shown text is read from the last GUI text area it drew.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace Architecture.Tests
{
    public class ConsoleAndPasserTests : EngineTest
    {
        /// <summary>
        /// On each frame, executes every action in the manager's packages whose CanExecute is true.
        /// </summary>
        private class KeyActionRunner : MonoBehaviour
        {
            public ActionManager manager;

            private void Update()
            {
                foreach (var action in manager.KeyActionPackages.SelectMany(p => p._keyActions).Where(a => a.CanExecute())) action.Execute();
            }
        }

        /// <summary>
        /// Minimal SelectableController, so that Select and Deselect can be called on a plain
        /// object.
        /// </summary>
        private class Card : SelectableController
        {
            public override bool IsSelected() => false;
            public override bool CanSelect() => true;
        }

        [Fact]
        public void KeyActionRunsOnceWhenItsLastKeyGoesDownWhileTheOthersAreHeld()
        {
            var manager = new ActionManager();
            int updates = 0, saves = 0;
            manager.OnActionsUpdated += () => updates++;
            var save = new KeyboardKeyAction(() => saves++, Key.LeftCtrl, Key.S);
            var package = new KeyActionsPackage();
            package.Create(save);
            manager.AddKeyActionsPackage(package);
            new GameObject("Input").AddComponent<KeyActionRunner>().manager = manager;

            // Adding the package raises OnActionsUpdated once, and the key string joins the keys
            // with " + ".
            Assert.Equal(1, updates);
            Assert.Equal("LeftCtrl + S", save.GetVisibleStringOfKeys());
            Keyboard.current.Press(Key.LeftCtrl);
            Frames.Step();
            Keyboard.current.Press(Key.S);
            // Holding Ctrl and then pressing S fires once, not on every frame that S stays down.
            Frames.Run(3);
            Assert.Equal(1, saves);
            Keyboard.current.Release(Key.S);
            // Releasing and pressing S again while Ctrl is held fires a second time.
            Keyboard.current.Press(Key.S);
            Frames.Step();
            Assert.Equal(2, saves);
            Keyboard.current.Release(Key.LeftCtrl);
            Keyboard.current.Release(Key.S);
            // S on its own, with Ctrl released, fires nothing.
            Keyboard.current.Press(Key.S);
            Frames.Step();
            Assert.Equal(2, saves);
        }

        [Fact]
        public void ConsoleShowsNewestLogFirstAndLoggerLogsInDebugBuilds()
        {
            var go = new GameObject("Console");
            go.AddComponent<InBuildConsole>();
            Debug.Log("first");
            L.og("second");
            Frames.Step();
            // Both Debug.Log and L.og reach the console, newest first.
            Assert.StartsWith("second\nfirst\n", GUI.LastTextArea);

            Debug.Log(new string('x', 5001));
            Frames.Step();
            // A 5001-character message leaves the shown text at 4000 characters.
            Assert.Equal(4000, GUI.LastTextArea.Length);

            // A message logged while the console object is inactive never appears. One logged
            // while isEditor is true leaves the drawn text unchanged on that frame, but shows once
            // isEditor is false again.
            go.SetActive(false);
            Debug.Log("while off");
            go.SetActive(true);
            Application.isEditor = true;
            Debug.Log("in editor");
            Frames.Step();
            Assert.StartsWith("x", GUI.LastTextArea);
            Application.isEditor = false;
            Frames.Step();
            Assert.StartsWith("in editor\nxxx", GUI.LastTextArea);

            Logs.Clear();
            // With isDebugBuild off, DefaultLogger.Log drops its message, while L.og with a second
            // argument still logs. Once isDebugBuild is back on, DefaultLogger logs too.
            Debug.isDebugBuild = false;
            new DefaultLogger().Log("release");
            L.og("always", null);
            Debug.isDebugBuild = true;
            new DefaultLogger().Log("debug", null);
            Assert.Equal(new[] { "always", "debug" }, Logs.ConvertAll(l => l.message));
        }

        [Fact]
        public void PassersHandOnWhatTheEngineSends()
        {
            var go = new GameObject("Slot");
            var got = new List<object>();
            go.AddComponent<DragPasser>().drag.AddListener(got.Add);
            go.AddComponent<EndDragPasser>().onEndDrag.AddListener(got.Add);
            go.AddComponent<OnDropPasser>().onDrop.AddListener(got.Add);
            go.AddComponent<PointerClickPasser>().onClick.AddListener(got.Add);
            go.AddComponent<PointerEnterPasser>().onEnter.AddListener(got.Add);
            go.AddComponent<PointerExitPasser>().onExit.AddListener(got.Add);
            go.AddComponent<OnMauseEnterPasser>().events.AddListener(() => got.Add("mouse enter"));
            go.AddComponent<OnMauseExitPasser>().events.AddListener(() => got.Add("mouse exit"));
            go.AddComponent<InteractablePasser>().events.AddListener(() => got.Add("interact event"));
            go.GetComponent<InteractablePasser>().OnInteracted += got.Add;
            go.AddComponent<OnDestroyUEMono>().destroyTriggeredUe.AddListener(() => got.Add("destroyed"));
            var card = go.AddComponent<Card>();
            card.Selected += got.Add;
            card.Deselected += g => got.Add("deselected");

            var data = new PointerEventData(null);
            go.GetComponent<IDragHandler>().OnDrag(data);
            go.GetComponent<IEndDragHandler>().OnEndDrag(data);
            go.GetComponent<IDropHandler>().OnDrop(data);
            go.GetComponent<IPointerClickHandler>().OnPointerClick(data);
            go.GetComponent<IPointerEnterHandler>().OnPointerEnter(data);
            go.GetComponent<IPointerExitHandler>().OnPointerExit(data);
            // SendMessage reaches the OnMouseEnter and OnMouseExit methods of the two mouse
            // forwarders.
            go.SendMessage("OnMouseEnter");
            go.SendMessage("OnMouseExit");
            go.GetComponent<IInteractable>().Interact();
            card.Select();
            card.Deselect();
            Object.Destroy(go);
            Frames.Step();
            // Every pointer and drag forwarder passes on the same event data. The interactable
            // raises its UnityEvent before OnInteracted, which carries the object, and Selected
            // carries the object as well. The destroy event comes last, only after the frame step,
            // since Destroy takes effect at frame end.
            Assert.Equal(new object[] { data, data, data, data, data, data, "mouse enter", "mouse exit", "interact event", go, go, "deselected", "destroyed" }, got);
        }
    }
}
