/*
 * Drives the between-rounds panel where the player picks one medical item and one fight tactic
 * before the next round starts. Appear records the fight controller, seeds the HP/ST preview bars
 * and starts DisplayCoroutine. The coroutine counts down maxDuration seconds (Update advances the
 * timer) or stops early once skipRemainingTime is set. It then applies the chosen item and tactic
 * and hides the panel. Selection state is split into Selected (the focused button) and Applied
 * (the tagged choice used when the panel closes). Item cooldowns live in
 * itemUsabilityRoundDictionary, which CanPlayerUseItem and CanOpponentUseItem read.
 */
using Febucci.UI;
using Muxy.Sdk.Model.Poll;
using NoxLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static jalnenia.CustomButton;

namespace jalnenia
{
	/// <summary>
	/// Also receives mouse wheel events through IScrollHandler, which step the focus within the
	/// current list.
	/// </summary>
	public class EndOfRoundUI : MonoBehaviour, IScrollHandler
	{
		[SerializeField] protected Animator animator;
		/// <summary>
		/// Seconds the countdown starts from each time the panel is shown.
		/// </summary>
		[SerializeField] protected float maxDuration;
		/// <summary>
		/// Seconds between starting the closing animation and deactivating the animator object;
		/// buttons stay non-interactable during this gap.
		/// </summary>
		[SerializeField] protected float disableTime;
		[SerializeField] protected TextAnimatorPlayer timerTextPlayer;
		[SerializeField] protected TextMeshProUGUI timerTMPro;
		[SerializeField] protected TextMeshProUGUI roundNumberTMPro;
		[SerializeField] protected GameObject isVotingActiveGO;
		[Tooltip("When the warning SFX start playing.")]
		[SerializeField] protected int countdownWarningStart = 10;
		[Space]
		[SerializeField] protected TextAnimatorPlayer selectedNameTextPlayer;
		[SerializeField] protected TextAnimatorPlayer selectedDescTextPlayer;
		[Space]
		[SerializeField] protected Scrollbar medicalScrollbar;
		[SerializeField] protected RectTransform medicalContent;
		[SerializeField] protected CustomButton[] medicalButtons;
		/// <summary>
		/// Parallel to medicalButtons: entry i is the localization key shown when medical button i
		/// is focused.
		/// </summary>
		[SerializeField] protected string[] medicItemNames;
		[SerializeField, TextArea] protected string[] medicItemDescriptions;
		[Space]
		[SerializeField] protected Scrollbar tacticsScrollbar;
		[SerializeField] protected RectTransform tacticsContent;
		[SerializeField] protected CustomButton[] tacticsButtons;
		/// <summary>
		/// Parallel to tacticsButtons in the same way as the medical name and description arrays.
		/// </summary>
		[SerializeField] protected string[] tacticsNames;
		[SerializeField, TextArea] protected string[] tacticsDescriptions;
		[Space]
		[SerializeField] protected BoxerPortrait boxerPortrait;
		[SerializeField] protected BoxerPortrait boxerFemalePortrait;
		[Space]
		[SerializeField] protected FightSceneController fightSceneController;

		/// <summary>
		/// Panel shown at the start of the fight, if set; its applied tactic is copied into this
		/// panel once, on the first Appear.
		/// </summary>
		[SerializeField] private EndOfRoundUI startRoundReference;

		[SerializeField] protected GameObject[] disableOnEnable;

		/// <summary>
		/// Holds the running display sequence so that EasyCoroutine.StartNew can replace it on a
		/// repeated Appear.
		/// </summary>
		protected EasyCoroutine displayCoroutine;
		/// <summary>
		/// Set by Submit or ReturnToFight to end the countdown early; DisplayCoroutine resets it on
		/// each showing.
		/// </summary>
		protected bool skipRemainingTime;
		protected float remainingTime;
		/// <summary>
		/// Round seen on the previous showing; a smaller current round means a new fight, which
		/// clears the cooldowns.
		/// </summary>
		protected int lastPlayedRound;
		protected EasyCoroutine playerRegenCoroutine;
		protected EasyCoroutine opponentRegenCoroutine;
		/// <summary>
		/// Maps (whose item, item index) to the first round in which that item may be used again.
		/// For example, an HP boost used in round 2 stores 5. An index with no entry is usable from
		/// round 1.
		/// </summary>
		protected Dictionary<(bool isPlayer, int itemIndex), int> itemUsabilityRoundDictionary = new Dictionary<(bool, int), int>();
		/// <summary>
		/// Medical item indices; they match positions in medicalButtons and the name and
		/// description arrays.
		/// </summary>
		public const int ITEM_INSTANT_HP_REGEN = 0, ITEM_INSTANT_ST_REGEN = 1, ITEM_HP_BOOST = 2, ITEM_ST_BOOST = 3;

