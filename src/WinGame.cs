using UnityEngine;

public class WinGame : MonoBehaviour
{
	public int routeID;
	void OnTriggerStay (Collider other)
	{
		// Standing still at the station sets isWin before WinLose pays the bonus.
		if (other.tag == "Player" && FindObjectOfType<GM> ().speed < 1) {
			FindObjectOfType<GM> ().isWin = true;
			FindObjectOfType<GM> ().WinLose (routeID);
		}
	}
}
