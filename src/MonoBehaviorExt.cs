/*
 * Adds two MonoBehaviour helpers: a typed coroutine wrapper and a timed easing loop.
 * StartCoroutine<T> hands the caller's enumerator to Coroutine<T>.InternalRoutine, and Unity runs
 * that wrapper step by step. The wrapper stops at the first yielded value of type T and keeps it.
 * It also keeps any exception the enumerator throws, which Value then rethrows. Cancel takes
 * effect only at the start of the next step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MonoBehaviorExt
{
    public static Coroutine<T> StartCoroutine<T> ( this MonoBehaviour obj, IEnumerator coroutine )
    {
        Coroutine<T> coroutineObj = new Coroutine<T>();
        // Unity drives the wrapper routine rather than the raw enumerator, so every step passes
        // through InternalRoutine's cancel, exception and type checks.
        coroutineObj.coroutine = obj.StartCoroutine( coroutineObj.InternalRoutine( coroutine ) );
        return coroutineObj;
    }
    
    
    //Works like a lerp over time but is parameterized for different timings(start fast end slow etc)
    public static IEnumerator OverTime(this MonoBehaviour obj, float time, Func<float,float>f, Action<float> action)
	{
		float startTime = Time.time;
		
		while( (Time.time - startTime) < time )
		{
			float percent = f((Time.time - startTime) / time);
			
			action(percent);
			
			yield return null;
		}
		
		// The final call with f(1) makes sure the action gets the curve's end value even when the
		// last frame stopped short, for example at 0.97 of the time.
		action(f(1.0f));
	}
}


public class Coroutine<T>
{
    bool isCancelled = false;
    T returnVal;
    Exception e = null;

    public UnityEngine.Coroutine coroutine;

    public T Value
    {
        get
        {
            if (e != null)
            {
                throw e;
            }

            return returnVal;
        }
    }

    public void Cancel()
    {
        isCancelled = true;
    }

    public IEnumerator InternalRoutine( IEnumerator coroutine )
    {
        while (true)
        {
			if( isCancelled )
			{
                e = new CoroutineCancelledException();
				yield break;
			}

            try
			{
				if( coroutine.MoveNext() == false )
				{
					break;
				}
			}
			catch( Exception e )
			{
				this.e = e;
				break; 
			}

            object yielded = coroutine.Current;
            // A yielded T ends the routine early and becomes Value; any other yield, such as null
            // or a wait object, is handed on to Unity unchanged.
            if (yielded != null && yielded is T)
            {
                returnVal = (T)yielded;
                yield break;
            }
            else
            {
                yield return coroutine.Current;
            }
        }


    }

}

public class CoroutineCancelledException : System.Exception
{
    public CoroutineCancelledException() : base("Coroutine was cancelled") { }
}
