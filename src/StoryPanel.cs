/*
 * Overrides Show with an empty body, so base.Show never runs.
 */
using UnityEngine;

public class StoryPanel : PanelBase 
{
    public TweenAlpha fadeOut;
    public TweenAlpha labelFadeTween;

    public override void Show (params object[] param)
    {
    }
}
