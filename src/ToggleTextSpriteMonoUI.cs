/*
 * Two-state switch view. SetOn and SetOff store the state, refresh the optional label and image,
 * then raise stateChanged, even when the state did not change. Switch flips between them. The
 * state starts off, but nothing is drawn until the first SetOn or SetOff.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Architecture
{
    [RequireComponent(typeof(Button))]
    public class ToggleTextSpriteMonoUI : MonoBehaviour, ISwitch
    {
        [SerializeField] Image _stateImage;
        [SerializeField] Sprite onStateSprite;
        [SerializeField] Sprite offStateSprite;

        [Space(20)] [SerializeField] TextMeshProUGUI stateTMP;
        [SerializeField] string onStateText;
        [SerializeField] Color onStateImageColor;
        [SerializeField] string offStateText;
        [SerializeField] Color offStateImageColor;
        [SerializeField] bool boldOnOn = true;

        bool _currentState;

        public Action stateChanged { get; set; }

        public void SetOn()
        {
            _currentState = true;

            RefreshStateTMP();
            RefreshStateImage();
            stateChanged?.Invoke();
        }

        public void SetOff()
        {
            _currentState = false;
            RefreshStateTMP();
            RefreshStateImage();
            stateChanged?.Invoke();
        }

        void RefreshStateTMP()
        {
            // Skipped unless the text component and both state texts are set. When the state is
            // on, boldOnOn wraps the text in a b tag.
            if (stateTMP == null || String.IsNullOrEmpty(onStateText) || String.IsNullOrEmpty(offStateText)) return;

            string output;
            if (_currentState)
            {
                output = boldOnOn ? onStateText.WrapInSimpleHtmlTag("b") : onStateText;
            }
            else
            {
                output = offStateText;
            }

            stateTMP.SetText(output);

            stateTMP.gameObject.SetActive(true);
        }

        void RefreshStateImage()
        {
            // Needs the image and both sprites. Each refresh also activates the image's
            // GameObject.
            if (_stateImage == null || onStateSprite == null || offStateSprite == null) return;

            _stateImage.sprite = _currentState ? onStateSprite : offStateSprite;
            _stateImage.color = _currentState ? onStateImageColor : offStateImageColor;
            _stateImage.gameObject.SetActive(true);
        }


        public void Switch()
        {
            // Relies on the stored state alone, not on what is displayed.
            if (IsOn())
                SetOff();
            else
                SetOn();
        }

        public bool IsOn()
        {
            return _currentState;
        }
    }
}
