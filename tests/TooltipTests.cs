/*
 * Exercises the tooltip system end to end: the builder and factory that produce
 * TooltipDataContainer items, the TooltipDataHolderMono that merges default and runtime values,
 * and the TooltipPopup that shows items for whatever is under the pointer. BuildPopup assembles a
 * popup hierarchy and a one-entry image library. Holder, DataSource and RefHolder supply tooltip
 * data. Frame drives one engine frame with a chosen key state and mouse position. Shown flattens
 * the popup's content children into one string, so assertions can compare the rendered items, font
 * sizes and sprites in order.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Architecture.Tests
{
    /// <summary>
    /// Lets an object with no data of its own lead to the object that has it. The tests put it on a
    /// collider or UI element, point target at the real source, and expect that source's tooltip to
    /// be shown.
    /// </summary>
    public class RefHolder : MonoBehaviour, IReferenceHolder<Transform>
    {
        public Transform target;
        public Transform GetReference() => target;
    }

    /// <summary>
    /// Returns whatever container a test assigns to data. This lets a test show factory-built
    /// content, including an image name that the library lacks.
    /// </summary>
    public class DataSource : MonoBehaviour, ITooltipable
    {
        public TooltipDataContainer data;
        public TooltipDataContainer GetTooltip() => data;
        public GameObject GetGameObject() => gameObject;
    }

    public class TooltipTests : EngineTest
    {
        /// <summary>
        /// This sprite is the only image library entry, so image items named "shield" resolve to it
        /// while any other name, such as "missing", does not.
        /// </summary>
        private readonly Sprite _shield = new Sprite { name = "shield" };
        private TooltipPopup _popup;
        private RectTransform _popupRect;
        private Transform _content;

        /// <summary>
        /// Objects start inactive so components can be added and configured before they activate.
        /// Callers switch them on when ready.
        /// </summary>
        private static GameObject Make(string name, Transform parent, Vector3 position, params System.Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var c in components) go.AddComponent(c);
            go.transform.SetParent(parent);
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// Builds Canvas &gt; PopupCanvas &gt; Popup &gt; Content, with the TooltipPopup on the
        /// root and a popup rectangle of 100 by 50 before scaling. It then wires the references and
        /// input settings into the popup.
        /// </summary>
        private void BuildPopup(RaycastType kind, Vector3 offset, float padding = 0, float scale = 1)
        {
            // Fixed so the clamping test can measure positions against the right and top edges at
            // 1920 and 1080.
            Screen.width = 1920;
            Screen.height = 1080;
            var library = ScriptableObject.CreateInstance<ImageLibrary>();
            library.entries = new List<Sprite> { _shield };
            library.OnValidate();

            // The text prefab's font size of 18 is what the popup shows for string items whose
            // size is 0, which is the case for factory-built items.
            var text = GameObject.CreatePrefab("Text");
            text.AddComponent<RectTransform>();
            text.AddComponent<TextMeshProUGUI>().fontSize = 18;
            var image = GameObject.CreatePrefab("Image");
            image.AddComponent<RectTransform>();
            image.AddComponent<Image>();

            var root = Make("Canvas", null, Vector3.zero, typeof(RectTransform), typeof(Canvas), typeof(TooltipPopup));
            var popupCanvas = Make("PopupCanvas", root.transform, Vector3.zero, typeof(RectTransform), typeof(Canvas));
            popupCanvas.GetComponent<Canvas>().scaleFactor = scale;
            _popupRect = (RectTransform)Make("Popup", popupCanvas.transform, Vector3.zero, typeof(RectTransform), typeof(Image)).transform;
            _popupRect.sizeDelta = new Vector2(100, 50);
            _content = Make("Content", _popupRect, Vector3.zero, typeof(RectTransform)).transform;
            // Frame has ignoreLayout set while Old and Old2 do not. The assertions expect Frame to
            // stay first in the content and the other two to be gone once items are shown.
            Make("Frame", _content, Vector3.zero, typeof(LayoutElement)).GetComponent<LayoutElement>().ignoreLayout = true;
            Make("Old", _content, Vector3.zero, typeof(LayoutElement));
            Make("Old2", _content, Vector3.zero, typeof(TextMeshProUGUI));
            // Passing true includes inactive descendants, so every object Make left inactive under
            // the popup, Content's children included, is switched on.
            foreach (Transform t in _popupRect.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(true);

            _popup = root.GetComponent<TooltipPopup>();
            Set(_popup, "offset", offset);
            Set(_popup, "padding", padding);
            Set(_popup, "popupCanvasObject", popupCanvas);
            Set(_popup, "popupObject", _popupRect);
            _popup.stringItemPrefab = text;
            _popup.imageItemPrefab = image;
            _popup.contentPanel = _content.gameObject;
            _popup.imageLibrary = library;
            // ButtonControl matches the key Frame presses. LayerMask 1 selects only layer 0, which
            // the physics test relies on to ignore its object on layer 3.
            _popup.RaycastType = kind;
            _popup.ButtonControl = KeyCode.LeftControl;
            _popup.LayerMask = 1;
            root.SetActive(true);
        }

        /// <summary>
        /// Adds a holder with the given default title and description, then activates the object so
        /// the holder is live on the next frame.
        /// </summary>
        private static TooltipDataHolderMono Holder(GameObject go, string title, string description)
        {
            var holder = go.AddComponent<TooltipDataHolderMono>();
            Set(holder, "DefaultTitle", title);
            Set(holder, "DefaultDescription", description);
            go.SetActive(true);
            return holder;
        }

        /// <summary>
        /// With key false, the popup is expected to hide even while the pointer is over a tooltip
        /// source.
        /// </summary>
        private static void Frame(float x, float y, bool key = true)
        {
            Input.SetKey(KeyCode.LeftControl, key);
            UnityEngine.InputSystem.Mouse.current.SetPosition(new Vector2(x, y));
            Frames.Step();
        }

        /// <summary>
        /// Each content child becomes text@fontSize for text, "img:" plus the sprite name for
        /// images (empty after the colon when no sprite resolved), or its own name otherwise. For
        /// example, the Sword holder yields "Frame Sword@25 Sharp@25 img:sword".
        /// </summary>
        private string Shown() => string.Join(" ", _content.Cast<Transform>().Select(c =>
            c.GetComponent<TextMeshProUGUI>() is { } t ? t.text + "@" + t.fontSize
            : c.GetComponent<Image>() is { } i ? "img:" + (i.sprite ? i.sprite.name : "") : c.name));

        /// <summary>
        /// Counts only the warning for the image name "missing", so the test can tell how many
        /// times the badge's tooltip looked that name up.
        /// </summary>
        private int Warnings => Logs.Count(l => l.type == LogType.Warning && l.message == "couldn't find missing in the imageLibrary");

        /// <summary>
        /// The builder drops items whose text, sprite, image name or video id is empty or null, and
        /// keeps the rest in call order. String items added without a size get 25, so "a" becomes
        /// "a@25" while "b" keeps 12. The factory's simple tooltip keeps an empty description and
        /// leaves both sizes at 0, and each media overload puts its image or video item first.
        /// </summary>
        [Fact]
        public void BuilderKeepsOrderAndDropsEmptyItemsWhileFactoryKeepsThem()
        {
            var builder = TooltipFactory.CreateBuilder();
            builder.AddStringItem("a");
            builder.AddStringItem("");
            builder.AddImageItem((Sprite)null);
            builder.AddImageItem((string)null);
            builder.AddVideoItem("");
            builder.AddImageItem("icon");
            builder.AddStringItem(null);
            builder.AddImageItem(_shield);
            builder.AddVideoItem("clip");
            builder.AddStringItem("b", 12);
            var items = builder.Build().TooltipDataItems;

            Assert.Equal("a@25 icon shield clip b@12", string.Join(" ", items.Select(i => i switch
            {
                StringTooltipItemDataItem s => s.text + "@" + s.size,
                ImageTooltipItemDataItem m => m.imageName ?? m.sprite.name,
                VideoTooltipItemDataItem v => v.videoID,
                _ => "?"
            })));

            var simple = TooltipFactory.CreateSimpleTooltip("n", "").TooltipDataItems;
            Assert.Equal(new[] { "n", "" }, simple.Cast<StringTooltipItemDataItem>().Select(s => s.text));
            Assert.All(simple.Cast<StringTooltipItemDataItem>(), s => Assert.Equal(0, s.size));
            var withImage = TooltipFactory.CreateSimpleTooltipWithImage("n", "d", _shield).TooltipDataItems;
            Assert.Same(_shield, ((ImageTooltipItemDataItem)withImage[0]).sprite);
            Assert.Equal("img", ((ImageTooltipItemDataItem)TooltipFactory.CreateSimpleTooltipWithImage("n", "d", "img").TooltipDataItems[0]).imageName);
            Assert.Equal("v", ((VideoTooltipItemDataItem)TooltipFactory.CreateSimpleTooltipWithVideo("n", "d", "v").TooltipDataItems[0]).videoID);
        }

        /// <summary>
        /// In the default mode a runtime value replaces its default, and the empty default
        /// description adds nothing. In ADD mode strings are concatenated default first:
        /// "Sword"+"Axe" gives "SwordAxe" and "Very "+"Heavy" gives "Very Heavy". The default and
        /// runtime sprites become separate items, and clearing the runtime sprite leaves only the
        /// default.
        /// </summary>
        [Fact]
        public void DataHolderCombinesDefaultsAndRuntimeValuesByMode()
        {
            var other = new Sprite { name = "other" };
            var holder = Holder(new GameObject("Item"), "Sword", "");
            Set(holder, "DefaultSprite", _shield);
            // Assumes every non-string item is an image with a sprite.
            string Describe() => string.Join(" ", holder.GetTooltip().TooltipDataItems.Select(i =>
                i is StringTooltipItemDataItem s ? s.text : ((ImageTooltipItemDataItem)i).sprite.name));

            Assert.Equal("Sword shield", Describe());
            holder.SetTitle("Axe");
            holder.SetDescription("Heavy");
            holder.SetSprite(other);
            Assert.Equal("Axe Heavy other", Describe());

            holder.TitleType = holder.DescriptionType = holder.SpriteType = TooltipDataInfoType.ADD;
            // Written after the holder was built, yet the next Describe shows it, so GetTooltip
            // reads the defaults again on each call.
            Set(holder, "DefaultDescription", "Very ");
            Assert.Equal("SwordAxe Very Heavy shield other", Describe());
            holder.SetSprite(null);
            Assert.Equal("SwordAxe Very Heavy shield", Describe());
        }

        /// <summary>
        /// With event-system raycasts and an offset of (200, 0, 0), the popup needs LeftControl
        /// held and a pointer over an object that supplies data, either directly or through a
        /// RefHolder.
        /// </summary>
        [Fact]
        public void EventSystemPopupShowsTheSourceUnderThePointer()
        {
            BuildPopup(RaycastType.EVENT_SYSTEM, new Vector3(200, 0, 0));
            new GameObject("EventSystem", typeof(EventSystem));
            var sword = Holder(Make("Sword", null, new Vector3(100, 100, 0), typeof(RectTransform), typeof(Image)), "Sword", "Sharp");
            sword.SetSprite(new Sprite { name = "sword" });
            var source = new GameObject("ShieldSource").AddComponent<DataSource>();
            source.data = TooltipFactory.CreateSimpleTooltipWithImage("Shield", "Blocks", "shield");
            source.data.AddItem(new ImageTooltipItemDataItem("missing"));
            // Badge has no data itself. Its RefHolder leads to ShieldSource, whose container lists
            // the shield image, a title, a description and an image named "missing".
            var badge = Make("Badge", null, new Vector3(400, 100, 0), typeof(RectTransform), typeof(Image), typeof(RefHolder));
            badge.GetComponent<RefHolder>().target = source.transform;
            badge.SetActive(true);
            // A UI target with no tooltip, used to check that the popup hides over it.
            Make("Panel", null, new Vector3(400, 400, 0), typeof(RectTransform), typeof(Image)).SetActive(true);

            Frame(100, 100, key: false);
            Assert.False(_popup.IsVisible());

            Frame(100, 100);
            Assert.True(_popup.IsVisible());
            Assert.Equal("Frame Sword@25 Sharp@25 img:sword", Shown());
            // Pointer (100, 100) plus the offset (200, 0, 0) gives (300, 100, 0).
            Assert.Equal(new Vector3(300, 100, 0), _popupRect.position);

            // Captured so the next frame can check that moving over the same source keeps the
            // existing items. Index 0 is Frame and index 1 is the Sword title.
            var items = _content.Cast<Transform>().ToList();
            Frame(120, 90);
            // A Unity object converts to false once destroyed, so this confirms every item
            // survived the move. The popup follows to (120 + 200, 90).
            Assert.All(items, i => Assert.True(i));
            Assert.Equal(new Vector3(320, 90, 0), _popupRect.position);

            Frame(400, 100);
            // Factory items have size 0 and show at the prefab's 18. The "missing" image resolves
            // to no sprite, shows as "img:" and logs one warning. items[1] now reads false, so the
            // Sword items were destroyed.
            Assert.Equal("Frame img:shield Shield@18 Blocks@18 img:", Shown());
            Assert.Equal(1, Warnings);
            Assert.False(items[1]);

            Frame(400, 400);
            Assert.False(_popup.IsVisible());
            // Showing the badge again after hiding rebuilds its items and looks "missing" up a
            // second time, so the warning count reaches 2.
            Frame(400, 100);
            Assert.True(_popup.IsVisible());
            Assert.Equal(2, Warnings);

            Frame(400, 100, key: false);
            Assert.False(_popup.IsVisible());
        }

        /// <summary>
        /// Blocker at z 0 has a collider but no data and sits in front of Sword at z 5, yet Sword's
        /// tooltip shows, so a collider without data does not end the search. Pointer leads through
        /// its RefHolder to Hidden, which has no collider. Masked is on layer 3, outside LayerMask
        /// 1, so nothing shows there.
        /// </summary>
        [Fact]
        public void PhysicsPopupFindsTheFirstSourceOnTheMaskBehindOtherColliders()
        {
            BuildPopup(RaycastType.PHYSICS, new Vector3(200, 0, 0));
            var camera = Make("Camera", null, new Vector3(0, 0, -10), typeof(Camera));
            camera.tag = "MainCamera";
            camera.SetActive(true);
            Make("Blocker", null, new Vector3(100, 100, 0), typeof(BoxCollider)).SetActive(true);
            Holder(Make("Sword", null, new Vector3(100, 100, 5), typeof(BoxCollider)), "Sword", "");
            var hidden = Holder(new GameObject("Hidden"), "Shield", "");
            var pointer = Make("Pointer", null, new Vector3(300, 100, 0), typeof(BoxCollider), typeof(RefHolder));
            pointer.GetComponent<RefHolder>().target = hidden.transform;
            pointer.SetActive(true);
            var masked = Make("Masked", null, new Vector3(500, 100, 0), typeof(BoxCollider));
            masked.layer = 3;
            Holder(masked, "Masked", "");

            Frame(100, 100);
            Assert.True(_popup.IsVisible());
            Assert.Equal("Frame Sword@25", Shown());

            Frame(300, 100);
            Assert.Equal("Frame Shield@25", Shown());

            Frame(500, 100);
            Assert.False(_popup.IsVisible());
        }

        /// <summary>
        /// A canvas scale of 2 makes the 100 by 50 popup 200 by 100 pixels. At (400, 300) the
        /// offset alone gives (420, 300). At (1910, 1070) the target (1930, 1070) is pulled to
        /// (1810, 970), 110 inside the right and top edges. At (0, 300), x rises from 20 to 110;
        /// for x, 110 is half the scaled 200-pixel width plus the padding of 10.
        /// </summary>
        [Fact]
        public void PopupStaysBesideTheCursorInsideTheScreen()
        {
            BuildPopup(RaycastType.PHYSICS, new Vector3(20, 0, 0), padding: 10, scale: 2);
            var camera = Make("Camera", null, new Vector3(0, 0, -10), typeof(Camera));
            camera.tag = "MainCamera";
            camera.SetActive(true);
            // A 4000-unit box centred on the screen middle keeps a tooltip source under every
            // pointer position tested.
            var ground = Make("Ground", null, new Vector3(960, 540, 0), typeof(BoxCollider));
            ground.GetComponent<BoxCollider>().size = new Vector3(4000, 4000, 1);
            Holder(ground, "Ground", "");

            Frame(400, 300);
            Assert.Equal(new Vector3(420, 300, 0), _popupRect.position);
            Frame(1910, 1070);
            Assert.Equal(new Vector3(1810, 970, 0), _popupRect.position);
            Frame(0, 300);
            Assert.Equal(new Vector3(110, 300, 0), _popupRect.position);
        }
    }
}
