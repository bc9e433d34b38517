// Stand-in for HOTween's TweenEvent, TweenDelegate and EaseType, for running the game off-engine.
namespace Holoville.HOTween
{
	public class TweenEvent
	{
		public readonly IHOTweenComponent tween;

		internal TweenEvent(IHOTweenComponent tween) { this.tween = tween; }
	}

	public enum EaseType
	{
		Linear,
		EaseInQuint,
		EaseOutQuint,
		EaseInOutQuint,
		EaseOutBounce,
		EaseOutElastic
	}
}

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}
