// Stand-in of the Unity engine (UnityEngine): coroutines, yield instructions and AsyncOperation, run by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed partial class WaitForEndOfFrame
	{
	}

	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	// Completes at the end of a later frame (Engine runs `finish` then).
	public partial class AsyncOperation
	{
		[NonSerialized]
		internal Action finish;

		public bool isDone { get; internal set; }

		internal void Complete()
		{
			if (finish != null)
			{
				finish();
			}
			isDone = true;
		}
	}

	public partial class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed partial class Coroutine
	{
		internal readonly MonoBehaviour owner;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private object waitFor;
		private float resumeTime;
		private int yieldFrame;
		private bool yieldedAtEndOfFrame;

		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		internal bool Ready(bool endOfFramePhase)
		{
			if (done)
			{
				return false;
			}
			if (waitFor is WaitForEndOfFrame)
			{
				return endOfFramePhase && (Time.frameCount > yieldFrame || !yieldedAtEndOfFrame);
			}
			if (endOfFramePhase || Time.frameCount <= yieldFrame)
			{
				return false;
			}
			if (waitFor is WaitForSeconds)
			{
				return Time.time + 0.0001f >= resumeTime;
			}
			if (waitFor is AsyncOperation)
			{
				return ((AsyncOperation)waitFor).isDone;
			}
			if (waitFor is Coroutine)
			{
				return ((Coroutine)waitFor).done;
			}
			return true;
		}

		// Runs until the next yield; nested IEnumerators run to their end before the parent goes on.
		internal void Step(bool endOfFramePhase)
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (done)
				{
					return;
				}
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				waitFor = current;
				yieldFrame = Time.frameCount;
				yieldedAtEndOfFrame = endOfFramePhase;
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null)
				{
					resumeTime = Time.time + wait.seconds;
				}
				return;
			}
		}
	}
}