		public int SelectedMedical { get; protected set; }
		public int SelectedTactic { get; protected set; }
		/// <summary>
		/// Index of the item carrying the applied tag; it is used when the countdown ends, provided
		/// the item is still usable then.
		/// </summary>
		public int AppliedMedical { get; protected set; }
		public int AppliedTactic { get; protected set; }

		public bool Visible => animator.gameObject.activeSelf;

		private bool alreadyAppliedStartingTactic;
		private bool isPollActive;
		private int selectedItem;

		/// <summary>
		/// Runs the poll check, sets up the preview bars and the portrait, starts the display
		/// sequence, then picks the first focused button. A pending tactics tutorial takes focus
		/// first, then a pending items tutorial, which returns without storing a selection.
		/// Otherwise focus goes to the first tactic on the start panel or to the current medical
		/// item on later panels.
		/// </summary>
		public void Appear(FightSceneController controller, Action callback, bool isStart)
		{
			CheckPolls(controller);

			fightSceneController = controller;
			App.AudioManager.PlaySfx("window pop in", volumeMultiplier: 1);

			// Happens once per component, so a tactic chosen later in this panel is not
			// overwritten on later showings.
			if (!alreadyAppliedStartingTactic && startRoundReference) 
			{
				SelectedTactic = startRoundReference.AppliedTactic;
				AppliedTactic = startRoundReference.AppliedTactic;
				alreadyAppliedStartingTactic = true;
			}

			// Both bars and both projected bars start equal, so no heal preview shows until an
			// item is applied.
			hPBar.fillAmount = fightSceneController.PlayerController.HpBar.fillAmount;
			sTBar.fillAmount = fightSceneController.PlayerController.StBar.fillAmount;
			projectedHpBar.fillAmount = fightSceneController.PlayerController.HpBar.fillAmount;
			projectedStBar.fillAmount = fightSceneController.PlayerController.StBar.fillAmount;

			EasyCoroutine.StartNew(ref displayCoroutine, DisplayCoroutine(callback));

			if (controller.BoxerPlayer == null)
			{
				// A scheduled boxer stands in for the portrait when the fight has no player boxer
				// object.
				LayoutController.UpdatePortrait(boxerPortrait, boxerFemalePortrait, controller.GetScheduledBoxer());
			}
			else
			{
				LayoutController.UpdatePortrait(boxerPortrait, boxerFemalePortrait, controller.BoxerPlayer);
			}

			if (GameData.GetTutorialCompleted(TutorialType.TacticsAndEndOfRound.ToString()) == false)
			{
				App.InputManager.ClearSelection();
				App.TutorialManager.ShowTutorial(TutorialType.TacticsAndEndOfRound, GetTacticObj(0));
			}
			else
			{
				if (GameData.GetTutorialCompleted(TutorialType.TacticsAndEndOfRound.ToString()) == true)
				{
					if (GameData.GetTutorialCompleted(TutorialType.Items.ToString()) == false)
					{
						App.InputManager.ClearSelection();

						if (StoryManager.IsActive())
						{
							App.TutorialManager.ShowTutorial(TutorialType.Items, GetTacticObj(0));
						}
						else
						{
							App.TutorialManager.ShowTutorial(TutorialType.Items, GetMedicalObj(0));
                        }
						

						return;
					}
				}

				if (isStart)
				{
					App.InputManager.StoreSelection(GetTacticObj(0));
				}
				else
				{
					App.InputManager.StoreSelection(GetMedicalObj(SelectedMedical));
				}
			}
		}

		/// <summary>
		/// Starts an audience poll only when the streaming service is authenticated, a tactic poll
		/// is enabled, no knockdown minigame is running and the match is still going. Before round
		/// 1 only the opponent's tactic is polled. Later rounds poll tactic and item, passing
		/// whether the opponent's HP and ST boosts are off cooldown.
		/// </summary>
		private void CheckPolls(FightSceneController controller)
		{
			if (!App.MuxyManager.IsMuxyAuthenticated)
				return;

			if (!App.MuxyManager.IsTacticPollActive)
				return;

			// A knockdown minigame under the panel closes it (the player has no HP left); the poll
			// waits for the panel that follows the minigame.
			if (fightSceneController.koMinigame.minigameEnabled)
				return;

			if (!fightSceneController.IsMatchOngoing)
				return;

			if (controller.CurrentRound < 1)
			{
				App.MuxyManager.TriggerPoll(MuxyManager.PollTypes.OpponentTactic);
			}
			else
			{
				App.MuxyManager.TriggerPoll(MuxyManager.PollTypes.TacticAndItem, CanOpponentUseItem(ITEM_HP_BOOST), CanOpponentUseItem(ITEM_ST_BOOST));
			}

			isVotingActiveGO.SetActive(true);
		}

