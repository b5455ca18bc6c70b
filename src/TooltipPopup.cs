/*
 * Shows a tooltip panel next to the mouse while ButtonControl is held. Each frame Update raycasts
 * under the cursor, through the UI event system or through physics, and takes the first hit that
 * carries an ITooltipable, directly or via an IReferenceHolder<Transform>. When the target differs
 * from the last one, SetInfo replaces the panel's children with one per entry and the canvas is
 * shown. FollowCursor then places the panel on screen. Releasing the key, or hovering over no
 * tooltip target, hides the panel and forgets the last target.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Architecture
{
    public class TooltipPopup : MonoBehaviour
    {
        /// <summary>
        /// Added to the mouse position before clamping; z is then reset to 0.
        /// </summary>
        [SerializeField] private Vector3       offset;
        /// <summary>
        /// Margin in screen pixels kept between the panel and the screen edges.
        /// </summary>
        [SerializeField] private float         padding;
        /// <summary>
        /// Its active flag is the visibility state, and it must carry the Canvas whose scaleFactor
        /// converts panel size to pixels.
        /// </summary>
        [SerializeField] private GameObject    popupCanvasObject;
        /// <summary>
        /// FollowCursor treats this panel as centred horizontally on its position and extending
        /// upward by its height.
        /// </summary>
        [SerializeField] private RectTransform popupObject;
        
        /// <summary>
        /// Instantiated once per entry: the string prefab must carry a TextMeshProUGUI and the
        /// image prefab an Image.
        /// </summary>
        public GameObject stringItemPrefab;    
        public GameObject imageItemPrefab;    
        public GameObject videoItemPrefab;

        public GameObject contentPanel;

        public ImageLibrary imageLibrary;

        private Canvas                _popupCanvas;
        /// <summary>
        /// Last target shown; content is rebuilt only when the hit target differs, and Hide clears
        /// it.
        /// </summary>
        private ITooltipable          _prevTooltipAble;

        /// <summary>
        /// Ray length, hit buffer size, layers and trigger handling for the physics raycast.
        /// </summary>
        public int RayDistance = 100;
        public int MaxRayResult = 10;
        public LayerMask LayerMask;
        public QueryTriggerInteraction TriggerInteraction;
        public RaycastType RaycastType;
        
        /// <summary>
        /// Read through the legacy Input.GetKey, while the cursor position comes from the Input
        /// System's Mouse.current.
        /// </summary>
        public KeyCode ButtonControl;


        private void Awake()
        {
            _popupCanvas = popupCanvasObject.GetComponent<Canvas>();
        }

        private void Update()
        {
            if (!Input.GetKey(ButtonControl))
            {
                Hide();
                return;
            }

            ITooltipable tooltipAble = null;

            if (RaycastType == RaycastType.EVENT_SYSTEM)
            {
                var hits = RaycastWithEventSystem();
                // No hits at all leave the popup as it was, neither hidden nor moved; only hits
                // without a tooltip target hide it.
                if (hits.Count <= 0)
                {
                    return;
                }

                tooltipAble = HitsToTooltipableFirst(hits);
            }
            else if (RaycastType == RaycastType.PHYSICS)
            {
                var hits = RaycastWithPhysics();
                if (hits.Length == 0)
                {
                    return;
                }

                tooltipAble = HitsToTooltipableFirst(hits);
            }

            // Also reached when RaycastType is neither mode; FollowCursor then returns early
            // because the canvas is inactive.
            if (tooltipAble == null)
            {
                Hide();
            }

            // The same target as last frame only follows the cursor, so children are not rebuilt
            // every frame.
            if (tooltipAble != null && tooltipAble != _prevTooltipAble)
            {
                OnTooltipAbleHit(tooltipAble);
                Show();
                _prevTooltipAble = tooltipAble;
            }

            FollowCursor();
        }

        /// <summary>
        /// Returns the first hit with a tooltip target, so a nearer hit without one does not block
        /// farther ones. The hit's own ITooltipable wins over a referenced one.
        /// </summary>
        [CanBeNull]
        private ITooltipable HitsToTooltipableFirst(RaycastHit[] hits)
        {
            foreach (var raycastHit in hits)
            {
                // Slots past the hit count hold default hits with no transform, so the scan ends
                // there with null.
                if (raycastHit.transform == null)
                {
                    return null;
                }
                var tooltipAble = raycastHit.transform.GetComponent<ITooltipable>();        
                if (tooltipAble != null)
                {
                    return tooltipAble;
                }
                else
                {
                    var tooltipHolderMono = raycastHit.transform.GetComponent<IReferenceHolder<Transform>>();
                    if (tooltipHolderMono != null)
                    {
                        tooltipAble = tooltipHolderMono.GetReference().GetComponent<ITooltipable>();
                    }
                    if (tooltipAble != null)
                    {
                        return tooltipAble;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same search over UI results, in the order RaycastAll returns them.
        /// </summary>
        [CanBeNull]
        private ITooltipable HitsToTooltipableFirst(System.Collections.Generic.List<RaycastResult> hits)
        {
            foreach (var raycastHit in hits)
            {
                if (raycastHit.gameObject.transform == null)
                {
                    return null;
                }
                var tooltipAble = raycastHit.gameObject.transform.GetComponent<ITooltipable>();        
                if (tooltipAble != null)
                {
                    return tooltipAble;
                }
                else
                {
                    var tooltipHolderMono = raycastHit.gameObject.transform.GetComponent<IReferenceHolder<Transform>>();
                    if (tooltipHolderMono != null)
                    {
                        tooltipAble = tooltipHolderMono.GetReference().GetComponent<ITooltipable>();
                    }
                    if (tooltipAble != null)
                    {
                        return tooltipAble;
                    }
                }
            }
            return null;
        }

        private System.Collections.Generic.List<RaycastResult> RaycastWithEventSystem()
        {
            // RaycastAll tests the UI under this pointer position.
            PointerEventData pointerData = new PointerEventData(EventSystem.current)
                                           {
                                                   position = Mouse.current.position.ReadValue()
                                           };
            var raycastResults = new System.Collections.Generic.List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, raycastResults);
            return raycastResults;
        }

        private RaycastHit[] RaycastWithPhysics()
        {
            var screenPointToRay = Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue());
            // The array caps hits at MaxRayResult; results come in no guaranteed order, so they are
            // sorted nearest first.
            RaycastHit[] hits = new RaycastHit[MaxRayResult];
            int count = Physics.RaycastNonAlloc(screenPointToRay, hits, maxDistance: RayDistance, layerMask: LayerMask, queryTriggerInteraction: TriggerInteraction);
            // Only the first count slots are sorted; with MaxRayResult 10 and 3 hits, slots 3 to 9
            // stay default.
            System.Array.Sort(hits, 0, count, System.Collections.Generic.Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance)));
            return hits;
        }

        private ITooltipable RaycastForTooltipAble()
        {
            if (Camera.main == null)
            {
                return null;
            }

            if (Physics.Raycast(Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue()),
                                                out var hit, RayDistance))
            {
                if (hit.transform == null)
                {
                    return null;
                }

                var               tooltipHolderMono = hit.transform.GetComponent<IReferenceHolder<Transform>>();
                if (tooltipHolderMono != null)
                {
                    return tooltipHolderMono.GetReference().GetComponent<ITooltipable>();
                }
                else
                {
                    return  hit.transform.GetComponent<ITooltipable>(); 
                }
            }

            return null;
        }

        private void OnTooltipAbleHit(ITooltipable tooltipAble)
        {
            var tooltipDataContainer = tooltipAble.GetTooltip();
            
            // Content is set before Show, so the canvas appears with the new children already in
            // place.
            SetInfo(tooltipDataContainer);
            Show();

        }

        private void FollowCursor()
        {
            if (!popupCanvasObject.activeSelf)
            {
                return;
            }

            Vector3 position = Mouse.current.position.ReadValue();
            position             += offset;
            position.z           =  0;
            // Half the panel width times scaleFactor is its half-width in pixels. With
            // Screen.width 1920, x 1900, width 200, scale 1 and padding 10, the right edge is
            // 2010, so x moves left by 90 to 1810.
            var rightSideOfScreen = position.x + popupObject.rect.width * _popupCanvas.scaleFactor / 2 + padding;

            var rightSpace = Screen.width - rightSideOfScreen;

            if (rightSpace < 0)
            {
                position.x += rightSpace;
            }

            // The left check runs after the right one, so on a panel wider than the screen the
            // left edge wins.
            var leftSideOfScreen = position.x - popupObject.rect.width *
                                   _popupCanvas.scaleFactor / 2 - padding;

            var leftSpace = 0 - leftSideOfScreen;

            if (leftSpace > 0)
            {
                position.x += leftSpace;
            }

            // Screen y grows upward, so this tests the panel's top edge against the screen top and
            // pulls it down; the bottom edge is not clamped.
            var bottomSpace = Screen.height - (position.y + popupObject.rect.height * _popupCanvas.scaleFactor) - padding;

            if (bottomSpace < 0)
            {
                position.y += bottomSpace;
            }

            popupObject.transform.position = position;
        }

        private void SetInfo(TooltipDataContainer tooltipDataContainer)
        {
            DestroyChildrenWithoutIgnoredLayout();
            foreach (var tooltipData in tooltipDataContainer.TooltipDataItems)
            {
                // Types are compared exactly, so only these two entry classes get a child, and a
                // subclass of either gets none.
                if (tooltipData.GetType() == typeof(StringTooltipItemDataItem))
                {
                    var stringTooltipItemDataItem = tooltipData as StringTooltipItemDataItem;
                    var instantiatedObj =
                            Object.Instantiate(stringItemPrefab, contentPanel.transform)
                                  .GetComponent<TextMeshProUGUI>();
                    
                    // A size of 0 keeps the prefab's font size; text made through the builder uses
                    // 25.
                    if (stringTooltipItemDataItem is { size: not 0 })
                    {
                        instantiatedObj.fontSize = stringTooltipItemDataItem.size;
                    }
                    
                    if (stringTooltipItemDataItem != null)
                    {
                        instantiatedObj.text     = stringTooltipItemDataItem.text;
                    }
                }
                else if(tooltipData.GetType() == typeof(ImageTooltipItemDataItem))
                {
                    var imageTooltipItemDataItem = tooltipData as ImageTooltipItemDataItem;
                    var instantiatedObj =
                            Object.Instantiate(imageItemPrefab, contentPanel.transform)
                                  .GetComponent<Image>();
                    if (imageTooltipItemDataItem != null)
                    {
                        // An entry's own sprite is shown as is; a named one is looked up in the library.
                        var sprite = imageTooltipItemDataItem.GetSprite() ? imageTooltipItemDataItem.GetSprite() : imageLibrary.GetDataByName(imageTooltipItemDataItem.imageName);
                        // Unity's Object bool test also treats a destroyed sprite as missing; a
                        // warning is then logged and the prefab's own sprite stays.
                        if(!sprite)
                            Debug.LogWarning($"couldn't find {imageTooltipItemDataItem.imageName} in the imageLibrary");

                        if (sprite)
                        {
                            instantiatedObj.sprite   = sprite;
                        }
                    }
                }
            }
            
            // Rebuilt at once so popupObject.rect holds the new size before FollowCursor clamps
            // with it.
            LayoutRebuilder.ForceRebuildLayoutImmediate(popupObject);
            
        }

        private void DestroyChildrenWithoutIgnoredLayout()
        {
            // Iterates backwards so indices stay valid; children whose LayoutElement ignores
            // layout are kept as fixed decoration. Destroy waits for the frame's end, so removed
            // children are deactivated first to leave the immediate layout rebuild.
            for (int i = contentPanel.transform.childCount - 1; i >= 0; i--)
            {
                var layoutElement = contentPanel.transform.GetChild(i).GetComponent<LayoutElement>();
                if (layoutElement != null)
                {
                    if (!layoutElement.ignoreLayout)
                    {
                        contentPanel.transform.GetChild(i).gameObject.SetActive(false);
                        Object.Destroy(contentPanel.transform.GetChild(i).gameObject);    
                    }    
                }
                else
                {
                    contentPanel.transform.GetChild(i).gameObject.SetActive(false);
                    Object.Destroy(contentPanel.transform.GetChild(i).gameObject);
                }
            }
        }

        public bool IsVisible()
        {
            // activeSelf reads only this object's own flag, not whether its parents are active.
            return popupCanvasObject.activeSelf;
        }

        private void Show()
        {
            popupCanvasObject.SetActive(true);
            // Rebuilt again after activation, since SetInfo may have run while the canvas was
            // hidden.
            LayoutRebuilder.ForceRebuildLayoutImmediate(popupObject);
        }

        private void Hide()
        {
            // Forgetting the target makes the next hit, even on the same object, rebuild the
            // content.
            _prevTooltipAble = null;
            popupCanvasObject.SetActive(false);

        }
    }
}
