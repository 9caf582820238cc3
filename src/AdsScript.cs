using UnityEngine;

public class AdsScript : MonoBehaviour
{
	public bool isRace;
	public float raceTimer;

	void Update ()
	{
		// The race timer runs only while a race is on.
		if (isRace) {
			raceTimer -= Time.deltaTime;
		}
	}

	public void EndRaceAds ()
	{
		// An ad at the end of a race only once raceTimer has run out; then the timer starts again.
		if (raceTimer <= 0) {
			FindObjectOfType<GBNHZshow> ().ShowNow ();
			raceTimer = 150;
		}
	}

	public void BuyTrainAds ()
	{
		FindObjectOfType<GBNHZshow> ().ShowNow ();
	}
}
