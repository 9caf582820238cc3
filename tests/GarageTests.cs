/*
 * Checks the garage scene: the defaults a fresh start saves and how saved values show on open,
 * colour switching and buying, upgrade prices and limits, starting a mission and quitting. Each
 * test begins with World.Garage, which quits what ran before, clears PlayerPrefs and runs the seed
 * lambda before the scene starts. Money is read from moneyText, so each price is traced by the
 * drop in that number.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GarageTests
{
	[Fact]
	public void OpeningSeedsThenShowsTheSavedValues ()
	{
		World.Garage ();
		// The -1 default shows money 0 was written on open and isn't just absent; maxmission
		// starts at 1 and colour 0 is owned.
		Assert.Equal (0, PlayerPrefs.GetInt ("money", -1));
		Assert.Equal (1, PlayerPrefs.GetInt ("maxmission"));
		Assert.Equal (1, PlayerPrefs.GetInt ("VagonsColor0"));

		// Engine level 5 is the top, so its buy button hides; two wagons set slider 3 to 2, price
		// 300, and show Vagons[1] but not Vagons[2]; maxmission 3 hides blockImages[2] but not
		// [3], and lights stars[1] but not stars[2].
		MM mm = World.Garage (() => {
			PlayerPrefs.SetInt ("money", 700);
			PlayerPrefs.SetInt ("EngineUpGrade", 5);
			PlayerPrefs.SetInt ("VagonsNumber", 2);
			PlayerPrefs.SetInt ("maxmission", 3);
		});
		Assert.Equal ("700", mm.moneyText.text);
		Assert.False (mm.btn_buyGrade [0].activeSelf);
		Assert.Equal (2, mm.sliders [3].value);
		Assert.Equal ("300", mm.costGrade [3].text);
		Assert.True (mm.Vagons [1].activeSelf);
		Assert.False (mm.Vagons [2].activeSelf);
		Assert.True (mm.btn_Play.activeSelf);
		Assert.False (mm.btn_Buy.activeSelf);
		Assert.False (mm.blockImages [2].activeSelf);
		Assert.True (mm.blockImages [3].activeSelf);
		Assert.True (mm.stars [1].activeSelf);
		Assert.False (mm.stars [2].activeSelf);
	}

	[Fact]
	public void SwitchingRecoloursEveryTrainAndMovesTheArrows ()
	{
		MM mm = World.Garage ();
		// One step right recolours every train under the wagons' parent, inactive ones included,
		// to Blue, and the unowned colour shows Buy instead of Play.
		mm.TrainSwitcher (1);
		Assert.All (mm.Vagons [0].transform.parent.GetComponentsInChildren<TrainController> (true),
			tc => Assert.Equal ("Blue", tc.renderMesh.GetComponent<Renderer> ().material.name));
		Assert.True (mm.arrow_L.activeSelf);
		Assert.True (mm.btn_Buy.activeSelf);
		Assert.False (mm.btn_Play.activeSelf);
		// Four more steps reach the last colour, Black, where the right arrow hides.
		for (int i = 0; i < 4; i++) {
			mm.TrainSwitcher (1);
		}
		Assert.False (mm.arrow_R.activeSelf);
		Assert.Equal ("Black", mm.Vagons [0].GetComponent<TrainController> ().renderMesh.GetComponent<Renderer> ().material.name);
		mm.TrainSwitcher (-1);
		Assert.True (mm.arrow_R.activeSelf);
	}

	[Fact]
	public void BuyingAColourCosts200AndShowsAnAd ()
	{
		// A colour costs 200: 250 leaves 50, so the next colour can't be bought, nothing is logged
		// and Buy stays.
		MM mm = World.Garage (() => PlayerPrefs.SetInt ("money", 250));
		mm.TrainSwitcher (1);
		Assert.Contains ("[ads]", World.Log (mm.BuyATrainColor));
		Assert.Equal ("50", mm.moneyText.text);
		Assert.True (mm.btn_Play.activeSelf);

		mm.TrainSwitcher (1);
		Assert.Equal ("", World.Log (mm.BuyATrainColor));
		Assert.Equal ("50", mm.moneyText.text);
		Assert.True (mm.btn_Buy.activeSelf);
	}

	[Fact]
	public void UpgradesCostByLevelAndHideAtTheTop ()
	{
		// Prices fit 100 times one more than the level: grade 1 at 0 costs 100, then shows 200;
		// brakes at 4 cost 500 and top out, hiding button and price; wagons at 2 cost 300 and top
		// out; grade 2 costs 100 once, then nothing is left.
		MM mm = World.Garage (() => {
			PlayerPrefs.SetInt ("money", 1000);
			PlayerPrefs.SetInt ("BreakUpGrade", 4);
			PlayerPrefs.SetInt ("VagonsNumber", 2);
		});
		mm.BuyTrainGrade (1);
		Assert.Equal ("900", mm.moneyText.text);
		Assert.Equal (1, mm.sliders [0].value);
		Assert.Equal ("200", mm.costGrade [0].text);

		mm.BuyTrainGrade (3);
		Assert.Equal ("400", mm.moneyText.text);
		Assert.False (mm.btn_buyGrade [2].activeSelf);
		Assert.False (mm.costGrade [2].enabled);

		mm.BuyTrainGrade (4);
		Assert.Equal ("100", mm.moneyText.text);
		Assert.True (mm.Vagons [2].activeSelf);
		Assert.False (mm.btn_buyGrade [3].activeSelf);

		mm.BuyTrainGrade (2);
		mm.BuyTrainGrade (2);
		Assert.Equal ("0", mm.moneyText.text);
		Assert.Equal (1, mm.sliders [1].value);
	}

	[Fact]
	public void PlayingAnUnlockedMissionLoadsTheGameAndSavesTheGarage ()
	{
		// The upgrade leaves 200; mission 2 is locked so Loading stays hidden, while mission 1
		// logs PlayGame, loads the loading scene next frame and saves money and upgrade.
		MM mm = World.Garage (() => PlayerPrefs.SetInt ("money", 300));
		mm.BuyTrainGrade (1);
		mm.PlayMission (2);
		Assert.False (mm.Loading.activeSelf);

		Assert.Contains ("PlayGame", World.Log (() => mm.PlayMission (1)));
		Assert.True (mm.Loading.activeSelf);
		World.Run (0.02f);
		Assert.NotNull (Object.FindObjectOfType<LoadingManager> ());
		Assert.Null (Object.FindObjectOfType<MM> ());
		Assert.Equal (200, PlayerPrefs.GetInt ("money"));
		Assert.Equal (1, PlayerPrefs.GetInt ("EngineUpGrade"));
	}

	[Fact]
	public void RewardAdds100AndAdsShow ()
	{
		MM mm = World.Garage ();
		// Reward adds 100 to the zero a fresh start holds.
		mm.Reward ();
		Assert.Equal ("100", mm.moneyText.text);
		Assert.Contains ("[ads]", World.Log (mm.ShowAdds));
	}

	[Fact]
	public void CloseQuitsTheGameAndSavesTheGarage ()
	{
		MM mm = World.Garage (() => PlayerPrefs.SetInt ("money", 100));
		// The 100 buys one wagon level; Close raises quitting and saves it, and the handler is
		// removed in finally so later tests don't see it.
		mm.BuyTrainGrade (4);
		bool quit = false;
		Action quitting = () => quit = true;
		Application.quitting += quitting;
		try {
			mm.Close ();
		} finally {
			Application.quitting -= quitting;
		}
		Assert.True (quit);
		Assert.Equal (1, PlayerPrefs.GetInt ("VagonsNumber"));
	}

	[Fact]
	public void ThePreservedObjectOutlivesTheSceneLoad ()
	{
		World.Garage ();
		// The services object keeps the same instance across the scene load.
		LANRIDORFlurry services = LANRIDORFlurry.Instance;
		Object.FindObjectOfType<MM> ().PlayMission (1);
		World.Run (0.02f);
		Assert.Same (services, Object.FindObjectOfType<LANRIDORFlurry> ());
	}
}
