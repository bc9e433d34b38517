// Stand-in for HOTween's TweenParms (fluent tween settings), for running the game off-engine.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal struct PropEntry
		{
			public string name;
			public object value;
			public bool relative;
		}

		internal readonly List<PropEntry> props = new List<PropEntry>();
		/// <summary>
		/// Linear is the default ease in this stub, unlike HOTween, whose default ease
		/// (HOTween.defEaseType) is EaseOutQuad.
		/// </summary>
		internal EaseType ease = EaseType.Linear;
		internal bool autoKill = true;
		internal float delay;
		internal TweenDelegate.TweenCallback onStart;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;

		public TweenParms Prop(string propName, object endValue)
		{
			return Prop(propName, endValue, false);
		}

		public TweenParms Prop(string propName, object endValue, bool isRelative)
		{
			PropEntry e;
			e.name = propName;
			e.value = endValue;
			e.relative = isRelative;
			props.Add(e);
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			ease = easeType;
			return this;
		}

		public TweenParms AutoKill(bool active)
		{
			autoKill = active;
			return this;
		}

		public TweenParms Delay(float seconds)
		{
			delay = seconds;
			return this;
		}

		public TweenParms OnStart(TweenDelegate.TweenCallback function)
		{
			onStart = function;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}

		// The game reads only the tween from the event, so the parameters are not kept.
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms)
		{
			onCompleteWParms = function;
			return this;
		}
	}
}
