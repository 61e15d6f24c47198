// Stand-in of the Unity engine (UnityEngine): coroutines, yield instructions and AsyncOperation, run by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class YieldInstruction
	{
	}

	public partial class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction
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

	public sealed partial class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed partial class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting { get { return predicate(); } }
	}

	// Completes at the end of a later frame (Engine runs `finish` then).
	public partial class AsyncOperation : YieldInstruction
	{
		[NonSerialized]
		internal Action finish;

		public bool isDone { get; internal set; }

		public float progress { get { return isDone ? 1f : 0f; } }

		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			if (finish != null)
			{
				finish();
			}
			isDone = true;
			Action<AsyncOperation> handler = completed;
			if (handler != null)
			{
				handler(this);
			}
		}
	}

	public partial class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed partial class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private object waitFor;
		private float resumeTime;
		private int yieldFrame;
		private bool yieldedAtEndOfFrame;

		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			root = routine;
			stack.Push(routine);
		}

		internal bool waitsForEndOfFrame { get { return waitFor is WaitForEndOfFrame; } }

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
