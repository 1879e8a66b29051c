// Stand-in for the LeanTween tween asset: the easing curves and loop kinds.
public enum LeanTweenType
{
	notUsed, linear,
	easeOutQuad, easeInQuad, easeInOutQuad,
	easeInCubic, easeOutCubic, easeInOutCubic,
	easeInSine, easeOutSine, easeInOutSine,
	once, clamp, pingPong
}
