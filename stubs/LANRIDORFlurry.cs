// Stand-in for the analytics service, not its code: each event is written to the log.
using UnityEngine;

public class LANRIDORFlurry : MonoBehaviour
{
	public static LANRIDORFlurry Instance;

	void Awake ()
	{
		Instance = this;
	}

	public void pSetEventStr (string eventName)
	{
		Debug.Log ("[analytics] " + eventName);
	}

	public void pSetEventKeyVal (string eventName, string value)
	{
		Debug.Log ("[analytics] " + eventName + ": " + value);
	}
}
