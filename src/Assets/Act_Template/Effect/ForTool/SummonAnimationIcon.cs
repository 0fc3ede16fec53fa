/*
 * Result slot icon that flies from a given world point to its own position while scaling up from
 * zero, and can be snapped to its end state.
 */
using UnityEngine;
using uTools;

public class SummonAnimationIcon : ObtainItemIcon
{
    [SerializeField] uTweenPosition tweenPos;
    [SerializeField] uTweenScale tweenScale;

    public bool isSkip { get; private set; }

    public void Initialize()
    {
        tweenScale.transform.SetLocalScale(0f);
        isSkip = false;
    }

    public void StartAnimation(Vector3 _worldFrom)
    {
        tweenPos.transform.SetPosition(_worldFrom);
        tweenPos.from = tweenPos.transform.position;
        tweenPos.to = this.transform.position;
        tweenPos.RePlay(uTools.PlayDirection.Forward);
        tweenScale.RePlay(uTools.PlayDirection.Forward);
    }

    /// <summary>
    /// Marks the icon as skipped so SummonAnimation does not snap it again, and stops both tweens
    /// at local position zero and full scale.
    /// </summary>
    public void Skip()
    {
        isSkip = true;
        tweenPos.Pause();
        tweenScale.Pause();
        tweenPos.transform.SetLocalPosition(Vector3.zero);
        tweenScale.transform.SetLocalScale(1f);
    }

}
