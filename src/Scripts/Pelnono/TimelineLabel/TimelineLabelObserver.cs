/*
 * Holds one multicast delegate per label name for entering a label and another for leaving it.
 * TimelineLabelBehaviour calls Invoke with the label whose clip starts or stops, and only the
 * listeners registered under that label's name run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelnono.TimelineLabel
{
	/// <summary>
	/// The binding of label tracks: passes on, by label name, when a playing director enters and leaves their labels.
	/// </summary>
	public class TimelineLabelObserver : MonoBehaviour
	{
		public class LabelEvent
		{
			private readonly Dictionary<string, Action<TimelineLabel>> listeners = new Dictionary<string, Action<TimelineLabel>>();

			public void AddListener(string label, Action<TimelineLabel> listener)
			{
				Action<TimelineLabel> current;
				listeners.TryGetValue(label, out current);
				// A missing key gives null, and null plus a listener is just that listener, so the
				// first add needs no special case.
				listeners[label] = current + listener;
			}

			public void RemoveListener(string label, Action<TimelineLabel> listener)
			{
				Action<TimelineLabel> current;
				if (listeners.TryGetValue(label, out current))
				{
					listeners[label] = current - listener;
				}
			}

			internal void Invoke(TimelineLabel label)
			{
				Action<TimelineLabel> current;
				// Removing the last listener leaves null stored under the name, which is why this
				// null check is needed.
				if (listeners.TryGetValue(label.Name, out current) && current != null)
				{
					current(label);
				}
			}
		}

		public readonly LabelEvent OnEnter = new LabelEvent();
		public readonly LabelEvent OnExit = new LabelEvent();
	}
}
