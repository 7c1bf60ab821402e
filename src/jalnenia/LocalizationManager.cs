/*
 * Static localization hub. Initialization maps the saved language index to a language key.
 * SetLanguage switches EasyLocalizationManager and, if that succeeds, retranslates every
 * registered TextLocalization. Components join and leave that list through the Add/Remove methods.
 * Separately, two pools record each TMP_Text with its current maximum font size and lower it by 15
 * for Japanese, Simplified Chinese and Russian. The Refresh methods restore the recorded sizes.
 */
using System.Collections.Generic;

using NoxLibrary;

using TMPro;

using UnityEngine;

namespace jalnenia
{
  public class LocalizationManager
  {
    private static readonly List<TextLocalization> textLocalizations = new List<TextLocalization>();

    private static HashSet<(TMP_Text,float)> textReferences;
    
    private static HashSet<(TMP_Text, float)> optionsTextReferences;

    public static void Initialization()
    {
      // If the settings fail to load, a new SettingsData is used. An index outside 0–8 sets no
      // language.
      if (!DataManager.TryLoadSettings(out SettingsData settingsData)) 
        settingsData = new SettingsData();

      switch (settingsData.language)
      {
        case 0:
          SetLanguage("English");
          break;
        case 1:
          SetLanguage("Spanish");
          break;
        case 2:
          SetLanguage("French");
          break;
        case 3:
          SetLanguage("German");
          break;
        case 4:
          SetLanguage("Italian");
          break;
        case 5:
          SetLanguage("Japanese");
          break;
        case 6:
          SetLanguage("Simplified Chinese");
          break;
        case 7:
          SetLanguage("Brazilian Portuguese");
          break;
        case 8:
          SetLanguage("Russian");
          break;
      }
    }

    /// <summary>
    /// Because this method is async void, callers cannot await it. Texts are retranslated only
    /// after a successful switch; if the switch fails, they stay as they are.
    /// </summary>
    public static async void SetLanguage(string languageKey)
    {
      bool hasSucceeded = await EasyLocalizationManager.TrySetLanguage(languageKey);

      if (hasSucceeded)
        LocalizeAll();
    }

    public static string RealtimeTextLocalization(string text)
    {
      return EasyLocalizationManager.GetLocalizedString(text);
    }

    /// <summary>
    /// Any language not listed, including English, maps to "en-US".
    /// </summary>
    public static string GetCultureInfo()
    {
      switch (EasyLocalizationManager.Language)
      {
        case "Spanish":
          return "es-ES";
        case "French":
          return "fr-FR";
        case "German":
          return "de-DE";
        case "Italian":
          return "it-IT";
        case "Japanese":
          return "ja-JP";
        case "Simplified Chinese":
          return "zh-CN";
        case "Brazilian Portuguese":
          return "pt-BR";
        case "Russian":
          return "ru-RU";
        default:
          return "en-US";
      }
    }

    public static void LocalizeAll()
    {
      foreach (var textLocalization in textLocalizations)
        textLocalization.Translate();
    }

    public static void RevertLocalization()
    {
      foreach (var textLocalization in textLocalizations)
      {
        textLocalization.Revert();
      }
    }

    public static void AddToTranslationList(TextLocalization text)
    {
      textLocalizations.Add(text);
    }

    public static void RemoveToTranslationList(TextLocalization text)
    {
      textLocalizations.Remove(text);
    }

    public static void AddToTextPool(TMP_Text[] texts)
    {
      // Each call replaces the previous set, so only the latest batch of texts can be restored by
      // RefreshTextPool.
      textReferences = new HashSet<(TMP_Text, float)>();

      foreach (TMP_Text text in texts)
      {
        textReferences.Add((text, text.fontSizeMax));
      }

      AdditionalTextAdjustments(textReferences);
    }

    public static void AddOptionTextPool(TMP_Text[] texts)
    {
      optionsTextReferences = new HashSet<(TMP_Text, float)>();
      foreach (TMP_Text text in texts)
      {
        optionsTextReferences.Add((text, text.fontSizeMax));
      }
      AdditionalTextAdjustments(optionsTextReferences);
    }

    private static void AdditionalTextAdjustments(HashSet<(TMP_Text, float)> set)
    {
      if (EasyLocalizationManager.Language == "Japanese" || EasyLocalizationManager.Language == "Simplified Chinese" || EasyLocalizationManager.Language == "Russian")
      {
        foreach (var (text, size) in set)
        {
          // The reduction uses the recorded size, e.g. a recorded maximum of 36 becomes 21.
          text.fontSizeMax = size - 15;
        }
      }
    }

    /// <summary>
    /// Must follow an AddToTextPool call, because the set is nulled afterwards and a second call
    /// would find no set to loop over.
    /// </summary>
    public static void RefreshTextPool()
    {
      foreach ((TMP_Text,float) pair in textReferences)
      {
        pair.Item1.fontSizeMax = pair.Item2;
      }

      textReferences.Clear();
      textReferences = null;
    }

    /// <summary>
    /// Unlike RefreshTextPool, this keeps the set, so it can be called again to restore the same
    /// texts.
    /// </summary>
    public static void RefreshOptionTextPool()
    {
      foreach ((TMP_Text, float) pair in optionsTextReferences)
      {
        pair.Item1.fontSizeMax = pair.Item2;
      }
    }
  }
}
