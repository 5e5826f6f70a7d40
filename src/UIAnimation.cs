/*
 * Runs UI animations as coroutines that can be nested and combined. Each subclass returns an
 * IEnumerator from DoAnimation. The alpha, position and size animations read their start value
 * when DoAnimation is called. They then hand Animate a step callback that interpolates toward a
 * target they stored at construction. UIAnim_Group starts all its children at once through
 * CoroutineObject under a key of its own, and waits until none is left running. UIAnim_Sequence
 * yields each child's enumerator in turn, so a child's start value is read only after the previous
 * child has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum InterpolationType { Lerp }

public abstract class UIAnimation
{
    /// <summary>
    /// Each call builds a new enumerator. The leaf animations capture their start value at this
    /// call, not in their constructor, so the same object can be replayed from wherever the target
    /// has moved.
    /// </summary>
    public abstract IEnumerator DoAnimation();

    // Appelle pStep de 0 à 1 pendant pDuration après pDelay ; une durée nulle donne la valeur finale tout de suite.
    protected IEnumerator Animate(float pDuration, float pDelay, Action<float> pStep, bool pUnscaledTime = false)
    {
        // Time.unscaledTime ignores Time.timeScale, so with pUnscaledTime the animation keeps
        // moving while the game's time scale is zero.
        Func<float> lNow = () => pUnscaledTime ? Time.unscaledTime : Time.time;
        // The delay is folded into the start moment. For example, a call at time 2 with a delay of
        // 0.5 gives lStart 2.5, and every later fraction is measured from there.
        float lStart = lNow() + pDelay;
        // pStep is not called while waiting, so the target keeps its current value during the
        // delay.
        while (lNow() < lStart)
        {
            yield return null;
        }
        // t is elapsed over duration and stays below 1 inside the loop; with duration 0.2 and 0.05
        // elapsed, t is 0.25. A zero or negative duration skips the loop, so there is no division
        // by zero.
        while (lNow() - lStart < pDuration)
        {
            pStep((lNow() - lStart) / pDuration);
            yield return null;
        }
        // A last call with exactly 1 lands the target on its end value, even when the last frame
        // inside the loop stopped at, say, 0.9.
        pStep(1);
    }
}

public class UIAnim_Group : UIAnimation
{
    /// <summary>
    /// The counter is shared by every group, so each run, including a second run of the same group,
    /// gets its own key and its own parallel count.
    /// </summary>
    private static int sGroupCount;
    protected List<UIAnimation> mAnimations = new List<UIAnimation>();

    public void AddAnimation(UIAnimation pAnimation)
    {
        mAnimations.Add(pAnimation);
    }

    public override IEnumerator DoAnimation()
    {
        string lKey = "UIAnim_Group" + sGroupCount++;
        foreach (UIAnimation lAnimation in mAnimations)
        {
            // Every child's DoAnimation is called here, in one pass, so all leaf start values are
            // captured before any child has moved.
            CoroutineObject.StartCoroutineInParallel(lKey, lAnimation.DoAnimation());
        }
        // Ends only when CoroutineObject reports no coroutine left under this run's key.
        while (CoroutineObject.GetParallelCoroutine(lKey) > 0)
        {
            yield return null;
        }
    }
}

/// <summary>
/// Reuses the group's list and AddAnimation but never uses the parallel key.
/// </summary>
public class UIAnim_Sequence : UIAnim_Group
{
    public override IEnumerator DoAnimation()
    {
        foreach (UIAnimation lAnimation in mAnimations)
        {
            // The coroutine runner plays a yielded IEnumerator to its end before resuming this
            // loop, which is what makes the children run one after another.
            yield return lAnimation.DoAnimation();
        }
    }
}

public class UIAnim_ChangeAlphaGroup : UIAnimation
{
    private float mDuration, mAlpha, mDelay;
    private bool mUnscaledTime;
    private CanvasGroup mGroup;

    public UIAnim_ChangeAlphaGroup(float pDuration, RectTransform pTarget, float pAlpha, bool pUnscaledTime = false, float pDelay = 0)
    {
        mDuration = pDuration;
        mAlpha = pAlpha;
        mDelay = pDelay;
        mUnscaledTime = pUnscaledTime;
        // Reuses an existing CanvasGroup or adds one, so building the animation already changes
        // the target's components.
        mGroup = pTarget.GetComponent<CanvasGroup>();
        if (mGroup == null)
            mGroup = pTarget.gameObject.AddComponent<CanvasGroup>();
    }

    public override IEnumerator DoAnimation()
    {
        float lFrom = mGroup.alpha;
        return Animate(mDuration, mDelay, t => mGroup.alpha = Mathf.Lerp(lFrom, mAlpha, t), mUnscaledTime);
    }
}

public class UIAnim_GoToPosition : UIAnimation
{
    private float mDuration;
    private RectTransform mTarget;
    private Vector2 mPosition;

    public UIAnim_GoToPosition(float pDuration, RectTransform pTarget, Vector2 pPosition, InterpolationType pInterpolation = InterpolationType.Lerp)
    {
        mDuration = pDuration;
        mTarget = pTarget;
        mPosition = pPosition;
    }

    public override IEnumerator DoAnimation()
    {
        Vector2 lFrom = mTarget.anchoredPosition;
        return Animate(mDuration, 0, t => mTarget.anchoredPosition = Vector2.Lerp(lFrom, mPosition, t));
    }
}

public class UIAnim_ChangeSize : UIAnimation
{
    private float mDuration, mDelay;
    private RectTransform mTarget;
    private Vector2 mSize;
    private bool mWidth, mHeight;

    public UIAnim_ChangeSize(float pDuration, RectTransform pTarget, Vector2 pSize, InterpolationType pInterpolation = InterpolationType.Lerp, float pDelay = 0, bool pWidth = true, bool pHeight = true)
    {
        mDuration = pDuration;
        mTarget = pTarget;
        mSize = pSize;
        mDelay = pDelay;
        mWidth = pWidth;
        mHeight = pHeight;
    }

    public override IEnumerator DoAnimation()
    {
        // Starts from the displayed rect size, not from sizeDelta; SetSizeWithCurrentAnchors turns
        // each size back into a sizeDelta.
        Vector2 lFrom = mTarget.rect.size;
        return Animate(mDuration, mDelay, t =>
        {
            Vector2 lSize = Vector2.Lerp(lFrom, mSize, t);
            // An axis that is switched off keeps its current size; that component of the
            // interpolated value is dropped.
            if (mWidth)
                mTarget.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lSize.x);
            if (mHeight)
                mTarget.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lSize.y);
        });
    }
}

public class UIAnim_CallAction : UIAnimation
{
    private Action mAction;

    public UIAnim_CallAction(Action pAction)
    {
        mAction = pAction;
    }

    public override IEnumerator DoAnimation()
    {
        // Because this is an iterator, the action runs on the first step rather than at the
        // DoAnimation call. Inside a sequence, that is the moment the previous animation ends.
        mAction();
        yield break;
    }
}
