/*
 * Drives the Street scene (plus one LivingRoom note) through simulated key presses, clicks and
 * timed waits, then checks dialogue text, panel visibility, player control, saved flags, sprite
 * order and scene changes. Each test starts from a fresh scene load and feeds input only through
 * Play or PutPlayerAt. The dialogue tests set the expected rules for typing, advancing and
 * callbacks. The trigger tests rely on those rules when they press E to step through lines.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The street.</summary>
public class StreetTests : GameTest
{

    /// <summary>
    /// The short wait after loading lets the scene settle before any test reads objects or sends
    /// input.
    /// </summary>
    private static void LoadStreet()
    {
        Load("Street");
        Play("wait 0.1");
    }


    [Fact]
    public void StreetDialogueManager_TypesLocksCompletesAdvances_ThenCallsBack_AndAsksAChoice()
    {
        LoadStreet();
        PlayerMovement movement = Find<PlayerMovement>();
        Sprite bear = new Sprite();
        int finished = 0;
        // Showing dialogue is expected to turn on the portrait with the given sprite and to turn
        // off both player movement and the fake jump until the last line closes.
        Dialogue.ShowDialogue(new[] { "First line", "Second" }, bear, () => finished++);
        Assert.True(Dialogue.portraitImage.gameObject.activeSelf);
        Assert.Same(bear, Dialogue.portraitImage.sprite);
        Assert.False(movement.enabled);
        Assert.False(Find<PlayerFakeJump>().enabled);

        // About 0.2 s of typing reveals the first five characters. This sets the expected reveal
        // pace that the later text checks are timed against.
        Play("wait 0.2");
        Assert.Equal("First", Text);
        Play("E", "wait 1");
        Assert.Equal("First line", Text);
        // Space on a finished line moves to the next one. After 0.1 s only "Sec" has appeared, so
        // Mouse0 is then expected to reveal the whole line at once rather than advance.
        Play("Space", "wait 0.1");
        Assert.Equal("Sec", Text);
        Play("Mouse0");
        Assert.Equal("Second", Text);
        // The callback must not fire while the last line is still open. It fires exactly once,
        // when that line is dismissed.
        Assert.Equal(0, finished);
        Play("Mouse0");
        Assert.False(Dialogue.dialogueBox.activeSelf);
        Assert.False(Dialogue.portraitImage.gameObject.activeSelf);
        Assert.Equal(1, finished);
        Assert.True(movement.enabled);

        int yes = 0;
        int no = 0;
        Dialogue.ShowChoice("Shall we?", () => yes++, () => no++);
        // A choice shows its prompt as plain text with no portrait. The panel stays hidden until
        // the prompt has been typed out and advanced, which the two E presses below do.
        Assert.False(Dialogue.portraitImage.gameObject.activeSelf);
        Assert.False(Dialogue.choicePanel.activeSelf);
        Play("E E");
        Assert.True(Dialogue.choicePanel.activeSelf);
        Assert.False(movement.enabled);
        Play("click No");
        Assert.Equal((0, 1), (yes, no));
        Assert.False(Dialogue.choicePanel.activeSelf);
        Assert.True(movement.enabled);
    }

    [Fact]
    public void StreetDialogue_ANewDialogueReplacesAnUnfinishedCallback_AYesClickFiresOnlyTheNewChoice()
    {
        LoadStreet();
        int first = 0;
        int second = 0;
        Dialogue.ShowDialogue(new[] { "One" }, () => first++);
        // The empty-line call does not fire its callback straight away: first is still 0 at the
        // end. Each new ShowDialogue drops the callback of the one before, so only the last one
        // counts.
        Dialogue.ShowDialogue(new string[0], () => first++);
        Dialogue.ShowDialogue(new[] { "Two" }, () => second++);
        Play("E E");
        Assert.Equal((0, 1), (first, second));

        int oldYes = 0;
        int newYes = 0;
        // The old choice is left open and then replaced by a new one. The Yes click must reach
        // only the handler of the newest choice.
        Dialogue.ShowChoice("Old?", () => oldYes++, null);
        Play("E E");
        Dialogue.ShowChoice("New?", () => newYes++, null);
        Play("E E", "click Yes");
        Assert.Equal((0, 1), (oldYes, newYes));
    }

    [Fact]
    public void StreetLines_TheSimpleLinesOnce_TheRoadWarningOnEveryEntry()
    {
        LoadStreet();
        // Walking right enters the simple-lines zone. The wait lets the line finish typing before
        // the text is compared.
        Play("hold RightArrow 0.5", "wait 3");
        Assert.Equal("Plush Bear: Off to school we go! Stay on the pavement, Annelin.", Text);
        // Leaving and re-entering the zone must not reopen the box, because these lines play only
        // once by default.
        Play("E", "hold LeftArrow 0.5", "hold RightArrow 0.5");
        Assert.False(Dialogue.dialogueBox.activeSelf);

        // Stepping down onto the road starts the warning. Stepping up and back down later starts
        // it again, so it repeats on every entry.
        Play("hold DownArrow 0.3", "E");
        Assert.Equal("Plush Bear: Annelin, be careful! Mommy taught us we must never step onto the road! Stay on the pavement.", Text);
        Play("E", "hold UpArrow 0.3", "hold DownArrow 0.3", "E");
        Assert.StartsWith("Plush Bear: Annelin, be careful!", Text);
    }

    [Fact]
    public void StreetLines_RoadWarningNotRepeatedWhileShown_SimpleLinesEveryTimeWhenAsked()
    {
        LoadStreet();
        // A y of -1.3 puts the player on the road and -0.675 on the pavement; the cat test below
        // walks the player to that same pavement height.
        PutPlayerAt(-2f, -1.3f);
        Assert.True(Dialogue.dialogueBox.activeSelf);
        // The marker proves that re-entering the road while the warning is still shown does not
        // restart it. If the warning restarted, the text would be retyped and the marker
        // overwritten.
        Dialogue.textDisplay.text = "marker";
        PutPlayerAt(-2f, -0.675f);
        PutPlayerAt(-2f, -1.3f);
        Assert.StartsWith("marker", Dialogue.textDisplay.text);

        StreetSimpleDialogueTrigger lines = Find<StreetSimpleDialogueTrigger>();
        // With playOnlyOnce switched off, a second entry into the zone must show the lines again.
        lines.playOnlyOnce = false;
        Play("E E");
        PutPlayerAt(-3f, -0.675f);
        Play("E E");
        PutPlayerAt(-3.5f);
        PutPlayerAt(-3f, -0.675f);
        Assert.True(Dialogue.dialogueBox.activeSelf);
    }

    [Fact]
    public void CatChoice_YesSavesTheFlag_WalksToTheCatAndPetsIt_ThenOpensThePath()
    {
        LoadStreet();
        StreetCatChoiceTrigger choice = Find<StreetCatChoiceTrigger>();
        // x = -1.7 is inside the cat choice trigger. The wait lets the prompt finish typing, and E
        // then opens the choice panel.
        PutPlayerAt(-1.7f);
        Play("wait 4", "E");
        Assert.True(Dialogue.choicePanel.activeSelf);

        Play("click Yes");
        Assert.True(GameFlags.WasCatPetted());
        Application.persistentDataPath = Application.persistentDataPath;
        Assert.True(GameFlags.WasCatPetted());
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));

        Play("wait 0.5");
        // After Yes, the player is expected to be moved to the cat's spot at (-1.171, -0.675) and
        // to play the PetCat animation with no box open.
        Assert.Equal(new Vector2(-1.171f, -0.675f), (Vector2)Player.position);
        Assert.True(choice.playerAnimator.GetBool("PetCat"));
        Assert.False(Dialogue.dialogueBox.activeSelf);
        Play("wait 3", "E");
        Assert.Equal("Plush Bear: He’s so sweet and fluffy!", Text);
        Play("E");
        // Closing the last line removes the cat blocker, turns the trigger object off and gives
        // movement back.
        Assert.False(choice.catBlocker.activeSelf);
        Assert.False(choice.gameObject.activeSelf);
        Assert.True(Find<PlayerMovement>().enabled);
    }

    [Fact]
    public void CatChoice_NoSavesFalse_SaysTheNoLine_AndOpensThePath()
    {
        LoadStreet();
        // The flag is set to true first, so the false check below shows that No writes its own
        // value instead of leaving the old one.
        GameFlags.SetCatPetted(true);
        StreetCatChoiceTrigger choice = Find<StreetCatChoiceTrigger>();
        PutPlayerAt(-1.7f);
        Play("wait 4", "E", "click No", "wait 4");
        Assert.False(GameFlags.WasCatPetted());
        // No must not move the player, so x stays at -1.7 within 0.01.
        Assert.Equal(-1.7f, Player.position.x, 0.01f);
        Assert.Equal("Plush Bear: Well, I think that’s for the best. We won’t frighten him.", Text);
        Play("E");
        Assert.False(choice.catBlocker.activeSelf);
        Assert.True(Find<PlayerMovement>().enabled);
    }

    [Fact]
    public void StreetNote_EInsideReadsThePagesOneByOne_OnceOnly_ThenHides()
    {
        LoadStreet();
        StreetNotePickup note = Find<StreetNotePickup>();
        // E pressed at the start position is out of range of the note and must open nothing.
        Play("E", "wait 3");
        Assert.False(Dialogue.dialogueBox.activeSelf);

        PutPlayerAt(0.3f);
        Play("E", "wait 3");
        Assert.Equal("Note №3:\n\nI waited by the road again today.", Text);
        Play("E", "wait 3");
        Assert.Equal("The buses kept passing, but none of them stopped for me.", Text);
        Play("E", "wait 3");
        Assert.Equal("I thought I heard someone calling from the other side.", Text);
        // The note object stays active while its last page is open. It is only turned off when
        // that page is dismissed.
        Assert.True(note.gameObject.activeSelf);
        Play("E");
        Assert.False(note.gameObject.activeSelf);
        Assert.False(Dialogue.dialogueBox.activeSelf);
    }

    [Fact]
    public void Pickup_SkipsBlankPages_HidesItsSpriteAndCollider_AndReadsOnceOnly()
    {
        LoadStreet();
        Pickup note = Find<Pickup>();
        // The whitespace-only middle page is expected to be skipped, so two E presses go straight
        // from the first page to the last.
        note.notePages = new[] { "First page", "  ", "Last page" };
        PutPlayerAt(1f);
        Play("E", "wait 1");
        Assert.Equal("First page", Text);
        Play("E", "wait 1");
        Assert.Equal("Last page", Text);
        Play("E", "wait 0.1");
        Assert.False(Dialogue.dialogueBox.activeSelf);
        // Unlike the street note, this pickup hides its sprite and collider but keeps its
        // GameObject active.
        Assert.False(note.GetComponent<SpriteRenderer>().enabled);
        Assert.False(note.GetComponent<BoxCollider2D>().enabled);
        Assert.True(note.gameObject.activeSelf);

        // Turning the collider back on still gives no second read. That shows the read-once rule
        // does not depend on the collider being enabled.
        note.GetComponent<BoxCollider2D>().enabled = true;
        Play("E", "wait 0.5");
        Assert.False(Dialogue.dialogueBox.activeSelf);
    }

    [Fact]
    public void LivingRoomNote_ReadsItsPagesThroughTheStreetBox_ThenHides()
    {
        Load("LivingRoom");
        Play("wait 0.1");
        LivingRoomNotePickup note = Find<LivingRoomNotePickup>();
        // The empty first page is skipped, so the first E shows the second page straight away.
        note.notePages = new[] { "", "12.08.1990" };
        Player.position = new Vector3(-2f, -0.6f, 0f);
        Play("wait 0.1", "E", "wait 1");
        Assert.Equal("12.08.1990", Text);
        Play("E", "wait 0.1", "E", "wait 0.5");
        Assert.False(Dialogue.dialogueBox.activeSelf);
        Assert.False(note.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void LeavingTheStreet_WalksRightWhileTheScreenFades_ThenLoadsTheSchool()
    {
        LoadStreet();
        StreetLeftSceneTrigger exit = Find<StreetLeftSceneTrigger>();
        PutPlayerAt(1.8f);
        Play("hold RightArrow 0.3");
        Assert.False(Find<PlayerMovement>().enabled);
        Assert.False(exit.borderRight.activeSelf);
        float startX = Player.position.x;

        Play("wait 1");
        // After one second of the scripted exit walk the player has moved about 1.3 units right.
        // An alpha of 1/1.5 ≈ 0.67 fits a linear fade lasting 1.5 s.
        Assert.Equal(startX + 1.3f, Player.position.x, 0.05f);
        Assert.Equal(1f / 1.5f, exit.fadeCanvasGroup.alpha, 0.05f);
        Assert.Equal(1f, exit.playerAnimator.GetFloat("Speed"));
        // The extra 1.3 s covers the rest of the fade and the scene load.
        Play("wait 1.3");
        Assert.Equal("SchoolCorridor", Scene);
        Assert.Contains("StreetLeftSceneTrigger: loading scene SchoolCorridor", logs);
    }

    [Fact]
    public void LeavingTheStreet_AnUnknownNextSceneOnlyLogsAndStaysBlack()
    {
        LoadStreet();
        StreetLeftSceneTrigger exit = Find<StreetLeftSceneTrigger>();
        exit.nextSceneName = "Nowhere";
        // x = 2.2 starts the exit without any key press. With an unknown scene name, the screen is
        // expected to stay fully black in Street and only a log line is written.
        PutPlayerAt(2.2f);
        Play("wait 3");
        Assert.Equal("Street", Scene);
        Assert.Equal(1f, exit.fadeCanvasGroup.alpha);
        Assert.Contains("StreetLeftSceneTrigger: сцена не найдена или не добавлена в Build Settings: Nowhere", logs);
    }

    [Fact]
    public void CatSortingZone_PutsThePlayerBehindTheCatInsideAndBackOutside()
    {
        LoadStreet();
        SpriteRenderer player = Player.GetComponentInChildren<SpriteRenderer>();
        SpriteRenderer cat = Obj("Cat").GetComponent<SpriteRenderer>();
        PutPlayerAt(-1f);
        // At x = -1 the player (486) sorts below the cat (488) and is drawn behind it. At x = 0.3
        // the two values swap.
        Assert.Equal((486, 488), (player.sortingOrder, cat.sortingOrder));
        PutPlayerAt(0.3f);
        Assert.Equal((488, 486), (player.sortingOrder, cat.sortingOrder));
    }
}
