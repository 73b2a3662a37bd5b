/*
 * Schedules actions as coroutines on this component: after a delay in real or scaled time,
 * repeatedly, or once a condition holds. Each scheduled action is keyed by its delegate in
 * _routines, so scheduling the same delegate again cancels its pending run. CancelInvoke and
 * IsInvoked look actions up by that same delegate. One-shot routines remove their entry before
 * running the action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Wrapper of coroutines.
/// </summary>
public class Handler : MonoBehaviour {

	private class WaitForSecondsUnscaled : CustomYieldInstruction {
		private float waitTime;
		/// <summary>
		/// The start time is taken when the instruction is constructed, and realtimeSinceStartup
		/// ignores timeScale.
		/// </summary>
		private float startTime = Time.realtimeSinceStartup;

		public WaitForSecondsUnscaled( float time ) {
			waitTime = time;
		}

		public override bool keepWaiting {
			get {
				return (startTime + waitTime) > Time.realtimeSinceStartup;
			}
		}
	}

	private Dictionary<Action, IEnumerator> _routines = new Dictionary<Action, IEnumerator>();

	public Action Invoke( System.Action action, float delay = 0.05f ) {
		return Invoke( action, delay, true );
	}

	public Action InvokeScaled( System.Action action, float delay = 0.05f ) {
		return Invoke( action, delay, false );
	}


	private Action Invoke( System.Action action, float delay, bool unscaled ) {
		// A zero delay runs the action immediately and leaves any pending run of the same delegate
		// in place.
		if( delay == 0 ) {
			action();

		} else {
			CancelInvoke( action );

			var routine = Execute( action, delay, unscaled );
			_routines[action] = routine;
			StartCoroutine( routine );
		}

		// The returned delegate serves as the handle for CancelInvoke and IsInvoked.
		return action;
	}

	public Action InvokeRepeating( Action action, float delay, float rate, float range = 0 ) {
		CancelInvoke( action );

		var routine = ExecuteRepeating( action, delay, rate, range );
		_routines[action] = routine;
		StartCoroutine( routine );

		return action;
	}

	public Action RunWhen( Action action, Func<bool> condition, float interval = 0 ) {
		CancelInvoke( action );

		var routine = ExecuteWhen( action, condition, interval );
		_routines[action] = routine;
		StartCoroutine( routine );

		return action;
	}

	public Action RunNextFrame( Action action ) {
		// The condition is true at once, so after one null yield the action runs on the next
		// frame.
		return RunWhen( action, () => true , 0 );
	}

	public Action RunWhenGameLoaded( Action action ) {
		return RunWhen( action, () => LazyMonoBehaviour.isGameLoaded , 0 );
	}

	public void CancelInvoke( Action action ) {
		if( _routines.ContainsKey( action ) ) {
			StopCoroutine( _routines[action] );
			_routines.Remove( action );
		}
	}

	public bool IsInvoked( Action action ) {
		return _routines.ContainsKey( action );
	}

	private IEnumerator ExecuteWhen( Action action, Func<bool> conditionMet, float interval ) {
		// An interval of zero or less re-checks the condition every frame; otherwise it waits that
		// many real-time seconds between checks.
		var wait = interval <= 0 ? null : new WaitForSecondsRealtime( interval ); 
		do yield return wait; while( !conditionMet() );

		// Removed before running, so an action that schedules itself again keeps its new entry.
		_routines.Remove( action );
		action.Invoke();
	}

	private IEnumerator Execute( Action action, float delay, bool unscaled ) {
		if( unscaled ) {
			yield return new WaitForSecondsUnscaled( delay );
		} else {
			yield return new WaitForSeconds( delay );
		}

		_routines.Remove( action );
		action();
	}

	private IEnumerator ExecuteRepeating( Action action, float firstDelay, float rate, float range = 0 ) {

		// Unlike Invoke, the first delay and the repeat waits use scaled time, and the entry stays
		// in _routines until it is canceled.
		yield return new WaitForSeconds( firstDelay );
		action();

		while( true ) {
			// Example: rate 2 with range 0.5 gives waits between 1.5 and 2.5 seconds.
			var nextCallTime = range != 0 ? UnityEngine.Random.Range( rate-range , rate+range ) : rate;
			yield return new WaitForSeconds( nextCallTime );
			action();
		}
	}

}
