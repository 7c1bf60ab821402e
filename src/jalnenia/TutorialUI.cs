/*
 * Shows one tutorial step as a modal panel. Each Setup overload blocks the scene's input, fills
 * the title and description with localized text, and marks the step's tutorial type completed in
 * GameData. Enter from OnInput, a pointer click and OnClickEnter all lead to OnSelectNext.
 * OnSelectNext fires and clears TutorialManager.OnTutorialFinished, schedules a reselection and
 * runs the stored next action. When disableTutorial is set, the panel hides at the end of the
 * frame, and OnDisable then unblocks scene input.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace jalnenia
{
  public class TutorialUI : MonoBehaviour, IPointerClickHandler
  {
    [SerializeField] private TMP_Text textTitle;
    [SerializeField] private TMP_Text textDescription;
    [SerializeField] private GameObject goPointer;
    /// <summary>
    /// Set by the ButtonCondition overload and cleared once OnSelectNext uses it, so each one is
    /// reselected a single time.
    /// </summary>
    private ButtonCondition buttonTutorial;
    /// <summary>
    /// Only the third Setup overload assigns this; the other two leave an earlier value in place.
    /// OnSelectNext uses it when no ButtonCondition is stored.
    /// </summary>
    private GameObject reselectButton;
    
    /// <summary>
    /// Only the third overload can set this to false, which keeps the panel up after Next.
    /// </summary>
    private bool disableTutorial = true;

    /// <summary>
    /// Cleared by the first two overloads and replaced by the third.
    /// </summary>
    Action onNextAction;

    private void OnEnable()
    {
      if (App.InputManager != null)
        App.InputManager.OnInput += InputHandler;
    }
    /// <summary>
    /// Runs on every disable, including the hide at the end of DelayRoutine.
    /// </summary>
    private void OnDisable()
    {
      if (App.InputManager != null)
        App.InputManager.OnInput -= InputHandler;

      // Focus back controller scene
      App.GameManager.CurrentSceneController.BlockInput = false;
    }

    private TutorialStep tutorialStep;

    /// <summary>
    /// Drops the stored selection and, unlike the third overload, leaves TutorialManager status and
    /// reselectButton untouched.
    /// </summary>
    public void Setup(TutorialStep tutorialStep)
    {
      this.tutorialStep = tutorialStep;
      disableTutorial = true;
      onNextAction = null;

      if (tutorialStep == null)
      {
        Debug.LogError("tutorialStep not found...");
        return;
      }

      // Focus to tutorial layout
      App.GameManager.CurrentSceneController.BlockInput = true;
      App.InputManager.StoreSelection(null);

      gameObject.SetActive(true);
      goPointer.SetActive(false);

      textTitle.text = LocalizationManager.RealtimeTextLocalization(tutorialStep.TutorialTitle);
      textDescription.text = LocalizationManager.RealtimeTextLocalization(tutorialStep.TutorialDescription);

      GameData.SetTutorialCompleted(tutorialStep.TutorialType.ToString());
    }

    /// <summary>
    /// Same as the single-argument overload, and also stores a ButtonCondition to recalculate and
    /// reselect on Next.
    /// </summary>
    public void Setup(TutorialStep tutorialStep, ButtonCondition button = null)
    {
      this.tutorialStep = tutorialStep;
      disableTutorial = true;
      onNextAction = null;

      if (tutorialStep == null)
      {
        Debug.LogError("tutorialStep not found...");
        return;
      }

      // Focus to tutorial layout
      App.GameManager.CurrentSceneController.BlockInput = true;
      App.InputManager.StoreSelection(null);

      gameObject.SetActive(true);
      goPointer.SetActive(false);

      textTitle.text = LocalizationManager.RealtimeTextLocalization(tutorialStep.TutorialTitle);
      textDescription.text = LocalizationManager.RealtimeTextLocalization(tutorialStep.TutorialDescription);

      GameData.SetTutorialCompleted(tutorialStep.TutorialType.ToString());

      if (button != null)
        buttonTutorial = button;
    }

    /// <summary>
    /// Also marks the TutorialManager as active and clears the current selection. The "{button}"
    /// placeholder is replaced only for PrizeFightQuest in story mode. Without a button argument,
    /// the input manager's LastSelection at setup time becomes the reselection target.
    /// </summary>
    public void Setup(TutorialStep tutorialStep, GameObject button = null, Action nextAction = null, bool disableTutorial = true)
    {
      this.tutorialStep = tutorialStep;
      this.disableTutorial = disableTutorial;

      if (tutorialStep == null)
      {
        Debug.LogError("tutorialStep not found...");
        return;
      }

      App.TutorialManager.SetStatus(true);

      // Focus to tutorial layout
      App.GameManager.CurrentSceneController.BlockInput = true;

      App.InputManager.ClearSelection();

      gameObject.SetActive(true);
      goPointer.SetActive(false);

      string localizedString = LocalizationManager.RealtimeTextLocalization(tutorialStep.TutorialDescription);
      string inputButtonUITag = "";

      // Same mapping as the knockout minigame prompt: a positive "CustomControlSchemes" preference
      // uses the chosen scheme, and a scheme not listed leaves the tag empty.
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

      if (tutorialStep.TutorialType == TutorialType.PrizeFightQuest && GameData.GetGameMode() == GameMode.StoryMode)
        localizedString = localizedString.Replace("{button}", inputButtonUITag);

      textTitle.text = LocalizationManager.RealtimeTextLocalization(tutorialStep.TutorialTitle);
      textDescription.text = localizedString;

      GameData.SetTutorialCompleted(tutorialStep.TutorialType.ToString());

      onNextAction = nextAction;

      if (button != null)
      {
        reselectButton = button;
      }
      else
      {
        reselectButton = App.InputManager.LastSelection;
      }
    }

    private void OnSelectPrevious()
    {

    }

    /// <summary>
    /// DelayRoutine waits for the end of the frame, so the callbacks and scheduling below run while
    /// the panel is still active. OnTutorialFinished is nulled after invoking, so each registered
    /// handler fires once.
    /// </summary>
    private void OnSelectNext()
    {
      if (disableTutorial)
      {
        StartCoroutine(DelayRoutine());
      }

      App.TutorialManager.OnTutorialFinished?.Invoke();
      App.TutorialManager.OnTutorialFinished = null;

      if (buttonTutorial != null)
      {
        buttonTutorial.Recalculate();
        // Reselection goes through the scheduler, so it runs after the current input is handled.
        // The button is used once; a later tutorial does not reselect it.
        GameObject button = buttonTutorial.gameObject;
        buttonTutorial = null;
        App.GameManager.CurrentSceneController.Scheduler(() =>
        {
          App.InputManager.StoreSelection(button);
        });
      }
      else if (reselectButton != null)
      {
        App.GameManager.CurrentSceneController.Scheduler(() =>
        {
          App.InputManager.StoreSelection(reselectButton);
        });
      }
      else
      {
        // If reading the layout or scheduling throws, for example when there is no current layout,
        // the failure is only logged and the next action still runs.
        try
        {
          App.GameManager.CurrentSceneController.Scheduler(App.GameManager.CurrentSceneController.CurrentLayout.HighlightSelectable);
        }
        catch (Exception)
        {
          Debug.Log("After Tutorial: Nothing to highlight!");
        }
      }

      onNextAction?.Invoke();
    }

    /// <summary>
    /// Scene input is unblocked only if it was not blocked from the start. TutorialManager status
    /// is reset and the panel hidden in either case.
    /// </summary>
    private IEnumerator DelayRoutine()
    {
      yield return new WaitForEndOfFrame();
      if (!App.TutorialManager.isInputBlockedFromStart)
        App.GameManager.CurrentSceneController.BlockInput = false;
      
        App.TutorialManager.SetStatus(false);
      gameObject.SetActive(false);
    }

    private void InputHandler(Key key)
    {
      if (key != Key.Enter) return;

      OnSelectNext();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
      OnSelectNext();
    }

    public void OnClickEnter()
    {
      OnSelectNext();
    }
  }
}
