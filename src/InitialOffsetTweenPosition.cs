using UnityEngine;

[AddComponentMenu("NGUI/Tween/InitialOffsetTweenPosition")]
public class InitialOffsetTweenPosition : TweenPosition
{
    // In OnEnable the from and to are initialized to forward and reverse
    // in the base class this resets our initial values for from and to 
    protected override void OnEnable ()
    {
        base.OnEnable();
        // Snapping to from means the first frame shows the offset start, not the previous
        // position.
        Reset();
        cachedTransform.localPosition = from;
    }
}
