/*
 * Runs a wheel spin with no real time limit. OnSpin starts the wheel and schedules the knife, then
 * UpdateGamePlay rolls for a win once knifeSpawnDelay has passed and picks a weighted prize on
 * success. KnifeHitBoard stops the wheel, snapping it to the prize's angle or to zero on a loss,
 * and OutroUpdate triggers the outro after knifeToOutroDelay. OutroZoomOver shows the post-game
 * panel, and its okay button hands the prize to GameStateManager. A PlayerPrefs count of
 * consecutive losses forces a win once it reaches three.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace BELMEZA.Minigame
{
	public class MinigameWheelOfMisfortune : MiniGame
	{
		public enum WOMPrizes
		{
			None = 0,
			Life,
			Tokens,
			Spin,
			Character,
		}
		
    /// <summary>
    /// Runtime entry kept per prize in prizeWeights; its Weight can be overridden after it is
    /// copied from the inspector.
    /// </summary>
    [Serializable]
    private class PrizeData
    {
      public int Weight;
      public float ZRotation;
      public string VictoryText;
    }
    
    /// <summary>
    /// Inspector row. Each Prize value may appear only once, since SetupPrizeWeights inserts it
    /// with Dictionary.Add, which throws on a duplicate key.
    /// </summary>
    [Serializable]
    private class PrizeDataDict
    {
      public WOMPrizes Prize;
      public float ZRotation;
      public int Weight = 1;
      [TextArea]
      public string VictoryText = string.Empty;
    }

    [Header("Wheel Of Misfortune")]
    [SerializeField]
    private Transform wheelPivot;
    [SerializeField]
    private float wheelRotationSpeed;
    [SerializeField]
    private Animator characterAnim;
    [SerializeField]
    private GameObject knifeVictory;
    [SerializeField]
    private GameObject knifeFail;
    [SerializeField]
    private float knifeSpawnDelay;
    [SerializeField]
    private float knifeToOutroDelay;
    [SerializeField]
    private Animator outroAnim;
    [SerializeField]
    private Animator postGameUI;
    [SerializeField]
    private Text speechText;
    [TextArea]
    [SerializeField]
    private string failText;
		[SerializeField]
		private PrizeDataDict[] prizeData;
		[SerializeField]
		private LanguageToObjectWrapper[] LanguageIntroText;

		/// <summary>
		/// CheckZeroWeights takes the token prize out of the draw when the player holds more than
		/// this many tokens.
		/// </summary>
		private const int maxTokenBeforeZeroWeight = 10;

		/// <summary>
		/// Rebuilt in each InitGame from prizeData, then adjusted by SetupPrizeWeights and
		/// CheckZeroWeights.
		/// </summary>
		private Dictionary<WOMPrizes, PrizeData> prizeWeights;
    [SerializeField]
    private float winRatio;

    private float timeToOutro;
    /// <summary>
    /// Set once by OnSpin; further spins are ignored, and UpdateGamePlay only spins and resolves
    /// after it is set.
    /// </summary>
    private bool hasSpunWheel;
    private float knifeSpawnTime;
    /// <summary>
    /// When set, the next resolution is a win whatever the roll gives.
    /// </summary>
    private bool forcedWin = false;
    private bool shouldWheelSpin = true;
    private WOMPrizes selectedPrize;

    protected override void InitGame()
    {
      base.InitGame();

      AudioController.Play("WOMF_Appear");
			AudioController.StopCategory("Music",0.3f);
      prizeWeights = new Dictionary<WOMPrizes, PrizeData>();
      
      SetupPrizeWeights();

			// The counter is reset on a win in ShowOutroVictory and incremented on a loss in
			// ShowOutroDefeat.
			int numLosses = PlayerPrefs.GetInt("consecutiveLosses", 0);

			if(numLosses >= 3)
			{
				forcedWin = true;
			}

			// Every language's intro screen is hidden, then the one matching the current language
			// is shown.
			for(int i = 0; i < LanguageIntroText.Length; i++){
				LanguageIntroText[i].Screens.SetActive(false);
			}
			GetTitleText(LocManager.Instance.CurrentLanguage).SetActive(true);
    }

    protected override void StartGame()
    {
      base.StartGame();

			this.postGameUI.gameObject.SetActive (false);

      // Disable progress on start game
      HUDManager.instance.HideProgress();

      characterAnim.SetTrigger("Spin");

      PlayGenericBackTrack();
    }

    public override float GetGameTime()
    {
      // We always want to have infinite time.
      return 10000000.0f;
    }

    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      if (hasSpunWheel)
      {
        SpinWheel();
        
        if (Time.fixedTime > knifeSpawnTime)
        {
			bool success = false;
          // The roll is drawn before forcedWin is checked, even when the win is forced. Only
          // success picks a prize; on a loss the dispatched event carries selectedPrize's initial
          // None.
          if (RollForVictory() || forcedWin)
          {
            selectedPrize = GetPrize();
            GameSucceeded();
			success = true;
          }
          else
          {
            GameFailed();
			success = false;
          }

			// Spin counts rise on both outcomes, and the observer event reports both the prize and
			// the result.
			SaveState.minigame.daily.numWOMSpins.value++;
			SaveState.minigame.total.numWOMSpins.value++;
			Observers.minigame.Dispatch(new MinigameObserver.SpinWheelOfMisfortune (){ prize = selectedPrize, success = success });
        }
      }
    }

    public override int GetDefaultScore()
    {
      return 0;
    }

    public override float GetScoreBoostMultiplier()
    {
      // Player gets a multiplier of 1 if they lose on the wheel of misfortune.
      return 1.0f;
    }

    public override int GetScore()
    {
      // Player gets no win money if they lose on the wheel of misfortune.
      return 0;
    }

    public void OnSpin()
    {
      if (hasSpunWheel == true)
      {
        return;        
      }

      StopGenericBackTrack();
      hasSpunWheel      = true;
      // Uses Time.fixedTime, the same clock UpdateGamePlay compares against.
      knifeSpawnTime    = Time.fixedTime + knifeSpawnDelay;
      outroAnim.SetTrigger("SpinStart");
      AudioController.Play("Carousel_Music");
      AudioController.Play("WOMF_SpinWheel");
    }

    public override void OutroUpdate()
    {
      SpinWheel();

      // Waits for the knife to stop the wheel and then for knifeToOutroDelay. After that, the
      // trigger is set again on every outro frame.
      if (shouldWheelSpin == false && Time.fixedTime > timeToOutro)
      {
        outroAnim.SetTrigger("Outro");
      }
    }

    public void OutroZoomOver()
    {
			this.postGameUI.gameObject.SetActive (true);
      postGameUI.Play("On", 0, 0f);
      PlayGenericBackTrack();
    }

    public void ButtonOkayPressed()
    {
      postGameUI.Play("Off", 0, 0f);
      RewardPrize();
    }

    private void SpinWheel()
    {
      if (shouldWheelSpin)
      {
        // Rotates about z by wheelRotationSpeed degrees per second, accumulated by quaternion
        // multiplication.
        wheelPivot.rotation *= Quaternion.Euler(0.0f, 0.0f, wheelRotationSpeed * Time.deltaTime);
      }
    }

    public void KnifeHitBoard()
    {
      shouldWheelSpin = false;
      AudioController.Play("WOMF_Knife_WheelHit");
      AudioController.Stop("Carousel_Music");
      AudioController.Stop("WOMF_SpinWheel");

      // A loss resets the wheel to zero rotation; a win snaps it to the selected prize's
      // configured ZRotation.
      if (bIsVictory == false)
      {
        wheelPivot.rotation = Quaternion.identity;
        characterAnim.SetTrigger("Fail");
        AudioController.Play("WOMF_Knife_HitChar");
      }
      else
      {
        wheelPivot.rotation = Quaternion.Euler(0.0f, 0.0f, prizeWeights[selectedPrize].ZRotation);
        characterAnim.SetTrigger("Success");
      }

      timeToOutro = Time.fixedTime + knifeToOutroDelay;
    }

    protected override void ShowOutroVictory()
    {
      knifeVictory.SetActive(true);
      // VictoryText is used as a key for the Overworld category of the localisation lookup.
      speechText.text = LocManager.Instance.Get(LocManager.Categories.Overworld, prizeWeights[selectedPrize].VictoryText);
      AudioController.Play("WOMF_Win");
      AudioController.Stop("Carousel_Music");
      AudioController.Stop("WOMF_SpinWheel");
			PlayerPrefs.SetInt("consecutiveLosses", 0);
			PlayerPrefs.Save();
    }

    protected override void ShowOutroDefeat()
    {
      knifeFail.SetActive(true);
      speechText.text = LocManager.Instance.Get(LocManager.Categories.Overworld, failText);
			AudioController.Play("WOMF_Lose");
			AudioController.Stop("Carousel_Music");
			AudioController.Stop("WOMF_SpinWheel");
			// Increments the stored loss streak that InitGame compares against three.
			PlayerPrefs.SetInt("consecutiveLosses", PlayerPrefs.GetInt("consecutiveLosses", 0) + 1);
			PlayerPrefs.Save();
    }

    private bool RollForVictory()
    {
      // Unity's float Range includes both ends; with winRatio 0.35, about 35% of rolls win.
      return UnityEngine.Random.Range(0.0f, 1.0f) < winRatio;
    }

		private WOMPrizes GetPrize()
    {
      int numEntries = 0;

      // Get the amount of entries
      foreach(var valuePair in prizeWeights)
      {
        numEntries += valuePair.Value.Weight;
      }

      // Weighted pick. With weights Life 1, Tokens 0, Spin 1 and Character 1, the total is 3 and
      // selectedWeight is 1 to 3. Subtracting in enumeration order, 1 picks Life; 2 drops to 1 at
      // Life, stays 1 at Tokens and picks Spin; 3 picks Character.
      int selectedWeight = UnityEngine.Random.Range(0, numEntries) + 1;

      foreach(var valuePair in prizeWeights)
      {
        selectedWeight -= valuePair.Value.Weight;

        if (selectedWeight <= 0)
        {
          return valuePair.Key;
        }
      }

      // Reached only when every weight is zero: Range(0, 0) returns 0, selectedWeight stays at 1,
      // and Life is returned after logging.
      Debug.LogError("Reward could not be found");
			return WOMPrizes.Life;
    }

    private void SetupPrizeWeights()
    {
      for(int i = 0; i < prizeData.Length; ++i)
      {
        var data = prizeData[i];
        prizeWeights.Add(data.Prize, new PrizeData());
        prizeWeights[data.Prize].ZRotation = data.ZRotation;
        prizeWeights[data.Prize].Weight    = data.Weight;
        prizeWeights[data.Prize].VictoryText = data.VictoryText;
      }

			// The inspector weights for these four prizes are overwritten with 1, and winRatio
			// with 0.35, so only CheckZeroWeights varies the odds. Each of the four keys must be
			// in prizeData, or the indexer throws.
			prizeWeights[WOMPrizes.Life].Weight = 1;

			prizeWeights[WOMPrizes.Tokens].Weight = 1;

			//Allow Spins
			prizeWeights[WOMPrizes.Spin].Weight = 1;

			//Allow Characters
			prizeWeights[WOMPrizes.Character].Weight = 1;

      winRatio = 0.35f;
      CheckZeroWeights();
    }

    private void CheckZeroWeights()
    {
			// The character prize drops out of the draw once every character is unlocked.
			if(Unlockables.character.IsAllUnlocked())
			{
				prizeWeights[WOMPrizes.Character].Weight = 0;
			}
				
			if(Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens) > maxTokenBeforeZeroWeight)
			{
				prizeWeights[WOMPrizes.Tokens].Weight = 0;
			}
				
    }

    private void RewardPrize()
    {
      // Runs from the okay button after the outro; after a loss, selectedPrize still holds its
      // initial None.
      GameStateManager.Instance.RewardWOMPrize(selectedPrize);
    }

		/// <summary>
		/// Linear search for the first entry with the given language; returns null if none matches.
		/// </summary>
		private GameObject GetTitleText(LocManager.Languages _lang)
		{
			for (var i = 0; i < LanguageIntroText.Length; i++)
			{
				var lang = LanguageIntroText[i].Language;
				if (lang == _lang)
				{
					return LanguageIntroText[i].Screens;
				}
			}
			return null;
		}
  }
}
