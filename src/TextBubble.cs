/*
 * Shows a speech bubble panel, plays scale animations when it opens or is retyped, passes text to
 * TextWriterMono, and hides the panel when the writer's timer ends. One _cancellationTokenSource
 * is shared by the animations and the typing. Every show, type or timer-end replaces it, which
 * cancels whatever was running before. Type shows the bubble (opening a hidden one, retyping a
 * shown one), starts the writer with the bubble's token, then subscribes the timer callback once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace Architecture
{
public class TextBubble : MonoBehaviour
{
    #region MenuPresets

    /// <summary>
    /// Applied when the writer's timer ends. InstaHide deactivates the panel at once, SmoothHide
    /// first shrinks it to zero, and None deactivates it without changing the scale.
    /// </summary>
    private enum BubbleDefaultTypeTimerEndBehaviour
    {
        None,
        InstaHide,
        SmoothHide
    }

    #endregion
    
    [SerializeField] 
    private GameObject textBubblePanel;
    [SerializeField] 
    private TextWriterMono textWriterMono;
    
    [SerializeField] 
    private BubbleDefaultTypeTimerEndBehaviour defaultTypeEndTimerBehaviour = BubbleDefaultTypeTimerEndBehaviour.InstaHide;

    /// <summary>
    /// True only while a source exists and has not been cancelled.
    /// </summary>
    private bool isBubbleAnimationRunning => _cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested;
    
    [SerializeField] 
    private float speedOfOpenAnimation;

    [SerializeField] 
    private Vector3 openAnimationTarget1;
    [SerializeField] 
    private Vector3 openAnimationTarget2;

    [SerializeField] 
    private float speedOfRepopulationAnimation;

    [SerializeField] 
    private Vector3 repopulationAnimationTarget1;
    [SerializeField] 
    private Vector3 repopulationAnimationTarget2;

    private Vector3 _corTarget;

    private CancellationTokenSource _cancellationTokenSource;

    private void Awake()
    {
        _cancellationTokenSource = new CancellationTokenSource();
        // The panel starts hidden, so the first ShowBubble takes the opening path.
        HideBubble();
    }

    private void OnDestroy()
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = null;
        textWriterMono.FinishedTimerCallback -= FinishedTimerCallback;
        textWriterMono.FinishedWriting -= FinishedWritingCallback;
    }

    public void ShowBubble()
    {
        // Cancels any animation or typing still running before a new animation starts on the fresh
        // token.
        _cancellationTokenSource.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
        // activeInHierarchy also reports false when a parent is inactive, so that case counts as
        // hidden and reopens the bubble.
        if (!IsShown())
        {
            textBubblePanel.SetActive(true);
            OpenBubbleAnimationAsync(_cancellationTokenSource.Token);
        }
        else
        {
            RetypeBubbleAnimationAsync(_cancellationTokenSource.Token);
        }
    }

    public bool IsShown()
    {
        return textBubblePanel.activeInHierarchy;
    }

    #region Animations

    private async Task OpenBubbleAnimationAsync(CancellationToken token)
    {
        // Starts from zero width and height, keeps z at 1, then grows in two legs: first to
        // openAnimationTarget1, then to openAnimationTarget2.
        textBubblePanel.transform.localScale = new Vector3(0, 0, 1);
        
        _corTarget = openAnimationTarget1;
        while (textBubblePanel.transform.localScale != _corTarget)
        {
            if(token.IsCancellationRequested)
                return;
            
            // Lerp covers deltaTime times speed of the remaining gap per frame. For example, speed
            // 5 at 0.02 s covers 10%. The loop ends when Vector3 equality treats the values as
            // close enough.
            textBubblePanel.transform.localScale = Vector3.Lerp(textBubblePanel.transform.localScale, _corTarget, Time.deltaTime * speedOfOpenAnimation);
            await Task.Yield();
        }
        
        _corTarget = openAnimationTarget2;
        while (textBubblePanel.transform.localScale != _corTarget)
        {
            if(token.IsCancellationRequested)
                return;
            
            textBubblePanel.transform.localScale = Vector3.Lerp(textBubblePanel.transform.localScale, _corTarget, Time.deltaTime * speedOfOpenAnimation);
            await Task.Yield();
        }
    }
    private async UniTask RetypeBubbleAnimationAsync(CancellationToken token)
    {
        _corTarget = repopulationAnimationTarget1;
        while (textBubblePanel.transform.localScale != _corTarget)
        {
            if(token.IsCancellationRequested)
                return;
            
            textBubblePanel.transform.localScale = Vector3.Lerp(textBubblePanel.transform.localScale, _corTarget, Time.deltaTime * speedOfRepopulationAnimation);

            // The token is also passed to the yield, so cancellation can end the wait by throwing
            // instead of reaching the check above.
            await UniTask.Yield(cancellationToken: token);
        }
        
        _corTarget = repopulationAnimationTarget2;
        while (textBubblePanel.transform.localScale != _corTarget)
        {
            if(token.IsCancellationRequested)
                return;
            
            textBubblePanel.transform.localScale = Vector3.Lerp(textBubblePanel.transform.localScale, _corTarget, Time.deltaTime * speedOfRepopulationAnimation);

            await UniTask.Yield(cancellationToken: token);
        }
    }

    private async UniTask HideBubbleAnimationAsync(CancellationToken token)
    {
        switch (defaultTypeEndTimerBehaviour)
        {
            case BubbleDefaultTypeTimerEndBehaviour.InstaHide:
                textBubblePanel.transform.localScale = Vector3.zero;

                break;
            case BubbleDefaultTypeTimerEndBehaviour.SmoothHide:
                _corTarget = Vector3.zero;
                // Each frame shrinks the remaining scale by a fraction until it is effectively
                // zero.
                while (textBubblePanel.transform.localScale != _corTarget)
                {
                    if(token.IsCancellationRequested)
                        return;
                    
                    // The smooth hide reuses the open animation's speed.
                    textBubblePanel.transform.localScale = Vector3.Lerp(textBubblePanel.transform.localScale, _corTarget, Time.deltaTime * speedOfOpenAnimation);

                    await UniTask.Yield(cancellationToken: token);
                }
                
                break;
            case BubbleDefaultTypeTimerEndBehaviour.None:
                
                break;
        }
       
        // A cancelled smooth hide returns early, so the panel stays active at whatever scale it
        // had reached.
        HideBubble();
    }

    private void StopBubbleAnim()
    {
        _cancellationTokenSource?.Cancel();
    }
    #endregion

    public bool IsTyping()
    {
        return textWriterMono.IsTyping();
    }
    public void Stop()
    {
        textWriterMono.StopWithTimerAsync(default, null, true);
    }
    
    public void HideBubble()
    {
        textBubblePanel.SetActive(false);
    }

    public void Type(string v, Action finishedWriting, Action finishedWritingTimer)
    {
        ShowBubble();
        
        // Empty text triggers the timer-end path at once, cancelling the shared token and hiding.
        // The text is still passed to the writer afterwards.
        if(string.IsNullOrEmpty(v))
            FinishedTimerCallback();

        // The writer shares the token of the animation that ShowBubble has just started.
        // TypeAsync sets the writer's callbacks to the caller's, so the bubble subscribes after it.
        textWriterMono.TypeAsync(v, false, finishedWriting, finishedWritingTimer, _cancellationTokenSource.Token);
        // Removing before adding keeps single subscriptions across repeated Type calls.
        textWriterMono.FinishedTimerCallback -= FinishedTimerCallback;
        textWriterMono.FinishedTimerCallback += FinishedTimerCallback;
        textWriterMono.FinishedWriting -= FinishedWritingCallback;
        textWriterMono.FinishedWriting += FinishedWritingCallback;
    }

    private CancellationTokenSource CreateAndGetNewToken()
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
        // Here the old source is cancelled, disposed and replaced in one step, and the new one is
        // returned for the writer.
        return _cancellationTokenSource = new CancellationTokenSource();
    }

    private void FinishedWritingCallback()
    {
        textWriterMono.FinishedTimerCallback -= FinishedTimerCallback;
        textWriterMono.FinishedTimerCallback += FinishedTimerCallback;
    }
    
    private void FinishedTimerCallback()
    {
        // Cancels typing and any running animation, then gives the hide animation a fresh token
        // that a later show can cancel.
        _cancellationTokenSource.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
        
        if (defaultTypeEndTimerBehaviour == BubbleDefaultTypeTimerEndBehaviour.InstaHide)
        {
            HideBubble();
        }
        else
        {
            HideBubbleAnimationAsync(_cancellationTokenSource.Token);
        }
    }
}
}
