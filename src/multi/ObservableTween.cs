/*
 * Exponential ease-in-out for Vector3 values, plus an operator that maps each element of a source
 * stream to the eased value. The eased value is computed from the seconds elapsed since
 * subscription, and the stream completes once the duration has passed.
 */
using UniRx;
using UnityEngine;
using System;

namespace multi
{
	public static class ObservableTween
	{

        public static Vector3 EaseInOutExpo(float time, Vector3 initial, Vector3 delta, float duraction)
        {
            if (time <= 0) return initial;
            if (time >= duraction) return (initial + delta);
            // Time becomes half-durations. Duration 2 and time 0.5 give 0.5, so the result is
            // delta/2·2^−5 = delta/64 past initial; at the midpoint the second branch gives
            // delta/2.
            time /= duraction / 2;
            if (time < 1)
            {
                return delta / 2 * Mathf.Pow(2, 10 * (time - 1)) + initial;
            }
            time--;
            return delta / 2 * (-1 * Mathf.Pow(2, -10 * time) + 2) + initial;
        }

        public static IObservable<Vector3> EaseInOutExpo<T>(this IObservable<T> observable, Vector3 initial, Vector3 delta, float duraction)
        {
            // The start time is read once per subscription. TakeWhile completes at the first
            // element later than the duration, so initial+delta is emitted only if an element
            // lands exactly on it.
            return Observable.StartWith(Observable.Empty<float>(), () => Time.time)
                .SelectMany((start) => observable.Select((_) => Time.time - start))
                .TakeWhile(time => time <= duraction)
                .Select(time => EaseInOutExpo(time, initial, delta, duraction));
        }
	}
}