		/// <summary>
		/// Hides the pause menu while the panel is up and subscribes InputHandler. OnDisable
		/// reverses both, so keyboard input stops reaching the panel once it is hidden.
		/// </summary>
		protected virtual void OnEnable()
        {
			if(PauseGame.Instance != null)
			{
				PauseGame.Instance.gameObject.SetActive(false);
			}

			if (App.InputManager != null)
			{
				App.InputManager.OnInput += InputHandler;
			}

			if (disableOnEnable != null)
			{
				foreach (var toDisable in disableOnEnable)
				{
					toDisable.SetActive(false);
				}
			}
		}
		protected virtual void OnDisable()
		{
			if (PauseGame.Instance != null)
			{
				PauseGame.Instance.gameObject.SetActive(true);
			}

			if (App.InputManager != null)
			{
				App.InputManager.OnInput -= InputHandler;
				App.InputManager.ClearSelection();
			}
		}


		/// <summary>
		/// Used to block clicks on both lists while the closing animation plays, and to restore
		/// them afterwards.
		/// </summary>
		private void SetInteractableAllButtons(bool isInteractable)
        {
			foreach (var button in tacticsButtons)
			{
				button.interactable = isInteractable;
			}

			foreach (var button in medicalButtons)
			{
				button.interactable = isInteractable;
			}
		}

		/// <summary>
		/// Each list entry under the content transform has the button as child 0. The applied tag
		/// is a sibling at index 1, as SetAppliedTagActive shows.
		/// </summary>
		protected virtual GameObject GetMedicalObj(int index) => medicalContent.GetChild(index).GetChild(0).gameObject;
		protected virtual GameObject GetTacticObj(int index) => tacticsContent.GetChild(index).GetChild(0).gameObject;
		/// <summary>
		/// Links each medical button up and down to the nearest interactable neighbour, skipping
		/// items on cooldown. The ends get null, so focus does not wrap.
		/// </summary>
		protected virtual void UpdateMedicalInnerNavigation()
		{
			Selectable GetSelectable_Up(int index)
			{
				for (int i = index - 1; i >= 0; i--)
				{
					if (medicalButtons[i].interactable)
						return medicalButtons[i];
				}
				return null;
			}
			Selectable GetSelectable_Down(int index)
			{
				for (int i = index + 1; i < medicalButtons.Length; i++)
				{
					if (medicalButtons[i].interactable)
						return medicalButtons[i];
				}
				return null;
			}

			for (var ii = 0; ii < medicalButtons.Length; ii++)
			{
				var nav = medicalButtons[ii].navigation;
				nav.selectOnUp = GetSelectable_Up(ii);
				nav.selectOnDown = GetSelectable_Down(ii);
				medicalButtons[ii].navigation = nav;
			}
		}
		/// <summary>
		/// Right from any medical button goes to the focused tactic, so crossing lists returns to
		/// where the player was.
		/// </summary>
		protected virtual void UpdateMedicalNavigation()
		{
			for (var ii = 0; ii < medicalButtons.Length; ii++)
			{
				var nav = medicalButtons[ii].navigation;
				nav.selectOnRight = tacticsButtons[SelectedTactic];
				medicalButtons[ii].navigation = nav;
			}
		}
		protected virtual void UpdateTacticalNavigation()
		{
			for (var ii = 0; ii < tacticsButtons.Length; ii++)
			{
				var nav = tacticsButtons[ii].navigation;
				nav.selectOnLeft = medicalButtons[SelectedMedical];
				tacticsButtons[ii].navigation = nav;
			}
		}
		/// <summary>
		/// The medical scrollbar sits between the lists, so left and right lead to the focused item
		/// and the focused tactic. The tactics scrollbar only leads back left.
		/// </summary>
		protected virtual void UpdateScrollbarNavigation()
		{
			var nav = medicalScrollbar.navigation;
			nav.selectOnLeft = medicalButtons[SelectedMedical];
			nav.selectOnRight = tacticsButtons[SelectedTactic];
			medicalScrollbar.navigation = nav;

			nav = tacticsScrollbar.navigation;
			nav.selectOnLeft = tacticsButtons[SelectedTactic];
			tacticsScrollbar.navigation = nav;
		}
		/// <summary>
		/// Keeps the focused entry in view for a four-entry list. Index 0 pins the value at 1 and
		/// index 3 at 0. Index 1 only raises the value to 0.5 if it is lower, and index 2 only
		/// lowers it to 0.5 if it is higher. A value already on the right half is left alone.
		/// </summary>
		protected virtual void UpdateScrollbarValue(Scrollbar scrollbar, int selectedIndex)
		{
			switch (selectedIndex)
			{
				case 0: scrollbar.value = 1; break;
				case 1: scrollbar.value = Mathn.AtLeast(scrollbar.value, 0.5f); break;
				case 2: scrollbar.value = Mathn.AtMost(scrollbar.value, 0.5f); break;
				case 3: scrollbar.value = 0; break;
			}
		}
		protected virtual void SetAppliedTagActive(CustomButton customButton, bool value) => customButton.transform.parent.GetChild(1).SetActive(value);

