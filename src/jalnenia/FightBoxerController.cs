/*
 * Runs one boxer's side of a fight: it holds current HP and stamina, keeps their UI bars in step,
 * decides each frame when to throw a punch, and reacts to hits, blocks, dodges and knockouts.
 * SetupBoxer must run before anything else, because it builds the FightBoxerModel that every stat
 * lookup reads and wires the animation callbacks. BeginFight then starts the punch timer, and
 * Update drives FightUpdate, which spends stamina and calls Punch; Punch hands the attack to the
 * scene controller through CheckAttack. Block, Dodge, Evade, TakeHit and DamagedOpponent are
 * public entry points for resolving an attack, and nothing inside this class calls them. In story
 * mode, HP changes can be floored at fixed fractions and can trigger scripted endings. Only the
 * opponent picks its tactic from a TacticsStrategy.
 */
using DG.Tweening;
using NoxLibrary;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace jalnenia
{
    /// <summary>
    /// One instance drives each side of the fight; isOpponent records which side, and OpposingBoxer
    /// uses it to reach the other controller through the scene controller.
    /// </summary>
    public class FightBoxerController : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private FightBoxerModel boxerModel;
        [SerializeField] private ParticleSystem hitParticles;
        [SerializeField] private ParticleSystem swabParticles;
        [SerializeField] private ParticleSystem iceParticles;
        [SerializeField] private Animator hpAnimator;
        [SerializeField] private Image hpBar;
        [SerializeField] private Image stBar;
        [SerializeField] private TMP_Text boxerName;
        [SerializeField] private DamageNumbers damageNumbers;
        [SerializeField] private ComboHitCounter comboHitCounter;
        [SerializeField] private FightBoxerAnimator boxerAnimator;

        [Header("Sfx Settings")]
        [SerializeField] private float sfxVolumeAdjust = 1.2f;

        private FightSceneController sceneController;
        private Boxer boxer;
        /// <summary>
        /// Lets only the first SetupBoxer call sample the boxer's energy, so later setups reuse
        /// that first value.
        /// </summary>
        private bool isFirstSetup = true;
        /// <summary>
        /// Energy as a percentage (it is divided by 100), used to scale starting stamina in
        /// SetupBoxer and ResetStamina.
        /// </summary>
        private float previousEnergyValue;
        /// <summary>
        /// FightBoxerModel sets this to true once it has applied the trainer bonus, so a model
        /// built on a later SetupBoxer call skips that bonus.
        /// </summary>
        public bool appliedStaffFightEffects = false;
        public bool boxerSet = false;
        /// <summary>
        /// Raised instead of the KO sequence when the player's boxer drops to zero HP before the
        /// minigame has been played.
        /// </summary>
        public Action PlayerKnocked;

        public FightBoxerModel Model => boxerModel;
        public ComboHitCounter ComboHitCounter => comboHitCounter;
        public ParticleSystem HitParticles => hitParticles;
        public Animator HpAnimator => hpAnimator;
        public FightBoxerAnimator Animator => boxerAnimator;
        public Image HpBar => hpBar;
        public Image StBar => stBar;

        /// <summary>
        /// The scene result is read from the player's side, so the opponent's controller swaps
        /// Winner and Loser and passes None and Draw through unchanged.
        /// </summary>
        public FightResult GetFightResult()
        {
            // This reference check only works after SetupBoxer has assigned sceneController.
            if (sceneController.PlayerController == this)
                return sceneController.GetFightResult;

            switch (sceneController.GetFightResult)
            {
                case FightResult.Winner:
                    return FightResult.Loser;

                case FightResult.Loser:
                    return FightResult.Winner;

                case FightResult.None:
                case FightResult.Draw:
                default:
                    return sceneController.GetFightResult;
            }
        }

        // How many rounds the boxer boxed in the fight.
        public int RoundsBoxed => sceneController.CurrentRound;

        // Returns the amount of HP added. Is less given negative value if the boxer has < value current HP.
        public float AddHP(float value, bool countForScoring = false)
        {
            // The gain is measured after the CurHP setter has clamped the value, so the return
            // value is the real change. Example with MaxHP 100: CurHP 10 and value -30 gives CurHP
            // 0 and a return value of -10.
            float prevVal = CurHP;

            if (StoryManager.IsActive())
            {
                // With these story goals, HP can never end at or below half. Example with MaxHP
                // 100: CurHP 55 and value -20 gives 35, which is 0.35 <= 0.5, so HP is set to 50
                // and the method returns -5. An HP total already under half is lifted to 50 as
                // well.
                if (StoryManager.GetActionIdentifier_MatchHalfway()
                    || StoryManager.GetActionIdentifier_MatchHalfwayKO()
                    || StoryManager.GetActionIdentifier_Disqualification())
                {
                    float actualValue = CurHP + value;
                    float hpPercentage = actualValue / MaxHP;
                    CurHP = hpPercentage <= .5f ? MaxHP * .5f : actualValue;
                }
                else if (StoryManager.GetActionIdentifier_MatchThreeQuarters())
                {
                    // Same floor as above, but at a quarter: with MaxHP 100, CurHP 30 and value
                    // -10 gives 20, which becomes 25.
                    float actualValue = CurHP + value;
                    float hpPercentage = actualValue / MaxHP;
                    CurHP = hpPercentage <= .25f ? MaxHP * .25f : actualValue;
                }
                else
                {
                    CurHP += value;
                }
                
                // These checks read hpBar.fillAmount, which the CurHP setter has just updated, so
                // they must run after the HP change. Neither checks isOpponent, so either boxer's
                // bar can trigger them.
                StoryModeDisqualification();
                StoryModeMatchHalfway();
            }
            else//Non-story Mode
            {
                CurHP += value;
            }

            // Healing gives a positive value and damage a negative one.
            float addedHP = CurHP - prevVal;

            if (countForScoring)
            {
                // Damage raises the round loss and healing lowers it, so the result is the net HP
                // lost this round.
                HPLostDuringRound -= addedHP;
            }

            return addedHP;
        }

        /// <summary>
        /// Cleared in BeginFight, and updated only by AddHP calls that have countForScoring set.
        /// </summary>
        public float HPLostDuringRound { get; protected set; }

        public float CurHP
        {
            get => _curHP;

            protected set
            {
                // Clamps HP to [0, MaxHP] and then fills the bar. Any HP above zero shows at least
                // 2%, so a sliver stays visible: 1 HP out of 200 would be 0.005, which is shown as
                // 0.02.
                hpBar.fillAmount = (_curHP = Mathn.Clamp(value, 0, MaxHP)) <= 0.0f ? 0.0f : Mathn.AtLeast(_curHP / MaxHP, 0.02f);
            }
        }

        public float CurST
        {
            get => _curST;

            set
            {
                stBar.fillAmount = (_curST = Mathn.Clamp(value, 0, MaxST)) <= 0.0f ? 0.0f : Mathn.AtLeast(_curST / MaxST, 0.02f);

                // Hysteresis: the boxer becomes tired below StaminaLoss and stays tired until
                // stamina reaches twice StaminaLoss. With StaminaLoss 10, the boxer is tired at 9,
                // still tired at 15, and recovers at 20. The IsTired on the right is the previous
                // value.
                IsTired = (IsTired && CurST < boxerModel.StaminaLoss * 2) ||
                          (!IsTired && CurST < boxerModel.StaminaLoss);

                // GotTired stays set for the rest of the fight; only SetupBoxer clears it.
                if (IsTired)
                    GotTired = true;
            }
        }


        protected float _curHP;
        protected float _curST;
        public float MaxHP => boxerModel.Hp;
        public float MaxST => boxerModel.Stamina;
        /// <summary>
        /// HP held just before the hit that brought it to zero, captured in TakeHit.
        /// </summary>
        public float MinigameHP;

        public float BlockBreaking => boxerModel.BlockBreaking;
        public float BlockResisting => boxerModel.BlockResist;

        public int PunchesThrown { get; private set; }
        public int PunchesSuccess { get; private set; }
        public int PunchesSuccessInRound { get; private set; }
        public int EvadedInMatch { get; private set; }
        public int EvadedInRound { get; private set; }
        public int CritsInMatch { get; private set; }
        public int BlocksInMatch { get; private set; }
        public float HighestDamage { get; private set; }
        public float DamageTaken { get; private set; }
        public float DamageDealt { get; private set; }
        public bool TookCritLastRound { get; private set; }

        // Seconds until the next punch can be thrown.
        public float TimeToNextPunch { get; private set; }

        public BoxerAnim CurrentAnim => boxerAnimator.CurrentAnim;
        /// <summary>
        /// Tired counts as idle, so a tired boxer can still punch, block and dodge.
        /// </summary>
        public bool IsIdle => CurrentAnim == BoxerAnim.Idle || CurrentAnim == BoxerAnim.Tired;
        public bool GotTired { get; private set; }
        public bool IsTired { get; private set; }
        /// <summary>
        /// Checks the full StaminaLoss even though a jab costs only 75% of it.
        /// </summary>
        public bool HasSTForPunch => CurST >= boxerModel.StaminaLoss;
        public Boxer Boxer => boxer;

        public FightTactic CurrentTactic { get; set; }

        private TacticsStrategy tacticsStrategy;
        private bool isOpponent;
        private FightBoxerSkill boxerSkillController;
        private bool isPauseState;

        public FightBoxerSkill BoxerSkillController => boxerSkillController;

        /// <summary>
        /// Depends on isOpponent, which SetupBoxer sets.
        /// </summary>
        public FightBoxerController OpposingBoxer => !isOpponent ? sceneController.OpponentController : sceneController.PlayerController;

        public bool PauseState
        {
            get => isPauseState;
            set => isPauseState = value;
        }

        /// <summary>
        /// boxerSet stays false until SetupBoxer has finished.
        /// </summary>
        private void Start()
        {
            boxerSet = false;
        }

        /// <summary>
        /// Full fight setup. It can run more than once, and each call builds a new model and resets
        /// HP, stamina and match stats.
        /// </summary>
        public void SetupBoxer(Boxer boxer, FightSceneController controller)
        {
            this.boxer = boxer;
            sceneController = controller;

            boxerSkillController = GetComponent<FightBoxerSkill>();
            isOpponent = this == controller.OpponentController;
            // The model constructor reads this controller's Boxer and appliedStaffFightEffects, so
            // this.boxer has to be assigned first.
            boxerModel = new FightBoxerModel(this, controller.BoxerSettings, isOpponent);

            // The CurHP setter reads MaxHP from the model, so this line has to come after the
            // model is built.
            CurHP = boxerModel.Hp;

            // Save the early energy value, because we don't want to take into account the boosts for stamina.
            if (isFirstSetup)
            {
                previousEnergyValue = boxer.GetEnergy();
                isFirstSetup = false;
            }

            // Example: MaxST 200 and a saved energy of 60 gives 120 stamina to start with.
            CurST = MaxST * previousEnergyValue / 100;

            GotTired = false;
            ResetMatchStats();

            sceneController.LogFight(this, $"HP: {CurHP}, STA: {CurST}");

            boxerName.text = boxer.GetFullName();
            boxerAnimator.SetupSpritesheets(boxer);
            boxerAnimator.Play(BoxerAnim.Idle, true);

            // SetupBoxer runs again for each later stage; the handlers come off first, so they run
            // once.
            boxerAnimator.OnAnimationFinished -= BoxerAnimator_OnAnimationFinished;
            boxerAnimator.OnNoAnimationsRunning -= BoxerAnimator_OnNoAnimationsRunning;
            boxerAnimator.OnAnimationFinished += BoxerAnimator_OnAnimationFinished;
            boxerAnimator.OnNoAnimationsRunning += BoxerAnimator_OnNoAnimationsRunning;

            boxerSet = true;
        }

        /// <summary>
        /// Puts the boxer back into the looping Tired or Idle animation, unless the KO pose should
        /// stay on screen.
        /// </summary>
        private void BoxerAnimator_OnNoAnimationsRunning()
        {
            if (CurrentAnim != BoxerAnim.KO)
                boxerAnimator.Play(IsTired ? BoxerAnim.Tired : BoxerAnim.Idle, true);
        }

        /// <summary>
        /// Lighter overload: it only refreshes the sprites and idle pose, with no model, HP or
        /// stamina setup. It switches the boxer to orthodox when either arm part index equals 2.
        /// </summary>
        public void SetupBoxer(Boxer boxer)
        {
            if (boxer.GetBoxerCustomization().tattooArm.partIndex == 2
            || boxer.GetBoxerCustomization().bandagesArm.partIndex == 2)
                boxer.SetOrthodox(true);

            boxerAnimator.SetupSpritesheets(boxer);
            boxerAnimator.SetIdle();
        }

        /// <summary>
        /// Same return-to-loop logic as BoxerAnimator_OnNoAnimationsRunning, run whenever a
        /// one-shot animation ends.
        /// </summary>
        private void BoxerAnimator_OnAnimationFinished()
        {
            if (CurrentAnim != BoxerAnim.KO)
                boxerAnimator.Play(IsTired ? BoxerAnim.Tired : BoxerAnim.Idle, true);
        }

        private void ResetMatchStats()
        {
            PunchesThrown = 0;
            PunchesSuccess = 0;
            PunchesSuccessInRound = 0;
            EvadedInMatch = 0;
            EvadedInRound = 0;
            HighestDamage = 0;
            DamageTaken = 0;
            DamageDealt = 0;
            CritsInMatch = 0;
            BlocksInMatch = 0;
            comboHitCounter.Reset();
        }

        /// <summary>
        /// Checks are tried in priority order, and each one needs canUseItem to allow the item.
        /// Example: HP 30/100 picks the HP boost; HP 90/100 with full stamina falls through to the
        /// check at the full-HP threshold and picks instant HP regen.
        /// </summary>
        public int ChooseBonusItem(Func<int, bool> canUseItem)
        {
            if (CurHP < MaxHP * 0.4f && canUseItem(EndOfRoundUI.ITEM_HP_BOOST))
                return EndOfRoundUI.ITEM_HP_BOOST;

            if (CurST < MaxST * 0.4f && canUseItem(EndOfRoundUI.ITEM_ST_BOOST))
                return EndOfRoundUI.ITEM_ST_BOOST;

            if (CurHP < MaxHP * 0.8f && canUseItem(EndOfRoundUI.ITEM_INSTANT_HP_REGEN))
                return EndOfRoundUI.ITEM_INSTANT_HP_REGEN;

            if (CurST < MaxST * 0.8f && canUseItem(EndOfRoundUI.ITEM_INSTANT_ST_REGEN))
                return EndOfRoundUI.ITEM_INSTANT_ST_REGEN;

            // At this threshold, any missing HP is enough to pick instant HP regen.
            if (CurHP < MaxHP * 1f && canUseItem(EndOfRoundUI.ITEM_INSTANT_HP_REGEN))
                return EndOfRoundUI.ITEM_INSTANT_HP_REGEN;

            // The fallback is returned without asking canUseItem.
            return EndOfRoundUI.ITEM_INSTANT_ST_REGEN;
        }

        /// <summary>
        /// Starts the countdown to the first punch and clears the per-round HP loss and crit flag;
        /// the match stats are left as they are.
        /// </summary>
        public void BeginFight()
        {
            TimeToNextPunch = sceneController.GetPunchInterval(this);
            HPLostDuringRound = 0;
            TookCritLastRound = false;
        }

        /// <summary>
        /// Each frame, FightUpdate runs only while the fight is on and this boxer still has HP, and
        /// then the idle loop is matched to the tired state.
        /// </summary>
        private void Update()
        {
            // While paused, even the Idle/Tired animation swap is skipped.
            if (isPauseState) return;

            if (sceneController && sceneController.IsFightOngoing && CurHP > 0)
                FightUpdate();


            // Keeps the looping animation in step with IsTired when stamina crosses a threshold
            // mid-loop.
            if (CurrentAnim == BoxerAnim.Idle && IsTired)
                boxerAnimator.Play(BoxerAnim.Tired, true);
            else if (CurrentAnim == BoxerAnim.Tired && !IsTired)
                boxerAnimator.Play(BoxerAnim.Idle, true);
        }

        /// <summary>
        /// Regenerates stamina and decides whether this boxer throws a punch this frame.
        /// </summary>
        private void FightUpdate()
        {
            CurST = Mathn.Clamp(CurST + boxerModel.StaminaRecovery * Time.deltaTime, 0, MaxST);

            // The timer is decremented first, so it keeps counting below zero while the other
            // conditions wait. Both boxers must be idle before anyone swings.
            if ((TimeToNextPunch -= Time.deltaTime) <= 0 && HasSTForPunch && IsIdle && OpposingBoxer.IsIdle)
            {
                // The boxer whose timer is further past zero goes first. Example: own -0.1 against
                // the opponent's -0.05 means this boxer punches. If the opponent lacks stamina,
                // this boxer punches regardless.
                if (TimeToNextPunch < OpposingBoxer.TimeToNextPunch || !OpposingBoxer.HasSTForPunch)
                {
                    bool isJab = Random.value < 0.7f;
                    // 70% of punches are jabs, costing 75% of StaminaLoss; hooks cost the full
                    // amount. The timer restarts before the punch resolves.
                    CurST -= boxerModel.StaminaLoss * (isJab ? 0.75f : 1);
                    TimeToNextPunch = sceneController.GetPunchInterval(this);

                    Punch(isJab);
                }
            }
        }

        /// <summary>
        /// Skips the timer, the stamina cost and the turn checks of FightUpdate, and marks the
        /// attack as a forced hit.
        /// </summary>
        public void ForcePunch(bool isJab)
        {
            Punch(isJab, forceHit: true);
        }

        /// <summary>
        /// Counts the punch, plays a random left or right swing, and hands the attack to the scene
        /// controller.
        /// </summary>
        private void Punch(bool isJab, bool forceHit = false)
        {
            // During story dialogue no punch is thrown or counted.
            if (StoryManager.IsDialoguePlaying()) return;

            PunchesThrown++;


            // The swing animation starts before CheckAttack runs; TakeHit reads the attacker's
            // current animation to choose between the left, right and clean hit reactions.
            boxerAnimator.Play(isJab ? (Random.value < 0.5f ? BoxerAnim.JabLeft : BoxerAnim.JabRight) :
                                       (Random.value < 0.5f ? BoxerAnim.LeftHook : BoxerAnim.RightHook), false);

            App.AudioManager.PlaySfx($"Swing-woosh {Random.Range(1, 8)}",
                                     sfxVolumeAdjust, 0);
            // Random.Range with integer bounds excludes the upper one, so the swing sound uses
            // clips 1 to 7 and the punch sound in TakeHit uses clips 1 to 5.
            sceneController.CheckAttack(this, isJab, forceHit);
        }

        // Called by the boxer that attacked this one during his attack.
        public void TakeHit(float damage, float unblockedDamage, bool blocked, bool isCrit, FightBoxerController attacker)
        {
            // Set when this hit is lethal and the minigame has not been played yet; it suppresses
            // the visual hit feedback for the player's boxer.
            bool skipHitEffects = false;

            //Punch sound
            int clipNum = Random.Range(1, 6);
            App.AudioManager.PlaySfx($"Punch16bit-{clipNum}", sfxVolumeAdjust, 0);

            // The boxer performed a critical hit.
            TookCritLastRound |= isCrit;

            // The lethal check comes before the damage is applied, so MinigameHP records the HP
            // that was left.
            if (CurHP - damage <= 0)
            {
                MinigameHP = CurHP;
                if (!sceneController.MinigamePlayed)
                {
                    skipHitEffects = true;
                }
            }

            // Counted for scoring, so the loss feeds HPLostDuringRound.
            AddHP(-damage, true);
            if (CurHP <= 0)
            {
                GoKnockOutState(isCrit, attacker);
            }
            else
            {
                if (blocked)
                    boxerAnimator.Play(BoxerAnim.BlockHit, false);
                else
                {
                    // An unblocked hit picks its reaction from the attacker's swing: hooks give
                    // directional reactions, and anything else gives a clean hit.
                    switch (attacker.Animator.CurrentAnim)
                    {
                        case BoxerAnim.LeftHook:
                            boxerAnimator.Play(BoxerAnim.HitLeft, false);
                            break;

                        case BoxerAnim.RightHook:
                            boxerAnimator.Play(BoxerAnim.HitRight, false);
                            break;

                        default:
                            boxerAnimator.Play(BoxerAnim.CleanHit, false);
                            break;
                    }
                }
            }


            sceneController.LogFight(this, $"Took damage: {damage}");
            // The full damage is counted even when it exceeds the HP that was left.
            DamageTaken += damage;
            attacker.DamageDealt += damage;

            if (RecordManager.GetRecord("Damage in match") != null)
                RecordManager.GetRecord("Damage in match").CheckRecord(attacker.Boxer, (int)attacker.DamageDealt);

            // Only the player's boxer skips the effects; the opponent always shows them, even on a
            // lethal hit.
            if (skipHitEffects && !isOpponent)
                return;

            if (hpAnimator != null)
            {
                // The HP animation and particles are delayed 0.15 seconds through the scene
                // scheduler.
                sceneController.Scheduler(() =>
                {
                    hpAnimator?.Play("Damaged");
                    hitParticles.Play();
                }, 0.15f);
            }

            comboHitCounter.OnBoxerTakenHit();

            if (blocked)
                damageNumbers.ShowBlockedDamage(damage, unblockedDamage);
            else if (isCrit)
                damageNumbers.ShowCriticalDamage(damage);
            else
                damageNumbers.ShowRegularDamage(damage);
        }

        /// <summary>
        /// Decides how a boxer at zero HP leaves the fight. The player's boxer fires PlayerKnocked
        /// while the minigame is still unplayed; otherwise the KO animation plays and the scene
        /// controller is told. Crit knockouts of the opponent also update the achievement and
        /// records.
        /// </summary>
        public void GoKnockOutState(bool isCrit, FightBoxerController attacker)
        {
            App.AudioManager.PlaySfx("Knockdown-body fall", sfxVolumeAdjust, 0);
            if (GameData.GetGameMode() == GameMode.StoryMode)
            {
                // When the scripted story outcome matches this knockout, the result is deferred
                // into a callback that runs after the next story scene.
                if ((!isOpponent && StoryManager.GetActionIdentifier_PlayerLose()) ||
                    (isOpponent && StoryManager.GetActionIdentifier_PlayerWin()))
                {
                    StoryManager.SetCustomCallback(() =>
                    {
                        StoryManager.SetDialoguePlaying(false);
                        StoryManager.DisableStoryDialogueUI();
                        // Inside the callback, the same player-or-KO choice is made as in the
                        // other branches.
                        if (!isOpponent && !sceneController.MinigamePlayed)
                        {
                            PlayerKnocked?.Invoke();
                        }
                        else
                        {
                            boxerAnimator.Play(BoxerAnim.KO, false);
                            sceneController.KnockedOut();
                        }
                    });
                    StoryManager.PlayNextScene();
                    sceneController.ForceFightProgression(false);
                    // Restores normal time before the story scene plays.
                    Time.timeScale = 1;

                    if (!isOpponent)
                        boxerAnimator.Play(BoxerAnim.KO, false);
                }
                else
                {
                    // Same choice as the callback, made immediately when no scripted outcome
                    // applies.
                    if (!isOpponent && !sceneController.MinigamePlayed)
                    {
                        PlayerKnocked?.Invoke();
                    }
                    else
                    {
                        boxerAnimator.Play(BoxerAnim.KO, false);
                        sceneController.KnockedOut();
                    }
                }
            }
            else
            {
                if (!isOpponent && !sceneController.MinigamePlayed)
                {
                    PlayerKnocked?.Invoke();
                }
                else
                {
                    boxerAnimator.Play(BoxerAnim.KO, false);
                    sceneController.KnockedOut();
                }
            }

            // Runs only when the opponent is knocked out by a critical hit.
            if (isOpponent & isCrit)
            {
                AchievementsManager.GetAchievement("Critical Thinker").SetProgressIfHigher(1);

                if (RecordManager.GetRecord("Critics in match") != null)
                    RecordManager.GetRecord("Critics in match").CheckRecord(attacker.Boxer, ++attacker.CritsInMatch);
            }
        }

        /// <summary>
        /// Puts stamina back to the same energy-based starting value that SetupBoxer uses.
        /// </summary>
        public void ResetStamina()
        {
            CurST = MaxST * previousEnergyValue / 100;
        }


        /// <summary>
        /// Plays out a successful dodge: it costs stamina, plays the animation and sound, shows the
        /// "Dodge" text and counts the evasion.
        /// </summary>
        public void Evade(BoxerAnim attackerAnim)
        {
            bool isHook = attackerAnim == BoxerAnim.RightHook || attackerAnim == BoxerAnim.LeftHook;
            // Dodging a hook costs 75% of StaminaLoss; dodging anything else costs 50%.
            CurST -= Model.StaminaLoss * (isHook ? 0.75f : 0.5f);

            boxerAnimator.Play(isHook ? BoxerAnim.DodgeHook : Random.value < 0.5f ? BoxerAnim.DodgeLeft : BoxerAnim.DodgeRight, false);

            App.AudioManager.PlaySfx("Dodge 1", sfxVolumeAdjust, 0);
            damageNumbers.ShowText(LocalizationManager.RealtimeTextLocalization("Dodge"));
            AddsPunchesEvaded();
        }
        /// <summary>
        /// Only rolls the chance and changes nothing. Example: Dodging 0.2 under BideYourTime gives
        /// a 0.4 chance.
        /// </summary>
        public bool Dodge()
        {
            return IsIdle && CurST >= Model.StaminaLoss && Random.value <= Model.Dodging * GetDodgeBlockChanceMultiplier();
        }
        public float GetDodgeBlockChanceMultiplier()
        {
            // Uses this boxer's own tactic: risky tactics lower its dodge and block chances, while
            // BideYourTime doubles them.
            return CurrentTactic switch
            {
                FightTactic.TakeRisks => 0.3f,
                FightTactic.StayOnTheOffensive => 0.5f,
                FightTactic.BideYourTime => 2f,
                _ => 1f
            };
        }

        /// <summary>
        /// Reads the defender's tactic, not this boxer's, so a defender taking risks makes this
        /// boxer four times as likely to crit.
        /// </summary>
        public float GetCritChanceMultiplier(FightBoxerController defender)
        {
            return defender.CurrentTactic switch
            {
                FightTactic.TakeRisks => 4f,
                _ => 1f
            };
        }

        /// <summary>
        /// Rolls a block against the attacker. On success it scales the caller's damage through ref
        /// and spends this boxer's stamina; on failure the damage is left as it was.
        /// </summary>
        public bool Block(FightBoxerController attacker, ref float damage)
        {
            // Example: BlockBreaking 20 against BlockResisting 0.25 gives a cost of 15 stamina.
            float attackerCost = attacker.BlockBreaking * (1 - BlockResisting);

            if (CurST >= attackerCost && IsIdle && Random.value <= Model.BlockChance * GetDodgeBlockChanceMultiplier())
            {
                // BlockAmount is the fraction of damage that gets through.
                damage *= Model.BlockAmount;
                CurST -= attackerCost;

                if (RecordManager.GetRecord("Blocks in match") != null)
                    RecordManager.GetRecord("Blocks in match").CheckRecord(Boxer, ++BlocksInMatch);

                return true;
            }

            return false;
        }

        // Called after a successful attack by this boxer.
        public void DamagedOpponent(float damage)
        {
            // A hit for zero or less is not counted as a success.
            if (damage <= 0)
                return;

            PunchesSuccess++;
            PunchesSuccessInRound++;
            HighestDamage = Mathf.Max(HighestDamage, damage);
            comboHitCounter.OnBoxerSuccessfulHit();
        }

        /// <summary>
        /// Only the opponent has tactics. The strategy is chosen by archetype, and then the
        /// stats-dependent check may refine it.
        /// </summary>
        public void SetTactics()
        {
            if (!isOpponent)
                return;

            tacticsStrategy = TacticsManager.GetTacticsStrategy(boxer.GetBoxerArchetype());
            CurrentTactic = tacticsStrategy.TacticsType;

            // The story-mode overrides inside this call can replace the tactic just set.
            CheckStatsDependentStrategy();
        }
        /// <summary>
        /// Re-evaluates the opponent's tactic from its HP.
        /// </summary>
        public void CheckEnduranceStrategy()
        {
            if (!isOpponent)
                return;

            if (StoryManager.IsActive())
            {
                Debug.Log("Story is Active");
                if (GameData.GetCurrentStoryScenario() == StoryScenario.A_Fisticuffs_Homecoming && boxer.GetName()=="Martinez")
                {
                    CurrentTactic = FightTactic.StayOnTheOffensive;
                    return;
                }
                else if (StoryManager.GetActionIdentifier_WinByKO() ||
                    StoryManager.GetMustWinFight() || StoryManager.GetActionIdentifier_MatchHalfway() || StoryManager.GetActionIdentifier_MatchHalfwayKO())
                {
                    CurrentTactic = FightTactic.TakeRisks;
                    return;
                }
            }

            // Sets are scanned from last to first, and the first set whose threshold is above the
            // current HP wins. Example with sets [0.5, 0.25] and HP 20/100: the 0.25 set gives 25
            // > 20, so its tactic is used. If no set matches, the tactic is kept.
            if (tacticsStrategy is TacticsEnduranceStrategy enduranceStrategy)
            {
                // The story overrides above return early, so this scan does not run for them.
                for (int i = enduranceStrategy.StrategySets.Length - 1; i >= 0; i--)
                {
                    EnduranceStrategySet strategySet = enduranceStrategy.StrategySets[i];
                    float hpThreshold = boxerModel.Hp * strategySet.EndurancePercentage;

                    if (CurHP < hpThreshold)
                    {
                        CurrentTactic = strategySet.Tactic;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the stats comparison only when the strategy is stats-dependent; other strategies
        /// keep the current tactic.
        /// </summary>
        public void CheckStatsDependentStrategy()
        {
            if (!isOpponent)
                return;

            if (StoryManager.IsActive())
            {
                if (GameData.GetCurrentStoryScenario() == StoryScenario.A_Fisticuffs_Homecoming && boxer.GetName() == "Martinez")
                {
                    CurrentTactic = FightTactic.StayOnTheOffensive;
                    return;
                }
                else if (StoryManager.GetActionIdentifier_WinByKO() ||
                        StoryManager.GetMustWinFight() || StoryManager.GetActionIdentifier_MatchHalfway()|| StoryManager.GetActionIdentifier_MatchHalfwayKO())
                {
                    CurrentTactic = FightTactic.TakeRisks;
                    return;
                }
            }

            if (tacticsStrategy is TacticsStatsDependentStrategy statsDependentStrategy)
            {
                Boxer playerBoxer = sceneController.BoxerPlayer;

                // SecondaryTactic applies only when this boxer's stat is strictly higher; a tie
                // keeps the primary tactic.
                if (boxer.GetStatValueByBoxerAttributes(statsDependentStrategy.MyStats) > playerBoxer.GetStatValueByBoxerAttributes(statsDependentStrategy.OpponentStats))
                    CurrentTactic = statsDependentStrategy.SecondaryTactic;
                else
                    CurrentTactic = statsDependentStrategy.TacticsType;
            }
        }

        /// <summary>
        /// Lets copy and random strategies react to a tactic change passed in by the caller; other
        /// strategies keep the current tactic.
        /// </summary>
        public void CheckOtherBoxerTacticsStrategy(FightTactic lastTactics)
        {
            if (!isOpponent)
                return;

            if (StoryManager.IsActive())
            {
                if (GameData.GetCurrentStoryScenario() == StoryScenario.A_Fisticuffs_Homecoming && boxer.GetName() == "Martinez")
                {
                    CurrentTactic = FightTactic.StayOnTheOffensive;
                    return;
                }
                else if (StoryManager.GetActionIdentifier_WinByKO() ||
                        StoryManager.GetMustWinFight() || StoryManager.GetActionIdentifier_MatchHalfway()|| StoryManager.GetActionIdentifier_MatchHalfwayKO())
                {
                    CurrentTactic = FightTactic.TakeRisks;
                    return;
                }
            }

            // The copy strategy takes on the tactic passed in.
            if (tacticsStrategy is TacticsCopyStrategy)
            {
                CurrentTactic = lastTactics;
            }
            else if (tacticsStrategy is TacticsRandomStrategy)
            {
                // The integer overload of Random.Range gives 0 to 3, cast straight to FightTactic.
                CurrentTactic = (FightTactic)Random.Range(0, 4);
            }
        }

        /// <summary>
        /// Thin wrappers that start and stop the corner particle effects.
        /// </summary>
        public void PlaySwabParticle()
        {
            swabParticles.Play();
        }

        public void StopSwabParticle()
        {
            swabParticles.Stop();
        }

        public void PlayIceParticle()
        {
            iceParticles.Play();
        }

        public void StopIceParticle()
        {
            iceParticles.Stop();
        }

        /// <summary>
        /// Works from the bar's fill rather than from CurHP; the 2% minimum fill does not affect
        /// these 0.5 and 0.25 thresholds.
        /// </summary>
        private void StoryModeMatchHalfway()
        {
            if ((hpBar.fillAmount <= 0.5f && StoryManager.GetActionIdentifier_MatchHalfway()) ||
                (hpBar.fillAmount <= 0.5f && StoryManager.GetActionIdentifier_MatchHalfwayKO()) ||
                (hpBar.fillAmount <= 0.25f && StoryManager.GetActionIdentifier_MatchThreeQuarters()))
            {
                StoryManager.SetFightConditionCompleted(true);
            }
        }
        /// <summary>
        /// Once the bar is at or below half under a disqualification goal, the match is ended and
        /// fight progression is held until the story callback resumes it.
        /// </summary>
        private void StoryModeDisqualification()
        {
            if (hpBar.fillAmount <= 0.5f && StoryManager.GetActionIdentifier_Disqualification())
            {
                App.AudioManager.PlaySfx("Round Ends-bell", 1, 0);
                boxerAnimator.Play(BoxerAnim.Idle, false);
                // ForceFightProgression(false) runs right after the callback is registered; the
                // callback later passes true.
                sceneController.ForceEndMatch(FightResult.Loser);
                StoryManager.SetCustomCallback(() =>
                {
                    StoryManager.DisableStoryDialogueUI();
                    sceneController.ForceFightProgression(true);
                });
                sceneController.ForceFightProgression(false);
            }
        }

        /// <summary>
        /// Reports a knockout straight to the scene controller, with none of the animation or story
        /// handling of GoKnockOutState.
        /// </summary>
        public void BoxerKnocked()
        {
            sceneController.KnockedOut();
        }

        public void AddsPunchesEvaded()
        {
            EvadedInMatch++;
            EvadedInRound++;
        }

        /// <summary>
        /// Clears only the per-round counters; EvadedInMatch and PunchesSuccess keep counting
        /// across rounds.
        /// </summary>
        public void ResetPunchesEvadeRounds()
        {
            PunchesSuccessInRound = 0;
            EvadedInRound = 0;
        }
    }
}
