// Replacement of BeauRoutine (outside library): Routine, a handle on a coroutine run on a host MonoBehaviour, that can be replaced, paused, resumed and waited on.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BeauRoutine
{
	public struct Routine
	{
		public static readonly Routine Null = new Routine();

		private Runner m_Runner;

		private Routine(Runner inRunner)
		{
			m_Runner = inRunner;
		}

		// Stops the routine this handle points at (if any) and starts the given one on the host, right away.
		public Routine Replace(MonoBehaviour inHost, IEnumerator inRoutine)
		{
			if (m_Runner != null)
			{
				m_Runner.Stop();
			}
			this = new Routine(new Runner(inRoutine));
			inHost.StartCoroutine(m_Runner.Run());
			return this;
		}

		// Completes when the routine has ended (or was stopped).
		public IEnumerator Wait()
		{
			Runner runner = m_Runner;
			while (runner != null && !runner.Done)
			{
				yield return null;
			}
		}

		public void Pause()
		{
			if (m_Runner != null)
			{
				m_Runner.Paused = true;
			}
		}

		public void Resume()
		{
			if (m_Runner != null)
			{
				m_Runner.Paused = false;
			}
		}

		// Steps a stack of enumerators: a yielded IEnumerator runs nested, other yields go to the host's coroutine.
		private class Runner
		{
			private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
			private bool m_Stopped;

			public Runner(IEnumerator inRoutine)
			{
				m_Stack.Push(inRoutine);
			}

			public bool Paused;
			public bool Done { get { return m_Stopped || m_Stack.Count == 0; } }

			public void Stop()
			{
				m_Stopped = true;
			}

			public IEnumerator Run()
			{
				while (!m_Stopped && m_Stack.Count > 0)
				{
					if (Paused)
					{
						yield return null;
						continue;
					}

					IEnumerator top = m_Stack.Peek();
					bool moved;
					try
					{
						moved = top.MoveNext();
					}
					catch (Exception e)
					{
						Debug.LogError(e);
						Stop();
						break;
					}

					if (m_Stopped)
						break;

					if (!moved)
					{
						Dispose(m_Stack.Pop());
						continue;
					}

					IEnumerator nested = top.Current as IEnumerator;
					if (nested != null)
					{
						m_Stack.Push(nested);
						continue;
					}

					yield return top.Current;
				}

				while (m_Stack.Count > 0)
				{
					Dispose(m_Stack.Pop());
				}
			}

			private static void Dispose(IEnumerator inEnumerator)
			{
				IDisposable disposable = inEnumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
	}
}
