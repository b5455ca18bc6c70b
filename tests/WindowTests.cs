/*
 * Tests the window layer system and the views it drives. WindowTests builds a Zenject container
 * holding the WindowsStock, message brokers for push and switch signals, and one WindowManager. It
 * registers window prefabs in the stock, pushes windows by type or instance through signals or
 * direct calls, and renders the resulting stack with Layers. ViewTests builds ViewMono objects
 * with a panel and a blocker, optionally with DOTween or compound open and close players. It steps
 * frames to check positions, active flags and the recorded state transitions, and finally links a
 * view to a toggle through a notifier.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DG.Tweening;
using MessagePipe;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static Architecture.WindowAgressionEntry;
using static Architecture.WindowLayerSizeLimitation;
using static Cysharp.Threading.Tasks.UniTaskStatus;

namespace Architecture.Tests
{
    /// <summary>
    /// Empty subclasses told apart only by type, which is what the stock, the layers and the
    /// disallow lists match on.
    /// </summary>
    public class MenuWindow : WindowMono { }
    public class InfoWindow : WindowMono { }
    public class DialogWindow : WindowMono { }
    public class PopupWindow : WindowMono { }

    public class WindowTests : EngineTest
    {
        private readonly WindowsStock _stock = ScriptableObject.CreateInstance<WindowsStock>();
        private readonly DiContainer _container = new DiContainer();
        private readonly WindowManager _manager;

        public WindowTests()
        {
            _container.BindInstance(_stock).BindMessageBroker<PushWindowSignal>().BindMessageBroker<SwitchWindowSignal>().BindSingle<WindowManager>();
            _container.Initialize();
            _manager = _container.Resolve<WindowManager>();
        }

        /// <summary>
        /// Resolves the publisher from the container on each call. Push below uses the manager's
        /// own pushWindowPublisher instead.
        /// </summary>
        private void Publish<T>(T message) => _container.Resolve<IPublisher<T>>().Publish(message);

        /// <summary>
        /// Creates a prefab named after T, gives its ViewMono a Panel child, and sets the layer
        /// size limit, importance and refused type names. It then adds the prefab to the stock in
        /// call order.
        /// </summary>
        private T Prefab<T>(WindowLayerSizeLimitation limit, bool important = false, params string[] disallow) where T : WindowMono
        {
            var go = GameObject.CreatePrefab(typeof(T).Name);
            var window = go.AddComponent<T>();
            window.GetComponent<ViewMono>().Panel = ViewTests.Child(go, "Panel");
            Set(window, "windowLayerSizeLimitation", limit, "important", important);
            // Names are given in lower case, such as "popupwindow", and the joining test expects
            // MenuWindow to refuse PopupWindow with it.
            window.DisallowTypesOnSameLayer.AddRange(disallow);
            _stock.entries.Add(window);
            return window;
        }

        /// <summary>
        /// Defaults to JOIN_CURRENT_OR_NEW_LAYER without closing non-important windows. When
        /// instance is null, a window still appears, built from T's stock entry.
        /// </summary>
        private void Push<T>(WindowAgressionEntry entry = JOIN_CURRENT_OR_NEW_LAYER, bool closeNonImportant = false, WindowMono instance = null) =>
            _manager.pushWindowPublisher.Publish(new PushWindowSignal { typeOfWindowToPush = typeof(T), WindowAgressionEntry = entry, onOpenCloseNonImportant = closeNonImportant, instatiatedInstance = instance });

        /// <summary>
        /// Layers run first to last joined by "|", with the windows in each layer joined by ",";
        /// for example, "MenuWindow,InfoWindow|DialogWindow" is two layers.
        /// </summary>
        private string Layers() => string.Join("|", _manager.AllActiveLayers.Select(l => string.Join(",", l.allWindows.Select(w => w.GetType().Name))));

        /// <summary>
        /// Returns the view's open state when it agrees with the panel's active flag and null when
        /// they disagree, so one assertion checks both.
        /// </summary>
        private static bool? Shown(IWindow w) => w.GetViewMono().IsOpened() == w.GetViewMono().Panel.activeSelf ? w.GetViewMono().IsOpened() : null;

        /// <summary>
        /// MULTI lets Menu and Info share a layer, a second InfoWindow push adds nothing, and
        /// SINGLE sends Dialog to its own layer. NEW_LAYER starts a third layer.
        /// POP_LAYER_STACK_OR_CREATE_LAYER removes the layers above the nearest layer holding that
        /// type and closes their windows, or pushes a new layer when none holds it.
        /// </summary>
        [Fact]
        public void PushSignalsPlaceStockWindowsOnLayers()
        {
            var menuPrefab = Prefab<MenuWindow>(MULTI);
            Prefab<InfoWindow>(MULTI);
            Prefab<DialogWindow>(SINGLE);
            // All three prefabs derive from WindowMono, and the lookup by the base type returns
            // menuPrefab, the first one registered.
            Assert.Same(menuPrefab, _stock.GetWindowPrefabByType(typeof(WindowMono)));

            Push<MenuWindow>();
            Push<InfoWindow>();
            Push<InfoWindow>();
            Assert.Equal("MenuWindow,InfoWindow", Layers());
            var menu = _manager.AllActiveLayers[0].allWindows[0];
            Assert.Equal(true, Shown(menu));

            Push<DialogWindow>();
            Push<MenuWindow>(NEW_LAYER);
            Push<InfoWindow>();
            Assert.Equal("MenuWindow,InfoWindow|DialogWindow|MenuWindow,InfoWindow", Layers());
            var upper = _manager.AllActiveLayers[2].allWindows.ToList();

            // The nearest layer holding DialogWindow is the second, so the third layer is removed
            // and its Menu and Info are shown closed.
            Push<DialogWindow>(POP_LAYER_STACK_OR_CREATE_LAYER);
            Assert.Equal("MenuWindow,InfoWindow|DialogWindow", Layers());
            Assert.All(upper, w => Assert.Equal(false, Shown(w)));

            // The first layer holds InfoWindow, so Dialog's layer goes. The next Dialog push finds
            // no layer holding it and creates one.
            Push<InfoWindow>(POP_LAYER_STACK_OR_CREATE_LAYER);
            Assert.Equal("MenuWindow,InfoWindow", Layers());
            Push<DialogWindow>(POP_LAYER_STACK_OR_CREATE_LAYER);
            Assert.Equal("MenuWindow,InfoWindow|DialogWindow", Layers());

            // Switching the opened menu removes it from its layer and leaves Info there alone.
            Publish(new SwitchWindowSignal { instatiatedInstance = (WindowMono)menu });
            Assert.Equal("InfoWindow|DialogWindow", Layers());
            Assert.False(_manager.IsOpen(menu));
        }

        /// <summary>
        /// Menu is important, MULTI and refuses popupwindow; Info is DOUBLE; Popup is MULTI; Dialog
        /// is SINGLE. The pushed PopupWindow cannot join Menu and gets its own layer, and Info
        /// joins it. popup2, a separate instance, does not join that two-window layer and starts a
        /// third. The direct PushWindow call puts Dialog on a fourth.
        /// </summary>
        [Fact]
        public void JoiningRespectsRefusalsSpaceAndImportance()
        {
            var menu = Object.Instantiate(Prefab<MenuWindow>(MULTI, true, "popupwindow"));
            var info = Object.Instantiate(Prefab<InfoWindow>(DOUBLE));
            var popupPrefab = Prefab<PopupWindow>(MULTI);
            var popup2 = Object.Instantiate(popupPrefab);
            var dialog = Object.Instantiate(Prefab<DialogWindow>(SINGLE));

            Push<MenuWindow>(instance: menu);
            Push<PopupWindow>();
            var popup = _manager.AllActiveLayers[1].allWindows[0];
            Push<InfoWindow>(instance: info);
            Push<PopupWindow>(instance: popup2);
            _manager.PushWindow(typeof(DialogWindow), false, instatiatedInstance: dialog);
            Assert.Equal("MenuWindow|PopupWindow,InfoWindow|PopupWindow|DialogWindow", Layers());

            // Removes only the layer holding dialog and closes dialog.
            _manager.PopAndCloseLayerWithWindow(dialog);
            Assert.Equal("MenuWindow|PopupWindow,InfoWindow|PopupWindow", Layers());
            Assert.False(_manager.IsOpen(dialog));

            // With closeNonImportant, the expected result keeps the important menu and popup2 open
            // while popup and info are closed, leaving two layers.
            Push<InfoWindow>(closeNonImportant: true);
            Assert.Equal("MenuWindow|PopupWindow,InfoWindow", Layers());
            Assert.True(_manager.IsOpen(menu) && _manager.IsOpen(popup2));
            Assert.False(_manager.IsOpen(popup) || _manager.IsOpen(info));
        }

        /// <summary>
        /// Switch signals with dismissibleWindow set push an instance that is closed or absent and
        /// remove one that is open. Switching info after CloseInstantly reopens it in place, so
        /// WindowPushed fires for it twice without a new layer. Removing a layer's last window also
        /// removes the layer, and the next switch builds a fresh one; told records the exact event
        /// order.
        /// </summary>
        [Fact]
        public void SwitchSignalTogglesAnInstanceAndTheManagerTellsOfLayersAndWindows()
        {
            var menu = Object.Instantiate(Prefab<MenuWindow>(MULTI));
            var info = Object.Instantiate(Prefab<InfoWindow>(MULTI));
            void Switch(WindowMono w) => Publish(new SwitchWindowSignal { dismissibleWindow = true, instatiatedInstance = w });
            var told = new List<string>();
            _manager.LayerPushed += _ => told.Add("+layer");
            _manager.LayerRemoved += _ => told.Add("-layer");
            _manager.WindowPushed += w => told.Add("+" + w.GetType().Name);
            _manager.WindowRemoved += w => told.Add("-" + w.GetType().Name);

            Switch(menu);
            Switch(info);
            Assert.Equal("MenuWindow,InfoWindow", Layers());
            Assert.True(Shown(menu) == true && Shown(info) == true);

            info.GetViewMono().CloseInstantly();
            Switch(info);
            Assert.Equal("MenuWindow,InfoWindow", Layers());
            Assert.Equal(true, Shown(info));

            Switch(menu);
            Assert.Equal("InfoWindow", Layers());
            Assert.Equal(false, Shown(menu));
            Switch(info);
            Assert.Empty(_manager.AllActiveLayers);
            Switch(menu);
            Assert.Equal("MenuWindow", Layers());
            Assert.Equal(true, Shown(menu));
            Assert.Equal(new[] { "+layer", "+MenuWindow", "+InfoWindow", "+InfoWindow", "-MenuWindow", "-InfoWindow", "-layer", "+layer", "+MenuWindow" }, told);
        }
    }

    /// <summary>
    /// Each test builds a ViewMono whose Panel starts at Hidden (0, -100, 0) and records each state
    /// change as "from&gt;to" in _states.
    /// </summary>
    public class ViewTests : EngineTest
    {
        private static readonly Vector3 Hidden = new Vector3(0, -100, 0);
        private readonly List<string> _states = new List<string>();
        private GameObject _root, _panel, _blocker;

        /// <summary>
        /// Returns an inactive child; WindowTests.Prefab uses it as well.
        /// </summary>
        internal static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>
        /// Each call replaces _root, _panel and _blocker, so later assertions refer to the most
        /// recent view. The root stays inactive until the caller activates it.
        /// </summary>
        private ViewMono View()
        {
            _root = new GameObject("View");
            _root.SetActive(false);
            var view = _root.AddComponent<ViewMono>();
            view.Panel = _panel = Child(_root, "Panel");
            view.BlockerImagePanel = _blocker = Child(_root, "Blocker");
            _panel.transform.localPosition = Hidden;
            view.StateChanged += (from, to) => _states.Add($"{from}>{to}");
            return view;
        }

        /// <summary>
        /// The open tween, with no target set, ends at the origin. The close tween is relative with
        /// target Hidden, so it moves the panel 100 down from wherever it is. This is why an
        /// interrupted open followed by a close ends at stoppedAt - 100 rather than at Hidden.
        /// </summary>
        private ViewMono SlidingView()
        {
            var view = View();
            var open = _root.AddComponent<DOTweenAnimationPlayerMono>();
            var close = _root.AddComponent<DOTweenAnimationPlayerMono>();
            open.traformTarget = close.traformTarget = _panel.transform;
            open.duration = close.duration = 0.5f;
            close.Relative = true;
            close.targetPosition = Hidden;
            (view.OpenAnimationPlayerMono, view.CloseAnimationPlayerMono) = (open, close);
            _root.SetActive(true);
            return view;
        }

        private Vector3 Pos => _panel.transform.localPosition;
        private float Y => Pos.y;

        /// <summary>
        /// OpenAsync activates the panel and blocker at once. After 15 frames the panel sits
        /// between -90 and -10, and it ends at the origin. Closing moves it from 0 by -100 back to
        /// Hidden and deactivates both objects.
        /// </summary>
        [Fact]
        public void ViewSlidesOpenAndClosed()
        {
            var view = SlidingView();

            var opening = view.OpenAsync();
            Assert.True(_panel.activeSelf && _blocker.activeSelf);
            Frames.Run(15);
            Assert.InRange(Y, -90f, -10f);
            Assert.True(Frames.RunUntil(() => opening.Status == Succeeded, 40));
            Assert.True(Pos == Vector3.zero);

            var closing = view.CloseAsync();
            Assert.True(Frames.RunUntil(() => closing.Status == Succeeded, 40));
            Assert.False(_panel.activeSelf || _blocker.activeSelf);
            Assert.True(Pos == Hidden);
            Assert.Equal(new[] { "CLOSED>OPENING", "OPENING>OPENED", "OPENED>CLOSING", "CLOSING>CLOSED" }, _states);
        }

        /// <summary>
        /// A second OpenAsync joins the first: the states show one OPENING, and both tasks succeed
        /// once the close finishes. CloseAsync stops the open tween where it is, so the close
        /// starts at stoppedAt and ends 100 lower.
        /// </summary>
        [Fact]
        public void NewerRequestOverridesSkipEndsAndAnInstantSwitchSkipsThePlayer()
        {
            var view = SlidingView();
            var opening = view.OpenAsync();
            var openingAgain = view.OpenAsync();
            Frames.Run(15);
            float stoppedAt = Y;

            var closing = view.CloseAsync();
            Assert.Equal(stoppedAt, Y);
            Frames.Run(3);
            Assert.Equal(ViewState.CLOSING, view.CurrentState);
            Assert.True(Frames.RunUntil(() => closing.Status == Succeeded, 40));
            Frames.Step();
            Assert.True(opening.Status == Succeeded && openingAgain.Status == Succeeded);
            Assert.Equal(stoppedAt - 100f, Y, 3);
            Assert.Equal(new[] { "CLOSED>OPENING", "OPENING>CLOSING", "CLOSING>CLOSED" }, _states);

            // From CLOSED, SwitchStateAsync opens. SkipAnimation jumps straight to OPENED at the
            // origin, and the task completes on the next frame.
            var switching = view.SwitchStateAsync();
            Frames.Run(5);
            view.SkipAnimation();
            Assert.Equal(ViewState.OPENED, view.CurrentState);
            Assert.True(Pos == Vector3.zero);
            Frames.Step();
            Assert.Equal(Succeeded, switching.Status);
            view.SwitchStateAsync();
            Assert.True(Frames.RunUntil(() => view.CurrentState == ViewState.CLOSED, 40));

            view.OpenAsync();
            Frames.Run(5);
            float interruptedAt = Y;
            // Interrupts the running open, leaving state CLOSED and both objects inactive. The
            // instant switch reopens without playing anything, and the panel stays at
            // interruptedAt, so the stopped tween does not resume.
            view.CloseInstantly();
            Assert.Equal(ViewState.CLOSED, view.CurrentState);
            Assert.False(_panel.activeSelf || _blocker.activeSelf);
            view.SwitchStateInstantly();
            Assert.Equal(ViewState.OPENED, view.CurrentState);
            Assert.True(_panel.activeSelf && _blocker.activeSelf);
            Frames.Run(5);
            Assert.Equal(interruptedAt, Y);

            // A second view without players. With ActiveOnClose, the panel stays active when
            // closed while the blocker is turned off.
            var still = View();
            still.ActiveOnClose = true;
            _root.SetActive(true);
            still.OpenInstantly();
            Assert.True(still.IsOpened() && _panel.activeSelf && _blocker.activeSelf);
            still.CloseInstantly();
            Assert.True(still.CurrentState == ViewState.CLOSED && _panel.activeSelf && !_blocker.activeSelf);
        }

        /// <summary>
        /// A state set to OPENED before activation counts as already open, so CloseAsync with no
        /// players completes within one frame.
        /// </summary>
        [Fact]
        public void AViewSetOpenClosesOnItsFirstRequest()
        {
            var view = View();
            view.CurrentState = ViewState.OPENED;
            _root.SetActive(true);

            var closing = view.CloseAsync();
            Frames.Step();
            Assert.Equal(Succeeded, closing.Status);
            Assert.Equal(ViewState.CLOSED, view.CurrentState);
        }

        /// <summary>
        /// After a cancel through the token mid-play, a new play starts from the stopped position
        /// and still covers the full relative -100.
        /// </summary>
        [Fact]
        public void ATweenPlayerCancelledByItsTokenPlaysAgain()
        {
            var view = SlidingView();
            var player = (DOTweenAnimationPlayerMono)view.CloseAnimationPlayerMono;
            var cts = new CancellationTokenSource();
            player.PlayAsync(cts.Token);
            Frames.Run(10);
            cts.Cancel();
            Frames.Step();
            float stoppedAt = Y;

            var again = player.PlayAsync(default);
            Assert.True(Frames.RunUntil(() => again.Status == Succeeded, 60));
            Assert.Equal(stoppedAt - 100f, Y, 3);
        }

        /// <summary>
        /// The open compound player runs the DOTweenAnimation whose id is "in". The close player
        /// triggers "Hide" on the Animator immediately and keeps the view CLOSING for its
        /// AnimationSecTimer of 0.5 s. SkipAnimation ends an open at once.
        /// </summary>
        [Fact]
        public void CompoundPlayersRestartTweenOrPlayAnimatorStateAndStopAnInterruptedTween()
        {
            var view = View();
            var tween = _root.AddComponent<DOTweenAnimation>();
            tween.id = "in";
            tween.target = _panel.transform;
            tween.duration = 0.5f;
            var open = _root.AddComponent<CompoundAnimationPlayerMono>();
            open.DoTweenAnimation = tween;
            open.DoTweenId = "in";
            var animator = _root.AddComponent<Animator>();
            var close = _root.AddComponent<CompoundAnimationPlayerMono>();
            close.AnimationPlayerHandlingType = AnimationPlayerHandlingType.ANIMATOR;
            close.Animator = animator;
            close.AnimationHashTrigger = "Hide";
            close.AnimationSecTimer = 0.5f;
            (view.OpenAnimationPlayerMono, view.CloseAnimationPlayerMono) = (open, close);
            _root.SetActive(true);

            view.OpenAsync();
            Frames.Run(15);
            Assert.InRange(Y, -90f, -10f);
            Assert.True(Frames.RunUntil(() => view.CurrentState == ViewState.OPENED, 40));
            Assert.True(Pos == Vector3.zero);

            view.CloseAsync();
            Assert.Equal("Hide", animator.playedState);
            Frames.Run(20);
            Assert.Equal(ViewState.CLOSING, view.CurrentState);
            Assert.True(Frames.RunUntil(() => view.CurrentState == ViewState.CLOSED, 20));

            view.OpenAsync();
            view.SkipAnimation();
            Assert.Equal(ViewState.OPENED, view.CurrentState);
            Assert.True(Pos == Vector3.zero);

            // A one-second tween to (0, -300, 0) becomes the close player. Reopening after 10
            // frames leaves the panel at the origin 60 frames later, so the interrupted tween is
            // not left running. StopAnimation(true) jumps a running tween to its end value and
            // clears Animating.
            var outTween = _root.AddComponent<DOTweenAnimation>();
            outTween.id = "out";
            outTween.target = _panel.transform;
            outTween.duration = 1f;
            outTween.endValueV3 = new Vector3(0, -300, 0);
            var slide = _root.AddComponent<CompoundAnimationPlayerMono>();
            slide.DoTweenAnimation = outTween;
            slide.DoTweenId = "out";
            view.CloseAnimationPlayerMono = slide;
            view.CloseAsync();
            Frames.Run(10);
            view.OpenAsync();
            Assert.True(Frames.RunUntil(() => view.CurrentState == ViewState.OPENED, 40));
            Frames.Run(60);
            Assert.True(Pos == Vector3.zero);

            slide.PlayAsync(default);
            Frames.Run(5);
            slide.StopAnimation(true);
            Assert.True(Pos == new Vector3(0, -300, 0));
            Assert.False(slide.Animating);
        }

        /// <summary>
        /// While the view is opening, the toggle is off and its label hidden. Once open, it shows
        /// the on sprite in green and the on text wrapped in bold tags. After closing, it shows the
        /// off sprite in red and the plain off text.
        /// </summary>
        [Fact]
        public void ToggleFollowsViewState()
        {
            var view = SlidingView();
            var go = new GameObject("Toggle");
            go.SetActive(false);
            var toggle = go.AddComponent<ToggleTextSpriteMonoUI>();
            var image = Child(go, "Icon").AddComponent<Image>();
            var label = Child(go, "Label").AddComponent<TextMeshProUGUI>();
            Sprite on = new Sprite(), off = new Sprite();
            WindowTests.Set(toggle, "_stateImage", image, "onStateSprite", on, "offStateSprite", off, "stateTMP", label,
                "onStateText", "Shown", "offStateText", "Hidden", "onStateImageColor", Color.green, "offStateImageColor", Color.red);
            WindowTests.Set(go.AddComponent<ViewStateToToggleTextSpriteMonoNotifier>(), "_viewMono", view);
            go.SetActive(true);

            view.OpenAsync();
            Frames.Step();
            Assert.False(toggle.IsOn() || label.gameObject.activeSelf);
            Assert.True(Frames.RunUntil(() => toggle.IsOn(), 40));
            Assert.True(label.text == "<b>Shown</b>" && label.gameObject.activeSelf);
            Assert.Same(on, image.sprite);
            Assert.Equal(Color.green, image.color);

            view.CloseAsync();
            Assert.True(Frames.RunUntil(() => !toggle.IsOn(), 40));
            Assert.Equal("Hidden", label.text);
            Assert.Same(off, image.sprite);
            Assert.Equal(Color.red, image.color);
        }
    }
}
