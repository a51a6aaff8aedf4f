/*
 * Three enable-handling options for playback, implicitly numbered 0, 1 and 2.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState
	}
}
