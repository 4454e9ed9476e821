/*
 * Drives the game's screens and HUD, and keeps progress in PlayerPrefs: level number (LVL),
 * points, sound flag, owned and chosen skins, the tutorial flag and rewarded-video state. Button
 * handlers switch panels and set mapGen.gameStatus. FixedUpdate updates the seven-second retry
 * countdown, the level and power bars, and the hold-to-charge logic that starts player.PowerOn.
 * Level changes go through mapGen.CreateMap. ShowPanelMenu is the shared exit after a death, a
 * finished level or a restart, and it decides which menu widgets stay visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class interfaceController : MonoBehaviour
{
    public GameObject panelGame, panelTutorial, panelMenu, panelRetry, panelCompleted, panelPower, panelSkins, panelSelfAds;
    public Image retryProgress, levelProgress, powerProgress;
    public mapGenerator mapGen;
    public playerController player;
    public Text currentLevelLbl, currentLevel, nextLevel, levelCompletedLbl, pointsLbl, pointsWon;
    public GameObject panelPowerOn;
    public Image powerOnDuration;
    public AudioClip audioSuccess;
    public Image soundImage;
    public Text userPoints;
    public GameObject tapMsg;
    public GameObject panelRewardVideo;
    public GameObject skinsBtn;
    public AudioSource audioSource;
    public AudioClip soundBuy;
    public Text skinsUserPoints;
    public float secondsForPower = 3.5f;
    public float powerLostBySecond = 12.5f;

    /// <summary>
    /// Time the retry countdown began; any value not above zero means no countdown is running.
    /// ShowPanelMenu(showRetry) sets it, and it is cleared when the countdown ends or a
    /// second-chance video pays out.
    /// </summary>
    private float retryStarted = -1;

    /// <summary>
    /// Skin buttons in index order. Each index is the number in a SKIN{index} ownership key and the
    /// value stored in SKIN for the chosen skin.
    /// </summary>
    public List<GameObject> allSkins = new List<GameObject>();

    void Awake()
    {
        // Called in Awake so it runs before the PlayerPrefs reads in the Start methods.
        Core.InitPlayerPrefs();
    }

    void Start()
    {
        Core.InitializeAds();
        Core.ShowAdBanner();
        Core.PreloadRewardedVideo();


        ShowPanelMenu();
        // A SOUND value of 0 dims the sound icon to half opacity; any other value shows it fully.
        soundImage.color = PlayerPrefs.GetInt("SOUND") == 0 ? new Color(1f, 1f, 1f, 0.5f) : new Color(1f, 1f, 1f, 1f);
        player.isAlive = false;

        DrawLevelInfo();
    }

    void FixedUpdate()
    {
        if (retryStarted > 0f)
        {
            // The bar fills over 7 seconds: 3.5 s after retryStarted it reads 0.5, and it is
            // clamped to 0..1.
            retryProgress.fillAmount = Mathf.Min(1f, Mathf.Max(0f, (Time.time - retryStarted) / 7.0f));

            // When the countdown runs out without a second chance being taken, the same level is
            // rebuilt and the widgets hidden for the retry screen come back.
            if (retryProgress.fillAmount >= 1f && panelRetry.activeSelf)
            {
                if (panelRetry.activeSelf)
                    StartCoroutine(mapGen.CreateMap());

                retryStarted = -1;
                panelRetry.SetActive(false);
                soundImage.gameObject.SetActive(true);
                tapMsg.SetActive(true);
                userPoints.gameObject.SetActive(true);
                skinsBtn.gameObject.SetActive(true);
                panelRewardVideo.SetActive(true);
                panelSelfAds.SetActive(true);

                if (Core.AllowInterstitial(0f))
                    Core.ShowAdInterstitial();
            }
        }

        if (panelGame.activeSelf)
        {
            // Share of the tower descended: with levelHeight 25 and the player at y 10, the bar
            // reads (25 - 10) / 25 = 0.6.
            levelProgress.fillAmount = Mathf.Min(1f, Mathf.Max(0f, (mapGen.levelHeight - player.transform.position.y) / mapGen.levelHeight));
        }

        if (panelPowerOn.activeSelf)
        {
            // Share of the power-up time elapsed since player.powerStarted.
            powerOnDuration.fillAmount = (Time.time - player.powerStarted) / player.powerDuration;
        }

        pointsLbl.text = player.currentPoints.ToString();

        // Charging only runs while the player is alive, can die, and a level is being played;
        // otherwise the power panel is hidden at once, without the fade.
        if (player.isAlive && !player.cantDie && mapGen.gameStatus == GameStatus.Playing)
        {
            if (player.isMoving)
            {
                if (!panelPower.activeSelf)
                {
                    panelPower.SetActive(true);
                    StartCoroutine(panelPower.GetComponent<effectsUI>().FadeIn());
                }

                // Charging continues only while the gap from pressStarted to releaseStarted is no
                // longer than the charge the bar holds, in seconds.
                if (player.pressStarted + getPowerTimeOnHold() >= player.releaseStarted)
                {
                    // Holding past secondsForPower counts as a full charge: the power-up starts
                    // and its duration panel is shown.
                    if (Time.time - player.pressStarted > secondsForPower)
                    {
                        StartCoroutine(player.PowerOn());
                        panelPowerOn.SetActive(true);
                    }
                    else
                    {
                        // Charge grows linearly: 1.75 s into a press with secondsForPower 3.5
                        // gives 0.5.
                        powerProgress.fillAmount = (Time.time - player.pressStarted) / secondsForPower;

                        if (powerProgress.fillAmount >= 1)
                        {
                            panelPowerOn.SetActive(true);
                            StartCoroutine(player.PowerOn());
                        }
                    }
                }
            }
            else
            {
                // After release, the bar shows the charge reached during the press minus a drain
                // of powerLostBySecond per second, each term clamped to 0..1. A 1.75 s press (0.5)
                // with the default 12.5 drains to zero 0.04 s after release.
                powerProgress.fillAmount = Mathf.Max(0f, Mathf.Min(1f, Mathf.Max(0f, Mathf.Min(1f, (player.releaseStarted - player.pressStarted) / secondsForPower)) - Mathf.Max(0f, Mathf.Min(1f, (Time.time - player.releaseStarted) * powerLostBySecond))));

                // The isBusy check keeps a new fade-out from starting while the panel's effect is
                // still running.
                if (powerProgress.fillAmount <= 0f && panelPower.activeSelf && !panelPower.GetComponent<effectsUI>().isBusy)
                {
                    StartCoroutine(panelPower.GetComponent<effectsUI>().FadeOut());
                }
            }
        }
        else
        {
            if (panelPower.activeSelf)
                panelPower.SetActive(false);
        }
    }

    public float getPowerTimeOnHold()
    {
        // Converts the bar back to held seconds: fill 0.5 with secondsForPower 3.5 gives 1.75.
        return powerProgress.fillAmount * secondsForPower;
    }

    public void DrawLevelInfo()
    {
        currentLevelLbl.text = "Level " + PlayerPrefs.GetInt("LVL");
        currentLevel.text = PlayerPrefs.GetInt("LVL").ToString();
        nextLevel.text = (PlayerPrefs.GetInt("LVL") + 1).ToString();
    }

    public void InitGame()
    {
        // A tap on the completed screen moves on to the next level; any other tap starts play on
        // the map already built.
        if (panelCompleted.activeSelf)
        {
            NextLevel();
        }
        else
        {
            ShowPanelGame();
            player.isAlive = true;
        }
    }

    public void ShowPanelMenu(bool showRetry = false, bool showCompleted = false)
    {
        tapMsg.SetActive(true);
        soundImage.gameObject.SetActive(true);
        userPoints.gameObject.SetActive(true);
        skinsBtn.gameObject.SetActive(true);
        panelRewardVideo.SetActive(true);
        panelSelfAds.SetActive(true);
        mapGen.gameStatus = GameStatus.Menu;

        // The retry screen starts the countdown and hides the menu widgets until it ends or a
        // second chance is taken.
        if (showRetry)
        {
            retryStarted = Time.time;

            panelRetry.SetActive(true);
            mapGen.gameStatus = GameStatus.Retry;
            tapMsg.SetActive(false);
            userPoints.gameObject.SetActive(false);
            skinsBtn.gameObject.SetActive(false);
            panelRewardVideo.SetActive(false);
            panelSelfAds.SetActive(false);
            soundImage.gameObject.SetActive(false);
        }
        else
        {
            panelRetry.SetActive(false);
        }

        if (showCompleted && Core.AllowInterstitial(0f))
            Core.ShowAdInterstitial();

        if (showCompleted)
        {
            panelCompleted.SetActive(true);
            // The label is written before LVL is raised, so it names the level just finished:
            // Level 4 while LVL becomes 5.
            levelCompletedLbl.text = "Level " + PlayerPrefs.GetInt("LVL").ToString();
            PlayerPrefs.SetInt("LVL", PlayerPrefs.GetInt("LVL") + 1);

            if (PlayerPrefs.GetInt("SOUND") == 1)
                GetComponent<AudioSource>().PlayOneShot(audioSuccess);

            pointsWon.text = string.Format("+{0} points earned!", player.currentPoints);
            // The run's points are added to the stored POINTS on completion; the retry path does
            // not add them.
            PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") + player.currentPoints);
            // Completed replaces the Menu or Retry status set earlier in this method.
            mapGen.gameStatus = GameStatus.Completed;
            tapMsg.SetActive(false);
            userPoints.gameObject.SetActive(false);
            skinsBtn.gameObject.SetActive(false);
            panelRewardVideo.SetActive(false);
            panelSelfAds.SetActive(false);
            soundImage.gameObject.SetActive(false);

            panelGame.SetActive(false);
        }
        else
        {
            panelCompleted.SetActive(false);
        }

        userPoints.text = string.Format("You have {0} points", PlayerPrefs.GetInt("POINTS").ToString());
        panelMenu.SetActive(true);
    }

    public void NextLevel()
    {
        // Relies on LVL having already been raised by ShowPanelMenu(showCompleted), so CreateMap
        // builds the following level. CreateMap runs up to its yield at once and sets the player
        // alive again, and then ShowPanelMenu sets the status back to Menu.
        player.isAlive = false;
        StartCoroutine(mapGen.CreateMap());
        ShowPanelMenu();
        DrawLevelInfo();
        panelGame.SetActive(true);
    }

    public void ShowPanelGame()
    {
        panelMenu.SetActive(false);
        panelGame.SetActive(true);

        mapGen.gameStatus = GameStatus.Playing;
    }

    public void RequestRewarded(int type)
    {
        // The button is disabled first. If a video is already pending (REWARD_STATUS -1), the call
        // stops here and the button stays off until that video resolves.
        panelRewardVideo.GetComponent<Button>().interactable = false;

        if (PlayerPrefs.GetInt("REWARD_STATUS") == -1)
            return;

        PlayerPrefs.SetInt("REWARD_TYPE", type);
        // -1 marks the request as pending. CheckRewardedVideo waits until the stored status
        // changes to 1 (success) or 0 (failure).
        PlayerPrefs.SetInt("REWARD_STATUS", -1);
        Core.ShowRewarded();
        StartCoroutine(CheckRewardedVideo());
    }

    public void VolumeControl()
    {
        // Any stored value other than 1 toggles to 1, so a missing key turns sound on.
        PlayerPrefs.SetInt("SOUND", PlayerPrefs.GetInt("SOUND") == 1 ? 0 : 1);
        audioSource.mute = PlayerPrefs.GetInt("SOUND") == 0;
        soundImage.color = PlayerPrefs.GetInt("SOUND") == 0 ? new Color(1f, 1f, 1f, 0.5f) : new Color(1f, 1f, 1f, 1f);  
    }

    IEnumerator CheckRewardedVideo()
    {
        // Polls every half second in real time, so it keeps waiting even while Time.timeScale is
        // 0.
        while (PlayerPrefs.GetInt("REWARD_STATUS") == -1)
        {
            yield return new WaitForSecondsRealtime(0.5f);
        }

        int type = PlayerPrefs.GetInt("REWARD_TYPE");

        // Any status other than 1 or 0 leaves the button disabled.
        if (PlayerPrefs.GetInt("REWARD_STATUS") == 1)
        {
            // Success
            panelRewardVideo.GetComponent<Button>().interactable = true;

            // Type 0 is the second chance: clearing retryStarted stops FixedUpdate from rebuilding
            // the level, and play resumes.
            if (type == 0)
            {
                retryStarted = -1;
                player.isAlive = true;
                ShowPanelGame();
            }

            if (type == 1)
            {
                // Type 1 adds 500 points to the stored total and updates the menu label.
                PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") + 500);
                userPoints.text = string.Format("You have {0} points", PlayerPrefs.GetInt("POINTS").ToString());
            }
        }
        else if (PlayerPrefs.GetInt("REWARD_STATUS") == 0)
        {
            // Failed
            panelRewardVideo.GetComponent<Button>().interactable = true;
        }
    }

    public void SkipSecondChance()
    {
        // Gives up the second chance. LVL is unchanged, so the same level is regenerated with a
        // fresh random platform shape and colour, and the menu returns without the game panel.
        player.isAlive = false;
        StartCoroutine(mapGen.CreateMap());
        ShowPanelMenu();
        DrawLevelInfo();
    }

    public void ShowPanelTutorial()
    {
        if (PlayerPrefs.GetInt("TUTORIALDONE") == 1)
            return;

        // Opening the tutorial pauses the game with timeScale 0. Closing it resumes at 1 and
        // records TUTORIALDONE, after which this method does nothing.
        Time.timeScale = panelTutorial.activeSelf ? 1 : 0;

        if (panelTutorial.activeSelf)
            PlayerPrefs.SetInt("TUTORIALDONE", 1);

        panelTutorial.SetActive(panelTutorial.activeSelf ? false : true);
    }

    public void LoadSkins()
    {
        int index = 0;

        foreach (GameObject skin in allSkins)
        {
            // Each skin object needs children named selected, locked and buy. locked and buy are
            // shown for any skin whose SKIN{index} key is not 1.
            skin.transform.Find("selected").gameObject.SetActive(PlayerPrefs.GetInt("SKIN") == index);
            skin.transform.Find("locked").gameObject.SetActive(PlayerPrefs.GetInt("SKIN" + index) != 1);
            skin.transform.Find("buy").gameObject.SetActive(PlayerPrefs.GetInt("SKIN" + index) != 1);  
            index++;
        }
    }

    public void BuySkinLvl1(int index)
    {
        buySkin(index, 500);
    }

    public void BuySkinLvl2(int index)
    {
        buySkin(index, 1000);
    }

    public void BuySkinLvl3(int index)
    {
        buySkin(index, 2000);
    }

    public void BuySkinLvl4(int index)
    {
        buySkin(index, 3000);
    }

    private void buySkin(int index, int price)
    {
        // With too few points, nothing changes and no sound plays.
        if (PlayerPrefs.GetInt("POINTS") < price)
            return;

        PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") - price);
        // Buying marks the skin as owned but does not equip it. ChangeSkin returns right after the
        // purchase, so a second tap selects it.
        PlayerPrefs.SetInt("SKIN" + index, 1);     

        if (PlayerPrefs.GetInt("SOUND") == 1)
            GetComponent<AudioSource>().PlayOneShot(soundBuy);

        skinsUserPoints.text = "Your points: " + PlayerPrefs.GetInt("POINTS");
        userPoints.text = string.Format("You have {0} points", PlayerPrefs.GetInt("POINTS").ToString());

        LoadSkins();
    }

    public void ChangeSkin(int index)
    {
        if (PlayerPrefs.GetInt("SKIN" + index) != 1)
        {
            // Price tier by index: 0 to 5 cost 500, 6 to 8 cost 1000, 9 to 11 cost 2000, 12 and up
            // 3000; index 7 costs 1000. Negative indices fall into the first tier.
            if (index <= 5)
                BuySkinLvl1(index);
            else if (index <= 8)
                BuySkinLvl2(index);
            else if (index <= 11)
                BuySkinLvl3(index);
            else if (index >= 12)
                BuySkinLvl4(index);

            return;
        }

        PlayerPrefs.SetInt("SKIN", index);
        LoadSkins();
        // The player reloads its look from the SKIN key just stored.
        player.LoadPlayerSkin();
    }

    public void ShowOrHidePanelSkins()
    {
        // Refreshes the skin states and the points label on every toggle, whether the panel opens
        // or closes.
        panelSkins.SetActive(!panelSkins.activeSelf);
        LoadSkins();
        skinsUserPoints.text = "Your points: " + PlayerPrefs.GetInt("POINTS");
    }
}
