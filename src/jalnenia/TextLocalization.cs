/*
 * Replaces a TMP_Text's text with a localized string at the end of the frame after each enable,
 * and remembers the first text it saw as the English source that Revert restores. While enabled,
 * the component is registered with LocalizationManager. Auto-sizing is forced on, with no minimum
 * size and the original size as the maximum.
 */
using TMPro;
using UnityEngine;

namespace jalnenia
{
	public class TextLocalization : MonoBehaviour
	{
		private TMP_Text textComponent;
		private string originalEnglishText;

		private float originalFontSizeMax;

		private void Awake()
		{
			textComponent = GetComponent<TMP_Text>();
			// If auto-sizing is already on, its maximum is kept as the cap; otherwise the fixed
			// font size becomes the cap.
			originalFontSizeMax = (textComponent.enableAutoSizing ? textComponent.fontSizeMax : textComponent.fontSize);
			ApplyAutoSizing();
		}

		private void OnEnable()
		{
			LocalizationManager.AddToTranslationList(this);
			StartCoroutine(TranslationRoutine());
		}

		private void OnDisable()
		{
			LocalizationManager.RemoveToTranslationList(this);
		}

		private System.Collections.IEnumerator TranslationRoutine()
		{
			yield return new WaitForEndOfFrame();
			Translate();
		}

		public void Translate()
		{
			// Only the first call stores the text as the English source, so later calls translate
			// that cached text even if the text has changed since.
			textComponent.text = EasyLocalizationManager.GetLocalizedString(originalEnglishText ?? (originalEnglishText = textComponent.text));
		}

		public void Revert()
		{
			textComponent.text = originalEnglishText;
		}

		private void ApplyAutoSizing()
		{
			textComponent.enableAutoSizing = true;
			textComponent.fontSizeMin = 0f;
			textComponent.fontSizeMax = originalFontSizeMax;
		}
	}
}