		public virtual void ApplySelection(GameObject selection)
		{
			Select(selection, true);
			ApplySelection(out _);
		}
		public virtual void ApplySelection() => ApplySelection(out _);
		/// <summary>
		/// Acts only on the list that holds the current selection, and only if the focused button
		/// is interactable. It moves the applied tag from the old button to the focused one.
		/// appliedButton reports which list changed, and Submit uses that to decide the next step.
		/// </summary>
		protected virtual void ApplySelection(out CustomButton appliedButton)
		{
			var currentSelection = App.InputManager.GetCurrentSelection();
			appliedButton = null;
			if (medicalButtons.IndexOf(btn => btn.gameObject == currentSelection) >= 0 && medicalButtons[SelectedMedical].interactable)
			{
				SetAppliedTagActive(medicalButtons[AppliedMedical], false);
				SetAppliedTagActive(appliedButton = medicalButtons[AppliedMedical = SelectedMedical], true);
				// Refreshes the HP/ST preview bars for the newly applied item.
				OnItemApplied(SelectedMedical);
			}

			if (tacticsButtons.IndexOf(btn => btn.gameObject == currentSelection) >= 0 && tacticsButtons[SelectedTactic].interactable)
			{
				SetAppliedTagActive(tacticsButtons[AppliedTactic], false);
				SetAppliedTagActive(appliedButton = tacticsButtons[AppliedTactic = SelectedTactic], true);
			}
		}

		/// <summary>
		/// Runs every frame but does work only when the selection changed since the last stored
		/// one, or when force is set. Medical buttons are matched by their parent entry and tactics
		/// by the button object itself. Both lists update their index, cross-list navigation,
		/// scroll position and name/description text, and with apply set the focused button also
		/// becomes the applied one.
		/// </summary>
		protected virtual void UpdateSelection(bool force = false, bool apply = true)
		{
			var currentSelection = App.InputManager.GetCurrentSelection();
			// A tutorial or prompt over the panel clears the selection: nothing to show until it is back.
			if (currentSelection == null)
				return;
			if (force || currentSelection != App.InputManager.LastSelection)
			{
				var tempIndex = 0;
				// Before the first round tempIndex stays 0, so the medical branch runs with item 0
				// whatever is focused.
				if (fightSceneController.CurrentRound > 0)
				{
					tempIndex = medicalButtons.IndexOf(btn => btn.transform.parent == currentSelection.transform.parent);
				}
				if(tempIndex >= 0)
                {
					SelectedMedical = tempIndex;
					UpdateTacticalNavigation();
					UpdateScrollbarNavigation();
					UpdateScrollbarValue(medicalScrollbar, SelectedMedical);

					var realtimeName = LocalizationManager.RealtimeTextLocalization(medicItemNames[SelectedMedical]);
					var realtimeDesc = LocalizationManager.RealtimeTextLocalization(medicItemDescriptions[SelectedMedical]);
					selectedNameTextPlayer.ShowText(realtimeName);
					selectedDescTextPlayer.ShowText(realtimeDesc);
					if (apply)
					{
						ApplySelection();
						OnItemApplied(SelectedMedical);
					}
                }

				tempIndex = tacticsButtons.IndexOf(btn => btn.gameObject == currentSelection);
				if (tempIndex >= 0)
				{
					SelectedTactic = tempIndex;
					UpdateMedicalNavigation();
					UpdateScrollbarNavigation();
					UpdateScrollbarValue(tacticsScrollbar, SelectedTactic);

					var realtimeName = LocalizationManager.RealtimeTextLocalization(tacticsNames[SelectedTactic]);
					var realtimeDesc = LocalizationManager.RealtimeTextLocalization(tacticsDescriptions[SelectedTactic]);
					selectedNameTextPlayer.ShowText(realtimeName);
					selectedDescTextPlayer.ShowText(realtimeDesc);
					if (apply)
					{
						ApplySelection();
					}
				}

				// Recording the selection makes the next frame's comparison fail, so this block
				// runs once per focus change.
				App.InputManager.StoreCurrentSelection();
			}
		}

