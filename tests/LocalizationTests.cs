/*
 * Checks the localization-facing components: the language popup, the set-language button, the
 * timed language toggle, a callback that fills a colour placeholder, and the two coroutine
 * managers, which must keep running across scene loads.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using Xunit;

public class LocalizationTests : GameTest
{
    [Fact]
    public void LanguagePopupListsTheLanguagesAndChoosingOneSetsIt()
    {
        GameObject go = new GameObject("LanguagePopup");
        UIPopupList list = go.AddComponent<UIPopupList>();
        LanguagePopup popup = go.AddComponent<LanguagePopup>();
        popup.Source = go.AddComponent<LanguageSource>();
        Engine.Step();
        // The popup is filled from the source's languages, with the current one selected.
        Assert.Equal(new[] { "English", "Russian" }, list.items);
        Assert.Equal("English", list.value);

        // Setting the list's value is what switches the language.
        list.value = "Russian";
        Assert.Equal("Russian", LocalizationManager.CurrentLanguage);
        Assert.Equal("Купить", ScriptLocalization.Get("Buy"));
    }

    [Fact]
    public void SetLanguageButtonSetsItsLanguageWhenClicked()
    {
        GameObject go = new GameObject("RussianButton");
        go.AddComponent<SimpleButton>();
        dfSetLanguage setLanguage = go.AddComponent<dfSetLanguage>();
        // The language is given with a region, yet the button resolves it to the plain "Russian".
        setLanguage.Language = "Russian (Russia)";
        Engine.Step();
        // Sends the same message a mouse release would.
        go.SendMessage("OnMouseUp");
        Assert.Equal("Russian", LocalizationManager.CurrentLanguage);
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Error:") || m.StartsWith("Exception:"));
    }

    [Fact]
    public void ToggleLanguageSwitchesToTheNextLanguageEveryThreeSeconds()
    {
        new GameObject("Toggle").AddComponent<ToggleLanguage>();
        // English at 140 frames, Russian at 155, English again at 305: the toggle switches every
        // 150 frames and wraps around both languages.
        Engine.Run(140);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Engine.Run(15);
        Assert.Equal("Russian", LocalizationManager.CurrentLanguage);
        Engine.Run(150);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
    }

    [Fact]
    public void CallbackNotificationFillsThePlayerColour()
    {
        GameObject go = new GameObject("Localized");
        EventCallback callback = new EventCallback();
        callback.Target = go.AddComponent<CallbackNotification>();
        callback.MethodName = "OnModifyLocalization";

        Localize.MainTranslation = "You play {PLAYER_COLOR}";
        // The placeholder becomes the colour name in the current language.
        callback.Execute(go);
        Assert.Equal("You play Red", Localize.MainTranslation);

        LocalizationManager.CurrentLanguage = "Russian";
        Localize.MainTranslation = "{PLAYER_COLOR}!";
        callback.Execute();
        Assert.Equal("Красный!", Localize.MainTranslation);

        // A null translation stays null and must not throw.
        Localize.MainTranslation = null;
        callback.Execute();
        Assert.Null(Localize.MainTranslation);
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Exception:"));
    }

    /// <summary>
    /// Counted once per frame by Tick, one counter for each coroutine manager.
    /// </summary>
    int ticks, locTicks;

    IEnumerator Tick(bool loc)
    {
        while (true)
        {
            if (loc) locTicks++; else ticks++;
            yield return null;
        }
    }

    [Fact]
    public void BothCoroutineManagersRunTheirCoroutinesOnHiddenHostsAcrossSceneLoads()
    {
        Engine.RegisterScene("Next", () => new GameObject("Other"));
        // One manager is started statically and the other through its instance, whose host is
        // hidden and not saved.
        I2.CoroutineManager.Start(Tick(false));
        I2.Loc.CoroutineManager.pInstance.StartCoroutine(Tick(true));
        Assert.Equal(HideFlags.HideAndDontSave, I2.Loc.CoroutineManager.pInstance.gameObject.hideFlags);
        Engine.Run(2);
        Engine.LoadScene("Next");
        Engine.Run(3);
        // Six ticks each mean both coroutines kept running through the scene load instead of
        // stopping with it.
        Assert.Equal(6, ticks);
        Assert.Equal(6, locTicks);
    }
}
