using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace jalnenia
{
	public partial class MuxyManager
	{
		private static readonly string[] OpponentItems = { "Vaseline", "Water", "Swab", "Ice Pack" };

		/// <summary>
		/// Runs the audience polls of a type: creates them on Muxy, tells the extension, shows the
		/// poll panel, waits PollDuration and hands each poll to StopPoll. A poll asked for while
		/// one runs becomes the pending poll and starts once the running one has ended.
		/// </summary>
		IEnumerator StartPoll(PollTypes pollType, bool canUseSwab, bool canUseIcePack) {
			if (PollIsRunning) {
				pendingPoll = pollType;
				PollIsPending = true;
				yield break;
			}

			PollSettings settings = new PollSettings { duration = PollDuration };
			List<PollTypes> types = new List<PollTypes>();
			if (pollType == PollTypes.OpponentTactic || pollType == PollTypes.TacticAndItem) {
				AddPoll(settings, types, PollTypes.OpponentTactic, "opponent-tactic", "Pick the opponent's tactic",
					Enumerable.Range(0, 4).Select(i => ((FightTactic)i).ToString()));
			}
			if (pollType == PollTypes.OpponentItem || pollType == PollTypes.TacticAndItem) {
				// StopPoll maps an Ice Pack win in a three-choice poll back to its slot (3).
				AddPoll(settings, types, PollTypes.OpponentItem, "opponent-item", "Pick the opponent's item",
					OpponentItems.Where(item => (item != "Swab" || canUseSwab) && (item != "Ice Pack" || canUseIcePack)));
			}
			if (pollType == PollTypes.RandomEvent) {
				randomEvents.Clear();
				GenerateRandomEvents();
				AddPoll(settings, types, PollTypes.RandomEvent, "random-event", "Pick today's event at the gym", randomEvents);
				GameData.SetEventTriggerDate(GameData.GetCurrentDate() + LocalDate.DAYS_PER_MONTH);
			}
			if (pollType == PollTypes.RandomTrinket) {
				randomTrinkets.Clear();
				GenerateRandomTrinkets();
				AddPoll(settings, types, PollTypes.RandomTrinket, "random-trinket", "Pick a trinket for the gym", randomTrinkets.Select(t => t.Name));
				GameData.SetTrinketTriggerDate(GameData.GetCurrentDate() + 7);
			}
			if (settings.pollCount == 0 || settings.options.Any(o => o.options.Count == 0))
				yield break;

			polls = new Poll { muxyPolls = new List<MuxyPolls>(), duration = settings.duration, playAsOpponent = IsTwitchFightActive, opponentName = TwitchOpponentName ?? "" };
			for (int i = 0; i < settings.pollCount; i++) {
				MuxyPolls poll = new MuxyPolls { pollName = settings.pollName[i], pollDesc = settings.pollDesc[i], pollChoices = settings.options[i].options, pollType = types[i] };
				polls.muxyPolls.Add(poll);
				GameLink.CreatePoll(poll.pollName, poll.pollDesc, poll.pollChoices);
			}
			GameLink.SendBroadcast("start_poll", JsonConvert.SerializeObject(polls));
			muxySavedSlot = DataManager.CurrentSaveSlot;
			PollIsRunning = true;
			muxyPollPanel.SetActive(true);

			yield return new WaitForSeconds(polls.duration);
			foreach (MuxyPolls poll in polls.muxyPolls) {
				GameLink.StopPoll(poll.pollName);
				StartCoroutine(StopPoll(poll));
			}
			// StopPoll clears the running flag, except for results it drops (the save slot changed).
			if (DataManager.CurrentSaveSlot != muxySavedSlot)
				PollIsRunning = false;
			yield return new WaitUntil(() => !PollIsRunning);
			muxyPollPanel.SetActive(false);
			if (PollIsPending) {
				PollIsPending = false;
				TriggerPoll(pendingPoll);
			}
		}

		private void AddPoll(PollSettings settings, List<PollTypes> types, PollTypes type, string name, string desc, IEnumerable<string> choices) {
			settings.pollName.Add(name);
			settings.pollDesc.Add(desc);
			settings.options.Add(new PollSettings.Options { options = choices.ToList() });
			settings.pollCount++;
			types.Add(type);
		}
	}
}
