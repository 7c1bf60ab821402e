/*
 * Runs one boxing match scene from start to exit: it loads today's fight event and the scheduled
 * boxer, shows the arena, and has the fight manager set up the bout, which leads to PrepareFight
 * and the pre-match screen. After that, BeginFight and BeginFightRoutine start each round,
 * RunTimer counts the round clock, and CheckAttack resolves each punch the boxer controllers
 * throw. EndRound then either loops back into BeginFightRoutine through the end-of-round UI or
 * calls EndMatch, which runs EndMatchAnimations, the results screen and finally OnExitFight. Story
 * mode steers many of these steps through StoryManager goals: forced tactics, scripted miss and
 * crit odds, and last-second scripted punches. Shared state such as timer, IsFightOngoing,
 * FightJudges and GetFightResult ties the round loop together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace jalnenia
{
    /// <summary>
    /// Scene controller for a fight. Its state is rebuilt by FightStarter, both on Start and on
    /// ResetFight.
    /// </summary>
    public class FightSceneController : SceneController
    {
        /// <summary>
        /// Created in Start and cleared in OnExitFight. FightStarter's deferred SetupFight call and
        /// the stage checks in CheckAttack, GetDamageAmount and EndMatch all go through it.
        /// </summary>
        FightManager fightManager = null;
        public FightManager FightManager { get { return fightManager; } }
        /// <summary>
        /// Null until BeginFight creates a fresh instance for the match, so CurrentRound reads 0
        /// before the first bell. EndRound asks it to score rounds, and EndMatch and
        /// PauseKOAnimation read its score decision.
        /// </summary>
        public FightJudges FightJudges { get; private set; }
        
        private FightResultsController resultsController;
        
        /// <summary>
        /// There are four controllers, one for each side and sex. PrepareFight activates only the
        /// pair that matches the two boxers, and PlayerController and OpponentController pick the
        /// same pair. The FormerlySerializedAs attributes load values saved under the names
        /// playerController and opponentController into these fields.
        /// </summary>
        [FormerlySerializedAs("playerController")] [SerializeField] private FightBoxerController malePlayerController;
        [FormerlySerializedAs("opponentController")] [SerializeField] private FightBoxerController maleOpponentController;
        [SerializeField] private FightBoxerController femalePlayerController;
        [SerializeField] private FightBoxerController femaleOpponentController;
        
        public Boxer BoxerPlayer { get; private set; }
        public Boxer BoxerOpponent { get; private set; }
        
        public bool IsFightOngoing { get; private set; } = false;
        /// <summary>
        /// Returns the judges' round count, or 0 while FightJudges is null. The opening round reads
        /// 0, and the round header shows CurrentRound + 1, so a check such as CurrentRound &gt;= 4
        /// holds from the fifth displayed round on.
        /// </summary>
        public int CurrentRound { get { return FightJudges?.RoundsCount ?? 0; } }
        /// <summary>
        /// True while no result is set. PrepareFight sets the result to None, and EndMatch,
        /// ForceEndMatch and PauseKOAnimation assign the outcome that ends it.
        /// </summary>
        public bool IsMatchOngoing { get { return GetFightResult == FightResult.None; } }
        public bool IsPreMatchOpen { get { return preMatch.gameObject.activeSelf; } }

        [SerializeField] MatchResultLayout matchResult;
        [SerializeField] PreMatchUI preMatch;
        [SerializeField] List<TextMeshProUGUI> leftBoxerStats = new List<TextMeshProUGUI>();
        [SerializeField] List<TextMeshProUGUI> rightBoxerStats = new List<TextMeshProUGUI>();
        [SerializeField] StoryDialogueUI dialogueUI;
        [SerializeField] FightSpeedHandler fightSpeed;
        [SerializeField] RoundAnnouncer roundAnnouncer;
        [SerializeField] TMP_Text roundHeaderText;
        [SerializeField] EndOfRoundUI endOfRoundUI;
        [SerializeField] EndOfRoundUI startOfRoundUI;
        [SerializeField] RoundListUI roundListUI;
        [SerializeField] KnockedOutMinigame knockedOutMinigame;
        [SerializeField] TrinketReceivedUI trinketsUI;
        [SerializeField] KnockoutUI knockoutUI;
        public KnockedOutMinigame koMinigame { get { return knockedOutMinigame; } }

        /// <summary>
        /// layouts is inherited from SceneController. The as cast yields null when its second entry
        /// is not a PostMatchLayout.
        /// </summary>
        public PostMatchLayout PostMatch => layouts[1] as PostMatchLayout;
        public TrinketReceivedUI TrinketsUI => trinketsUI;
        public KnockoutUI KnockOutUI => knockoutUI;

        public FightResult GetFightResult { get; private set; }
        [SerializeField] TMP_Text timerText;
        /// <summary>
        /// Seconds left in the current round. ResetMatch sets it to 20 and RunTimer lowers it by
        /// one each second. EndRound scores a round with the judges only when it is exactly 0.
        /// </summary>
        int timer;
        /// <summary>
        /// EndRound ends the match by decision once CurrentRound reaches this value.
        /// GetDamageAmount uses MAX_ROUNDS - 4, which is 6, as a story threshold.
        /// </summary>
        public const int MAX_ROUNDS = 10;
        /// <summary>
        /// SetArenaVisual indexes this array by casting enum values (boxer rank or custom arena
        /// type) and also uses a fixed slot 8, so the inspector order has to follow those enums.
        /// BeginFightRoutine finds the active arena and matches it by name.
        /// </summary>
        [SerializeField] GameObject[] arenas;
        /// <summary>
        /// Holds the original HUD scales, captured in FightStarter in the same order as huds.
        /// HideHUDs(false) uses them to restore what hiding squashed.
        /// </summary>
        List<Vector3> scaleHolder = new List<Vector3>();
        [SerializeField] private BoxerStatsSettings boxerSettings;
        [SerializeField] private GameObject[] huds = null;
        [SerializeField] GameObject fightLoading = null;

        private CalendarEvent fightEvent;
        private FightType currentFightType;
        /// <summary>
        /// GetComponent runs again on every access; nothing is cached.
        /// </summary>
        public FightSimpleLoading FightLoading => fightLoading.GetComponent<FightSimpleLoading>();
        /// <summary>
        /// Returns the active controller for the player's sex. It is null until FightStarter
        /// assigns BoxerPlayer.
        /// </summary>
        public FightBoxerController PlayerController
        {
            get
            {
                if (BoxerPlayer != null)
                {
                    return BoxerPlayer.GetIsFemale() ? femalePlayerController : malePlayerController;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Null until PrepareFight assigns BoxerOpponent.
        /// </summary>
        public FightBoxerController OpponentController
        {
            get
            {
                if (BoxerOpponent != null)
                {
                    return BoxerOpponent.GetIsFemale() ? femaleOpponentController : maleOpponentController;
                }
                else
                {
                    return null;
                }
            }
        }
       
        public BoxerStatsSettings BoxerSettings => boxerSettings;

        public bool showedQualifier;
        /// <summary>
        /// EndRound sets this whenever a between-rounds screen or dialogue wait follows.
        /// BeginFightRoutine clears it when the next round goes live.
        /// </summary>
        public bool onEndOfRound;
        
        /// <summary>
        /// Shared handle passed by ref to EasyCoroutine.StartNew. Both the round-start routine and
        /// the end-match animations are started through this one slot.
        /// </summary>
        private EasyCoroutine fightCoroutine;
        public CalendarEvent FightEvent => fightEvent;
        public FightType CurrentFightType => currentFightType;
        /// <summary>
        /// Static, so it outlives the scene instance. GetFightTypeName and OnExitFight read its
        /// TournamentName for NamedTournament fights, so it has to be set by then.
        /// </summary>
        public static TournamentSO NamedTournament { get; set; }

        public Animator fightSceneAnimator;

        private Animator _cameraAnimator;

        /// <summary>
        /// Looks the animator up on Camera.main the first time and caches it. The Unity object
        /// check makes it fetch the component again if the cached one has been destroyed.
        /// </summary>
        public Animator GetCameraAnimator
        {
            get
            {
                if (!_cameraAnimator)
                {
                    return _cameraAnimator = Camera.main.GetComponent<Animator>();
                }
                else
                {
                    return _cameraAnimator;
                }
            }
        }

        /// <summary>
        /// Read from saved settings in OnEnable; when set, CheckAttack plays a camera shake on
        /// every landed hit.
        /// </summary>
        bool cameraShake = false;

        [SerializeField] GameObject[] fogs;
        /// <summary>
        /// Read from saved settings in OnEnable and applied to every fog object in FightStarter.
        /// </summary>
        bool fogEnabled = false;

        /// <summary>
        /// ResetFight sets this, and it is cleared again at the start of PrepareFight.
        /// </summary>
        public bool IsResetFight = false;
        public bool IsNerfingOpponent = false;
        
        public Animator ringGirl;
        public GameObject ringGirlSkipButton;
        /// <summary>
        /// Seconds of ring-girl intro elapsed, advanced each frame by RingGirlAnimationRoutine.
        /// BeginFightRoutine waits for it to reach 14.6 unless the intro is skipped.
        /// </summary>
        float ringGirlWaitTimer = 0f;
        public bool isRingGirlAnimating;
        /// <summary>
        /// Set by the Enter key, by SkipRingGirlAnimation, or at once for the White arena.
        /// BeginFightRoutine's waits read it and clear it afterwards.
        /// </summary>
        private bool skipRingGirlAnimation = false;
        /// <summary>
        /// Seconds of live fight time across all rounds, counted by RunTimer. PrepareFight resets
        /// it, and EndMatch passes it to the quick win and quick loss records.
        /// </summary>
        public int timePassed = 0;
        /// <summary>
        /// Advanced alongside ringGirlWaitTimer; the crowd applause in the intro plays once it
        /// passes 5.1 seconds.
        /// </summary>
        private float audienceApplauseTimer = 0f;
        [SerializeField] private float commentatorFadeOutTime = 3f;
        public RefereeAnimator referee;
        public GameObject[] endMatchParticles;
        public GameObject CommentatorSubtitles => commentatorSubtitles;
        [SerializeField] GameObject commentatorSubtitles;
        public int NumberOfLoss = 0;
        /// <summary>
        /// Per-hit outcome flags. CheckAttack writes them for the latest exchange, and EndRound
        /// clears them for both sides.
        /// </summary>
        public bool DidPlayerCrit = false;
        public bool DidOpponentCrit = false;
        public bool DidPlayerDodge = false;
        public bool DidOpponentDodge = false;
        public bool DidPlayerBlock = false;
        public bool DidOpponentBlock = false;
        /// <summary>
        /// Both are reset in Start and FightStarter. MinigamePlayed is set once the knockout
        /// minigame is won or lost, and PlayerKnocked once it is lost. EnableKnockoutMinigame
        /// checks both, so the minigame is offered at most once per fight.
        /// </summary>
        public bool PlayerKnocked = false;
        public bool MinigamePlayed = false;
        public PreMatchUI PreMatch => preMatch;

        /// <summary>
        /// Subscribes the Enter-key handler that skips the ring-girl intro. BeginFightRoutine
        /// removes it after the intro and ResetFight adds it again. Default settings are used when
        /// none can be loaded.
        /// </summary>
        protected override void OnEnable () 
        {
            base.OnEnable (); 
         
            if (App.InputManager != null) 
                App.InputManager.OnInput += InputHandler;

            if (!DataManager.TryLoadSettings(out SettingsData settings))
                settings = new SettingsData();

            cameraShake = settings.cameraShakeEnabled;
            fogEnabled = settings.fogEnabled;
            
            GameData.StoryScheduledFights = 0;
        }

        /// <summary>
        /// Input is ignored while the game is paused, unless the knockout minigame is running.
        /// During the intro, Enter only sets the skip flag; BeginFightRoutine's waits then react to
        /// it.
        /// </summary>
        private void InputHandler (Key key) 
        {
            Debug.Log("Game is paused? " + PauseGame.IsGamePaused());
            if (PauseGame.IsGamePaused() && !knockedOutMinigame.minigameEnabled) return;
            if (isRingGirlAnimating && !PauseGame.IsGamePaused() && !knockedOutMinigame.minigameEnabled)
            {
                if (key == Key.Enter)
                {
                    skipRingGirlAnimation = true;
                }
            }
        }

        /// <summary>
        /// Hooks both player controllers, because which one is used is decided later by the boxer's
        /// sex. The results controller and fight manager are created before FightStarter, whose
        /// deferred SetupFight call needs fightManager.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            PlayerKnocked = false;
            MinigamePlayed = false;
            malePlayerController.PlayerKnocked += () => StartCoroutine(EnableKnockoutMinigame());
            femalePlayerController.PlayerKnocked += () => StartCoroutine(EnableKnockoutMinigame());
            knockedOutMinigame.WonKnockedOutMinigame += HealPlayer;
            knockedOutMinigame.LoseKnockedOutMinigame += LostMinigame;
            resultsController = new FightResultsController(this);
            fightManager = new FightManager(this);
            
            FightStarter();
        }

        /// <summary>
        /// Runs when the active player controller raises PlayerKnocked. Time scale is set to 1 so
        /// the fall plays at normal speed. After one second of the KO animation, the music pauses
        /// and the round clock stops. The minigame opens only if it has not already been played or
        /// lost in this fight.
        /// </summary>
        public IEnumerator EnableKnockoutMinigame()
        {
            SingletonMB<FightSpeedHandler>.Instance.DisableChangeSpeed();
            Time.timeScale = 1f;
            App.AudioManager.PlaySfx("Knockdown-body fall", 1.2f);
            PlayerController.Animator.Play(BoxerAnim.KO, false);
            yield return new WaitForSeconds(1);
            App.AudioManager.PauseMusic();
            ForceFightProgression(false);
            App.AudioManager.PlayLoop("Heartbeat Increased");
            knockedOutMinigame.PlayVFX();
            if (!PlayerKnocked && !MinigamePlayed)
            {
                // The first time, the tutorial is shown and the minigame starts from its close
                // callback; after that, it starts right away. Either way, both boxers are paused
                // for the duration.
                if (!GameData.GetTutorialCompleted(TutorialType.KnockedOutMinigame.ToString()))
                {
                    App.TutorialManager.ShowTutorial(TutorialType.KnockedOutMinigame, null, () =>
                    {
                        knockedOutMinigame.ActivateMinigame();
                        PlayerController.PauseState = true;
                        OpponentController.PauseState = true;
                        ForceFightProgression(false);
                    });
                }

                else
                {
                    knockedOutMinigame.ActivateMinigame();
                    PlayerController.PauseState = true;
                    OpponentController.PauseState = true;
                    ForceFightProgression(false);
                }
            }
        }

        /// <summary>
        /// Entry point of a fight, also reused by ResetFight. It starts the stadium audio, loads
        /// today's fight event and the scheduled boxer, and returns early, leaving the scene idle,
        /// if either is missing. Otherwise it stores the HUD scales, applies fog and the arena, and
        /// defers fightManager.SetupFight through Scheduler.
        /// </summary>
        private void FightStarter()
        {
            App.AudioManager.PlayLoop("Stadium loop 2");
            App.AudioManager.PlayMusic(MusicType.Fight, 1f, 1.5f);
            PlayerKnocked = false;
            MinigamePlayed = false;
            // gets fight information from calendar
            if (!GetFightInfo()) return;

            // aquire boxer player info the app player is planning to fight with
            BoxerPlayer = GetScheduledBoxer();
            if (BoxerPlayer == null)
            {
                Debug.LogError($"Couldn't find a boxer with {nameof(fightEvent.fight.scheduledBoxerId)}={fightEvent.fight.scheduledBoxerId}");
                return;
            }
            
            scaleHolder.Clear();
            foreach(GameObject obj in huds) scaleHolder.Add(obj.transform.localScale);
            
            foreach (GameObject obj in fogs)
                obj.SetActive(fogEnabled);
            commentatorSubtitles.SetActive(true);
            
            SetArenaVisual();

            // setup fight prematch
            Scheduler(() => fightManager.SetupFight(fightEvent), 0);
        }

        /// <summary>
        /// Hides every arena and then activates one. In story mode, the Teddy_Roosevelt scenario
        /// with In_White_House data above zero takes slot 8; otherwise a custom arena uses its enum
        /// value as the index. In all other cases the player's rank value is the index, so a rank
        /// value of 2 shows arenas[2].
        /// </summary>
        void SetArenaVisual()
        {
            //hide ring
            for(int i = 0; i < arenas.Length; i ++) arenas[i].SetActive(false);
            
            // If Story Mode, check for custom arena switch
            if (GameData.GetGameMode() == GameMode.StoryMode)
            {
                
                if (GameData.GetCurrentStoryScenario() == StoryScenario.Teddy_Roosevelt &&
                    GameData.GetScenarioData("In_White_House") > 0)
                {
                    arenas[8].SetActive(true);
                }

                else if (fightEvent.fight.customArena != CustomArenaType.None)
                {
                    arenas[(int)fightEvent.fight.customArena].SetActive(true);
                }
                
                else
                {
                    arenas[(int) (BoxerPlayer.GetBoxerRank())].SetActive(true);
                }
            }
            
            // display ring visual based on boxer's rank
            else
            {
                arenas[(int) (BoxerPlayer.GetBoxerRank())].SetActive(true);
            }
        }

        /// <summary>
        /// Takes the first fight event dated today. A null calendar or no matching event logs an
        /// error and returns false. On success it sets fightEvent and currentFightType, which most
        /// later steps read.
        /// </summary>
        private bool GetFightInfo()
        {
            List<CalendarEvent> fightEvents = GameData.GetCalendar()?.Where(cal => cal.date == GameData.GetCurrentDate() && cal.calendarEvent == CalendarEventType.FightEvent).ToList();

            if (fightEvents == null || !fightEvents.Any())
            {
                Debug.LogError("There's no fight events - something went wrong...");
                return false;
            }

            fightEvent = fightEvents.First();
            currentFightType = fightEvent.fight.fightType;
            
            return true;
        }
        
        /// <summary>
        /// First throws when no owned boxer has the scheduled id.
        /// </summary>
        public Boxer GetScheduledBoxer()
        {
            return GameData.GetOwnedBoxers().First(b => b.GetId() == fightEvent.fight.scheduledBoxerId);
        }

        /// <summary>
        /// Passes this controller and the manager to the knockout table UI. The table methods below
        /// only forward calls to that UI.
        /// </summary>
        public void PrepareCompetition(FightManager manager)
        {
            knockoutUI.SetupCompetition(this, manager);
        }

        public void HideKnockoutTable()
        {
            knockoutUI.HideTable();
        }
        public void MakeTableInteractable()
        {
            knockoutUI.MakeInteractable();
        }
        public void MakeTableUninteractable()
        {
            knockoutUI.MakeUninteractable();
        }

        /// <summary>
        /// Called with the chosen opponent before each bout. It applies story names, looks and
        /// stance, activates the controllers matching each boxer's sex, and sets up stats, stamina,
        /// skills and tactics. It then opens the pre-match screen with BeginFight as its
        /// continuation. Zeroing timePassed and setting the result to None makes IsMatchOngoing
        /// true again.
        /// </summary>
        public void PrepareFight(Boxer opponent)
        {
            if (IsResetFight)
            {
                IsResetFight = false;
            }
            
            if (GameData.GetGameMode() == GameMode.StoryMode)
            {
                StoryManager.SetFightConditionCompleted(false);
            }
            
            BoxerOpponent = opponent;
            // A non-null array supplies the first name and, if it has a second entry, the surname.
            // A one-entry array leaves the surname empty.
            var storyOpponentName = StoryManager.GetFightEventOpponent();
            if (storyOpponentName != null)
            {
                BoxerOpponent.SetName(storyOpponentName[0]);
                BoxerOpponent.SetSurName(storyOpponentName.Length > 1 ? storyOpponentName[1] : "");

                // For any story name other than these two, every part is reset to part 0 and color
                // 19. Head, hair, skin, gloves, trunks and boots are then filled in from
                // StoryManager by name.
                if (storyOpponentName[0] != "Martinez" && storyOpponentName[0] != "Daniel")
                {
                    BoxerCustomization customization = BoxerOpponent.GetBoxerCustomization();

                    foreach (var e in customization.parts)
                    {
                        e.partIndex = 0;
                        e.colorIndex = 19;
                    }

                    customization.head.partIndex = StoryManager.GetBoxerCustomPart(BoxerOpponent.GetName());
                    customization.hair.partIndex = StoryManager.GetBoxerHairIndex(BoxerOpponent.GetName());
                    customization.body.colorIndex = StoryManager.GetBoxerSkinColorIndex(BoxerOpponent.GetName());
                    customization.body.colorIndex = StoryManager.GetBoxerSkinColorIndex(BoxerOpponent.GetName());
                    customization.gloves.colorIndex = StoryManager.GetBoxerGloveColorIndex(BoxerOpponent.GetName());
                    customization.trunks.colorIndex = StoryManager.GetBoxerTrunksColorIndex(BoxerOpponent.GetName());
                    customization.boots.colorIndex = StoryManager.GetBoxerBootsColorIndex(BoxerOpponent.GetName());
                    BoxerOpponent.SetBoxerCustomization(customization);
                }

                // Deedee also passes the check above, so this block repeats that setup and also
                // sets the sports bra to part 1 with color 6.
                if (storyOpponentName[0] == "Deedee")
                {
                    BoxerCustomization customization = BoxerOpponent.GetBoxerCustomization();

                    foreach (var e in customization.parts)
                    {
                        e.partIndex = 0;
                        e.colorIndex = 19;
                    }

                    customization.head.partIndex = StoryManager.GetBoxerCustomPart(BoxerOpponent.GetName());
                    customization.hair.partIndex = StoryManager.GetBoxerHairIndex(BoxerOpponent.GetName());
                    customization.body.colorIndex = StoryManager.GetBoxerSkinColorIndex(BoxerOpponent.GetName());
                    customization.body.colorIndex = StoryManager.GetBoxerSkinColorIndex(BoxerOpponent.GetName());
                    customization.gloves.colorIndex = StoryManager.GetBoxerGloveColorIndex(BoxerOpponent.GetName());
                    customization.trunks.colorIndex = StoryManager.GetBoxerTrunksColorIndex(BoxerOpponent.GetName());
                    customization.boots.colorIndex = StoryManager.GetBoxerBootsColorIndex(BoxerOpponent.GetName());
                    customization.sportsbra.partIndex = 1;
                    customization.sportsbra.colorIndex = 6;
                    BoxerOpponent.SetBoxerCustomization(customization);
                }
            }

            // In story mode, any opponent whose name contains Vic or Roach, or is exactly William,
            // fights orthodox.
            if (GameData.GetGameMode() == GameMode.StoryMode)
            {
                if (BoxerOpponent.GetName().Contains("Vic") || BoxerOpponent.GetName().Contains("Roach") || BoxerOpponent.GetName() == "William")
                {
                    BoxerOpponent.SetOrthodox(true);
                }
            }
            
            // Only the controllers matching each boxer's sex stay active, which is the same pair
            // the PlayerController and OpponentController getters return.
            malePlayerController.gameObject.SetActive(!BoxerPlayer.GetIsFemale());
            femalePlayerController.gameObject.SetActive(BoxerPlayer.GetIsFemale());
            maleOpponentController.gameObject.SetActive(!BoxerOpponent.GetIsFemale());
            femaleOpponentController.gameObject.SetActive(BoxerOpponent.GetIsFemale());
            
            // Every fight type other than LocalMatch and Exhibition forces an orthodox opponent,
            // on top of the story-name rule above.
            if (fightEvent.fight.fightType != FightType.LocalMatch && fightEvent.fight.fightType != FightType.Exhibition)
            {
                BoxerOpponent.SetOrthodox(true);
            }

            fightLoading.SetActive(true);
            
            PlayerController.SetupBoxer(BoxerPlayer, this);
            OpponentController.SetupBoxer(BoxerOpponent, this);
            PlayerController.ResetStamina();
            OpponentController.ResetStamina();
            PlayerController.BoxerSkillController.Setup(this);
            OpponentController.BoxerSkillController.Setup(this);
            if (IsNerfingOpponent)
                IsNerfingOpponent = false;
            
            OpponentController.SetTactics();

            // BeginFight runs when the pre-match screen finishes. The referee stays hidden until
            // EndMatchAnimations.
            preMatch.Show(this, BeginFight);
            referee.gameObject.SetActive(false);
            timePassed = 0;
            roundHeaderText.text = LocalizationManager.RealtimeTextLocalization("Round") + " " + "1";
            GetFightResult = FightResult.None;

            commentatorSubtitles.SetActive(true);
        }

        /// <summary>
        /// When a secretary is hired and working, plays a one-step dialogue that reveals the
        /// opponent's stats, then continues to BeginFight when it ends. Otherwise it goes straight
        /// to BeginFight. Single throws unless exactly one staff entry matches the secretary's
        /// name.
        /// </summary>
        void SecretaryAnalysis()
        {
            var secretary = GameData.GetSecretary();
            if (secretary?.IsHiredAndWorking ?? false)
            {
                dialogueUI.gameObject.SetActive(true);
                StoryDialogueStep step = new StoryDialogueStep(Secretary.RevealStats(BoxerOpponent), secretary.GetFullName(), "", "Talking", null, App.StaffsManager.StaffSO.Single(staff => staff.staffName == secretary.name).staffSprite);
                var storyDialogue = new StoryDialogueSO(new List<StoryDialogueStep> { step });
                dialogueUI.PlayDialogue(storyDialogue, BeginFight, true);
            }
            else
                BeginFight();
        }

        /// <summary>
        /// Hides the pre-match screen after half a second and creates a fresh FightJudges, so round
        /// counting starts again at 0. The first round routine starts once the start-of-round UI
        /// calls back.
        /// </summary>
        private void BeginFight()
        {
            Debug.Log($"Tournament Fight Log: Current Stage - {fightManager.CurrentStage}");
            this.InvokeDelayed(0.5f, () => preMatch.gameObject.SetActive(false));
            dialogueUI.gameObject.SetActive(false);
            
            FightJudges = new FightJudges();

            startOfRoundUI.Appear(this, () => EasyCoroutine.StartNew(ref fightCoroutine, BeginFightRoutine(2)), true);
        }
        
        /// <summary>
        /// Runs before every round; it is started from BeginFight, the end-of-round UI or
        /// WaitForDialogueEnd. On the opening round it may play the ring-girl intro; on later
        /// rounds it picks the opponent's bonus item. It then waits initialDelay, announces the
        /// round, rings the bell and starts both boxers. Finally it applies story tactics, resets
        /// the clock and starts RunTimer.
        /// </summary>
        private IEnumerator BeginFightRoutine(float initialDelay)
        {
            if(SingletonMB<FightSpeedHandler>.Instance)
                SingletonMB<FightSpeedHandler>.Instance.DisableChangeSpeed();
            
            GameObject chosenArena = arenas.FirstOrDefault(ring => ring.activeSelf);

            // Blocks player from attempting to pause the game
            // This exists to prevent the player from skipping
            // the ringgirl animation
            PauseGame.BlockPause(false);

            // The intro plays only on round 0 at a competition stage below 1, and not in arenas
            // named Military or Harvard. The Ring parameter follows the arena name. For the White
            // arena, the animation is disabled and the skip flag is set, so the waits below pass
            // at once.
            if (CurrentRound == 0 && !chosenArena.name.Contains("Military") && !chosenArena.name.Contains("Harvard") && fightManager.CurrentStage < 1)
            {
                // The int overload of Range excludes its maximum, so the girl choice is 0 or 1.
                int girlChoice = Random.Range(0, 2);
                ringGirl.SetInteger("Girl", girlChoice);
                
                if (chosenArena.name.Contains("Tough"))
                {
                    ringGirl.SetInteger("Ring", 0);
                }
                else if (chosenArena.name.Contains("Stardom"))
                {
                    ringGirl.SetInteger("Ring", 1);
                }
                else if (chosenArena.name.Contains("Beach"))
                {
                    ringGirl.SetInteger("Ring", 2);
                }
                else if (chosenArena.name.Contains("Addison"))
                {
                    ringGirl.SetInteger("Ring", 3);
                }
                else if (chosenArena.name.Contains("Default"))
                {
                    ringGirl.SetInteger("Ring", 4);
                }
                //Story Continuity Requirements
                else if (chosenArena.name.Contains("White"))
                {
                    ringGirl.SetBool("Disable", true);
                    skipRingGirlAnimation = true;
                } 
                
                isRingGirlAnimating = true;
                ringGirlSkipButton.SetActive(true);
                ringGirl.SetTrigger("IsAnnouncingRound");
                StartCoroutine(RingGirlAnimationRoutine());
                
                // Both boxers are parked at x = -2000, off screen, and the HUDs are hidden while
                // the intro plays. They return to their ring positions after the waits.
                PlayerController.gameObject.transform.localPosition = new Vector3(-2000f, 0, 0);
                OpponentController.gameObject.transform.localPosition = new Vector3(-2000f, 0, 0);
                HideHUDs();
                
                // The first wait ends on a skip or after 5.1 seconds of intro, then the applause
                // plays, picking a clip numbered 1 to 5. The second wait ends on a skip or after
                // the full 14.6 seconds.
                yield return new WaitUntil(() => skipRingGirlAnimation || audienceApplauseTimer >= 5.1f);
                if (!StoryManager.IsDialoguePlaying())
                    App.AudioManager.PlaySfx($"Large Crowd Applause 0{Random.Range(1, 6)}", 0.8f);
                yield return new WaitUntil(() => skipRingGirlAnimation || ringGirlWaitTimer >= 14.6f);
                if (skipRingGirlAnimation)
                {
                    ringGirl.gameObject.SetActive(false);
                }
                isRingGirlAnimating = false;
                skipRingGirlAnimation = false;
                ringGirlSkipButton.SetActive(false);
                
                // The skip handler is only needed for the intro. ResetFight subscribes it again
                // before a replayed intro.
                if (App.InputManager != null) 
                    App.InputManager.OnInput -= InputHandler;

                PlayerController.Animator.Play(BoxerAnim.Idle, true);
                OpponentController.Animator.Play(BoxerAnim.Idle, true);
                
                PlayerController.gameObject.transform.localPosition = new Vector3(-0.25f, 0.347f, 0);
                OpponentController.gameObject.transform.localPosition = new Vector3(0.25f, 0.347f, 0);
                
                HideHUDs(false);
    
                yield return new WaitForSeconds(0.16f);
                ringGirl.gameObject.SetActive(false);
            }

            else
            {
                PlayerController.Animator.Play(BoxerAnim.Idle, true);
                OpponentController.Animator.Play(BoxerAnim.Idle, true);
                
                PlayerController.gameObject.transform.localPosition = new Vector3(-0.25f, 0.347f, 0);
                OpponentController.gameObject.transform.localPosition = new Vector3(0.25f, 0.347f, 0);
                SkipRingGirlAnimation();
            }
            
            // From the second round on, the opponent's bonus item comes from the Muxy audience
            // vote outside story mode, or else from the opponent's own pick among items the
            // end-of-round UI allows. The vote is cleared either way.
            if(CurrentRound > 0)
            {
                if (App.MuxyManager.IsOpponentItemVoted && GameData.GetGameMode() != GameMode.StoryMode)
                {
                    endOfRoundUI.OnOpponentItemChosen(App.MuxyManager.VotedOpponentItemIndex);
                }
                else
                {
                    endOfRoundUI.OnOpponentItemChosen(OpponentController.ChooseBonusItem((item) => endOfRoundUI.CanOpponentUseItem(item)));
                }
                App.MuxyManager.ResetVotedItem();
                OpponentController.CheckEnduranceStrategy();
            }

            yield return new WaitForSeconds(initialDelay);

            if (CurrentRound != 0)
            {
                // Announce returns a duration, and this routine waits that long. The opening round
                // gets no announcement.
                yield return new WaitForSeconds(roundAnnouncer.Announce(CurrentRound + 1));
            }

            roundHeaderText.text = LocalizationManager.RealtimeTextLocalization("Round") + " " + (CurrentRound + 1).ToString();

            // Speed changes come back only if no end-of-round UI or intro is still showing.
            if(!endOfRoundUI.Visible && !isRingGirlAnimating && SingletonMB<FightSpeedHandler>.Instance)
                SingletonMB<FightSpeedHandler>.Instance.EnableChangeSpeed();

            if (!StoryManager.IsDialoguePlaying())
                App.AudioManager.PlaySfx("Round Begins-bell");
            yield return new WaitForSeconds(1f);

            // The first time, the fight-speed tutorial pauses both boxers. RunTimer waits for the
            // tutorial to close before it unpauses them.
            if (!GameData.GetTutorialCompleted(TutorialType.FightSpeed.ToString()))
            {
                App.TutorialManager.ShowTutorial(TutorialType.FightSpeed);
                PlayerController.PauseState = true;
                OpponentController.PauseState = true;
            }

            IsFightOngoing = true;
            onEndOfRound = false;

            PlayerController.BeginFight();
            OpponentController.BeginFight();
            
            // An audience-voted tactic replaces the opponent's tactic outside story mode. Story
            // tactics are applied after this and take precedence.
            if (App.MuxyManager.IsTacticVoted && GameData.GetGameMode() != GameMode.StoryMode)
            {
                OpponentController.CurrentTactic = App.MuxyManager.VotedFightTactic;
                App.MuxyManager.ResetVotedTactic();
            }

            EvaluateBoxersStoryBehavior();

            // ResetMatch must run before RunTimer so the clock starts from 20 and the force-scene
            // flag is clear.
            ResetMatch();

            StartCoroutine(RunTimer());
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the first test reads: any listed story goal
        /// from CurrentRound 4 on, or the four-round must-win goal during rounds 0 to 3. The
        /// lose-type block runs after it and overrides both tactics when both tests match.
        /// </summary>
        void EvaluateBoxersStoryBehavior()
        {
            if (StoryManager.IsActive())
            {
                if ((StoryManager.GetActionIdentifier_MatchHalfway() ||
                     StoryManager.GetActionIdentifier_MatchHalfwayKO() ||
                     StoryManager.GetActionIdentifier_MatchThreeQuarters() ||
                     StoryManager.GetActionIdentifier_WinByKO() || 
                     StoryManager.GetMustWinFight() ||
                     StoryManager.GetActionIdentifier_Disqualification()) && CurrentRound >= 4 ||
                    (StoryManager.GetMustWin4RoundsFight() && CurrentRound <= 3))
                {
                    Debug.Log($"Story Fight Evaluation System: Enforcing aggressiveness of player!");
                    PlayerController.CurrentTactic = FightTactic.StayOnTheOffensive;
                    OpponentController.CurrentTactic = FightTactic.TakeRisks;
                }
                
                if (StoryManager.GetActionIdentifier_PlayerLose() ||
                    StoryManager.GetActionIdentifier_PlayerLoseResults() ||
                    StoryManager.GetMustLoseFight() || 
                    StoryManager.GetActionIdentifier_TournamentUnwinnableLastMatch())
                {
                    if (CurrentRound >= 4)
                    {
                        Debug.Log($"Story Fight Evaluation System: Enforcing aggressiveness of opponent!");
                        PlayerController.CurrentTactic = FightTactic.TakeRisks;
                        OpponentController.CurrentTactic = FightTactic.StayOnTheOffensive;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the fight - this is to be used once the fight resets due to story mode's fight sequence resetting
        /// back to the start
        /// </summary>
        internal void ResetFight()
        {
            // Since we now have a ResetFight upon fight restart, we need to define the fight as a RESET fight.
            IsResetFight = true;
            
            StoryManager.RevertSceneBeforeFight();

            // BeginFightRoutine removes this handler after the intro, so it is added back for the
            // replayed intro.
            if (App.InputManager != null)
            {
                App.InputManager.OnInput += InputHandler;
            }
            
            fightSceneAnimator.Play("Default");
            matchResult.gameObject.SetActive(false);
            preMatch.gameObject.SetActive(true);
            PostMatch.gameObject.SetActive(false);
            knockoutUI.gameObject.SetActive(false);
            trinketsUI.gameObject.SetActive(false);
            dialogueUI.gameObject.SetActive(false);
            roundAnnouncer.gameObject.SetActive(false);
            roundListUI.gameObject.SetActive(false);
            startOfRoundUI.gameObject.SetActive(false);
            endOfRoundUI.gameObject.SetActive(false);
            fightLoading.SetActive(true);
            ringGirlSkipButton.gameObject.SetActive(false);
            // All four controllers go inactive and their combo counters reset. PrepareFight
            // activates the matching pair again.
            malePlayerController.gameObject.SetActive(false);
            femalePlayerController.gameObject.SetActive(false);
            maleOpponentController.gameObject.SetActive(false);
            femaleOpponentController.gameObject.SetActive(false);
            malePlayerController.ComboHitCounter.Reset();
            femalePlayerController.ComboHitCounter.Reset();
            maleOpponentController.ComboHitCounter.Reset();
            femaleOpponentController.ComboHitCounter.Reset();
            ResetItemRoundUsability();
            App.AudioManager.StopAmbiance();
            App.AudioManager.StopLoop();
            App.AudioManager.StopMusic();
            
            
            // Reruns the normal start path, which reads the fight event again and schedules a new
            // SetupFight.
            FightStarter();
        }

        /// <summary>
        /// Hiding sets each HUD's x scale to 0 and keeps y and z. Showing copies back the scales
        /// stored in scaleHolder, index by index.
        /// </summary>
        private void HideHUDs(bool hide = true)
        {
            if (hide)
            {
                foreach (var hud in huds) hud.transform.localScale = new Vector3(0, hud.transform.localScale.y, hud.transform.localScale.z);
            }

            else
            {
                for(int i = 0; i < scaleHolder.Count; i ++) huds[i].transform.localScale = scaleHolder[i];
            }
        }

        /// <summary>
        /// Advances both intro timers by frame time until the wait timer reaches 14.6 seconds. It
        /// keeps running even when the intro is skipped.
        /// </summary>
        private IEnumerator RingGirlAnimationRoutine()
        {
            while (ringGirlWaitTimer < 14.6f)
            {
                audienceApplauseTimer += Time.deltaTime;
                ringGirlWaitTimer += Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Called when the minigame is won. healAmount is a fraction of max HP, so 0.3 with MaxHP
        /// 100 adds 30.
        /// </summary>
        private void HealPlayer(float healAmount)
        {
            Debug.Log("It will heal: " + healAmount * PlayerController.MaxHP);
            PlayerController.AddHP(healAmount * PlayerController.MaxHP);
            MinigamePlayed = true;
            StartCoroutine(WonMinigame());
        }
        
        /// <summary>
        /// Uses real-time waits, which ignore Time.timeScale. It then restores the chosen fight
        /// speed, resumes both animators and returns the player to idle. Finally it unpauses both
        /// boxers and restarts the clock through ForceFightProgression(true).
        /// </summary>
        private IEnumerator WonMinigame()
        {
            yield return new WaitForSecondsRealtime(0.2f);
            Time.timeScale = FightSpeedHandler.TimeScale;
            PlayerController.Animator.Resume();
            OpponentController.Animator.Resume();
            PlayerController.Animator.Play(BoxerAnim.Idle);
            yield return new WaitForSecondsRealtime(0.2f);
            
            PlayerController.PauseState = false;
            OpponentController.PauseState = false;
            ForceFightProgression(true);
        }

        /// <summary>
        /// Called when the minigame is lost. It restores the fight speed and resumes the fight and
        /// clock, then passes -9999 to AddHP and calls BoxerKnocked. Setting PlayerKnocked blocks a
        /// second minigame.
        /// </summary>
        private void LostMinigame()
        {
            Time.timeScale = FightSpeedHandler.TimeScale;
            MinigamePlayed = true;
            Debug.Log("Boxer knocked");
            PlayerController.AddHP(-9999);
            PlayerController.Animator.Resume();
            OpponentController.Animator.Resume();
            PlayerController.PauseState = false;
            OpponentController.PauseState = false;
            ForceFightProgression(true);
            PlayerKnocked = true;
            PlayerController.BoxerKnocked();
        }

        /// <summary>
        /// The round clock. It resets both combo counters, waits for any tutorial to close, and
        /// unpauses both boxers. Then, each second, it lowers timer, publishes it through
        /// RoundTimer, counts timePassed and checks story force scenes. The loop exits when
        /// IsFightOngoing turns false, which EndRound does when the timer reaches 0.
        /// </summary>
        IEnumerator RunTimer()
        {
            PlayerController.ComboHitCounter.Reset();
            OpponentController.ComboHitCounter.Reset();
            
            // in case something doesnt execute
            yield return new WaitUntil(() => !App.TutorialManager.IsOpen);
            
            PlayerController.PauseState = false;
            OpponentController.PauseState = false;
            
            while(IsFightOngoing)
            {
                yield return new WaitForSeconds(1);
                // D2 pads to two digits, so 9 shows as 09.
                timerText.text = (--timer).ToString("D2");
                RoundTimer?.Invoke(timer);
                timePassed++;
                StoryFightConditionForceTrigger(timer);

                if (timer <= 0)
                {
                    if (!StoryManager.IsDialoguePlaying())
                        App.AudioManager.PlaySfx("Round Ends-bell");
                    EndRound(false);
                }
            }
        }

        /// <summary>
        /// Receives the seconds left after each tick. ResetMatch has both skill controllers
        /// unsubscribe from it.
        /// </summary>
        public System.Action<int> RoundTimer;
        
        /// <summary>
        /// Limits the story force scene to once per round; ResetMatch clears it.
        /// </summary>
        private bool forceSceneActivationTriggered = false;
        /// <summary>
        /// At the last second of a round (timer 1 or less), this may script a decisive punch for a
        /// story goal. Condition 1 makes the player the puncher and condition 2 the opponent.
        /// Must-win and must-lose flags then override the direction, but only when one condition
        /// matched.
        /// </summary>
        private void StoryFightConditionForceTrigger(int timer)
        {
            if (!forceSceneActivationTriggered && timer <= 1)
            {
                forceSceneActivationTriggered = true;
                FightBoxerController destroyer = null;
                FightBoxerController victim = null;

                bool valid = false;

                if ((StoryManager.GetActionIdentifier_MatchHalfway() ||
                     StoryManager.GetActionIdentifier_MatchHalfwayKO()) && CurrentRound >= 4 ||
                    (StoryManager.GetActionIdentifier_MatchThreeQuarters() && CurrentRound >= 6) ||
                    (StoryManager.GetActionIdentifier_Disqualification() && CurrentRound >= 4) ||
                    (((StoryManager.GetActionIdentifier_WinByKO() || StoryManager.GetActionIdentifier_PlayerWin()) &&
                      CurrentRound >= 9) || (StoryManager.GetMustWin4RoundsFight() && CurrentRound >= 2)))
                {
                    Debug.Log(
                        $"Force Scenes: Trigger Condition 1 - {StoryManager.ActionIdentifier} - Current Round: {CurrentRound + 1}");
                    destroyer = PlayerController;
                    victim = OpponentController;

                    valid = true;
                }
                else if (((StoryManager.GetActionIdentifier_MatchHalfway() ||
                           StoryManager.GetActionIdentifier_MatchHalfwayKO()) && CurrentRound >= 4) ||
                         (StoryManager.GetActionIdentifier_MatchThreeQuarters() && StoryManager.GetMustLoseFight() && CurrentRound >= 6) ||
                         ((StoryManager.GetActionIdentifier_PlayerLose() ||
                           StoryManager.GetActionIdentifier_PlayerLoseResults()) && CurrentRound >= 9))
                {
                    Debug.Log($"Force Scenes: Trigger Condition 2 - {StoryManager.ActionIdentifier} - Current Round: {CurrentRound + 1}");
                    destroyer = OpponentController;
                    victim = PlayerController;

                    valid = true;
                }
                
                if (StoryManager.GetMustWinFight() && valid)
                {
                    destroyer = PlayerController;
                    victim = OpponentController;
                }
                else if (StoryManager.GetMustLoseFight() && valid)
                {
                    destroyer = OpponentController;
                    victim = PlayerController;
                }


                if (destroyer != null && victim != null)
                {
                    Debug.Log($"Force Scenes: Playing out animations and deducting HP.");
                    
                    App.AudioManager.PlaySfx($"Large Crowd Applause 0{Random.Range(1, 6)}", 0.8f);
                    destroyer.Animator.Play(destroyer.Boxer.IsOrthodox() ? BoxerAnim.Jab : BoxerAnim.LeftHook, false);
                    App.AudioManager.PlaySfx($"Swing-woosh {Random.Range(1, 8)}", 1.2f);

                    victim.HpAnimator.Play("Damaged");
                    victim.HitParticles.Play();
                    victim.Animator.Play(BoxerAnim.CleanHit, false);
                    App.AudioManager.PlaySfx($"Punch16bit-{Random.Range(1, 6)}", 1.2f);
                    
                    // The HP change brings the victim to a fraction of max HP. With CurHP 80 and
                    // MaxHP 100, the halfway goals pass -(80 - 50) = -30 for 50 HP. The
                    // three-quarters goal passes -(80 - 25) = -55 for 25 HP. Any other goal
                    // removes all current HP.
                    if (StoryManager.GetActionIdentifier_MatchHalfway() || StoryManager.GetActionIdentifier_MatchHalfwayKO() || StoryManager.GetActionIdentifier_Disqualification())
                    {
                        victim.AddHP(-(victim.CurHP - victim.MaxHP * 0.5f));
                    }
                    else if (StoryManager.GetActionIdentifier_MatchThreeQuarters())
                    {
                        victim.AddHP(-(victim.CurHP - victim.MaxHP * 0.25f));
                    }
                    else
                    {
                        victim.AddHP(-victim.CurHP);
                        
                        // A player taken to zero gets the knockout minigame if it has not been
                        // played yet. Otherwise the victim falls and KnockedOut ends the round.
                        if (victim == PlayerController && !MinigamePlayed)
                        {
                            PlayerController.PlayerKnocked?.Invoke();
                        }
                        else
                        {
                            App.AudioManager.PlaySfx("Knockdown-body fall", 1.2f);
                            victim.Animator.Play(BoxerAnim.KO, false);
                            KnockedOut();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows 20 one second after a round ends, while the between-rounds UI is up. ResetMatch
        /// sets the same value when the next round starts.
        /// </summary>
        IEnumerator ResetTimerOnUI()
        {
            yield return new WaitForSeconds(1);
            timerText.text = "20";
        }

        /// <summary>
        /// Any attacker that is not the player controller gets the player as defender.
        /// </summary>
        public FightBoxerController GetDefender(FightBoxerController attacker)
        {
            return attacker == PlayerController ? OpponentController : PlayerController;
        }
        
        /// <summary>
        /// Resolves one punch. It may play crowd applause (30% chance), then puts a defender with
        /// no HP left straight into the knockout state. Otherwise it rolls miss and evade, applies
        /// story overrides, and picks one of three outcomes: evade, miss or hit. Evade is checked
        /// before miss, and forceHit skips both.
        /// </summary>
        public void CheckAttack(FightBoxerController attacker, bool isJab, bool forceHit = false)
        {
            var chance = UnityEngine.Random.value;
            
            // Calculating chance of crowd applauding just once in a hit
            if (chance <= 0.3f)
            {
                App.AudioManager.PlaySfx($"Large Crowd Applause 0{Random.Range(1, 6)}", 0.8f);   
            }
            
            FightBoxerController defender = GetDefender(attacker);

            if (defender.CurHP <= 0)
            {
                defender.GoKnockOutState(false, attacker);
                return;
            }

            // A punch misses when a uniform roll exceeds accuracy, so HitAccuracy 0.8 misses 20%
            // of the time. Dodge is only tried on punches that did not miss.
            float attackerPunchAcc = attacker.Model.HitAccuracy;

            bool didMiss = UnityEngine.Random.value > attackerPunchAcc;
            bool didEvade = !didMiss && defender.Dodge();

            if (GameData.GetGameMode() == GameMode.StoryMode)
            {
                if (StoryManager.IsFightConditionCompleted())
                {
                    // Once the story fight condition is met, every punch fails in this block:
                    // about 70% as a miss and 30% as an evade. The scripted odds below are not
                    // rolled over it.
                    if (UnityEngine.Random.value > 0.3f)
                    {
                        didMiss = true;
                    }
                    else
                    {
                        didEvade = true;
                    }
                }
                
                else if (attacker == PlayerController)
                {
                    if (StoryManager.GetActionIdentifier_Disqualification())
                    {
                        didMiss = UnityEngine.Random.value < 0.3f;
                    }
                    else if (StoryManager.GetActionIdentifier_PlayerLose() ||
                             StoryManager.GetActionIdentifier_PlayerLoseResults() ||
                             StoryManager.GetMustLoseFight() ||
                             (StoryManager.GetActionIdentifier_MatchHalfwayKO() && CurrentRound <= 2) ||
                             (StoryManager.GetActionIdentifier_TournamentUnwinnableLastMatch() && fightManager.CurrentStage == 3))
                    {
                        didMiss = UnityEngine.Random.value < 0.5f;
                        // For the player in lose-type goals, misses are 50%. Once the defender is
                        // at or below 65% health, such as 60 of 100, every punch misses.
                        if (defender.CurHP / defender.MaxHP <= 0.65f)
                        {
                            Debug.Log($"Tournament Fight Log: Player always miss!");
                            didMiss = true;
                        }
                    }
                }
                else if (attacker == OpponentController)
                {
                    if (StoryManager.GetActionIdentifier_PlayerLose() ||
                        StoryManager.GetActionIdentifier_PlayerLoseResults() ||
                        StoryManager.GetMustLoseFight() ||
                        (StoryManager.GetActionIdentifier_MatchHalfway() && CurrentRound >= 3) ||
                        StoryManager.GetActionIdentifier_Disqualification() || 
                        (StoryManager.GetActionIdentifier_TournamentUnwinnableLastMatch() &&
                         fightManager.CurrentStage == 3))
                    {
                        didMiss = UnityEngine.Random.value < 0.5f;
                        // For the opponent in lose-type goals, the miss chance drops from 50% to
                        // 5% from CurrentRound 4 on.
                        if (CurrentRound >= 4)
                        {
                            didMiss = UnityEngine.Random.value < 0.05f;
                        }
                    }
                    else if (StoryManager.GetActionIdentifier_WinByKO() ||
                             StoryManager.GetActionIdentifier_MatchThreeQuarters() ||
                             (StoryManager.GetActionIdentifier_MatchHalfwayKO() && CurrentRound <= 2) ||
                             (StoryManager.GetMustWin4RoundsFight() && CurrentRound >= 4) ||
                             (GameData.GetScenarioData("PrizedFightQuestStart") >= 4 && CurrentRound >= 3) ||
                             StoryManager.GetMustWinFight())
                    {
                        // For the opponent in win-type goals, every punch misses once the player
                        // is at or below 65% health.
                        if (defender.CurHP / defender.MaxHP <= 0.65f)
                        {
                            didMiss = true;
                        }
                    }
                }

                if (didMiss)
                {
                    Debug.Log($"Damage Report: {attacker.Boxer.GetFullName()} misses!");
                }
            }

            if (didEvade && !forceHit)
            {
                if (attacker == OpponentController)
                {
                    DidPlayerDodge = true;
                }
                else
                {
                    DidOpponentDodge = true;
                }
                defender.Evade(attacker.Animator.CurrentAnim);
                FightComentator.OnConditionTriggered(FightCommentatorDialogueCondition.BoxerDodgesSuccessfully, false, timer);
            }
            else if (didMiss && !forceHit)
            {
                // The miss reaction is picked from one roll: weave left 20%, weave right 20%, step
                // 25%, duck 35%.
                float rand = UnityEngine.Random.value;
                if (rand < 0.2)
                    defender.Animator.Play(BoxerAnim.WeaveLeft, false);
                else if (rand < 0.4)
                    defender.Animator.Play(BoxerAnim.WeaveRight, false);
                else if (rand < 0.65)
                    defender.Animator.Play(BoxerAnim.Step, false);
                else
                    defender.Animator.Play(BoxerAnim.Duck, false);
            }
            else
            {
                GetDamageAmount(attacker, defender, isJab, out float damage, out bool isCrit, StoryManager.IsActive());
                
                // The pre-block damage is kept for TakeHit. Criticals skip Block entirely, and
                // Block may lower damage through its ref argument.
                float originalDamage = damage;
                bool didBlock = !isCrit && defender.Block(attacker, ref damage);

                if (attacker == OpponentController)
                {
                    DidOpponentCrit = isCrit;
                    DidPlayerBlock = didBlock;
                }
                else
                {
                    DidPlayerCrit = isCrit;
                    DidOpponentBlock = didBlock;
                }
                
                // Read before TakeHit runs, so the commentator sees the defender's streak as it
                // stood before this hit.
                int defenderComboHitCounter = defender.ComboHitCounter.Value;
                
                attacker.DamagedOpponent(damage);
                defender.TakeHit(damage, originalDamage, didBlock, isCrit, attacker);
                
                // The shake direction follows who landed the punch: Left for the player, Right for
                // the opponent.
                if(cameraShake)
                    GetCameraAnimator.Play(attacker == PlayerController ? 
                        "CameraShakeDamagedLeft" : "CameraShakeDamagedRight");

                if (RecordManager.GetRecord("Damage in a strike") != null)
                {
                    RecordManager.GetRecord("Damage in a strike").CheckRecord(attacker.Boxer, (int)damage);
                }

                TriggerFightCommentator(attacker, defender, isCrit, defenderComboHitCounter, timer);
            }
        }

        /// <summary>
        /// Tries commentator lines in priority order: 5-hit combo, 3-hit combo, hitting back after
        /// taking 2, critical hit, defender at or below 25% health, then a plain hit. Each line is
        /// attempted only when its own test holds. The cascade stops at the first
        /// OnConditionTriggered that returns true, and the method returns false only if even the
        /// plain-hit line did not trigger.
        /// </summary>
        private static bool TriggerFightCommentator(FightBoxerController attacker, FightBoxerController defender, bool isCrit, int defenderComboHitCounter, int timer)
        {
            if (attacker.ComboHitCounter.Value < 5 || 
                !FightComentator.OnConditionTriggered(
                    FightCommentatorDialogueCondition.Reach5ComboHits, true, timer)) 
            if (attacker.ComboHitCounter.Value < 3 || 
                !FightComentator.OnConditionTriggered(
                    FightCommentatorDialogueCondition.Reach3ComboHits, false, timer)) 
            if (defenderComboHitCounter < 2 || 
                !FightComentator.OnConditionTriggered(
                    FightCommentatorDialogueCondition.BoxerHitsAfterTaking2ComboHits, false, timer)) 
            if (!isCrit || 
                !FightComentator.OnConditionTriggered(
                    FightCommentatorDialogueCondition.DealACriticalHit, true, timer)) 
            if (!(defender.CurHP / defender.MaxHP <= 0.25f) || 
                !FightComentator.OnConditionTriggered(
                    FightCommentatorDialogueCondition.BoxerIsAt25PercentHealth, false, timer)) 
                if (!FightComentator.OnConditionTriggered(
                    FightCommentatorDialogueCondition.DealAHit, false, timer))
                    return false;
            
            return true;
        }

        /// <summary>
        /// Damage is the critical or base damage, scaled by 0.7 for jabs. With BaseDamage 10, a jab
        /// deals 7 and a full punch 10. Outside story mode the crit roll uses CriticalChance times
        /// the attacker's multiplier against this defender; in story mode that roll is replaced for
        /// scripted goals.
        /// </summary>
        private void GetDamageAmount(FightBoxerController attacker, FightBoxerController defender, bool isJab, out float damage, out bool isCrit, bool isStory)
        {
            if (isStory)
            {
                isCrit = UnityEngine.Random.value <= attacker.Model.CriticalChance * attacker.GetCritChanceMultiplier(defender);
                
                if (attacker == PlayerController)
                {
                    if (StoryManager.GetActionIdentifier_WinByKO() || 
                        StoryManager.GetActionIdentifier_MatchThreeQuarters() ||
                        StoryManager.GetActionIdentifier_MatchHalfwayKO() || StoryManager.GetMustWinFight() ||
                        (StoryManager.GetActionIdentifier_MatchHalfway() && CurrentRound >= 3) ||
                        (StoryManager.GetMustWin4RoundsFight() && CurrentRound >= 4) ||
                        StoryManager.GetActionIdentifier_Disqualification())
                    {
                        // For the player in win-type goals, the multiplier is dropped and the
                        // chance is at least 5%. A CriticalChance of 0.02 still crits 5% of the
                        // time.
                        isCrit = UnityEngine.Random.value <
                                 Mathf.Max(0.05f, attacker.Model.CriticalChance);
                    }
                    else if (StoryManager.GetActionIdentifier_PlayerLose() ||
                             StoryManager.GetActionIdentifier_PlayerLoseResults() ||
                             StoryManager.GetMustLoseFight() ||
                             (StoryManager.GetActionIdentifier_TournamentUnwinnableLastMatch() &&
                              fightManager.CurrentStage == 3))
                    {
                        Debug.Log($"Tournament Fight Log: Player cannot crit!");
                        isCrit = false;
                    }
                }
                else if (attacker == OpponentController)
                {
                    if (StoryManager.GetActionIdentifier_PlayerLose() ||
                        StoryManager.GetActionIdentifier_PlayerLoseResults() ||
                        StoryManager.GetMustLoseFight() ||
                        (StoryManager.GetActionIdentifier_MatchHalfway() && CurrentRound >= 3) ||
                        StoryManager.GetActionIdentifier_Disqualification() ||
                        (StoryManager.GetActionIdentifier_TournamentUnwinnableLastMatch() &&
                         fightManager.CurrentStage == 3))
                    {
                        Debug.Log($"Tournament Fight Log: Opponent has added crit chance!");
                        // For the opponent in lose-type goals, the chance is at least 10%. A crit
                        // is certain when the player's tactic is BideYourTime or CurrentRound is 6
                        // or more.
                        isCrit = UnityEngine.Random.value < Mathf.Max(0.1f, attacker.Model.CriticalChance);
                        if (defender.CurrentTactic == FightTactic.BideYourTime ||
                            CurrentRound >= MAX_ROUNDS - 4)
                        {
                            isCrit = true;
                        }
                    }
                    else if (StoryManager.GetActionIdentifier_WinByKO() ||
                             StoryManager.GetActionIdentifier_MatchThreeQuarters() ||
                             StoryManager.GetActionIdentifier_MatchHalfwayKO() ||
                             StoryManager.GetMustWinFight() ||
                             (StoryManager.GetMustWin4RoundsFight() && CurrentRound >= 4) ||
                             StoryManager.GetActionIdentifier_Disqualification())
                    {
                        // In win-type goals the opponent never crits.
                        isCrit = false;
                    }
                }
                
                damage = (isJab ? 0.7f : 1f) * (isCrit ? attacker.Model.CriticalDamage : attacker.Model.BaseDamage);
            }
            else
            {
                // isCrit is assigned inside the condition, so both out values come from the same
                // roll.
                damage = (isJab ? 0.7f : 1f) * ((isCrit = UnityEngine.Random.value <= attacker.Model.CriticalChance * attacker.GetCritChanceMultiplier(defender)) ?
                              attacker.Model.CriticalDamage : attacker.Model.BaseDamage);
            }
        }

        /// <summary>
        /// Divides the base interval by a tactic factor. With a base of 3 seconds: offensive gives
        /// 2, take risks 1.2, and bide your time 6, because dividing by 0.5 doubles it.
        /// </summary>
        public float GetPunchInterval(FightBoxerController attacker)
        {
            switch (attacker.CurrentTactic)
            {
                case FightTactic.StayOnTheOffensive:
                    return attacker.Model.PunchInterval / 1.5f;
                case FightTactic.TakeRisks:
                    return attacker.Model.PunchInterval / 2.5f;
                case FightTactic.BideYourTime:
                    return attacker.Model.PunchInterval / 0.5f;
                default:
                    return attacker.Model.PunchInterval;
            }
        }

        public void LogFight(FightBoxerController boxer, string log)
        {
            // Drops the first five characters of the controller's object name; a shorter name
            // makes Remove throw.
            App.GameManager.Hack.LogMessage(boxer.name.Remove(0, 5) + " - " + log);
        }

        /// <summary>
        /// Ignored once the round is no longer live, so several knockout reports end the round only
        /// once.
        /// </summary>
        public void KnockedOut()
        {
            if (!IsFightOngoing) return;

            FightComentator.OnConditionTriggered(FightCommentatorDialogueCondition.OnBoxerKOed, false, timer);
            EndRound(true);
        }

        /// <summary>
        /// Stops the round and scores it with the judges only if the clock ran out (timer 0), so a
        /// knockout round is not judge-scored here. Per-round flags are cleared, and a completed
        /// story condition advances the story. If no result is set yet, it ends the match on a
        /// knockout or after MAX_ROUNDS, or opens the end-of-round UI, whose callback starts the
        /// next BeginFightRoutine.
        /// </summary>
        public void EndRound(bool KO = false)
        {
            IsFightOngoing = false;
            if (timer == 0)
            {
                FightJudges.EvaluateRound(PlayerController, OpponentController);
            }

            DidPlayerCrit = false;
            DidPlayerBlock = false;
            DidPlayerDodge = false;
            DidOpponentCrit = false;
            DidOpponentBlock = false;
            App.AudioManager.StopCommentator(commentatorFadeOutTime);
            DidOpponentDodge = false;
            
            if (StoryManager.IsFightConditionCompleted())
            {
                PlayerController.Animator.Play(BoxerAnim.Idle, false);
                OpponentController.Animator.Play(BoxerAnim.Idle, false);
                StoryManager.PlayNextScene();
                StoryManager.SetCustomCallback(() =>
                {
                    StoryManager.DisableStoryDialogueUI();
                });
                StoryManager.SetFightConditionCompleted(false);
            }
            
            if (IsMatchOngoing)
            {
                if (KO)
                {
                    EndMatch();
                }
                else if (CurrentRound >= MAX_ROUNDS)
                {
                    PlayerController.Animator.Play(BoxerAnim.Idle, false);
                    OpponentController.Animator.Play(BoxerAnim.Idle, false);
                    EndMatch();
                }
                else
                {
                    // While a story dialogue is playing, the end-of-round UI waits for it through
                    // WaitForDialogueEnd. Without one, a boxer at 0 HP ends the match instead of
                    // getting the UI.
                    if (StoryManager.IsActive())
                    {
                        if (StoryManager.IsDialoguePlaying())
                        {
                            PlayerController.Animator.Play (BoxerAnim.Idle, false);
                            OpponentController.Animator.Play (BoxerAnim.Idle, false);
                            onEndOfRound = true;
							StartCoroutine(WaitForDialogueEnd());
                        }
                        else
                        {
                            if (PlayerController.CurHP > 0 && OpponentController.CurHP > 0)
                            {
                                PlayerController.ResetPunchesEvadeRounds();
                                OpponentController.ResetPunchesEvadeRounds();
                                onEndOfRound = true;
                                PauseGame.BlockPause(true);
                                endOfRoundUI.Appear(this,
                                    () => EasyCoroutine.StartNew(ref fightCoroutine, BeginFightRoutine(2)), false);
                            }
                            else
                            {
                                EndMatch();
                            }
                        }
                    }
                    else
                    {
                        onEndOfRound = true;
                        PlayerController.ResetPunchesEvadeRounds();
                        OpponentController.ResetPunchesEvadeRounds();
                        PauseGame.BlockPause(true);
                        endOfRoundUI.Appear(this, () =>
                        {
                            EasyCoroutine.StartNew(ref fightCoroutine, BeginFightRoutine(2));
                        }, false);
                    }

                    // Runs on every path that did not end the match.
                    StartCoroutine(ResetTimerOnUI());
                }
            }
        }

       /// <summary>
       /// Polls each frame until story dialogue stops, then opens the end-of-round UI the same way
       /// the no-dialogue branch does.
       /// </summary>
       private IEnumerator WaitForDialogueEnd()
		{
			yield return new WaitUntil(() => !StoryManager.IsDialoguePlaying());
			                        
			PauseGame.BlockPause(true);
			endOfRoundUI.Appear(this,
				() => EasyCoroutine.StartNew(ref fightCoroutine, BeginFightRoutine(2)), false);
		}

        /// <summary>
        /// The result is set first. EndMatch still recomputes it from HP and scores, unless the
        /// story goal is disqualification, in which case this value stands.
        /// </summary>
        public void ForceEndMatch(FightResult result)
        {
            GetFightResult = result;
            EndMatch();
        }

        internal IEnumerator PauseKOAnimation()
        {
            // The knockout's EndRound may have ended the match already; it is not ended twice.
            bool matchEnded = !IsMatchOngoing;
            if (!StoryManager.IsDialoguePlaying())
                App.AudioManager.PlaySfx($"Large Crowd Applause 0{Random.Range(1, 6)}", 0.8f);
            
            // Both boxers still standing means the judges' score decision; otherwise whoever still
            // has HP wins.
            GetFightResult = PlayerController.CurHP > 0 && OpponentController.CurHP > 0 ?
                FightJudges.GetFightResultFromScores :
                PlayerController.CurHP > 0 ? FightResult.Winner : FightResult.Loser;
            
            Time.timeScale = 1;
            
            yield return new WaitForSeconds(0.1f);
            
            // A story win may play the WinByKO scene, which holds the round clock until its
            // callback.
            if (GameData.GetGameMode() == GameMode.StoryMode && PlayerController.CurHP > 0)
            {
                StoryModeWin();
            }
            
            if (!matchEnded)
                EndMatch();
        }
        
        /// <summary>
        /// The ceremony after the bout. It waits, fades, shows the referee and places both boxers,
        /// then grants winner achievements. Declared poses play twice, with pauses, before
        /// AfterRoundList opens the results. The fixed waits add up to 5.65 seconds plus waitTime.
        /// </summary>
        internal IEnumerator EndMatchAnimations(bool KO = false)
        {
            Time.timeScale = 1;
            
            yield return new WaitForSeconds(1.4f);

            fightSceneAnimator.SetTrigger("Fade");
            
            yield return new WaitForSeconds(1.15f);
            
            referee.gameObject.SetActive(true);
            commentatorSubtitles.SetActive(false);
            App.AudioManager.StopCommentator(commentatorFadeOutTime);            
            HideHUDs();

            PlayerController.transform.localPosition = new Vector3(-0.505f, 0.347f, 0);
            OpponentController.transform.localPosition = new Vector3(0.505f, 0.347f, 0);
            
            if (GetFightResult == FightResult.Winner)
            {
                AchievementsManager.GetAchievement("First Punch").SetProgressIfHigher(1);

                if (BoxerOpponent.GetBoxerRank() > BoxerPlayer.GetBoxerRank())
                {
                    AchievementsManager.GetAchievement("David and Goliath").SetProgressIfHigher(1);
                }

                // CurrentRound 0 here means the win came in the opening round.
                if (CurrentRound == 0)
                {
                    AchievementsManager.GetAchievement("Teeth for Breakfast").SetProgressIfHigher(1);
                }

                // The judges' count reaching MAX_ROUNDS means the bout went the full distance.
                if (CurrentRound == MAX_ROUNDS)
                {
                    AchievementsManager.GetAchievement("Tenacity").SetProgressIfHigher(1);
                }

                if (OpponentController.PunchesSuccess == 0)
                {
                    AchievementsManager.GetAchievement("Showmaker").SetProgressIfHigher(1);
                }
                
                if (OpponentController.PunchesSuccessInRound == 0)
                {
                    AchievementsManager.GetAchievement("Smell Their Arms").SetProgressIfHigher(1);
                }
                
                if (OpponentController.PunchesThrown == OpponentController.PunchesSuccess)
                {
                    AchievementsManager.GetAchievement("He Can Take It").SetProgressIfHigher(1);
                }
                
                if (PlayerController.PunchesSuccess == 1)
                {
                    AchievementsManager.GetAchievement("One Punch Boxer").SetProgressIfHigher(1);
                }
                
                if (BoxerOpponent.GetBoxerRank() == BoxerTier.WorldClass && PlayerController.Model.Trinket == null)
                {
                    AchievementsManager.GetAchievement("Mano a Mano").SetProgressIfHigher(1);
                }

                if (BoxerOpponent.GetManagedByPlayer())
                {
                    AchievementsManager.GetAchievement("Turn Tables").SetProgressIfHigher(1);
                }

                PlayerController.Animator.Play(BoxerAnim.DeclaredWinner, false);
                OpponentController.Animator.Play(BoxerAnim.DeclaredLoser, false);
                OpponentController.transform.localPosition = new Vector3(0.475f, 0.442f, 0);
            }
            else if (GetFightResult == FightResult.Loser)
            {
                PlayerController.Animator.Play(BoxerAnim.DeclaredLoser, false);
                OpponentController.Animator.Play(BoxerAnim.DeclaredWinner, false);
                PlayerController.transform.localPosition = new Vector3(-0.475f, 0.457f, 0);
            }
            else if (GetFightResult == FightResult.Draw)
            {
                PlayerController.Animator.Play(BoxerAnim.DeclaredWinner, false);
                OpponentController.Animator.Play(BoxerAnim.DeclaredWinner, false);
            }
            
            DailyEvent_StyleExperimentation.OnMatchFinished(PlayerController.Boxer, GetFightResult == FightResult.Winner);

            if (!StoryManager.IsDialoguePlaying())
                App.AudioManager.PlaySfx($"Crowd cheer {Random.Range(4,7)}", 0.7f);
            referee.Play(RefereeAnim.PlayerWin, false);
            yield return new WaitForSeconds(0.2f);

            PlayerController.Animator.Pause();
            OpponentController.Animator.Pause();
            referee.Pause();
            
            yield return new WaitForSeconds(1.5f);
            
            // 0.5 seconds normally, or 3 seconds when the celebration particles are shown: for a
            // last competition stage outside exhibitions and local matches, or for a story
            // commemoration.
            float waitTime = 0.5f;
            if (GetFightResult == FightResult.Winner)
            {
                if (FightManager.IsCompetitionLastStage && currentFightType != FightType.Exhibition && currentFightType != FightType.LocalMatch)
                {
                    waitTime = 3f;
                    foreach (var particle in endMatchParticles)
                    {
                        particle.SetActive(true);
                    }
                }
                if (GameData.GetGameMode() == GameMode.StoryMode && StoryManager.GetFightEventComemoration())
                {
                    waitTime = 3f;
                    foreach (var particle in endMatchParticles)
                    {
                        particle.SetActive(true);
                    }
                }
                
                referee.Play(RefereeAnim.PlayerWin, false);

                PlayerController.Animator.Play(BoxerAnim.DeclaredWinner, false);
                OpponentController.Animator.Play(BoxerAnim.DeclaredLoser, false);
            }
            else if (GetFightResult == FightResult.Loser)
            {
                referee.Play(RefereeAnim.OpponentWin, false);
                
                PlayerController.Animator.Play(BoxerAnim.DeclaredLoser, false);
                OpponentController.Animator.Play(BoxerAnim.DeclaredWinner, false);
            }
            else if (GetFightResult == FightResult.Draw)
            {
                referee.Play(RefereeAnim.Draw, false);
                    
                PlayerController.Animator.Play(BoxerAnim.DeclaredWinner, false);
                OpponentController.Animator.Play(BoxerAnim.DeclaredWinner, false);
            }
           
            yield return new WaitForSeconds(1.4f);

            PlayerController.Animator.Pause();
            OpponentController.Animator.Pause();
            referee.Pause();
            
            yield return new WaitForSeconds(waitTime);
            
            AfterRoundList();
        }
        /// <summary>
        /// Closes the bout. It releases a Twitch exhibition opponent and stops effects. It computes
        /// the result unless the story goal is disqualification, which keeps whatever was set, such
        /// as by ForceEndMatch. It then updates records and, after Scheduler's delay of 2, shows
        /// the round list for decisions or goes straight to the end animations when a boxer has no
        /// HP.
        /// </summary>
        protected void EndMatch()
        {
            if (currentFightType == FightType.TwitchExhibition)
            {
                App.MuxyManager.RemoveTwitchOpponent(BoxerOpponent.GetName());
                App.MuxyManager.TwitchFight(false);
            }
            PlayerController.StopSwabParticle();
            PlayerController.StopIceParticle();
            OpponentController.StopSwabParticle();
            OpponentController.StopIceParticle();
            if (!StoryManager.GetActionIdentifier_Disqualification())
            {
                GetFightResult = (PlayerController.CurHP > 0 && OpponentController.CurHP > 0) ?
                    FightJudges.GetFightResultFromScores :
                    (PlayerController.CurHP > 0 ? FightResult.Winner : FightResult.Loser);
            }

            if (SingletonMB<FightSpeedHandler>.Instance)
                SingletonMB<FightSpeedHandler>.Instance.DisableChangeSpeed();

            // Any exception from the record checks is caught here, so the match still goes on to
            // its end sequence.
            try
            {
                if (RecordManager.GetRecord("Punches landed") != null)
                {
                    RecordManager.GetRecord("Punches landed").CheckRecord(BoxerPlayer, PlayerController.PunchesSuccess);
                    RecordManager.GetRecord("Punches landed").CheckRecord(BoxerOpponent, OpponentController.PunchesSuccess);
                }
                
                if (RecordManager.GetRecord("Punches thrown") != null)
                {
                    RecordManager.GetRecord("Punches thrown").CheckRecord(BoxerPlayer, PlayerController.PunchesThrown);
                    RecordManager.GetRecord("Punches thrown").CheckRecord(BoxerOpponent, OpponentController.PunchesThrown);
                }

                if (RecordManager.GetRecord("Quick win") != null && RecordManager.GetRecord("Quick loss") != null)
                {
                    // Draws and losses both credit the opponent with the quick win.
                    if (GetFightResult == FightResult.Winner)
                    {
                        RecordManager.GetRecord("Quick win").CheckRecord(PlayerController.Boxer, timePassed);
                        RecordManager.GetRecord("Quick loss").CheckRecord(OpponentController.Boxer, timePassed);
                    }
                    else
                    {
                        RecordManager.GetRecord("Quick win").CheckRecord(OpponentController.Boxer, timePassed);
                        RecordManager.GetRecord("Quick loss").CheckRecord(PlayerController.Boxer, timePassed);
                    }
                }
            }
            catch (Exception)
            {
                
            }

            // A story competition loss at the last stage resets the player's stamina.
            if (GameData.GetGameMode() == GameMode.StoryMode && currentFightType != FightType.LocalMatch && currentFightType != FightType.Exhibition && fightManager.IsCompetitionLastStage && GetFightResult == FightResult.Loser)
            {
                PlayerController.ResetStamina();
            }

            Scheduler(() =>
            {
                fightSpeed.DisableChangeSpeed();
                if (PlayerController.CurHP > 0 && OpponentController.CurHP > 0 && !StoryManager.GetActionIdentifier_Disqualification())
                {
                    roundListUI.Display(this, () => EasyCoroutine.StartNew(ref fightCoroutine, EndMatchAnimations(false)));
                }
                else
                {
                    EasyCoroutine.StartNew(ref fightCoroutine, EndMatchAnimations(false));
                }
            }, 2);
        }

        /// <summary>
        /// Runs the results logic before showing the match-result layout and bringing the HUDs
        /// back. The layout becomes currentLayout, and CloseMatchResults clears it.
        /// </summary>
        private void AfterRoundList()
        {
            PauseGame.BlockPause(true);
            resultsController.DoResults();
            
            matchResult.gameObject.SetActive(true);
            matchResult.ShowResults();
            HideHUDs(false);
            
            currentLayout = matchResult;
        }

        
        public void CloseMatchResults()
        {
            App.AudioManager.PlaySfx("UI-enter confirm");
            App.InputManager.ClearSelection();
            currentLayout = null;
            
            // Competition fights, meaning anything but exhibitions, local matches and champion
            // fights, go through the stage results. Draws skip the knockout table and call the
            // finish callback directly. Other fights close through the results controller.
            if (currentFightType != FightType.Exhibition && currentFightType != FightType.LocalMatch && currentFightType != FightType.ChampionFight)
            {
                if (GetFightResult != FightResult.Draw)
                {
                    fightManager.ProcessStageResults();
                    knockoutUI.ShowStageResults(fightManager.OnFinishedStageResults, this);
                }
                else
                {
                    fightManager.OnFinishedStageResults();
                }
            }
            else
            {
                DoCloseMatchResults();
            }
        }

        public void DoCloseMatchResults()
        {
            resultsController.OnCloseMatchResults();
        }

        /// <summary>
        /// Leaves the fight. It saves the speed settings, drops the managers, and uses up and
        /// unequips any trinket. It resets the next-fight stat modifier to 1, removes this calendar
        /// event, and records tournament wins. Story goals may then unload only the fight scene;
        /// every other case goes to the office.
        /// </summary>
        public void OnExitFight()
        {
            if(fightSpeed != null) fightSpeed.SaveSpeedSettings();
            
            fightManager = null;
            resultsController = null;
            App.GameManager.IsComingBackFromFight = true;
            
            if (PlayerController.Model.Trinket != null)
            {
                Debug.Log("[FightSceneController] Using up trinket.");
                PlayerController.Model.Trinket.UseTrinket();
                PlayerController.Model.Trinket.UnequipTrinket();
            }

            if (DailyEventManager.AnEerieFeeling.IsActive())
            {
                DailyEventManager.AnEerieFeeling.ResetSavedData();
            }

            BoxerPlayer.SetStatModifierOnNextFight(1f);
            GameData.RemoveCalendarEvent(fightEvent);
            // Read after this event is removed, so only other fights today count toward
            // IsAnotherBoxerBooked.
            var fightsScheduled = GameData.GetCalendar().Where(x => x.calendarEvent == CalendarEventType.FightEvent && x.date == GameData.GetCurrentDate()).ToArray();
            App.GameManager.IsAnotherBoxerBooked = false;
            foreach (Boxer boxer in GameData.GetOwnedBoxers())
            {
                // A boxer is skipped when it matches the player by id or by full name.
                if (boxer.GetId() != BoxerPlayer.GetId() && boxer.GetFullName() != BoxerPlayer.GetFullName())
                {
                    if (fightsScheduled.Any(x => x.fight.scheduledBoxerId == boxer.GetId()))
                    {
                        App.GameManager.IsAnotherBoxerBooked = true;
                    }
                }
            }

            // A win adds the tournament name for the fight type once; HasWonTournament prevents
            // duplicates.
            if (GetFightResult == FightResult.Winner)
            {
                if (currentFightType == FightType.ChallengerTournament)
                {
                    if (!BoxerPlayer.HasWonTournament("Promotion"))
                    {
                        BoxerPlayer.AddWonTournament("Promotion");
                    }
                }
                else if (currentFightType == FightType.Qualifier)
                {
                    if (!BoxerPlayer.HasWonTournament("Qualifier"))
                    {
                        BoxerPlayer.AddWonTournament("Qualifier");
                    }
                }

                else if (currentFightType == FightType.Championship)
                {
                    if (!BoxerPlayer.HasWonTournament("Championship"))
                    {
                        BoxerPlayer.AddWonTournament("Championship");
                    }
                }

                else if (currentFightType == FightType.NamedTournament)
                {
                    if (!BoxerPlayer.HasWonTournament(NamedTournament.TournamentName))
                    {
                        BoxerPlayer.AddWonTournament(NamedTournament.TournamentName);
                    }
                }
            }
            
            if (!GameData.GetTutorialCompleted(TutorialType.AfterFight.ToString()))
            {
                GameData.SetTutorialCompleted(TutorialType.AfterFight.ToString(), true);
            }
            // Override FightDay schedule for Story Mode due to schedule locks in FightDay
            if (StoryManager.IsActive())
            {
                if (StoryManager.GetActionIdentifier_FightEvent() ||
                    StoryManager.GetActionIdentifier_WinByKO() ||
                    StoryManager.GetActionIdentifier_MatchHalfwayKO() ||
                    StoryManager.GetActionIdentifier_MatchThreeQuarters() ||
                    StoryManager.GetActionIdentifier_PlayerLose() ||
                    StoryManager.GetActionIdentifier_PlayerLoseResults() ||
                    StoryManager.GetActionIdentifier_TournamentUnwinnableLastMatch())
                {
                    // Only the first scheduled training is checked; a FightDay there becomes
                    // RestDay. The return skips the audio stop and office transition below.
                    Training[] currentWorkout = BoxerPlayer.GetScheduledTrainings();
                    if (currentWorkout[0].workout == WorkoutType.FightDay)
                    {
                        currentWorkout[0] = new Training(WorkoutType.RestDay);
                        BoxerPlayer.SetTrainingsSchedule(currentWorkout);
                    }

                    App.GameManager.UnloadScene(SceneName.Fight);
                    return;
                }
            }
            App.AudioManager.StopLoop();
            App.AudioManager.StopAmbiance();
            App.AudioManager.PlaySfx("window transition 1");
            App.GameManager.UnloadAndGo(SceneName.Office);
        }

        /// <summary>
        /// Maps the fight type to a display label; LocalMatch shows as Prize Fight. Unlisted types
        /// return an empty string.
        /// </summary>
        public string GetFightTypeName()
        {
            switch (currentFightType)
            {
                case FightType.Exhibition:
                    return "Exhibition";
                case FightType.LocalMatch:
                    return "Prize Fight";
                case FightType.WeeklyTournament:
                    return "Weekly Tournament";
                case FightType.ChallengerTournament:
                    return "Qualifier Tournament";
                case FightType.ChampionFight:
                    return "Champion Fight";
                case FightType.Qualifier:
                    return "Qualifiers";
                case FightType.Championship:
                    return "Championship";
                case FightType.NamedTournament:
                    return NamedTournament.TournamentName;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Assigning null clears every OnInput subscriber, not just this scene's. Time scale
        /// returns to 1 before the story and fight scenes unload for the title.
        /// </summary>
        public void GoBackToMainMenu()
        {
            App.AudioManager.StopDialogue();
            App.AudioManager.StopAmbiance();
            App.AudioManager.StopLoop();
            App.AudioManager.StopSfx();
            App.AudioManager.PlayMusic(MusicType.Title, 1f, 1.5f);
            App.AudioManager.PlaySfx("window transition 1");
            App.InputManager.OnInput = null;
            Time.timeScale = 1;
            App.GameManager.UnloadScene(SceneName.Story);
            App.GameManager.UnloadScene(SceneName.Fight);
            App.GameManager.UnloadAndGo(SceneName.Title);
        }

        /// <summary>
        /// Prepares a round clock of 20 seconds. It unsubscribes the skill controllers from the
        /// round-timer event, hides any match result, and clears the once-per-round force-scene
        /// flag.
        /// </summary>
        public void ResetMatch()
        {
            PlayerController.BoxerSkillController.UnsubscribeToRoundTimerEvent();
            OpponentController.BoxerSkillController.UnsubscribeToRoundTimerEvent();
            
            matchResult.gameObject.SetActive(false);
            timer = 20;
            timerText.text = timer.ToString("D2");

            forceSceneActivationTriggered = false;
        }

        /// <summary>
        /// Starts a new RunTimer only on a change from false to true, so repeated enable calls do
        /// not start extra clock loops. Disabling lets the running loop exit at its next check.
        /// </summary>
        public void ForceFightProgression(bool enable)
        {
            var wasFightOngoing = IsFightOngoing;
            IsFightOngoing = enable;

            if (enable && !wasFightOngoing)
            {
                StartCoroutine(RunTimer());   
            }
        }

        public void ResetItemRoundUsability()
        {
            startOfRoundUI.ClearItemUsabilityRoundDictionary();
            endOfRoundUI.ClearItemUsabilityRoundDictionary();
        }

        /// <summary>
        /// Layout navigation inherited from SceneController does nothing in this scene.
        /// </summary>
        public override void ChangeLayout(LayoutController layout) { }
        public override void GoToPreviousLayout() { }

        /// <summary>
        /// Ignored while the game is paused. Otherwise it hides the ring girl and sets the flag
        /// that ends BeginFightRoutine's waits.
        /// </summary>
        public void SkipRingGirlAnimation()
        {
            if (!PauseGame.IsGamePaused())
            {
                ringGirl.gameObject.SetActive(false);
                skipRingGirlAnimation = true;
            }
        }

        /// <summary>
        /// Only the WinByKO goal acts here. It plays the next story scene and stops the round
        /// clock, then re-enables it when the scene's callback closes the dialogue.
        /// </summary>
        private void StoryModeWin()
        {
            if (StoryManager.GetActionIdentifier_WinByKO())
            {
                StoryManager.PlayNextScene();
                StoryManager.SetCustomCallback(() =>
                {
                    StoryManager.DisableStoryDialogueUI();
                    ForceFightProgression(true);
                });
                ForceFightProgression(false);
            }
        }

    }
}
