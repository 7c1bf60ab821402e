/*
 * Computes a boxer's fight stats once, when it is constructed. Each attribute goes through
 * GetUpdatedStat, which applies the next-fight modifier, a career-mode trainer bonus, any equipped
 * trinket, a low-energy penalty and spoilage, and is then turned into a combat value by
 * BoxerStatsSettings. The controller reads these properties during the fight, and the model writes
 * back to the controller's appliedStaffFightEffects flag so that a model built later skips the
 * trainer bonus.
 */
using System;
using System.Linq;
using UnityEngine;

#nullable enable

namespace jalnenia
{
    /// <summary>
    /// Most properties are plain settable values filled by the constructor; CriticalDamage and
    /// AverageDamage are derived from them.
    /// </summary>
    [Serializable]
    public class FightBoxerModel
    {
        private Boxer _boxer;
        /// <summary>
        /// The owned trinket equipped on this boxer for the current date, or null if there is none.
        /// </summary>
        private Trinket? _trinket;
        private bool isOpponent;
        private FightBoxerController? controller;
        /// <summary>
        /// Taken from the controller once, at construction. GetUpdatedStat can set the controller
        /// flag partway through, but this model still applies the bonus to the rest of its stats.
        /// </summary>
        private bool applyStaffFightEffects;

        public float CriticalChance { get; set; }

        /// <summary>
        /// A crit deals twice the base damage unless this is changed.
        /// </summary>
        public float CriticalDamageMultiplier { get; set; } = 2;
        public float BlockChance { get; set; }
        public float BlockAmount { get; set; }
        public float BlockBreaking { get; set; }
        public float BlockResist { get; set; }
        public float BaseDamage { get; set; }
        public float CriticalDamage => CriticalDamageMultiplier * BaseDamage;
        /// <summary>
        /// Expected damage per punch. Example: BaseDamage 10, CriticalChance 0.2 and multiplier 2
        /// gives 10 + 0.2 × 1 × 10 = 12.
        /// </summary>
        public float AverageDamage => BaseDamage + CriticalChance * (CriticalDamageMultiplier - 1) * BaseDamage;
        public float PunchInterval { get; set; }
        public float StanceSwitchDelay { get; set; }
        public float StaminaLoss { get; set; }
        public float HitAccuracy { get; set; }
        public float Dodging { get; set; }
        public float Hp { get; set; }
        public float Stamina { get; set; }
        public float StaminaRecovery { get; set; }

        public Trinket? Trinket => _trinket;

        public FightBoxerModel(FightBoxerController? controller, BoxerStatsSettings? boxerSettings, bool isOpponent = false)
        {
            this.controller = controller;
            // The controller's Boxer must already be set, because every later stat lookup reads
            // _boxer.
            _boxer = controller.Boxer;
            // Matches on both the boxer id and the current date, so a trinket equipped on another
            // day is ignored.
            _trinket = GameData.GetOwnedTrinkets().FirstOrDefault(x =>
                x.EquippedBoxerId == _boxer.GetId() && x.EquippedDate == GameData.GetCurrentDate());
            this.isOpponent = isOpponent;
            applyStaffFightEffects = !controller.appliedStaffFightEffects;

            CriticalChance = boxerSettings.GetCritChance(GetUpdatedStat(BoxerAttributes.Accuracy));
            BlockChance = boxerSettings.GetBlockChance(GetUpdatedStat(BoxerAttributes.Blocking));
            BlockAmount = boxerSettings.GetBlockAmount(GetUpdatedStat(BoxerAttributes.Blocking));
            BlockBreaking = boxerSettings.GetBlockBreaking(GetUpdatedStat(BoxerAttributes.Strength));
            BlockResist = boxerSettings.GetBlockResisting(GetUpdatedStat(BoxerAttributes.Strength));
            BaseDamage = boxerSettings.GetBaseDamage(GetUpdatedStat(BoxerAttributes.Strength),
                                                     GetUpdatedStat(BoxerAttributes.Accuracy),
                                                     GetUpdatedStat(BoxerAttributes.Footwork));
            // The settings return these two values 1000 times larger than the model stores them.
            PunchInterval = boxerSettings.GetPunchInterval(GetUpdatedStat(BoxerAttributes.Speed)) / 1000f;
            StanceSwitchDelay = boxerSettings.GetStanceSwitch(GetUpdatedStat(BoxerAttributes.Footwork)) / 1000f;
            StaminaLoss = boxerSettings.GetStaminaLoss(GetUpdatedStat(BoxerAttributes.Technique));
            HitAccuracy = boxerSettings.GetAccuracy(GetUpdatedStat(BoxerAttributes.Speed),
                                                    GetUpdatedStat(BoxerAttributes.Accuracy));
            Dodging = boxerSettings.GetDodging(GetUpdatedStat(BoxerAttributes.Speed),
                                               GetUpdatedStat(BoxerAttributes.Footwork));
            Hp = boxerSettings.GetHp(GetUpdatedStat(BoxerAttributes.Endurance));
            Stamina = boxerSettings.GetStamina(GetUpdatedStat(BoxerAttributes.Endurance));
            StaminaRecovery = boxerSettings.GetStaminaRecovery(GetUpdatedStat(BoxerAttributes.Technique));

            LogStats();
        }

