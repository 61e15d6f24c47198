// Stand-in of braneVan's analytics service (outside service): writes each event to the log.
using UnityEngine;

namespace braneVan
{
	public class Analytics : MonoBehaviour
	{
		public void Initialize()
		{
			Debug.Log("[Analytics] Initialized");
		}

		public void LogEvent(string inEventName)
		{
			Debug.Log("[Analytics] " + inEventName);
		}

		public void LogEvent(string inEventName, string inParamName, string inParamValue)
		{
			Debug.Log("[Analytics] " + inEventName + " (" + inParamName + ": " + inParamValue + ")");
		}
	}
}
