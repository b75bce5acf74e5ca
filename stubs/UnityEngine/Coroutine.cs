// Stand-in for UnityEngine.Coroutine: a running coroutine; yielding it waits until it has finished.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Steps an enumerator each time the host finds its yielded value ready; when it ends, any
	/// coroutine waiting on it steps again at once.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		object waitingFor;
		double resumeTime;
		int frame;
		int endOfFrame;
		bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Step()
		{
			while (true)
			{
				bool more;
				try
				{
					more = routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (!more)
				{
					Stop();
					foreach (Coroutine waiting in Host.coroutines.ToArray())
					{
						if (waiting.waitingFor == this && !waiting.done)
						{
							waiting.Step();
						}
					}
					return;
				}
				object current = routine.Current;
				if (current is IEnumerator)
				{
					current = owner.StartCoroutine((IEnumerator)current);
				}
				if (current is Coroutine && ((Coroutine)current).done)
				{
					continue;
				}
				waitingFor = current;
				frame = Time.frameCount;
				endOfFrame = Host.endOfFrames;
				if (current is WaitForSeconds)
				{
					resumeTime = Time.now + ((WaitForSeconds)current).seconds;
				}
				return;
			}
		}

		internal void Stop()
		{
			done = true;
			Host.coroutines.Remove(this);
		}

		// Runs after the updates (atEndOfFrame false) and at the end of the frame (true); nothing resumes in the frame it yielded in.
		internal void Resume(bool atEndOfFrame)
		{
			bool ready;
			if (done)
			{
				return;
			}
			if (!owner || !owner.gameObject.activeInHierarchy)
			{
				Stop();
				return;
			}
			if (waitingFor is WaitForEndOfFrame)
			{
				ready = atEndOfFrame && endOfFrame < Host.endOfFrames;
			}
			else if (atEndOfFrame || frame >= Time.frameCount || waitingFor is Coroutine)
			{
				ready = false;
			}
			else if (waitingFor is WaitForSeconds)
			{
				ready = Time.Reached(resumeTime);
			}
			else if (waitingFor is AsyncOperation)
			{
				ready = ((AsyncOperation)waitingFor).isDone;
			}
			else if (waitingFor is WWW)
			{
				ready = ((WWW)waitingFor).isDone;
			}
			else
			{
				// Any other yielded value, a WaitForFixedUpdate included, resumes after the next
				// Update here, unlike Unity, which resumes WaitForFixedUpdate after the fixed
				// step.
				ready = true;
			}
			if (ready)
			{
				Step();
			}
		}
	}
}
