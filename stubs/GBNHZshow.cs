// Stand-in for the interstitial ad service, not its code: no ad is fetched; showing one is written to the log.
using UnityEngine;

public class GBNHZshow : MonoBehaviour
{
	public void ShowNow ()
	{
		Debug.Log ("[ads] interstitial ad shown");
	}
}
