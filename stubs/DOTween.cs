// Stand-in for DOTween (DG.Tweening): tweens that go from the value they find when they start to
// their end over their duration, advanced each frame by Time.deltaTime, across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public class Tween
	{
		internal Func<Action<float>> begin;
		internal float duration;
		Action<float> apply;
		float elapsed;
		TweenCallback onComplete;

		public Tween OnComplete(TweenCallback action)
		{
			onComplete = action;
			return this;
		}

		// Moves the tween on by time; true once it has reached its end.
		internal bool Advance(float time, bool callbacks)
		{
			apply ??= begin();
			elapsed += time;
			// Half a millisecond of slack keeps float sums of frame times from missing the end.
			bool end = elapsed >= duration - 0.0005f;
			apply(end ? 1f : elapsed / duration);
			if (!end)
				return false;
			if (callbacks)
				onComplete?.Invoke();
			return true;
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new();

		static DOTween()
		{
			Engine.tick += Update;
		}

		// begin reads the start value and returns what sets the value at a progress from 0 to 1.
		internal static Tween Play(float duration, Func<Action<float>> begin)
		{
			var tween = new Tween { duration = duration, begin = begin };
			tweens.Add(tween);
			return tween;
		}

		public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
			Play(duration, () =>
			{
				float from = getter();
				return t => setter(from + (endValue - from) * t);
			});

		static void Update()
		{
			foreach (var tween in tweens.ToArray())
				if (tweens.Contains(tween) && tween.Advance(Time.deltaTime, true))
					tweens.Remove(tween);
		}

		// Brings the running tweens to their end at once.
		public static void CompleteAll(bool withCallbacks = false)
		{
			foreach (var tween in tweens.ToArray())
				if (tweens.Remove(tween))
					tween.Advance(float.PositiveInfinity, withCallbacks);
		}

		// With complete, the tweens that callbacks start are completed as well, until none runs.
		public static void KillAll(bool complete = false)
		{
			while (complete && tweens.Count > 0)
				CompleteAll(true);
			tweens.Clear();
		}
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, TweenCallback callback) =>
			DOTween.Play(delay, () => t => { }).OnComplete(callback);
	}

	public static class ShortcutExtensions
	{
		public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
			DOTween.Play(duration, () =>
			{
				var from = target.localRotation;
				return t => target.localRotation = Quaternion.Lerp(from, Quaternion.Euler(endValue), t);
			});

		public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
			DOTween.Play(duration, () =>
			{
				var from = target.localPosition;
				return t => target.localPosition = from + (endValue - from) * t;
			});

		public static Tween DOLocalMoveZ(this Transform target, float endValue, float duration) =>
			DOTween.To(() => target.localPosition.z, z => target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, z), endValue, duration);

		public static Tween DOFade(this Image target, float endValue, float duration) =>
			DOTween.To(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);
	}
}
