// Stand-in for DOTween (DG.Tweening), a tweening add-on that no registry serves: a small working replacement with
// the calls that the calendar makes. Tweens move their values over the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	public class Tween {
		internal object target;
		internal Action onComplete;
		internal int loops = 1;
		int passes;

		/// <summary>
		/// Plays one pass on by the seconds and gives back what is left of them when the pass ends, or -1 before.
		/// </summary>
		internal virtual float Play (float seconds) { return seconds; }

		internal float Step (float seconds) {
			while ((seconds = Play (seconds)) >= 0) {
				if (++passes == loops) {
					passes = 0;
					if (onComplete != null) onComplete ();
					return seconds;
				}
			}
			return -1;
		}
	}

	public class Tweener : Tween {
		internal float duration, elapsed;
		/// <summary>
		/// Takes the start value when the tween starts and gives the setter for its progress, 0 to 1.
		/// </summary>
		internal Func<Action<float>> begin;
		Action<float> set;

		internal override float Play (float seconds) {
			if (set == null) set = begin ();
			elapsed += seconds;
			set (duration > 0 ? Math.Min (1, elapsed / duration) : 1);
			if (elapsed < duration) return -1;
			set = null;
			var left = elapsed - duration;
			elapsed = 0;
			return left;
		}
	}

	/// <summary>
	/// Plays the tweens it holds one after another.
	/// </summary>
	public class Sequence : Tween {
		internal List<Tween> tweens = new List<Tween> ();
		int current;

		public Sequence Append (Tween tween) {
			DOTween.active.Remove (tween);
			tweens.Add (tween);
			return this;
		}

		internal override float Play (float seconds) {
			for (; current < tweens.Count; current++) {
				if ((seconds = tweens [current].Step (seconds)) < 0) return -1;
			}
			current = 0;
			return seconds;
		}
	}

	public static class DOTween {
		internal static List<Tween> active = new List<Tween> ();

		public static Sequence Sequence () {
			var sequence = new Sequence ();
			active.Add (sequence);
			return sequence;
		}

		/// <summary>
		/// A tween of the target over the duration; a duration of 0 lands at once.
		/// </summary>
		internal static Tweener To (object target, float duration, Func<Action<float>> begin) {
			var tween = new Tweener { target = target, duration = duration, begin = begin };
			if (duration > 0) active.Add (tween);
			else tween.Step (0);
			return tween;
		}

		/// <summary>
		/// Steps every playing tween by one frame, as the engine's frame calls it.
		/// </summary>
		internal static void Update (float seconds) {
			foreach (var tween in active.ToArray ()) {
				if (tween.Step (seconds) >= 0) active.Remove (tween);
			}
		}
	}

	public static class ShortcutExtensions {
		public static T SetLoops<T> (this T tween, int loops) where T : Tween {
			tween.loops = loops;
			return tween;
		}

		public static T SetTarget<T> (this T tween, object target) where T : Tween {
			tween.target = target;
			return tween;
		}

		public static T OnComplete<T> (this T tween, Action action) where T : Tween {
			tween.onComplete = action;
			return tween;
		}

		public static Tweener DOScale (this Transform target, Vector3 endValue, float duration) {
			return DOTween.To (target, duration, () => {
				var from = target.localScale;
				return p => target.localScale = new Vector3 (from.x + (endValue.x - from.x) * p, from.y + (endValue.y - from.y) * p, from.z + (endValue.z - from.z) * p);
			});
		}

		/// <summary>
		/// Goes out by the punch and back to where it started.
		/// </summary>
		public static Tweener DOPunchScale (this Transform target, Vector3 punch, float duration, int vibrato, float elasticity) {
			return DOTween.To (target, duration, () => {
				var from = target.localScale;
				return p => target.localScale = from + punch * (p < 1 ? Mathf.Sin (p * (float) Math.PI) : 0);
			});
		}

		public static Tweener DOFade (this Image target, float endValue, float duration) {
			return DOTween.To (target, duration, () => {
				var from = target.color.a;
				return p => target.color.a = from + (endValue - from) * p;
			});
		}

		/// <summary>
		/// Stops the playing tweens and sequences whose target is this, leaving values where they are; a tween
		/// inside a sequence plays on with its sequence.
		/// </summary>
		public static int DOKill (this Component target, bool complete) {
			return DOTween.active.RemoveAll (t => t.target == target);
		}
	}
}
