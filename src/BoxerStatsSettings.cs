/*
 * Turns boxer attribute values into combat stats, with each stat's output range set in the editor
 * on one settings asset. Every public getter picks the FloatRange fields for its stat and hands
 * them to a GetStatEffect overload. The FloatRange overloads unpack Min and Max, the float
 * overloads run each attribute through the same progression formula, and stats built from several
 * attributes average the single results.
 */
using System;
using UnityEngine;
using NoxLibrary;

/// <summary>
/// Adds a menu entry so the asset can be created in the editor; the range values are then set on
/// that asset.
/// </summary>
[CreateAssetMenu(fileName = "BoxerStatsSettings", menuName = "ScriptableObjects/Settings/Boxer Stats")]
public class BoxerStatsSettings : SingletonSO<BoxerStatsSettings>
{
    /// <summary>
    /// Each range is named after an effect and the attribute that drives it, and its Min and Max
    /// become the minEffect and maxEffect for that pair.
    /// </summary>
    [SerializeField]
    private FloatRange critChance_Accuracy;
    [SerializeField]
    private FloatRange blockChance_Blocking;
    [SerializeField]
    private FloatRange blockAmount_Blocking;
    [SerializeField]
    private FloatRange blockBreaking_Strength;
    [SerializeField]
    private FloatRange blockResisting_Strength;
    [SerializeField]
    private FloatRange baseDamage_Strength;
    [SerializeField]
    private FloatRange baseDamage_Accuracy;
    [SerializeField]
    private FloatRange baseDamage_Footwork;
    [SerializeField]
    private FloatRange punchInterval_Speed;
    [SerializeField]
    private FloatRange stanceSwitchDelay_Footwork;
    [SerializeField]
    private FloatRange staminaLoss_Technique;
    [SerializeField]
    private FloatRange Accuracy_Speed;
    [SerializeField]
    private FloatRange Accuracy_Accuracy;
    [SerializeField]
    private FloatRange Dodging_Speed;
    [SerializeField]
    private FloatRange Dodging_Footwork;
    [SerializeField]
    private FloatRange HP_Endurance;
    [SerializeField]
    private FloatRange Stamina_Endurance;
    [SerializeField]
    private FloatRange StaminaRecovery_Technique;

    #region Attr->Stat
    public float GetCritChance(float accuracy)
    {
        return GetStatEffect(accuracy, critChance_Accuracy);
    }

    public float GetBlockChance(float blocking)
    {
        return GetStatEffect(blocking, blockChance_Blocking);
    }

    public float GetBlockAmount(float blocking)
    {
        return GetStatEffect(blocking, blockAmount_Blocking);
    }

    public float GetBlockBreaking(float strength)
    {
        return GetStatEffect(strength, blockBreaking_Strength);
    }

    public float GetBlockResisting(float strength)
    {
        return GetStatEffect(strength, blockResisting_Strength);
    }

    /// <summary>
    /// Strength, accuracy and footwork count equally: each goes through its own range, and the
    /// three results are averaged.
    /// </summary>
    public float GetBaseDamage(float strength, float accuracy, float footwork)
    {
        return GetStatEffect(strength, baseDamage_Strength, accuracy, baseDamage_Accuracy, footwork, baseDamage_Footwork);
    }

    public float GetPunchInterval(float speed)
    {
        return GetStatEffect(speed, punchInterval_Speed);
    }

    public float GetStanceSwitch(float footwork)
    {
        return GetStatEffect(footwork, stanceSwitchDelay_Footwork);
    }

    public float GetStaminaLoss(float technique)
    {
        return GetStatEffect(technique, staminaLoss_Technique);
    }

    /// <summary>
    /// Speed and accuracy each give their own effect, and the result is their mean; for example,
    /// 0.4 and 0.8 give 0.6.
    /// </summary>
    public float GetAccuracy(float speed, float accuracy)
    {
        return GetStatEffect(speed, Accuracy_Speed, accuracy, Accuracy_Accuracy);
    }

    public float GetDodging(float speed, float footwork)
    {
        return GetStatEffect(speed, Dodging_Speed, footwork, Dodging_Footwork);
    }

    public float GetHp(float endurance)
    {
        return GetStatEffect(endurance, HP_Endurance);
    }

    public float GetStamina(float endurance)
    {
        return GetStatEffect(endurance, Stamina_Endurance);
    }

    public float GetStaminaRecovery(float technique)
    {
        return GetStatEffect(technique, StaminaRecovery_Technique);
    }
    #endregion

    #region Random Value Calculators
    /// <summary>
    /// Only unpacks the range, so the single-attribute getters and the float-based overload give
    /// the same result for the same bounds.
    /// </summary>
    public float GetStatEffect(float statValue, FloatRange effectRange)
    {
        return GetStatEffect(statValue, effectRange.Min, effectRange.Max);
    }

    public float GetStatEffect(float statValueA, FloatRange effectRangeA, float statValueB, FloatRange effectRangeB)
    {
        return GetStatEffect(statValueA, effectRangeA.Min, effectRangeA.Max, statValueB, effectRangeB.Min, effectRangeB.Max);
    }

    public float GetStatEffect(float statValueA, FloatRange effectRangeA, float statValueB, FloatRange effectRangeB, float statValueC, FloatRange effectRangeC)
    {
        return GetStatEffect(statValueA, effectRangeA.Min, effectRangeA.Max,
            statValueB, effectRangeB.Min, effectRangeB.Max,
            statValueC, effectRangeC.Min, effectRangeC.Max);
    }

    /// <summary>
    /// The progression call uses the same constant arguments for every stat, so all effects share
    /// one curve and differ only in the minEffect and maxEffect passed to Mathn.ToAbsolute
    /// afterwards.
    /// </summary>
    public float GetStatEffect(float statValue, float minEffect, float maxEffect)
    {
        return Mathn.ToAbsolute(MegaFormulas.OverallProgression(statValue, 0, 1, 0, 100, 50, 0.5f), minEffect, maxEffect);
    }

    /// <summary>
    /// The two effects get equal weight, so an attribute with a wide range can outweigh one with a
    /// narrow range.
    /// </summary>
    public float GetStatEffect(float statValueA, float minEffectA, float maxEffectA, float statValueB, float minEffectB, float maxEffectB)
    {
        return (GetStatEffect(statValueA, minEffectA, maxEffectA) + GetStatEffect(statValueB, minEffectB, maxEffectB)) / 2;
    }

    /// <summary>
    /// Three-way equal average; for example, single effects of 10, 20 and 30 give 20.
    /// </summary>
    public float GetStatEffect(float statValueA, float minEffectA, float maxEffectA, float statValueB, float minEffectB, float maxEffectB, float statValueC, float minEffectC, float maxEffectC)
    {
        return (GetStatEffect(statValueA, minEffectA, maxEffectA) + GetStatEffect(statValueB, minEffectB, maxEffectB) + GetStatEffect(statValueC, minEffectC, maxEffectC)) / 3;
    }
    #endregion

}
