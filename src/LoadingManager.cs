/*
 * Spreads the build of a level over frames behind a loading panel. State 0 instantiates the base
 * and counts every ParentManager's children, state 1 waits a frame, and state 2 instantiates the
 * location. Each later state fills one parent, at most blockSize children per frame, applying
 * stored local position, rotation and scale. After the last parent, the next frame hides the
 * loader, starts menu music and sets up the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
	const int blockSize = 100;
	public GameObject location;
	public GameObject genericBase;
	public GameObject routesBase;
	public GameObject controllerM;
	public GameObject controllerG;
	public GameObject panelLoading;
	public Text txtLoading;
	public Image loadingProgress;
	public AudioSource menuMusic;

	ParentManager currentParent;
	int dotsLoadingCounter;
	int dotsLoadingState;
	int loadingState;
	int objectsLoaded;
	int objectsTotal;
	int partLoaded;
	int partTotal;
	bool donePart;
	bool finishLoading;
	bool isInst;

	/// <summary>
	/// Both controllers stay inactive while every ReflexRoute, including inactive ones, is
	/// initialised, and are re-enabled afterwards.
	/// </summary>
	void Awake ()// initialisation start, called whenever the instances are created
	{
		panelLoading.SetActive (true);
		controllerM.SetActive (false);
		controllerG.SetActive (false);

		objectsLoaded = 0;
		// Starts at 1 so the progress division never divides by zero; the extra unit keeps the bar
		// just short of full.
		objectsTotal = 1;

		loadingProgress.fillAmount = 0;
		dotsLoadingState = 0;
		UpdateDotsLoadingState ();

		ReflexRoute[] reflexRoutes = routesBase.GetComponentsInChildren<ReflexRoute> (true);
		foreach (ReflexRoute reflexRoute in reflexRoutes) {
			reflexRoute.Init ();
		}
		controllerM.SetActive (true);
		controllerG.SetActive (true);
	}

	// Use this for initialization
	void Start ()
	{
		loadingState = 0;
		Camera[] cameras = FindObjectsOfType<Camera> ();
		foreach (Camera cam in cameras) {
			if (cam.enabled) {
				cam.nearClipPlane = 0;
				cam.farClipPlane = 0; //не совсем то, но лучше, чем ничего
				break;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the label with 0–3 dots, adding one dot every 10 calls and wrapping back to none.
	/// </summary>
	void UpdateDotsLoadingState ()
	{
		txtLoading.text = "LOADING";
		for (int i = 0; i < dotsLoadingState; i++) {
			txtLoading.text += ".";
		}
		dotsLoadingCounter++;
		if (dotsLoadingCounter == 10) {
			dotsLoadingCounter = 0;
			dotsLoadingState++;
		}
		if (dotsLoadingState > 3) {
			dotsLoadingState = 0;
		}
	}

	void UpdateProgressBar ()
	{
		loadingProgress.fillAmount = 1f * objectsLoaded / objectsTotal;
	}

	void Update ()
	{
		if (finishLoading) {
			gameObject.SetActive (false);
			panelLoading.SetActive (false);
			menuMusic.Play ();
			controllerM.GetComponent<MenuScript> ().RefreshTrain ();
			controllerM.GetComponent<MenuScript> ().InitMenuCam ();
		} else {
			if (loadingState == 0) {
				genericBase = Instantiate (genericBase);
				// create all parents
				foreach (Transform parent in genericBase.transform) {
					ParentManager pManager = parent.GetComponent<ParentManager> ();
					if (pManager != null) {
						// считаем количество объектов для загрузки
						objectsTotal += pManager.childsInfo.Length;
					} else {
						Debug.LogError ("ParentManager expected!");
					}
				}
				loadingState++;
			} else if (loadingState == 1) {
				loadingState++;
			} else if (loadingState == 2) {
				location = Instantiate (location);
				// donePart is set so this frame advances to state 3, which then picks the first
				// parent.
				donePart = true;
			} else if (loadingState - 3 < genericBase.transform.childCount) {
				if (donePart) {
					//go to next part to load
					donePart = false;
					currentParent = genericBase.transform.GetChild (loadingState - 3).GetComponent<ParentManager> ();
					partLoaded = 0;
					partTotal = currentParent.childsInfo.Length;

				}
				// Caps each frame at blockSize instantiations; a parent with 250 children takes
				// three frames.
				for (int i = 0; i < blockSize; i++) {
					if (partLoaded == partTotal) {
						donePart = true;
						break;
					}

					Transform t = (Transform)Instantiate (currentParent.childsInfo [partLoaded].prefab);
					t.SetParent (currentParent.transform);
					t.localPosition = currentParent.childsInfo [partLoaded].position;
					t.localRotation = currentParent.childsInfo [partLoaded].rotation;
					t.localScale = currentParent.childsInfo [partLoaded].scale;
					objectsLoaded++;
					partLoaded++;
				}
			} else {
				finishLoading = true;
			}

			UpdateProgressBar ();
			UpdateDotsLoadingState ();
			// A part that finished this frame moves straight on to the next parent's state.
			if (donePart) {
				//go to next part to load
				loadingState++;
			}
		}
	}
}
