/*
 * Manages a stack of window layers, oldest first, whose last entry is the current layer. Windows
 * arrive through the public push methods or through MessagePipe push and switch signals, which
 * Initialize subscribes and Dispose releases. A window joins the current layer unless that layer
 * already holds windows and the window is SINGLE, the layer is full, or the type is refused there;
 * then it opens on a new layer. A dismissible push first closes other layers made up only of
 * unimportant windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using JetBrains.Annotations;
using MessagePipe;
using UnityEngine;
using Zenject;

namespace Architecture
{
    public class WindowManager : IInitializable,IDisposable 
    {
        /// <summary>
        /// Raised when a layer is added to or removed from AllActiveLayers, and when a window is
        /// pushed onto a layer or popped off it alone (windows closed with their layer are told by
        /// LayerRemoved).
        /// </summary>
        public Action<WindowsLayer> LayerPushed;
        public Action<WindowsLayer> LayerRemoved;
        public Action<IWindow> WindowPushed;
        public Action<IWindow> WindowRemoved;
        
        /// <summary>
        /// These subscribers are connected in Initialize, which Zenject calls on IInitializable
        /// only after injection has filled them.
        /// </summary>
        [Inject] private ISubscriber<PushWindowSignal> pushWindowSubscriber;
        [Inject] public IPublisher<PushWindowSignal> pushWindowPublisher;
        
        [Inject] private ISubscriber<SwitchWindowSignal> switchWindowSubscriber;

        /// <summary>
        /// Source of window prefabs, looked up by window type.
        /// </summary>
        [Inject] WindowsStock _windowsStock;

        /// <summary>
        /// Ordered oldest to newest; the last layer is current. Changing the list directly skips
        /// the LayerPushed and LayerRemoved events.
        /// </summary>
        public List<WindowsLayer> AllActiveLayers = new ();
        
        /// <summary>
        /// Holds both signal subscriptions; null until Initialize.
        /// </summary>
        private IDisposable _disposable;

        public void Initialize()
        {
            // Both subscriptions go into one bag so a single Dispose ends them.
            var builder = DisposableBag.CreateBuilder();
            pushWindowSubscriber.Subscribe(HandlePushWindowSignal).AddTo(builder);
            switchWindowSubscriber.Subscribe(HandleSwitchWindowSignal).AddTo(builder);
            _disposable = builder.Build();
        }
        
        private void HandlePushWindowSignal(PushWindowSignal pushWindowSignal)
        {
            // onOpenCloseNonImportant becomes the dismissibleWindow argument, so true closes
            // layers of only unimportant windows before placement on every route except a
            // POP_LAYER_STACK_OR_CREATE_LAYER type already on a layer.
            PushWindow(
                pushWindowSignal.typeOfWindowToPush, pushWindowSignal.onOpenCloseNonImportant,
                pushWindowSignal.WindowAgressionEntry, pushWindowSignal.instatiatedInstance);
        }
        
        private void HandleSwitchWindowSignal(SwitchWindowSignal switchWindowSignal)
        {
            var instatiatedInstance = switchWindowSignal.instatiatedInstance;
            // Toggles a window already on a layer: if open it is popped, if closed it is pushed
            // and opened on that layer again; a window on no layer is placed as a new push.
            if (TryGetLayerWithInstance(instatiatedInstance, out var windowsLayer))
            {
                if (instatiatedInstance.GetViewMono().IsOpened())
                {
                    windowsLayer.PopWindow(instatiatedInstance);
                    WindowRemoved?.Invoke(instatiatedInstance);
                    
                    // Popping the last window leaves an empty layer, which is removed and reported
                    // through LayerRemoved.
                    if (windowsLayer.WindowCount == 0)
                    {
                        RemoveLayer(windowsLayer);
                    }
                }
                else
                {
                    PushAndOpenWindow(windowsLayer, instatiatedInstance);
                }
            }
            else
            {
                PushWindow(
                    switchWindowSignal.typeOfWindowToPush, !switchWindowSignal.dismissibleWindow,
                    switchWindowSignal.WindowAgressionEntry, instatiatedInstance);
            }
        }

        /// <summary>
        /// Creates a window of the type only if the current layer lacks one, moving to a new layer
        /// when the window must stand alone, the layer is full, or the type is not allowed there.
        /// </summary>
        public void InstantiateWindowAndPushToCurrentLayer(Type type, bool dismissibleWindow)
        {
            // Fetched before closing, so the exclusion below protects the layer the window will
            // join.
            var layer = GetOrCreateCurrentLayer();

            // The current layer is passed as an exclusion, so every other layer of unimportant
            // windows is closed.
            if (dismissibleWindow)
                CloseAllDismissibleWindows(null, layer);
                
            // If the layer already holds this type, nothing is created or reopened.
            if (layer.TryGetWindowWithType(type,out var window) == false)
            {
                // An empty layer takes any window, skipping the limitation and type checks.
                if (layer.WindowCount > 0)
                {
                    // Reads the prefab's limitation, so a SINGLE window gets its own layer before
                    // any instance exists.
                    if (GetStockWindowLayerSizeLimitationFromType(type) == WindowLayerSizeLimitation.SINGLE)
                    {
                        InstantiateWindowOfTypeOnNewLayer(type, dismissibleWindow);
                        return;
                    }

                    if (layer.HasSpaceForNewWindow() == false || layer.IsAllowedTypeOfWindow(type) == false)
                    {
                        InstantiateWindowOfTypeOnNewLayer(type, dismissibleWindow);
                        return;
                    }
                }
                    
                PushAndOpenWindow(layer, InstantiateWindowOfType(type));
            }
        }

        public WindowLayerSizeLimitation GetStockWindowLayerSizeLimitationFromType(Type type)
        {
            return _windowsStock.GetWindowPrefabByType(type).GetWindowLayerSizeLimitation();
        }

        public WindowMono InstantiateWindowOfType(Type type)
        {
            // Clones the prefab registered for the type and returns its WindowMono component.
            return UnityEngine.Object.Instantiate(_windowsStock.GetWindowPrefabByType(type)).GetComponent<WindowMono>();
        }

        public WindowsLayer GetOrCreateCurrentLayer()
        {
            // The newest layer is the current one; an empty stack gets a new, registered layer.
            if (AllActiveLayers.Count == 0) AddLayer(CreateLayer());
            return AllActiveLayers.Last();
        }

        public void PushWindowOnNewLayer(IWindow window, bool dismissibleWindow)
        {
            // The layer is registered only after the window opens, so WindowPushed fires before
            // LayerPushed and the closing pass, which walks AllActiveLayers, cannot remove the new
            // layer.
            var layer = CreateLayer();
            
            if (dismissibleWindow)
                CloseAllDismissibleWindows(null,layer);
            
            PushAndOpenWindow(layer, window);
            AddLayer(layer);
        }

        public void AddLayer(WindowsLayer windowsLayer)
        {
            // A layer already present is ignored and raises no event.
            if(AllActiveLayers.Contains(windowsLayer) == false)
            {
                AllActiveLayers.Add(windowsLayer);
                LayerPushed?.Invoke(windowsLayer);
            }
        }

        public void RemoveLayer(WindowsLayer windowsLayer)
        {
            // Windows are closed even when the layer is not registered; only a registered layer
            // raises LayerRemoved.
            windowsLayer.PopAndCloseAllWindows();
            if (AllActiveLayers.Remove(windowsLayer))
                LayerRemoved?.Invoke(windowsLayer);
        }

        private void PushAndOpenWindow(WindowsLayer layer, IWindow window)
        {
            // Every push made by this class goes through here, which keeps WindowPushed paired
            // with each opened window.
            layer.PushAndOpenWindow(window);
            WindowPushed?.Invoke(window);
        }

        public void PushWindowToCurrentLayer(IWindow window, bool dismissibleWindow)
        {
            // Unlike the instantiating variant, no duplicate-type check is made, and the
            // limitation is read from the given window itself.
            var layer = GetOrCreateCurrentLayer();
                
            if (dismissibleWindow)
                CloseAllDismissibleWindows(null,layer);
                
            if (layer.WindowCount > 0)
            {
                if (window.GetWindowLayerSizeLimitation() == WindowLayerSizeLimitation.SINGLE)
                {
                    PushWindowOnNewLayer(window, dismissibleWindow);
                    return;
                }
                    
                if (layer.HasSpaceForNewWindow() == false || layer.IsAllowedTypeOfWindow(window.GetType()) == false)
                {
                    PushWindowOnNewLayer(window, dismissibleWindow);
                    return;
                }
            }

            PushAndOpenWindow(layer, window);
        }
            
        /// <summary>
        /// Pushes onto the current layer whatever its size limit or refusals.
        /// </summary>
        public void ForcePushWindowToCurrentLayer(IWindow window) => PushAndOpenWindow(GetOrCreateCurrentLayer(), window);

        public void InstantiateWindowOfTypeOnNewLayer(Type type, bool dismissibleWindow)
        {
            var window = InstantiateWindowOfType(type);
            PushWindowOnNewLayer(window, dismissibleWindow);
        }

        public void PushWindow(Type windowType, bool dismissibleWindow = true,
            WindowAgressionEntry agressionEntry = WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER,
            IWindow instatiatedInstance = null)
        {
            // Example: with layers A, B, C and the type found in A,
            // POP_LAYER_STACK_OR_CREATE_LAYER closes and removes C, then B, leaving A current
            // without pushing anything; a given instance is then ignored.
            switch (agressionEntry)
            {
                case WindowAgressionEntry.JOIN_CURRENT_OR_NEW_LAYER:
                    if (instatiatedInstance != null)
                    {
                        PushWindowToCurrentLayer(instatiatedInstance, dismissibleWindow);
                        break;
                    }
                   
                    InstantiateWindowAndPushToCurrentLayer(windowType,dismissibleWindow);
                    break;
                case WindowAgressionEntry.NEW_LAYER:
                    if (instatiatedInstance != null)
                    {
                        PushWindowOnNewLayer(instatiatedInstance, dismissibleWindow);
                        break;
                    }
                    
                    InstantiateWindowOfTypeOnNewLayer(windowType, dismissibleWindow);
                    break;
                case WindowAgressionEntry.POP_LAYER_STACK_OR_CREATE_LAYER:
                    if (TryGetLayerWithType(windowType, out var windowsLayer))
                    {
                        // A copy is walked newest first so RemoveLayer can shrink AllActiveLayers
                        // during the loop.
                        foreach (var layer in AllActiveLayers.FastReverse().ToList())
                        {
                            if (layer == windowsLayer)
                            {
                                break;
                            }

                            layer.PopAndCloseAllWindows();
                            RemoveLayer(layer);
                        }
                        break;
                    }
                    else
                    {
                        if (instatiatedInstance != null)
                        {
                            PushWindowOnNewLayer(instatiatedInstance, dismissibleWindow);
                            break;
                        }
                    
                        InstantiateWindowOfTypeOnNewLayer(windowType, dismissibleWindow);
                        break;
                    }
                default:
                    // Any value outside the three handled entries throws.
                    throw new Exception("Invalid Aggression Entry");
            }
        }

        /// <summary>
        /// Walks layers newest to oldest. With a limit layer, only layers older than it may close
        /// and the limit itself stays; without one, any layer may close. Layers in
        /// excludeLayersExtra always stay, and a layer closes only if none of its windows is
        /// important, so an empty layer closes too. Example: layers A, B, C, D with limit C: D and
        /// C stay, then B and A close if they hold no important window.
        /// </summary>
        public void CloseAllDismissibleWindows([CanBeNull] WindowsLayer limitToClosingBelowExcludedLayer = default, [CanBeNull] params WindowsLayer[] excludeLayersExtra)
        {
            bool IsPartOfExclude(WindowsLayer l)
            {
                if (excludeLayersExtra.IsNullOrEmpty()) return false;
                return excludeLayersExtra.Any(e => e == l);
            }

            bool canClose = false;
            // Iterates a copy, since closing removes entries from AllActiveLayers.
            foreach (var layer in AllActiveLayers.FastReverse().ToList())
            {
                if (limitToClosingBelowExcludedLayer != null && layer == limitToClosingBelowExcludedLayer)
                {
                    canClose = true;
                    continue;
                }
                
                // Closing tasks
                if (IsPartOfExclude(layer) == false)
                {
                    if (canClose || limitToClosingBelowExcludedLayer == null)
                    {
                        if (layer.allWindows.All(e => e.IsImportant() == false))
                        {
                            layer.PopAndCloseAllWindows();
                            RemoveLayer(layer);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Pushes and opens each given window, raising WindowPushed, but leaves the layer out of
        /// AllActiveLayers; callers register it with AddLayer.
        /// </summary>
        public WindowsLayer CreateLayer(params IWindow[] windows)
        {
            WindowsLayer layer = new WindowsLayer();
            foreach (var window in windows)
            {
                PushAndOpenWindow(layer, window);
            }

            return layer;
        }

        public void PopAndCloseLayerWithWindow(IWindow window)
        {
            // Every layer holding the window is closed; the matches are copied first because
            // PopAndCloseLayer removes from the list being filtered.
            foreach (var layer in AllActiveLayers.Where(e=>e.HasWindow(window)).ToList())
            {
                PopAndCloseLayer(layer);
            }
        }
        
        public void PopAndCloseLayer(WindowsLayer layer)
        {
            layer.PopAndCloseAllWindows();
            RemoveLayer(layer);
        }

        #region SimpleReturningPrimitives
        public bool IsOpen(IWindow window) => window.GetViewMono().IsOpened();
        

        #endregion
        
        public void Dispose()
        {
            // The null check covers Dispose running before Initialize.
            _disposable?.Dispose();
        }
        
        [CanBeNull]
        public bool TryGetLayerWithType(Type type,out WindowsLayer windowsLayer)
        {
            windowsLayer = null;
            // Searches newest first, so the topmost layer holding the type wins; windowsLayer
            // stays null on a miss.
            for (int i = AllActiveLayers.Count - 1; i >= 0; i--)
            {
                if (AllActiveLayers[i].HasWindowWithType(type))
                {
                    windowsLayer = AllActiveLayers[i];
                    return true;
                }
            }

            return false;
        }
        [CanBeNull]
        public bool TryGetLayerWithInstance(IWindow window,out WindowsLayer windowsLayer)
        {
            windowsLayer = null;
            // Same newest-first search, matching the exact window instance.
            for (int i = AllActiveLayers.Count - 1; i >= 0; i--)
            {
                if (AllActiveLayers[i].HasWindow(window))
                {
                    windowsLayer = AllActiveLayers[i];
                    return true;
                }
            }

            return false;
        }
    }
}