		/// <summary>
		/// Stores the object as the current selection and lets UpdateSelection react at once
		/// instead of on the next frame.
		/// </summary>
		public virtual void Select(GameObject gameObject, bool apply = false)
		{
			App.InputManager.StoreSelection(gameObject);
			UpdateSelection(false, apply);
		}

		/// <summary>
		/// A boxer at zero HP ends the panel early. The player's knockdown event fires if the
		/// player is down, the minigame has not been played yet and a boxer is set; otherwise the
		/// fight's knockout path runs. Hiding the object triggers OnDisable.
		/// </summary>
		protected virtual void Update()
		{
			UpdateSelection(false, true);

			if(fightSceneController.PlayerController.CurHP <= 0 || fightSceneController.OpponentController.CurHP <= 0)
			{
				if(fightSceneController.PlayerController.CurHP <= 0 && !fightSceneController.MinigamePlayed && fightSceneController.PlayerController.boxerSet)
				{
					fightSceneController.PlayerController.PlayerKnocked?.Invoke();
				}
				else
				{
					fightSceneController.KnockedOut();
				}

				gameObject.SetActive(false);
				return;
			}

			// The timer pauses while a tutorial is open, and stops once a skip was requested.
			if (!App.TutorialManager.IsOpen && !skipRemainingTime)
			{
				// remainingTime keeps falling below zero, which ends DisplayCoroutine's wait,
				// while the displayed value stays at 0. For example, remainingTime 10.01 minus a
				// 0.02 frame gives 9.99, so newSeconds is 9.
				var newSeconds = (int)(remainingTime -= Time.deltaTime).AtLeast(0);
				// The text is redrawn only when the whole second changes or the text is not a
				// number, so the click sound plays once per second rather than every frame.
				if (int.TryParse(timerTMPro.text, out var currentSeconds) == false || newSeconds != currentSeconds)
				{
					// The voting indicator is refreshed once per second: hidden when no poll runs
					// or the service is disconnected, shown while both tactic and opponent-item
					// polls run.
					if (App.MuxyManager.IsMuxyAuthenticated && !App.MuxyManager.IsPollRunning)
						isVotingActiveGO.SetActive(false);

					else if (App.MuxyManager.IsMuxyAuthenticated && App.MuxyManager.IsPollRunning && App.MuxyManager.IsTacticPollActive && App.MuxyManager.IsOpponentItemPollActive)
						isVotingActiveGO.SetActive(true);

					if (!App.MuxyManager.IsConnected)
						isVotingActiveGO.SetActive(false);

					timerTextPlayer.ShowText(newSeconds.ToString());

					if (newSeconds <= countdownWarningStart)
						App.AudioManager.PlaySfx("countdown click");
				}
			}
		}

		protected virtual void InputHandler(Key key)
		{
			// Keys are ignored while a tutorial or the pause menu is up; only Enter acts, through
			// Submit.
			if (App.TutorialManager.IsOpen) return;
			if (PauseGame.IsGamePaused()) return;
			Debug.Log($"End of round: {App.TutorialManager.IsOpen} | {PauseGame.IsGamePaused()}");
			switch (key)
			{
				case Key.Enter:
					Submit();
					break;
			}
		}

		/// <summary>
		/// Does nothing beyond the sound while the pre-match screen is open. Otherwise it applies
		/// the focused button. If that was an item, focus moves to the applied tactic and applies
		/// it; if it was a tactic, the countdown ends. A running tactic poll keeps the panel open
		/// after the apply.
		/// </summary>
		public void Submit()
		{
			if (!skipRemainingTime && remainingTime >= 0)
				App.AudioManager.PlaySfx("UI select 2");

			if (!fightSceneController.IsPreMatchOpen)
			{
				ApplySelection(out var appliedButton);

				if (App.MuxyManager.IsPollRunning && App.MuxyManager.IsMuxyAuthenticated && App.MuxyManager.IsTacticPollActive)
					return;

				if (medicalButtons.Contains(appliedButton))
					Select(GetTacticObj(AppliedTactic), true);
				else if (tacticsButtons.Contains(appliedButton))
					skipRemainingTime = true;
			}
		}

		/// <summary>
		/// Ends the countdown with the current applied choices; it is blocked while an audience
		/// poll runs.
		/// </summary>
		public void ReturnToFight()
        {
			if (App.MuxyManager.IsPollRunning && App.MuxyManager.IsMuxyAuthenticated)
				return;

			App.AudioManager.PlaySfx("UI select 2");
			skipRemainingTime = true;
        }