        /// <summary>
        /// These flags live on the model, so across the per-stat calls the controller flag is set
        /// only after both the highest and the lowest stat have been adjusted.
        /// </summary>
        bool anthonyModifiedHighest;
        bool anthonyModifiedLowest;

        /// <summary>
        /// The modifier is a multiplier on the raw stat, and trainer bonuses add to it: 1.0 + 0.1
        /// scales the stat by 1.1. Example: raw 50 with modifier 1.1 gives 55 before the trinket
        /// and penalties.
        /// </summary>
        private float GetUpdatedStat(BoxerAttributes statType)
        {
            float statModifier = _boxer.GetStatModifierOnNextFight();

            // Trainer bonuses apply only to the player's boxer in career mode, to every stat of the
            // model built before appliedStaffFightEffects is set on the controller; a later model
            // skips them.
            if (GameData.GetGameMode() == GameMode.CareerMode && applyStaffFightEffects && !isOpponent)
            {
                // With no trainer, the modifier stays as the boxer's own value.
                Trainer trainer = GameData.GetTrainer();

                if (trainer != null)
                {
                    switch (trainer.name)
                    {
                        // This trainer raises the highest stat and lowers the lowest; a stat that
                        // is both gets both changes.
                        case "Anthony Robinson":
                            if (statType == _boxer.GetHighestStatType())
                            {
                                statModifier += trainer.paidDouble ? 0.1f : 0.05f;
                                anthonyModifiedHighest = true;
                            }

                            if (statType == _boxer.GetLowestStatType())
                            {
                                statModifier -= 0.05f;
                                anthonyModifiedLowest = true;
                            }

                            if(anthonyModifiedHighest && anthonyModifiedLowest)
                            {
                                controller.appliedStaffFightEffects = true;
                            }

                            break;
                        case "Dale Cook":
                            // This trainer raises every stat, so the flag is set on the first stat
                            // computed.
                            statModifier += trainer.paidDouble ? 0.2f : 0.1f;
                            controller.appliedStaffFightEffects = true;
                            break;
                        case "Ivan Nguyen":
                            if (statType == _boxer.GetLowestStatType())
                            {
                                statModifier += trainer.paidDouble ? 0.2f : 0.1f;
                                controller.appliedStaffFightEffects = true;
                            }

                            break;
                    }
                }
            }

            // The trinket's bonus is computed from this already-modified value.
            float stat = _boxer.GetStatValueByBoxerAttributes(statType) * statModifier;

            // Trinkets count only for the player's side; while the daily event is active, the
            // bonus is raised by another 25%.
            if (_trinket != null && !isOpponent)
            {
                float statBonus = _trinket.GetStatBonus(statType, stat);
                if (DailyEventManager.AnEerieFeeling.IsActive())
                    stat += statBonus + statBonus * 0.25f;
                else
                    stat += statBonus;
            }

            // Low energy cuts the stat: energy 20 gives (30 - 20) × 2 + 25 = 45, so a 45% cut. At
            // exactly 30 the cut is 25%. Energy is truncated to an integer first, so 20.7 counts
            // as 20.
            if (_boxer.GetEnergy() <= 30f)
            {
                float ePenalty = (30 - (int)_boxer.GetEnergy()) * 2;
                ePenalty += 25;
                ePenalty *= 0.01f;
                stat *= 1 - ePenalty;
            }

            // Each spoiled unit costs a further 5%, compounding: 2 units multiply the stat by
            // 0.9025.
            stat *= Mathf.Pow(0.95f, _boxer.GetSpoiledAmount());

            return stat;
        }

        private void LogStats()
        {
        }
    }
}
