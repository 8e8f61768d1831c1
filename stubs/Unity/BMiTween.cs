// Stand-in for BMiTween, the SDK's renamed copy of the iTween add-on: it derives from the iTween
// stand-in and forwards to it (iTween reads any ease type by its name, so BMiTween's EaseType works).
using System.Collections;
using UnityEngine;

namespace ObtaNo.Utility
{
	public class BMiTween : iTween
	{
		public new enum EaseType
		{
			linear,
			easeInQuad, easeOutQuad, easeInOutQuad,
			easeInCubic, easeOutCubic, easeInOutCubic,
			easeInSine, easeOutSine, easeInOutSine,
			easeInExpo, easeOutExpo, easeInOutExpo,
			easeInBack, easeOutBack, easeInOutBack
		}

		public static new Hashtable Hash(params object[] args)
		{
			return iTween.Hash(args);
		}

		public static new void ValueTo(GameObject target, Hashtable args)
		{
			iTween.ValueTo(target, args);
		}

		public static new void Stop(GameObject target)
		{
			iTween.Stop(target);
		}
	}
}