		/// <summary>
		/// The int is cast straight to FightTactic, so tactic button order must match that enum.
		/// The opponent is told of the change and passed the previous tactic only when the tactic
		/// actually differs.
		/// </summary>
		protected virtual void OnPlayerTacticChosen(int selection)
		{
			var previousTactic = fightSceneController.PlayerController.CurrentTactic;
			var chosenTactic = (FightTactic)selection;
			if (previousTactic != chosenTactic)
			{
				fightSceneController.PlayerController.CurrentTactic = chosenTactic;
				fightSceneController.OpponentController.CheckOtherBoxerTacticsStrategy(previousTactic);
			}
		}
		public virtual void OnPlayerItemChosen(int selection) => OnItemChosen(fightSceneController.PlayerController, ref playerRegenCoroutine, selection);
		public virtual void OnOpponentItemChosen(int selection) => OnItemChosen(fightSceneController.OpponentController, ref opponentRegenCoroutine, selection);

		/// <summary>
		/// False in round 0, so no items can be used before the first round; otherwise usable when
		/// no cooldown entry exists or the stored round has been reached.
		/// </summary>
		public virtual bool CanPlayerUseItem(int selection) => fightSceneController.CurrentRound > 0 && (!itemUsabilityRoundDictionary.TryGetValue((true, selection), out var round) || fightSceneController.CurrentRound >= round);

		public virtual bool CanOpponentUseItem(int selection) => fightSceneController.CurrentRound > 0 && (!itemUsabilityRoundDictionary.TryGetValue((false, selection), out var round) || fightSceneController.CurrentRound >= round);

		/// <summary>
		/// Instant items restore a share of the maximum at once, reduced after a critical hit. For
		/// example, with MaxHP 100 the HP item gives 20, or 15 after a crit. Boosts start a regen
		/// coroutine, replacing one already running for that boxer, and put the item on a
		/// three-round cooldown for that side.
		/// </summary>
		protected virtual void OnItemChosen(FightBoxerController boxerController, ref EasyCoroutine easyCoroutine, int selection)
		{
			var validUntilRound = 0;
			selectedItem = selection;

			switch (selection)
			{
				case ITEM_INSTANT_HP_REGEN: boxerController.AddHP(boxerController.MaxHP * .2f * (boxerController.TookCritLastRound ? .75f : 1)); break;
				case ITEM_INSTANT_ST_REGEN: boxerController.CurST += boxerController.MaxST * .3f * (boxerController.TookCritLastRound ? .67f : 1); break;
				case ITEM_HP_BOOST: EasyCoroutine.StartNew(ref easyCoroutine, RegenHPCoroutine(boxerController)); validUntilRound = 3; break;
				case ITEM_ST_BOOST: EasyCoroutine.StartNew(ref easyCoroutine, RegenSTCoroutine(boxerController)); validUntilRound = 3; break;
			}

			if (validUntilRound > 0)
				itemUsabilityRoundDictionary[(boxerController == fightSceneController.PlayerController, selection)] = fightSceneController.CurrentRound + validUntilRound;
		}

		/// <summary>
		/// Only previews the effect on the player's bars; nothing is healed here. The projected
		/// bars first reset to the real ones, so an index outside 0 to 3 leaves no preview. Boost
		/// previews cap the gain at the missing share. For example, HP 70 of 100 with no crit gives
		/// min(0.6, 0.3) = 0.3, so the bar shows 1.0. Each result is floored at 0.02 so a sliver
		/// stays visible.
		/// </summary>
		protected virtual void OnItemApplied(int selectedMedItemIndex)
		{
			var controller = fightSceneController.PlayerController;

			projectedHpBar.fillAmount = hPBar.fillAmount;
			projectedStBar.fillAmount = sTBar.fillAmount;

			float maxHealAmount;
			switch (selectedMedItemIndex)
			{
				default: return;
				case ITEM_INSTANT_HP_REGEN:
					maxHealAmount = controller.MaxHP * .2f * (controller.TookCritLastRound ? .75f : 1);
					projectedHpBar.fillAmount = ((controller.CurHP + maxHealAmount) / controller.MaxHP).AtLeast(.02f);
					break;
				case ITEM_INSTANT_ST_REGEN:
					maxHealAmount = controller.MaxST * .3f * (controller.TookCritLastRound ? .67f : 1);
					projectedStBar.fillAmount = ((controller.CurST + maxHealAmount) / controller.MaxST).AtLeast(.02f);
					break;
				case ITEM_HP_BOOST:
					maxHealAmount = Mathn.AtMost(.6f * (controller.TookCritLastRound ? .75f : 1), (controller.MaxHP - controller.CurHP) / controller.MaxHP);
					maxHealAmount = controller.MaxHP * maxHealAmount;
					projectedHpBar.fillAmount = ((controller.CurHP + maxHealAmount) / controller.MaxHP).AtLeast(.02f);
					break;
				case ITEM_ST_BOOST:
					maxHealAmount = Mathn.AtMost(.8f * (controller.TookCritLastRound ? .75f : 1), (controller.MaxST - controller.CurST) / controller.MaxST);
					maxHealAmount = controller.MaxST * maxHealAmount;
					projectedStBar.fillAmount = ((controller.CurST + maxHealAmount) / controller.MaxST).AtLeast(.02f);
					break;
			}
		}

