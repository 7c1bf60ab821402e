/*
 * Tests the shared managers reached through App and static classes: tutorials, input filtering,
 * alerts and payments, localization, scene changes, achievements, records and the cursor hider.
 * Each test boots a scene with TestGame.Boot. It then drives the scene with host commands (show,
 * key, click, scroll, wait) or single engine frames through EngineLoop.Frame. Finally it checks
 * manager state and the text that show returns. The managers are static, so each test starts from
 * its own boot.
 */
using System.IO;
using jalnenia;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CoreTests
{
    [Fact]
    public void OfficeOpensWithItsTutorialAndEnterDismissesIt()
    {
        TestGame.Boot("Office");
        string shown = TestGame.Run("show");
        Assert.Contains("== Office ==", shown);
        Assert.Contains("TutorialTitle: The Office", shown);
        Assert.True(App.TutorialManager.IsOpen);
        // While the tutorial is open, the scene controller blocks input.
        Assert.True(App.GameManager.CurrentSceneController.BlockInput);

        TestGame.Run("key Enter");

        Assert.False(App.TutorialManager.IsOpen);
        Assert.False(App.GameManager.CurrentSceneController.BlockInput);
        Assert.DoesNotContain("TutorialTitle", TestGame.Run("show"));
        // Completion is stored under the tutorial type's name as a string.
        Assert.True(GameData.GetTutorialCompleted(TutorialType.OfficeHub.ToString()));

        // A pop-up kept open with its action, set up again with only a step, runs the action no
        // more and closes on Enter.
        int runs = 0;
        App.TutorialManager.ShowTutorial(TutorialType.ClockingOut, null, () => runs++, false);
        // FindObjectOfType returns the first active TutorialUI, which here is the pop-up just
        // shown.
        TutorialUI popUp = Object.FindObjectOfType<TutorialUI>();
        // This Enter is the press that runs the action, so runs is 1 from here on.
        TestGame.Run("key Enter");
        popUp.Setup(Assets.LoadAll<TutorialStep>("Tutorials")[0]);
        TestGame.Run("key Enter");
        Assert.Equal(1, runs);
        Assert.False(popUp.gameObject.activeSelf);
    }

    [Fact]
    public void TheWheelOverARowMovesTheListUntilAnArrowKeyIsPressed()
    {
        TestGame.Boot("Gym");
        if (App.TutorialManager.IsOpen)
            TestGame.Run("key Enter");
        StatTrainingFirstLayout list = Object.FindObjectOfType<StatTrainingFirstLayout>();
        Slider slider = list.GetComponentInChildren<Slider>();
        ScrollToSelected follow = list.GetComponentInChildren<ScrollToSelected>();
        float before = slider.value;

        // A row's day forwards the wheel to the list, which moves the slider and leaves the keys.
        TestGame.Run("scroll RowDay1 -1");
        // One wheel step of -1 over a row raises the list's slider by 0.1.
        Assert.Equal(before + 0.1f, slider.value, 3);
        // The keyboard-follow script is turned off and the selection is cleared, so the list no
        // longer jumps back to a selected row.
        Assert.False(follow.enabled);
        Assert.Null(App.InputManager.GetCurrentSelection());

        TestGame.Run("key Down");
        // An arrow key hands control back to the keyboard and turns following on again.
        Assert.True(follow.enabled);
    }

    [Fact]
    public void SettingsInSpanishStartTheGameInSpanish()
    {
        TestGame.Boot("Title");
        // The language is stored as a number; 1 must be read as Spanish on the next boot.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "settings.json"), "{ \"language\": 1 }");

        TestGame.Boot("Office", newCareer: false);

        Assert.Equal("Spanish", EasyLocalizationManager.Language);
        Assert.Equal("es-ES", LocalizationManager.GetCultureInfo());
        string shown = TestGame.Run("show");
        Assert.Contains("TutorialTitle: La oficina", shown);
        Assert.Contains("\"Siguiente\"", shown);
        // The es-ES culture uses a period to group thousands, so 1000 cash appears as $1.000.
        Assert.Contains("Cash: $1.000", shown);
    }

    [Fact]
    public void SettingsNotWrittenByTheGameFallBackToNewSettings()
    {
        TestGame.Boot("Title");
        LocalizationManager.SetLanguage("German");
        // A text value for language is rejected, and the game starts in English whatever language
        // was set before.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "settings.json"), "{ \"language\": \"Spanish\" }");

        TestGame.Boot("Office", newCareer: false);

        Assert.Equal("English", EasyLocalizationManager.Language);
    }

    [Fact]
    public void PromptIsAnsweredByKeysAndTheNextAlertWaitsItsTurn()
    {
        TestGame.Boot("Title");
        string answers = "";
        App.AlertManager.ShowPrompt("Staff Contract", "Extend the contract?", "Extend", "Terminate", () => answers += "yes ", () => answers += "no ");
        // The second alert is queued behind the prompt and only appears once the prompt is
        // answered.
        App.AlertManager.ShowAlert("Info", "Second alert", "Continue", () => answers += "closed");
        Assert.Contains("AlertMessage: Extend the contract?", TestGame.Run("show"));

        // Escape picks the prompt's second choice, which runs the "no" callback.
        TestGame.Run("key Escape");
        Assert.Equal("no ", answers);
        Assert.Contains("AlertMessage: Second alert", TestGame.Run("show"));

        TestGame.Run("click Alert_Confirm");
        Assert.Equal("no closed", answers);
        Assert.False(App.AlertManager.IsOpen);
    }

    [Fact]
    public void PaymentIsRefusedWhenCashIsShortAndDebitedOtherwise()
    {
        TestGame.Boot("Sandbox");
        int cash = GameData.GetCash();
        bool? paid = null;

        App.AlertManager.ShowPayment("Staff Contract", "Extend?", cash + 1, "Extend", "Terminate", result => paid = result, null);
        TestGame.Run("key Enter");
        // Confirming a payment above the cash gives false and leaves the cash unchanged.
        Assert.False(paid);
        Assert.Equal(cash, GameData.GetCash());

        App.AlertManager.ShowPayment("Staff Contract", "Extend?", 100, "Extend", "Terminate", result => paid = result, null);
        TestGame.Run("key Enter");
        Assert.True(paid);
        // An affordable payment reports true and takes the amount from the cash.
        Assert.Equal(cash - 100, GameData.GetCash());
    }

    [Fact]
    public void RepeatedKeyIsDroppedUnlessSpamIsAllowed()
    {
        TestGame.Boot("Title");
        int enters = 0;
        App.InputManager.OnInput += key => { if (key == Key.Enter) enters++; };
        // Each press is followed by a frame so the input manager sees two separate key-downs.
        void PressTwice()
        {
            Keyboard.current.Press(Key.Enter);
            EngineLoop.Frame();
            Keyboard.current.Press(Key.Enter);
            EngineLoop.Frame();
        }

        PressTwice();
        // The repeated Enter is dropped.
        Assert.Equal(1, enters);

        App.InputManager.AllowSpam = true;
        PressTwice();
        // With AllowSpam both presses count: 1 + 2 = 3.
        Assert.Equal(3, enters);

        App.InputManager.BlockInputManagerUpdate = true;
        PressTwice();
        // With BlockInputManagerUpdate set, no presses are counted at all.
        Assert.Equal(3, enters);
    }

    [Fact]
    public void GoingToTitleKeepsInitializationAndClosesTheRest()
    {
        TestGame.Boot("Office");
        PauseGame.Instance.Pause();
        TestGame.Run("click LoadingScreen_Title");

        // Initialization stays loaded at index 0 while the other scenes change.
        Assert.Equal("Initialization", SceneManager.GetSceneAt(0).name);
        Assert.True(App.GameManager.CheckSceneOpen("Title"));
        Assert.False(App.GameManager.CheckSceneOpen("Office"));
        Assert.Null(App.GameManager.CurrentSceneController);
        // The office's tutorial and the pause menu close with it.
        Assert.DoesNotContain("Title:", TestGame.Run("show"));
    }

    [Fact]
    public void AchievementsAreNotifiedOneAfterAnother()
    {
        TestGame.Boot("Title");
        AchievementsManager.GetAchievement("First Punch").SetProgressIfHigher(1);
        AchievementsManager.GetAchievement("Tenacity").SetProgressIfHigher(1);
        // Repeating progress on an achievement already reached does not queue a second
        // notification.
        AchievementsManager.GetAchievement("First Punch").SetProgressIfHigher(1);

        Assert.Contains("AchievementTitle: First Punch", TestGame.Run("show"));
        // Waiting just past 3 seconds lets the first notification go and the next one show.
        TestGame.Run("wait 3.1");
        Assert.Contains("AchievementTitle: Tenacity", TestGame.Run("show"));
        TestGame.Run("wait 3.1");
        Assert.DoesNotContain("AchievementTitle", TestGame.Run("show"));
    }

    [Fact]
    public void QuickestWinKeepsTheLowerTimeAndLightsTheRecordStar()
    {
        TestGame.Boot("Sandbox");
        Boxer first = App.BoxersManager.GenerateBoxer(BoxerTier.Amateur, "Ann", "Lee", false, false, false, false);
        Boxer second = App.BoxersManager.GenerateBoxer(BoxerTier.Amateur, "Bo", "Kim", false, false, false, false);
        jalnenia.Record quickWin = RecordManager.GetRecord("Quick win");

        quickWin.CheckRecord(first, 90);
        GameData.SetOfficeRecordStar(false);
        // 120 is slower than the held 90, so the record and the star stay as they were.
        quickWin.CheckRecord(second, 120);
        Assert.Equal(90, quickWin.Value);
        Assert.False(GameData.OfficeRecordStar());

        quickWin.CheckRecord(second, 60);
        Assert.Equal(60, quickWin.Value);
        Assert.Equal(second.GetFullName(), quickWin.Holder);
        // A lower time replaces the value and the holder and lights the office record star.
        Assert.True(GameData.OfficeRecordStar());
    }

    [Fact]
    public void KeysHideTheCursorOnlyAfterTheMouseIsStill()
    {
        TestGame.Boot("Title");
        Cursor.lockState = CursorLockMode.None;
        Mouse.current.Move(new Vector2(3, 0));
        EngineLoop.Frame();
        TestGame.Run("key Enter");
        // The mouse has only just moved, so a key press does not lock the cursor.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        TestGame.Run("wait 1");
        TestGame.Run("key Enter");
        // After a second without mouse movement, a key press locks and hides the cursor.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Mouse.current.Move(new Vector2(3, 0));
        EngineLoop.Frame();
        // Moving the mouse again unlocks the cursor.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        // Once destroyed, it no longer hides the cursor.
        TestGame.Run("wait 1");
        Object.Destroy(Object.FindObjectOfType<MouseDisabler>());
        // Unity destroys the object at the end of the frame, so a frame is run before the next key
        // is tested.
        EngineLoop.Frame();
        TestGame.Run("key Enter");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void RegisteredTextsAreTranslatedAndRevertedAndSmallerInJapanese()
    {
        TestGame.Boot("Title");
        var label = new GameObject("Label").AddComponent<TMPro.TextMeshProUGUI>();
        label.text = "Continue";
        // Adding TextLocalization registers the label, so language changes rewrite its text.
        label.gameObject.AddComponent<TextLocalization>();

        LocalizationManager.SetLanguage("French");
        EngineLoop.Frame();
        Assert.Equal("Continuer", label.text);
        Assert.Equal("Continuer", LocalizationManager.RealtimeTextLocalization("Continue"));

        LocalizationManager.RevertLocalization();
        Assert.Equal("Continue", label.text);

        LocalizationManager.SetLanguage("Japanese");
        // Switching straight to Japanese updates the label with no frame in between.
        Assert.Equal("続ける", label.text);
        float size = label.fontSizeMax;
        LocalizationManager.AddToTextPool(new TMPro.TMP_Text[] { label });
        // Adding a text to the pool in Japanese lowers its maximum font size by 15; a refresh puts
        // it back.
        Assert.Equal(size - 15, label.fontSizeMax);
        LocalizationManager.RefreshTextPool();
        Assert.Equal(size, label.fontSizeMax);
    }

    [Fact]
    public void StoryPrizeFightTutorialShowsTheKeySpriteAndClickRestoresTheButton()
    {
        TestGame.Boot("Office");
        TestGame.Run("key Enter");
        // The career is replaced with a story-mode game so the prize-fight quest applies.
        DataManager.NewGame(GameMode.StoryMode);
        GameObject schedule = GameObject.Find("Schedule_Button");

        App.TutorialManager.ShowTutorial(TutorialType.PrizeFightQuest, schedule);
        // The <sprite=0> tag is kept in the description for TextMeshPro to draw as the key icon.
        Assert.Contains("TutorialDescription: Win 5 Prize Fights to continue the story. Press <sprite=0> to see your progress.", TestGame.Run("show"));

        TestGame.Run("click Tutorial");
        Assert.False(App.TutorialManager.IsOpen);
        // Closing the tutorial makes the schedule button, the tutorial's target, the current
        // selection.
        Assert.Same(schedule, App.InputManager.GetCurrentSelection());
    }
}
