using System.Linq;
using System.Reflection;
using MessagePipe;
using UnityEngine;
using Xunit;
using Zenject;

namespace Architecture.Tests
{
    public class MenuWindow : WindowMono { }
    public class InfoWindow : WindowMono { }
    public class DialogWindow : WindowMono { }
    public class PopupWindow : WindowMono { }

    public class WindowTests : EngineTest
    {
        private readonly WindowsStock _stock = ScriptableObject.CreateInstance<WindowsStock>();
        private readonly WindowManager _manager;
        private readonly IPublisher<PushWindowSignal> _push;
        private readonly IPublisher<SwitchWindowSignal> _switch;

        public WindowTests()
        {
            var container = new DiContainer();
            container.BindInstance(_stock).BindMessageBroker<PushWindowSignal>().BindMessageBroker<SwitchWindowSignal>().BindSingle<WindowManager>();
            container.Initialize();
            _manager = container.Resolve<WindowManager>();
            _push = container.Resolve<IPublisher<PushWindowSignal>>();
            _switch = container.Resolve<IPublisher<SwitchWindowSignal>>();
        }

        internal static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, value);
                return;
            }
        }

        private T Prefab<T>(WindowLayerSizeLimitation limit, bool important = false, params string[] disallow) where T : WindowMono
        {
            var go = GameObject.CreatePrefab(typeof(T).Name);
            var window = go.AddComponent<T>();
            var panel = new GameObject("Panel");
            panel.SetActive(false);
            panel.transform.SetParent(go.transform);
            window.GetComponent<ViewMono>().Panel = panel;
            Set(window, "windowLayerSizeLimitation", limit);
            Set(window, "important", important);
            window.DisallowTypesOnSameLayer.AddRange(disallow);
            _stock.entries.Add(window);
            return window;
        }

        private void Push<T>(WindowAgressionEntry entry, bool closeNonImportant = false, WindowMono instance = null) =>
            _push.Publish(new PushWindowSignal { typeOfWindowToPush = typeof(T), WindowAgressionEntry = entry, onOpenCloseNonImportant = closeNonImportant, instatiatedInstance = instance });

        private string Layers() => string.Join("|", _manager.AllActiveLayers.Select(l => string.Join(",", l.allWindows.Select(w => w.GetType().Name))));

        private static bool Shown(IWindow w) => w.GetViewMono().IsOpened() && w.GetViewMono().Panel.activeSelf;

        [Fact]
        public void PushSignalsPlaceStockWindowsOnLayers()
        {
            var menuPrefab = Prefab<MenuWindow>(WindowLayerSizeLimitation.MULTI);
            Prefab<InfoWindow>(WindowLayerSizeLimitation.MULTI);
            Prefab<DialogWindow>(WindowLayerSizeLimitation.SINGLE);
            Assert.Same(menuPrefab, _stock.GetWindowPrefabByType(typeof(WindowMono)));

            Push<MenuWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER);
            Push<InfoWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER);
            Push<InfoWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER);
            Assert.Equal("MenuWindow,InfoWindow", Layers());
            var menu = _manager.AllActiveLayers[0].allWindows[0];
            Assert.NotSame(menuPrefab, menu);
            Assert.True(Shown(menu));

            Push<DialogWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER);
            Push<MenuWindow>(WindowAgressionEntry.NEW_LAYER);
            Push<InfoWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER);
            Assert.Equal("MenuWindow,InfoWindow|DialogWindow|MenuWindow,InfoWindow", Layers());
            var upper = _manager.AllActiveLayers[2].allWindows.ToList();

            Push<DialogWindow>(WindowAgressionEntry.POP_LAYER_STACK_OR_CREATE_LAYER);
            Assert.Equal("MenuWindow,InfoWindow|DialogWindow", Layers());
            Assert.All(upper, w => Assert.False(w.GetViewMono().IsOpened() || w.GetViewMono().Panel.activeSelf));

            Push<InfoWindow>(WindowAgressionEntry.POP_LAYER_STACK_OR_CREATE_LAYER);
            Assert.Equal("MenuWindow,InfoWindow", Layers());
            Push<MenuWindow>(WindowAgressionEntry.POP_LAYER_STACK_OR_CREATE_LAYER);
            Assert.Equal("MenuWindow,InfoWindow", Layers());
            Push<DialogWindow>(WindowAgressionEntry.POP_LAYER_STACK_OR_CREATE_LAYER);
            Assert.Equal("MenuWindow,InfoWindow|DialogWindow", Layers());

            _switch.Publish(new SwitchWindowSignal { instatiatedInstance = (WindowMono)menu });
            Assert.Equal("InfoWindow|DialogWindow", Layers());
            Assert.False(_manager.IsOpen(menu));
        }

        [Fact]
        public void JoiningRespectsRefusalsSpaceAndImportance()
        {
            var menu = Object.Instantiate(Prefab<MenuWindow>(WindowLayerSizeLimitation.MULTI, true, "popupwindow"));
            var info = Object.Instantiate(Prefab<InfoWindow>(WindowLayerSizeLimitation.DOUBLE));
            var popupPrefab = Prefab<PopupWindow>(WindowLayerSizeLimitation.MULTI);
            var popup = Object.Instantiate(popupPrefab);
            var popup2 = Object.Instantiate(popupPrefab);
            var dialog = Object.Instantiate(Prefab<DialogWindow>(WindowLayerSizeLimitation.SINGLE));

            Push<MenuWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER, instance: menu);
            Push<PopupWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER, instance: popup);
            Push<InfoWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER, instance: info);
            Push<PopupWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER, instance: popup2);
            _manager.PushWindow(typeof(DialogWindow), false, instatiatedInstance: dialog);
            Assert.Equal("MenuWindow|PopupWindow,InfoWindow|PopupWindow|DialogWindow", Layers());

            _manager.PopAndCloseLayerWithWindow(dialog);
            Assert.Equal("MenuWindow|PopupWindow,InfoWindow|PopupWindow", Layers());
            Assert.False(_manager.IsOpen(dialog));

            Push<InfoWindow>(WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER, true);
            Assert.Equal("MenuWindow|PopupWindow,InfoWindow", Layers());
            Assert.Same(popup2, _manager.AllActiveLayers[1].allWindows[0]);
            Assert.True(_manager.IsOpen(menu) && _manager.IsOpen(popup2));
            Assert.False(_manager.IsOpen(popup) || _manager.IsOpen(info));
        }

        [Fact]
        public void SwitchSignalTogglesAnInstance()
        {
            var menu = Object.Instantiate(Prefab<MenuWindow>(WindowLayerSizeLimitation.MULTI));
            var info = Object.Instantiate(Prefab<InfoWindow>(WindowLayerSizeLimitation.MULTI));
            void Switch(WindowMono w) => _switch.Publish(new SwitchWindowSignal { typeOfWindowToPush = w.GetType(), dismissibleWindow = true, instatiatedInstance = w });

            Switch(menu);
            Switch(info);
            Assert.Equal("MenuWindow,InfoWindow", Layers());
            Assert.True(Shown(menu) && Shown(info));

            info.GetViewMono().CloseInstantly();
            Switch(info);
            Assert.Equal("MenuWindow,InfoWindow", Layers());
            Assert.True(Shown(info));

            Switch(menu);
            Assert.Equal("InfoWindow", Layers());
            Assert.False(menu.GetViewMono().IsOpened() || menu.GetViewMono().Panel.activeSelf);
            Switch(info);
            Assert.Empty(_manager.AllActiveLayers);
            Switch(menu);
            Assert.Equal("MenuWindow", Layers());
            Assert.True(Shown(menu));
        }
    }
}
