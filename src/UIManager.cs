/*
 * Connects the menus, HUD and shop screens to game state. Buttons switch panels, pause or resume
 * through Time.timeScale, and raise the static OnPlay and OnRetry actions that other managers
 * listen to. It also copies Stats values into text fields and keeps the shop buttons' interactable
 * state in step with the scrolled item and the coin balance.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{	    
	public Text score;
	public Text highScore;
	public Text itemName;
	public Text coinsText;

	public Image[] sfxImages;
	public Sprite[] sfxSprites;

	public GameObject helpPanel;
	public GameObject gameOverPanel;
    public GameObject mainMenuPanel;
    public GameObject revivePanel;
    public GameObject quitPanel;
    public GameObject shopPanel;
    public GameObject shopMenu;

    public RectTransform[] adEffectedUI;

    Text hScore;
    Text gamesPlayed;

	public static Action OnPlay;
    public static Action OnRetry;

	void Awake()
	{
        // Relies on hierarchy order: the first Text under the main menu shows the best score and
        // the second shows the games played.
        var texts = mainMenuPanel.GetComponentsInChildren<Text>();
        hScore = texts[0];
        gamesPlayed = texts[1];
	}

	void Start()
	{
		foreach (Image img in sfxImages)
			img.sprite = SoundsManager.Instance.Mute ? sfxSprites[0] : sfxSprites[1];

        score.gameObject.SetActive(false);

		UpdateCoinsCounter();
        
        hScore.text = "Best: " + Stats.Instance.HighScore;
        gamesPlayed.text = "Games Played: " + Stats.Instance.GamesPlayed;
    }

    void Update()
    {
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ShowQuitPanel();
		}
    }

	public void Retry()
	{
        Fader.Instance.Flash(0.01f, 2f, null);

		// Restores normal time in case a pause or the revive panel had frozen it.
		Time.timeScale = 1f;

        score.gameObject.SetActive(false);
        mainMenuPanel.SetActive(true);
        gameOverPanel.SetActive(false);

		hScore.text = "Best: " + Stats.Instance.HighScore;
        gamesPlayed.text = "Games Played: " + Stats.Instance.GamesPlayed;

        if (OnRetry != null)
        {
            OnRetry();
        }
    }

	public void OnPauseButtonClicked()
	{
		Time.timeScale = 0;
	}

	public void OnResumeButtonClicked()
	{
		Time.timeScale = 1;
	}

    public void Play()
    {
        score.gameObject.SetActive(true);
        mainMenuPanel.SetActive(false);

        // The games-played count and the help panel only happen when something is subscribed to
        // OnPlay.
        if (OnPlay != null)
        {
            OnPlay();

            Stats.Instance.GamesPlayed++;

            StartCoroutine(WaitAndDisableHelpPanel());
        }
    }

	public void ShopButtonClicked()
	{
        coinsText.text = Stats.Instance.Coins.ToString();

        Fader.Instance.Flash(0.15f, 2f, null);

        shopMenu.SetActive(true);
        mainMenuPanel.SetActive(false);

        GameManager.Instance.CameraTarget = shopMenu.transform;

        // Unlock is enabled only for a locked selected item the player can afford, and test drive
        // stays hidden until an item is scrolled.
        unlockButton.interactable = !Shop.Instance.SelectedItem.Unlocked && GameManager.Instance.EnoughCoins;
        testDriveButton.gameObject.SetActive(false);

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI-Tap:ShopButton:Success");
	}

	public void OnSoundButtonClick()
	{
		SoundsManager.Instance.Mute = !SoundsManager.Instance.Mute;

		foreach (Image img in sfxImages)
			img.sprite = SoundsManager.Instance.Mute ? sfxSprites[0] : sfxSprites[1];
	}

	public void OnBackButtonClicked()
	{
        AdManager.Instance.ShowInterstitial();

        Fader.Instance.Flash(0.1f, 2f, null);

        // Clears the camera target that ShopButtonClicked pointed at the shop menu.
        GameManager.Instance.CameraTarget = null;
	}

	public void OnUnlockButtonClicked()
	{
		Shop.Instance.Unlock();
    }

    public Button selectButton;
    public Button unlockButton;
    public Button testDriveButton;

	public void OnSelectButtonClicked()
	{
		Shop.Instance.ItemSelected();
	}

    public Text coinsRequiredText;

	public void UpdateCoinsCounter()
	{
        coinsText.text = Stats.Instance.Coins.ToString();
	}

	public void ShowRevivePanel()
	{
		// Freezes gameplay while the player decides; only the decline path in
		// OnReviveButtonClicked sets time back to 1.
		Time.timeScale = 0;
		revivePanel.SetActive(true);
	}

	public void OnReviveButtonClicked(bool revive)
	{
		revivePanel.SetActive(false);

		// Accepting logs an extra-life resource event and shows a rewarded video, and leaves the
		// time scale at 0 here.
		if (revive)
		{
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "ExtraLife", 1, "Reward", "VideoAd");

            AdManager.Instance.ShowRewardedVideoAd();
		}
		else
		{
			Time.timeScale = 1;
			GameManager.Instance.Die();
		}
	}

    public void CloseShop() 
    {
        shopPanel.SetActive(false);
        mainMenuPanel.SetActive(true);
    }

    public void ShowQuitPanel() 
    {
        quitPanel.SetActive(true);

        AdManager.Instance.ShowInterstitial();
    }

    public void OnQuitButtonClicked(bool quit) 
    {
        if (quit)
        {
            // Application.Quit has no effect inside the editor.
            Application.Quit();
        }
        else 
        {
            quitPanel.SetActive(false);
        }
    }

    public void MoveAdEffectedUI() 
    {
        foreach (RectTransform transform in adEffectedUI)
		{
			// Keeps each element's x position and moves its anchored y to 260.
			transform.anchoredPosition = new Vector2(transform.anchoredPosition.x, 260f);
            print(transform.anchoredPosition);
		}
    }

    public Material test;

	#region OnRemoveAdsButtonClicked
	public void OnRemoveAdsClicked()
	{
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UI-Tap:RemoveAdsButton");
	}
	#endregion

    void UpdateScore(int points) 
	{
		score.text = points.ToString();
	}

	void OnDeath()
	{
		helpPanel.SetActive(false);
		gameOverPanel.SetActive(true);
		highScore.text = "Best: " + Stats.Instance.HighScore;
	}

	void OnItemScrolled(Item item)
	{
		itemName.text = item.Name;

		selectButton.interactable = item.Unlocked;
		// Unlock needs a locked item and coins at least equal to its price: with 50 coins and a
		// price of 80 it stays disabled.
		unlockButton.interactable = !item.Unlocked && !(Stats.Instance.Coins < item.coinsRequired);

        coinsRequiredText.text = item.Unlocked ? "0" : item.coinsRequired.ToString();

        // Test drive is offered only for locked items that allow trying and are not marked
        // TryNotPossible.
        testDriveButton.gameObject.SetActive(item.canBeTried && !item.TryNotPossible && !item.Unlocked);
        
        print("Item: " + item.name + " " + "Price: " + item.coinsRequired + " " + "Credit: " + Stats.Instance.Coins + " Selected: " + Shop.Instance.SelectedItem.coinsRequired);
        print("Item Enough Coins: " + GameManager.Instance.EnoughCoins);
	}

	void OnItemPurchased()
	{
		coinsText.text = Stats.Instance.Coins.ToString();
	}

	/// <summary>
	/// Subscribes to static Player.OnDeath and to events on the Stats and Shop singletons, all
	/// undone in OnDisable.
	/// </summary>
	void OnEnable()
	{
		Player.OnDeath += OnDeath;
		Stats.Instance.OnScoreChange += UpdateScore;
        Shop.Instance.ItemScrolled += OnItemScrolled;
        Shop.Instance.ItemPurchased += OnItemPurchased;
    }

    void OnDisable()
    {
		Player.OnDeath -= OnDeath;
		Stats.Instance.OnScoreChange -= UpdateScore;
        Shop.Instance.ItemScrolled -= OnItemScrolled;
        Shop.Instance.ItemPurchased -= OnItemPurchased;
    }

    IEnumerator WaitAndDisableHelpPanel() 
    {
        helpPanel.SetActive(true);
        // WaitForSeconds uses scaled time, so pausing keeps the help panel up longer.
        yield return new WaitForSeconds(3f);
        helpPanel.SetActive(false);
    }
}
