/*
 * Drives the bedroom ending through the shared GameTest helpers: scenes are loaded by name and
 * played with input steps and waits, and the assertions then read scene objects, dialogue text,
 * captured log lines and the active scene. The bedroom tests cover the wake-up cutscene, the cat,
 * note №8 and the exit door to the credits. Other tests build tiny scenes for the phone-number
 * validator and the dropdown sample, check that a flag reset survives a prefs reload, and replay
 * walkthrough.txt from the Intro scene to the credits. Each test gets a fresh temporary prefs
 * folder, so flags set through GameFlags do not carry over between tests.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The bedroom, the text-input samples and the flags; and the whole game.</summary>
public class BedroomTests : GameTest
{


    /// <summary>
    /// The 1.3-second wait covers the fade-in, and one pair of E presses is spent on each of the
    /// six intro lines. Until then runs frames until the scene state reports the end, and it fails
    /// after 20 seconds.
    /// </summary>
    private static void FinishBedroomIntro()
    {
        Load("Bedroom");
        Play("wait 1.3");
        for (int line = 0; line < 6; line++)
            Play("E E", "wait 0.1");
        Until(() => BedroomSceneState.IntroFinished);
    }

    [Fact]
    public void WakingUp_ResetsTheFlags_FadesIn_SixLines_ThenSwapsTheBedSpriteForThePlayer()
    {
        // These flags are set before the scene loads, so the asserts below can show that waking up
        // clears the bedroom flags, while the petted cat still appears at its spot.
        GameFlags.SetCatPetted(true);
        BedroomSceneState.Note8Read = true;
        BedroomSceneState.IntroFinished = true;
        Load("Bedroom");
        BedroomIntroController intro = Find<BedroomIntroController>();
        Play("wait 0.05");
        Assert.False(BedroomSceneState.IntroFinished);
        Assert.False(BedroomSceneState.Note8Read);
        // The screen starts black, with alpha near 1, and the player stays hidden until the bed
        // sprite is swapped.
        Assert.Equal(1f, intro.fadeCanvasGroup.alpha, 0.05f);
        Assert.False(intro.playerObject.activeSelf);
        Assert.True(intro.catBedroomObject.activeSelf);
        Assert.Equal(new Vector2(-2f, -0.7f), (Vector2)intro.catBedroomObject.transform.position);

        // Once the 1.3-second fade has finished, one E shows the whole first line with Mrs Rose's
        // portrait. Each later line takes E to advance, a short wait, then E to finish the typing.
        Play("wait 1.3", "E");
        Assert.Equal(0f, intro.fadeCanvasGroup.alpha);
        Assert.Equal("Mrs Rose: Anna, are you all right? I heard you scream and came running straight away.", Text);
        Assert.Same(intro.mrsRoseSprite, Dialogue.portraitImage.sprite);
        Play("E", "wait 0.1", "E");
        Assert.Equal("Annelin: I’m okay, Mrs Rose... sorry I screamed. I had a bad dream.", Text);
        Assert.Same(intro.annelinSprite, Dialogue.portraitImage.sprite);
        // After the last line and 0.3 seconds the screen is black again. The bed and Mrs Rose are
        // hidden and the player stands at (-1, -0.7), but IntroFinished stays false until the
        // 1.1-second fade-out ends and movement is enabled.
        Play("E", "wait 0.1", "E E", "wait 0.1", "E E", "wait 0.1", "E E", "wait 0.1", "E E", "wait 0.3");

        Assert.Equal(1f, intro.fadeCanvasGroup.alpha);
        Assert.False(intro.annelinInBedObject.activeSelf);
        Assert.False(intro.mrsRoseObject.activeSelf);
        Assert.True(intro.playerObject.activeSelf);
        Assert.Equal(new Vector2(-1f, -0.7f), (Vector2)Player.position);
        Assert.False(BedroomSceneState.IntroFinished);
        Play("wait 1.1");
        Assert.Equal(0f, intro.fadeCanvasGroup.alpha);
        Assert.True(BedroomSceneState.IntroFinished);
        Assert.True(Find<PlayerMovement>().enabled);
    }

    [Fact]
    public void Bedroom_CatHiddenWhenNotPetted_EIgnoredBeforeTheIntroEnds()
    {
        GameFlags.SetCatPetted(false);
        Load("Bedroom");
        BedroomIntroController intro = Find<BedroomIntroController>();
        Play("wait 0.05");
        Assert.False(intro.catBedroomObject.activeSelf);

        // Turning the player on by hand puts it in reach of the note at x 1 and the door at x 2.5
        // while the intro is still running. E must then open no dialogue, leave the note unread
        // and produce no refusal log from the door.
        intro.playerObject.SetActive(true);
        PutPlayerAt(1f);
        Play("E", "wait 0.5");
        Assert.Equal("", Dialogue.textDisplay.text);
        Assert.False(BedroomSceneState.Note8Read);
        PutPlayerAt(2.5f);
        Play("E", "wait 0.5");
        Assert.DoesNotContain("BedroomEndDoor: сначала нужно прочитать записку №8.", logs);
    }

    [Fact]
    public void BedroomEnding_CatMeows_Note8ThenThreeLines_TheDoorRefusedUntilThenLoadsTheCredits()
    {
        GameFlags.SetCatPetted(true);
        FinishBedroomIntro();
        BedroomCatInteraction cat = Find<BedroomCatInteraction>();
        // The cat stands at x -2, so E there starts its meow sound.
        PutPlayerAt(-2f);
        Play("E");
        Assert.True(cat.meowAudio.isPlaying);

        // Before the note is read, the door only logs its refusal and the scene does not change.
        PutPlayerAt(2.5f);
        Play("E", "wait 0.5");
        Assert.Contains("BedroomEndDoor: сначала нужно прочитать записку №8.", logs);
        Assert.Equal("Bedroom", Scene);

        BedroomNote8Pickup note = Find<BedroomNote8Pickup>();
        PutPlayerAt(1f);
        // Two presses show the note text in full. Closing it marks Note8Read and hides the note's
        // sprite and collider, then three more lines follow, and the note object is turned off
        // only after the last one.
        Play("E", "E");
        Assert.Equal("Note №8:\n\n...", Text);
        Play("E", "wait 0.1");
        Assert.True(BedroomSceneState.Note8Read);
        Assert.False(note.GetComponent<SpriteRenderer>().enabled);
        Assert.False(note.GetComponent<BoxCollider2D>().enabled);
        Play("E");
        Assert.Equal("Annelin: It's the last day of school today, Teddy! I'm so happy!", Text);
        Play("E", "wait 0.9", "E");
        Assert.Equal("...", Text);
        Play("E", "wait 0.1", "E");
        Assert.Equal("Annelin: You're probably sleepy... That's alright. We can talk later!", Text);
        Play("E", "wait 0.1");
        Assert.False(note.gameObject.activeSelf);

        PutPlayerAt(2.5f);
        // This time the door takes control away and fades out. An alpha of 2/3 one second in fits
        // a linear 1.5-second fade, and the credits load somewhere between 2 and 2.2 seconds after
        // the press.
        Play("E", "wait 1");
        Assert.False(Find<PlayerMovement>().enabled);
        Assert.Equal(2f / 3f, Find<BedroomEndDoorTrigger>().fadeCanvasGroup.alpha, 0.05f);
        Play("wait 1");
        Assert.Equal("Bedroom", Scene);
        Play("wait 0.2");
        Assert.Equal("Credits", Scene);
    }

    [Fact]
    public void PlayerCatSorting_WhoeverStandsLowerIsDrawnInFront()
    {
        GameFlags.SetCatPetted(true);
        FinishBedroomIntro();
        SpriteRenderer player = Player.GetComponentInChildren<SpriteRenderer>();
        SpriteRenderer cat = Obj("CatBedroom").GetComponent<SpriteRenderer>();
        // With both at y -0.7 the player is drawn over the cat. Moving the player up to y -0.6
        // puts it above the cat, so the two orders swap.
        Assert.Equal((490, 486), (player.sortingOrder, cat.sortingOrder));
        PutPlayerAt(-1.5f, -0.6f);
        Assert.Equal((486, 490), (player.sortingOrder, cat.sortingOrder));
    }

    [Fact]
    public void PhoneNumberValidator_BuildsTheNumberFromDigits_RefusesAnythingElse()
    {
        // Each digit is accepted and returned, and the validator formats the text as it grows:
        // three digits give "(123) " with the caret at 6. A returned '\0' means the character was
        // refused, and the text stays as it was.
        TMP_PhoneNumberValidator validator = new TMP_PhoneNumberValidator();
        string text = "";
        int pos = 0;
        foreach (char digit in "123")
            Assert.Equal(digit, validator.Validate(ref text, ref pos, digit));
        Assert.Equal(("(123) ", 6), (text, pos));

        Assert.Equal('\0', validator.Validate(ref text, ref pos, '-'));
        Assert.Equal('\0', validator.Validate(ref text, ref pos, 'a'));
        foreach (char digit in "4567890")
            validator.Validate(ref text, ref pos, digit);
        Assert.Equal(("(123) 456-7890", 14), (text, pos));
    }

    [Fact]
    public void DropdownSample_TheButtonShowsBothValues_OrTheErrorWithNoSelection()
    {
        TextMeshProUGUI text = null;
        TMP_Dropdown plain = null;
        TMP_Dropdown withPlaceholder = null;
        // Build loads a throwaway scene from this callback. The sample's private fields are set by
        // reflection before Awake runs, and the button is wired to OnButtonClick the same way the
        // inspector would wire it.
        Build(() =>
        {
            DropdownSample sample = Scenes.Obj("DropdownSample").AddComponent<DropdownSample>();
            text = Scenes.Obj("Text").AddComponent<TextMeshProUGUI>();
            plain = Scenes.Obj("Dropdown").AddComponent<TMP_Dropdown>();
            withPlaceholder = Scenes.Obj("DropdownWithPlaceholder").AddComponent<TMP_Dropdown>();
            foreach ((string field, object value) in new (string, object)[] { ("text", text), ("dropdownWithoutPlaceholder", plain), ("dropdownWithPlaceholder", withPlaceholder) })
                typeof(DropdownSample).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(sample, value);
            Scenes.Obj("Button").AddComponent<Button>().onClick.AddListener(sample.OnButtonClick);
        });

        plain.value = 1;
        withPlaceholder.value = 2;
        Play("click Button");
        Assert.Equal("Selected values:\n1 - 2", text.text);
        // A value of -1 on the placeholder dropdown stands for no selection, so the button shows
        // the error text instead of the two values.
        withPlaceholder.value = -1;
        Play("click Button");
        Assert.Equal("Error: Please make a selection", text.text);
    }

    [Fact]
    public void GameFlagsResetAll_ClearsCatPetted_AlsoAfterARestart()
    {
        GameFlags.SetCatPetted(true);
        GameFlags.ResetAll();
        Assert.False(GameFlags.WasCatPetted());
        // Assigning the path to itself drops the cached prefs, so the next read comes from the
        // file, as it would after a restart. ReadAllText needs the file to exist, so the reset
        // must also have saved it.
        Application.persistentDataPath = Application.persistentDataPath;
        Assert.False(GameFlags.WasCatPetted());
        Assert.DoesNotContain("CatPetted", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
    }

    [Fact]
    public void Walkthrough_PlaysFromTheOpeningCutsceneToTheCredits()
    {
        // Each line of walkthrough.txt that is not blank and does not start with # becomes one
        // Play step. The file is read from the working directory.
        Load("Intro");
        foreach (string line in File.ReadAllLines("walkthrough.txt"))
        {
            if (line.Trim().Length > 0 && !line.StartsWith("#"))
                Play(line);
        }
        Assert.Equal("Credits", Scene);
    }
}
