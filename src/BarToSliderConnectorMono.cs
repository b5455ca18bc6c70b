/*
 * Mirrors an HP bar onto a UI Slider with eased motion. Each ValueChanged from the holder reads
 * the current and max values, stops any running animation, starts a coroutine that moves
 * slider.value and slider.maxValue toward them, and then raises onValueChangedUE. _animationCor is
 * the only shared state; it is cleared whenever the animation ends or is stopped.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Architecture
{
    public class BarToSliderConnectorMono : MonoBehaviour
    {
        [SerializeField] private HPHolderMono barValue;
        [SerializeField] private Slider       slider;

        [SerializeField] private UnityEvent onValueChangedUE;
        [SerializeField] private float      corSpeed;
        public bool playShakeAnimOnUpdate;

        private bool IsAnimationRunning => _animationCor != null;
        private Coroutine _animationCor;
        private float     _currentCorTarget;
        private float    _maxCorTarget;

        private void OnEnable()
        {
            // Subscribed here and removed in OnDisable, so a re-enabled component follows the bar
            // again.
            barValue.ValueChanged += OnSliderValueChanged;
        }

        private void Start()
        {
            // Syncs the slider to the starting values without firing onValueChangedUE; OnEnable
            // has already subscribed, since it runs before Start.
            OnSliderValueChangedWithNoEvent();
        }

        private void OnDisable()
        {
            barValue.ValueChanged -= OnSliderValueChanged;
        }

        private void OnSliderValueChanged()
        {
            _currentCorTarget = barValue.hpBarValue.CurrentVal.GetModifiedValue();
            _maxCorTarget     = barValue.hpBarValue.MaxVal.GetModifiedValue();
            // Only one animation runs at a time, so rapid changes restart the easing from wherever
            // the slider is now.
            StopAnim();
            _animationCor =  StartCoroutine(UpdateAnim());
            onValueChangedUE?.Invoke();
        }

        private void OnSliderValueChangedWithNoEvent()
        {
            _currentCorTarget = barValue.hpBarValue.CurrentVal.GetModifiedValue();
            _maxCorTarget     = barValue.hpBarValue.MaxVal.GetModifiedValue();
            StopAnim();
            _animationCor =  StartCoroutine(UpdateAnim());
        }

        IEnumerator UpdateAnim()
        {
            // Each frame closes a fixed fraction of the gap: with corSpeed 10 and deltaTime 0.02
            // the fraction is 0.2, so 0 toward 100 goes 20, 36, 48.8 and so on, until within 0.01
            // of both targets.
            while (Math.Abs(slider.value - _currentCorTarget) > 0.01 ||
                   Math.Abs(slider.maxValue - _maxCorTarget) > 0.01)
            {
                slider.value    = Mathf.Lerp(slider.value, _currentCorTarget, Time.deltaTime * corSpeed);
                slider.maxValue = Mathf.Lerp(slider.maxValue, _maxCorTarget, Time.deltaTime * corSpeed);
                yield return new WaitForEndOfFrame();
            }
            // Clears _animationCor so IsAnimationRunning reads false after a natural finish.
            StopAnim();
        }

        void StopAnim()
        {
            if (IsAnimationRunning)
            {
                StopCoroutine(_animationCor);    
            }
            _animationCor = null;
        }
    }
}