		/// <summary>
		/// The full life of one showing: block speed changes, open the panel, refresh usability,
		/// pick the initial focus, wait for the timer or a skip, then apply the applied item and
		/// tactic. The callback is then invoked, and the object is hidden after disableTime.
		/// </summary>
		protected IEnumerator DisplayCoroutine(Action callback)
		{
			if (SingletonMB<FightSpeedHandler>.Instance)
				SingletonMB<FightSpeedHandler>.Instance.DisableChangeSpeed();

			animator.gameObject.SetActive(true);
			animator.SetBool("Enabled", true);

			for (var ii = 0; ii < medicalButtons.Length; ii++)
				medicalButtons[ii].interactable = CanPlayerUseItem(ii);

			UpdateMedicalInnerNavigation();
			// When the medical list is hidden, focus starts on the applied tactic instead.
			if (GetMedicalObj(0).activeInHierarchy)
			{
				App.InputManager.StoreSelection(
					CanPlayerUseItem(AppliedMedical) ? GetMedicalObj(AppliedMedical) : GetMedicalObj(0)
				);
			}
			else
			{
				App.InputManager.StoreSelection(GetTacticObj(AppliedTactic > 0 ? AppliedTactic : 0));
			}

			UpdateSelection(true);
			// If the previously applied item is on cooldown, the stored selection (item 0) is
			// applied so the tag does not rest on a disabled button.
			if (!CanPlayerUseItem(AppliedMedical))
				ApplySelection();

			SetAppliedTagActive(medicalButtons[AppliedMedical], true);
			SetAppliedTagActive(tacticsButtons[AppliedTactic], true);

			if (fightSceneController.CurrentRound < lastPlayedRound)
				itemUsabilityRoundDictionary.Clear();
			lastPlayedRound = fightSceneController.CurrentRound;

			roundNumberTMPro.text = LocalizationManager.RealtimeTextLocalization("before round");
			// Shows the round that is about to start, so CurrentRound 0 reads as round 1.
			roundNumberTMPro.text += $" {fightSceneController.CurrentRound + 1}";

			skipRemainingTime = false;
			remainingTime = maxDuration;
			yield return new WaitUntil(() => skipRemainingTime || remainingTime < 0);

			// The item is checked again, since its usability may have changed during the wait.
			if (CanPlayerUseItem(AppliedMedical))
				OnPlayerItemChosen(AppliedMedical);
			OnPlayerTacticChosen(AppliedTactic);

			animator.SetBool("Enabled", false);

			callback?.Invoke();

			SetInteractableAllButtons(false);
			yield return new WaitForSeconds(disableTime);

			animator.gameObject.SetActive(false);
			SetInteractableAllButtons(true);

			// Speed changes stay blocked while the ring girl animation plays.
			if (SingletonMB<FightSpeedHandler>.Instance && !fightSceneController.isRingGirlAnimating)
				SingletonMB<FightSpeedHandler>.Instance.EnableChangeSpeed();
		}

