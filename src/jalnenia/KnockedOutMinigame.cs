/*
 * Runs a timed button-mashing minigame during a fight. ActivateMinigame resets the timer and
 * progress, turns on spam input and subscribes InputHandler to the input manager, so each Enter
 * press adds 8 toward a goal of 100 through UpdateValue. While the minigame is enabled, Update
 * advances elapsedTime on unscaled time and drains the time bar. Reaching 100 first deactivates
 * the minigame and passes a time-based heal to WonKnockedOutMinigame. Passing 3 seconds first
 * deactivates it and invokes LoseKnockedOutMinigame. DeactivateMinigame removes the handler and
 * restores fight speed changes and commentator subtitles.
 */
using System;

using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

using TMPro;
using NoxLibrary;

namespace jalnenia
{
  public class KnockedOutMinigame : SceneController
  {
    [SerializeField] private FightSceneController sceneController;
    [SerializeField] private FightBoxerController boxerController;
    [SerializeField] private GameObject minigameObject;
    [SerializeField] private TextMeshProUGUI playText;
    [SerializeField] private Image timeBar;
    [SerializeField] private Image progressBar;
    [SerializeField] private ParticleSystem buttonMashVFX;
    [SerializeField] private ParticleSystem buttonMashBGVFX;
    [SerializeField] private Animator flashAnim;
    [SerializeField] protected FloatRange healRange = new FloatRange(0.1f, 0.2f);
    private readonly int GOAL = 100;
    private readonly int INCREASING_AMOUNT = 8;
    private readonly float TOTAL_TIME = 3f;

    public float minigameProgress;
    public bool minigameEnabled;
    
    public Action<float> WonKnockedOutMinigame;
    public Action LoseKnockedOutMinigame;

    public float totalTime;
    public float elapsedTime;

    /// <summary>
    /// Only resets the timer here; progress and the end flag are reset by ActivateMinigame.
    /// </summary>
    protected override void OnEnable()
    {
      elapsedTime = 0f;
    }

    /// <summary>
    /// Guards the loss branch in Update so LoseKnockedOutMinigame fires once per activation;
    /// ActivateMinigame clears it.
    /// </summary>
    bool end;
    public KOFeedback KOMinigameFeedback;

    private void Update()
    {
      string text = playText.text;

      string inputButtonUITag = "";

      // A positive "CustomControlSchemes" preference selects the player's chosen scheme, otherwise
      // the detected one. A scheme not listed below leaves the tag empty, which removes the
      // placeholder.
      JALNENIAControlScheme currentControls = (PlayerPrefs.GetInt("CustomControlSchemes") > 0) ? SingletonMB<InputManager>.Instance.CurrentControls : SingletonMB<InputManager>.Instance.GetControlScheme;

      switch (currentControls)
      {
        case JALNENIAControlScheme.Keyboard:
          inputButtonUITag = "<sprite=0>";
          break;
        case JALNENIAControlScheme.Gamepad:
        case JALNENIAControlScheme.XBOX:
          inputButtonUITag = "<sprite=1>";
          break;
        case JALNENIAControlScheme.Playstation:
          inputButtonUITag = "<sprite=2>";
          break;
        case JALNENIAControlScheme.Switch:
          inputButtonUITag = "<sprite=3>";
          break;
      }

      if (minigameEnabled)
      {
        elapsedTime += Time.unscaledDeltaTime;
        float timeRemaining = TOTAL_TIME - elapsedTime;
        timeBar.fillAmount = timeRemaining / TOTAL_TIME;
      }

      // The replaced text is written back, so after the first frame the prompt no longer holds
      // "{button}" and later frames leave it unchanged.
      text = text.Replace("{button}", inputButtonUITag);
      playText.text = text;

      // elapsedTime stops growing once the minigame is disabled, so after a win it stays below 3
      // and this branch does not run.
      if (elapsedTime > TOTAL_TIME && !end)
      {
        end = true;
        DeactivateMinigame();
        LoseKnockedOutMinigame?.Invoke();
      }
    }

    public void ActivateMinigame()
    {
      elapsedTime = 0f;

      minigameObject.SetActive(true);
      App.AudioManager.PlaySfx("stamp");
      App.InputManager.ClearSelection();
      App.InputManager.AllowSpam = true;

      if (App.InputManager != null)
        App.InputManager.OnInput += InputHandler;

      minigameEnabled = true;
      minigameProgress = 0;

      SingletonMB<FightSpeedHandler>.Instance.DisableChangeSpeed();
      sceneController.CommentatorSubtitles.SetActive(false);

      // Adding zero keeps progress at 0, below the goal, so this only resets the progress bar
      // fill.
      UpdateValue(0);
      end = false;
    }


    public void DeactivateMinigame()
    {
      if (App.InputManager != null)
      {
        App.InputManager.AllowSpam = false;
        App.InputManager.OnInput -= InputHandler;
      }

      SingletonMB<FightSpeedHandler>.Instance.EnableChangeSpeed();

      sceneController.CommentatorSubtitles.SetActive(true);

      App.AudioManager.StopLoop();

      sceneController.MinigamePlayed = true;
      minigameEnabled = false;

      flashAnim.SetTrigger("Play");
      App.AudioManager.PauseMusic(false);
      minigameObject.SetActive(false);
    }

    public void PlayVFX()
    {
      if (buttonMashVFX && buttonMashBGVFX)
      {
        buttonMashVFX.Play();
        buttonMashBGVFX.Play();
      }
    }

    void InputHandler(Key key)
    {
      if (key == Key.Enter && minigameEnabled)
      {
        UpdateValue(INCREASING_AMOUNT);
      }
    }

    /// <summary>
    /// Progress is clamped to 0–100, so 13 Enter presses (13 × 8 = 104, clamped to 100) win. The
    /// remaining-time fraction is (3 − elapsed) / 3; for example, winning at 1.2 s gives 0.6. That
    /// fraction is mapped with healRange by RangeHelper.ToAbsolute, and the result is divided by
    /// 100 before it is passed to WonKnockedOutMinigame.
    /// </summary>
    public void UpdateValue(float value)
    {
      minigameProgress += value;
      minigameProgress = Mathf.Clamp(minigameProgress, 0, GOAL);

      progressBar.fillAmount = minigameProgress / GOAL;

      if (minigameProgress >= GOAL && minigameEnabled)
      {
        DeactivateMinigame();
        App.AudioManager.PlaySfx("short crowd");

        float timeRemaining = -(elapsedTime - TOTAL_TIME) / TOTAL_TIME;
        float healValue = RangeHelper.ToAbsolute(timeRemaining, healRange);

        Debug.Log($"Remaining time: {timeRemaining} | Heal amount: {healValue}");
        WonKnockedOutMinigame?.Invoke(healValue / 100);
      }
    }
  }
}