		/// <summary>
		/// Heals at once by up to 60% of max HP (45% after a crit), limited to the missing share.
		/// It then waits for the fight to resume plus 10 seconds and takes back half the heal over
		/// at least 3 seconds. For example, 30 HP healed gives 15 HP removed, at most 1 HP per
		/// frame.
		/// </summary>
		protected IEnumerator RegenHPCoroutine(FightBoxerController boxer)
		{
			var regenAmount = Mathn.AtMost(.6f * (boxer.TookCritLastRound ? .75f : 1), (boxer.MaxHP - boxer.CurHP) / boxer.MaxHP);
			boxer.AddHP(boxer.MaxHP * regenAmount);
			boxer.PlaySwabParticle();
			yield return new WaitUntil(() => fightSceneController.IsFightOngoing);
			yield return new WaitForSeconds(10);

			var wearOffTime = 3.0f;
			var wearOffAmount = boxer.MaxHP * regenAmount * .5f;
			float amountWornOff = 0;
			boxer.StopSwabParticle();

			for (var timeElapsed = 0f; timeElapsed < wearOffTime || amountWornOff < wearOffAmount; timeElapsed += Time.deltaTime)
			{
				var hpBeforeSubtraction = boxer.CurHP;
				var amountToSubtract = wearOffAmount * Time.deltaTime / wearOffTime;
				boxer.AddHP(-Mathn.AtMost(Mathn.AtMost(amountToSubtract, wearOffAmount - amountWornOff), 1));
				// Progress is measured from the actual HP change, so any clamping inside AddHP
				// makes the loop run longer.
				amountWornOff += hpBeforeSubtraction - boxer.CurHP;
				// Wear-off stops early once HP falls below 5.
				if (boxer.CurHP < 5)
					yield break;

				yield return null;
			}
		}
		/// <summary>
		/// Same pattern as the HP regen with up to 80% of max ST, but the per-frame removal has no
		/// 1-point cap and no early exit on low stamina.
		/// </summary>
		protected IEnumerator RegenSTCoroutine(FightBoxerController boxer)
		{
			var regenAmount = Mathn.AtMost(.8f * (boxer.TookCritLastRound ? .75f : 1), (boxer.MaxST - boxer.CurST) / boxer.MaxST);
			boxer.CurST += boxer.MaxST * regenAmount;
			boxer.PlayIceParticle();

			yield return new WaitUntil(() => fightSceneController.IsFightOngoing);


			yield return new WaitForSeconds(10);

			var wearOffTime = 3.0f;
			var wearOffAmount = boxer.MaxST * regenAmount * .5f;
			float amountWornOff = 0;
			boxer.StopIceParticle();

			for (var timeElapsed = 0f; timeElapsed < wearOffTime || amountWornOff < wearOffAmount; timeElapsed += Time.deltaTime)
			{
				var stBeforeSubtraction = boxer.CurST;
				var amountToSubtract = wearOffAmount * Time.deltaTime / wearOffTime;
				boxer.CurST -= Mathn.AtMost(amountToSubtract, wearOffAmount - amountWornOff);
				amountWornOff += stBeforeSubtraction - boxer.CurST;

				yield return null;
			}
		}

		/// <summary>
		/// Sets every item for both sides to round 0, making all of them usable from round 1 on.
		/// </summary>
		public void ClearItemUsabilityRoundDictionary()
		{
			for (var ii = 0; ii < 4; ii++)
			{
				itemUsabilityRoundDictionary[(true, ii)] = 0;
				itemUsabilityRoundDictionary[(false, ii)] = 0;
			}
		}

		// roll up for low items and roll down for high items
		[Header("SCROLL RELATED")]
		public int currentPanelId = new();
		/// <summary>
		/// OnScroll moves these indices within the list chosen by currentPanelId: 0 for medical, 1
		/// for tactics.
		/// </summary>
		public int medicalIndex = new();
		public int tacticalIndex = new();

		[Header("REALTIME HP/ST MED RELATED")]
		[SerializeField] protected Image hPBar;
		[SerializeField] protected Image projectedHpBar;
		[SerializeField] protected Image sTBar;
		[SerializeField] protected Image projectedStBar;

		/// <summary>
		/// Scrolling up steps to the previous entry and down to the next, clamped to 0 to 3.
		/// Scrolling down past item 1 skips boosts on cooldown: from 1 to 2 with only the ST boost
		/// usable lands on 3, and with neither usable it stays at 1. Scrolling up from 3 with only
		/// the ST boost usable jumps to 1. Select only focuses the entry without applying it.
		/// </summary>
		public void OnScroll(PointerEventData eventData)
		{
			var direction = eventData.scrollDelta.normalized.y > 0 ? -1 : 1;
			switch (currentPanelId)
            {
				case 0:
					medicalIndex = Mathf.Clamp(medicalIndex +  direction, 0, 3);
					var hpAvailable = CanPlayerUseItem(ITEM_HP_BOOST);
					var stAvailable = CanPlayerUseItem(ITEM_ST_BOOST);
					
					if(medicalIndex > 1 && direction == 1)
                    {
						if(!hpAvailable && !stAvailable)
                        {
							medicalIndex = 1;
                        }
						else if (hpAvailable && !stAvailable)
                        {
							medicalIndex = ITEM_HP_BOOST;
                        }
						else if (!hpAvailable && stAvailable)
						{
							medicalIndex = ITEM_ST_BOOST;
						}
					}
					else if(medicalIndex > 1 && direction == -1)
                    {
						if (!hpAvailable && stAvailable)
						{
							medicalIndex = ITEM_INSTANT_ST_REGEN;
						}
					}

					Select(GetMedicalObj(medicalIndex));
					break;
				case 1:
					tacticalIndex = Mathf.Clamp(tacticalIndex + direction, 0, 3);
					Select(GetTacticObj(tacticalIndex));
					break;
			}
		}
	}
}
