/*
 * Tests the opening of the game. They cover the Intro cutscene with its typed, coloured lines and
 * alarm fade; the Corridor walk-in and the bear's tutorial dialogue; picking up the keys and
 * grandma's popup; the fake jump onto the dresser platform; and the door that fades to the living
 * room. Player movement speeds are checked in the Street scene. Each test loads a scene, drives it
 * with timed key and mouse steps, and reads back component fields, positions, animator parameters
 * and the active scene. The waits are seconds of simulated frames, so the expected positions and
 * alphas depend on the speeds and durations set in the scenes.
 */
using UnityEngine;
using Xunit;

/// <summary>The opening cutscene and the home corridor.</summary>
public class HomeTests : GameTest
{
    /// <summary>Plays the corridor walk and the bear's first two lines.</summary>
    private static void FinishCorridorIntro()
    {
        // The short wait lets the walk-in start, and Until then runs frames until the bear's box
        // opens. Each Space pair finishes typing one line and then advances past it.
        Load("Corridor");
        Play("wait 0.1");
        Until(() => Find<DialogueManager>().dialogueBox.activeSelf);
        Play("Space Space", "Space Space");
    }

    [Fact]
    public void IntroCutscene_TypesColouredLinesWithPortrait_ThenFadesTheAlarmAndLoadsTheCorridor()
    {
        Load("Intro");
        IntroCutscene cutscene = Find<IntroCutscene>();
        // By default the cutscene waits for a click, so the box is still hidden half a second in.
        Play("wait 0.5");
        Assert.False(cutscene.dialogueBox.activeSelf);

        // The shown text keeps its rich-text colour tags, while Shown gives the tag-free text a
        // player reads. The bear's line comes with a portrait and a 200 left margin, and Annelin's
        // line has no portrait and a 20 margin.
        Play("Mouse0", "wait 4");
        Assert.Equal("<color=#FF9933>Plush Bear</color>: <color=#FFFFFF>Annelin! Annelin, wake up, the alarm is ringing!</color>", cutscene.textDisplay.text);
        Assert.Equal("Plush Bear: Annelin! Annelin, wake up, the alarm is ringing!", Shown(cutscene.textDisplay));
        Assert.True(cutscene.portraitImage.gameObject.activeSelf);
        Assert.Equal(200f, cutscene.textDisplay.margin.x);

        Play("Mouse0", "wait 0.2");
        Assert.Equal("<color=#99CCFF>Annelin</color>: <color=#FFFFFF>Mm... five more minutes, Teddy...</color>", cutscene.textDisplay.text);
        Assert.False(cutscene.portraitImage.gameObject.activeSelf);
        Assert.Equal(20f, cutscene.textDisplay.margin.x);

        // These clicks end the dialogue. Half a second later the alarm volume is partway down its
        // fade, and 0.6 seconds after that the Corridor has loaded.
        Play("Mouse0", "Mouse0", "wait 0.5");
        Assert.False(cutscene.dialogueBox.activeSelf);
        Assert.InRange(cutscene.alarmSource.volume, 0.01f, 0.7f);
        Play("wait 0.6");
        Assert.Equal("Corridor", Scene);
    }

    [Fact]
    public void IntroCutscene_ClickWhileTypingShowsTheLineWhole_AndWithoutClickStartsAfterTheDelay_ThenLoadsTheNamedScene()
    {
        Load("Intro");
        IntroCutscene cutscene = Find<IntroCutscene>();
        // With startByClick off, the box opens by itself somewhere between 1.4 and 1.6 seconds.
        cutscene.startByClick = false;
        Play("wait 1.4");
        Assert.False(cutscene.dialogueBox.activeSelf);
        Play("wait 0.2");
        Assert.True(cutscene.dialogueBox.activeSelf);

        Play("Mouse0");
        // A click during typing raises maxVisibleCharacters to 9999, which shows the line whole.
        // Waiting another second does not move on to the next line.
        Assert.Equal(9999, cutscene.textDisplay.maxVisibleCharacters);
        Assert.Contains("the alarm is ringing", cutscene.textDisplay.text);
        Play("wait 1");
        Assert.Contains("the alarm is ringing", cutscene.textDisplay.text);

        // Changing nextSceneName before the last line decides which scene loads after the fade.
        cutscene.nextSceneName = "Street";
        Play("Mouse0", "Mouse0", "Mouse0", "wait 1.2");
        Assert.Equal("Street", Scene);
    }

    [Fact]
    public void DialogueManager_TypesLocksControl_CompletesAdvancesAndGivesControlBack()
    {
        Load("Corridor");
        DialogueManager dialogue = Find<DialogueManager>();
        PlayerMovement movement = Find<PlayerMovement>();
        PlayerFakeJump jump = Find<PlayerFakeJump>();
        Play("wait 0.1");
        Until(() => dialogue.dialogueBox.activeSelf);

        // An open dialogue turns off both movement and jumping, and it zeroes the walk animation's
        // Speed.
        Assert.False(movement.enabled);
        Assert.False(jump.enabled);
        Assert.Equal(0f, movement.animator.GetFloat("Speed"));
        Play("wait 0.3");
        // After 0.3 seconds only part of the line is visible, which shows the characters are being
        // typed out.
        Assert.InRange(Shown(dialogue.textDisplay).Length, 1, 10);

        // Space reveals the rest of the line at once, and waiting 5 seconds does not advance it.
        Play("Space");
        Assert.StartsWith("Alright, good. Now we just need to grab the house keys.", Shown(dialogue.textDisplay));
        Play("wait 5");
        Assert.StartsWith("Alright", Shown(dialogue.textDisplay));

        // A left click also advances: 0.1 seconds into the next line only two characters show. Two
        // more clicks complete that last line and close the box, and control comes back.
        Play("Mouse0", "wait 0.1");
        Assert.Equal("Wh", Shown(dialogue.textDisplay));
        Play("Mouse0", "Mouse0");
        Assert.False(dialogue.dialogueBox.activeSelf);
        Assert.True(movement.enabled);
        Assert.True(jump.enabled);
    }

    [Fact]
    public void DialogueManager_CountsCharactersWithoutTags_RefusesANewDialogueWhileALineIsFullyShown()
    {
        FinishCorridorIntro();
        DialogueManager dialogue = Find<DialogueManager>();

        // Tags are not counted: "Hi there" is 8 characters. A second StartDialogue while the first
        // line is still typing replaces it.
        dialogue.StartDialogue(new[] { "<color=#FF0000>Hi</color> there" });
        Assert.Equal(8, dialogue.textDisplay.textInfo.characterCount);
        dialogue.StartDialogue(new[] { "Replaced while typing" });
        Assert.Equal("Replaced while typing", dialogue.textDisplay.text);

        // Once Space has shown the line whole, a new StartDialogue is ignored.
        Play("Space");
        dialogue.StartDialogue(new[] { "Refused" });
        Assert.Equal("Replaced while typing", dialogue.textDisplay.text);
    }

    [Fact]
    public void CorridorIntro_FadesIn_WalksThroughTheThreePoints_ThenStartsTheTutorial()
    {
        Load("Corridor");
        CorridorIntro intro = Find<CorridorIntro>();
        // At 0.75 seconds the player still stands on the first point and the fader is about half
        // clear, with movement still off.
        Play("wait 0.75");
        Assert.Equal(new Vector2(-2.866f, -0.358f), (Vector2)Player.position);
        Assert.InRange(intro.fader.color.a, 0.4f, 0.6f);
        Assert.False(intro.movementScript.enabled);

        // By 1.85 seconds the fader is off and the player walks right along y -0.781 between the
        // first two x values. It stops at x -0.864, and the tutorial dialogue starts there.
        Play("wait 1.1");
        Assert.False(intro.fader.gameObject.activeSelf);
        Assert.Equal(-0.781f, Player.position.y, 0.001f);
        Assert.InRange(Player.position.x, -2.843f, -2.5f);
        Assert.Equal(1f, intro.animator.GetFloat("Speed"));
        Assert.Equal(1f, intro.animator.GetFloat("LastX"));

        Until(() => Find<DialogueManager>().dialogueBox.activeSelf);
        Assert.Equal(new Vector2(-0.864f, -0.781f), (Vector2)Player.position);
        Assert.Equal(0f, intro.animator.GetFloat("Speed"));
    }

    [Fact]
    public void Tutorial_HintOnTheDresser_KeysCollected_GrandmaCloud_ThenTheBearsLastLine()
    {
        FinishCorridorIntro();
        DialogueManager dialogue = Find<DialogueManager>();

        // Walking left for 0.9 seconds reaches the dresser, and a jump lands on it, which shows
        // the keys hint. Space Space closes that hint, E takes the keys, and afterwards the keys
        // can no longer be found by name.
        Play("hold LeftArrow 0.9", "Space", "wait 1");
        Assert.Equal("Perfect! Now stand near the keys and press 'E' to pick them up.", dialogue.textDisplay.text);
        Play("Space Space", "E", "wait 0.1");
        Assert.Null(Obj("Keys"));

        // Walking right for 2 seconds reaches grandma. Her cloud opens, movement stops and the
        // player faces left. Space closes the cloud and the bear says its closing line.
        Play("hold RightArrow 2");
        GrandmaPopup grandma = Find<GrandmaPopup>();
        Assert.True(grandma.cloudObject.activeSelf);
        Assert.False(Find<PlayerMovement>().enabled);
        Assert.Equal(-1f, Find<PlayerMovement>().animator.GetFloat("LastX"));
        Play("wait 5");
        Assert.Equal("Anna, be careful around your father... he’s drunk again, that fool. Just stay out of his way.", Shown(grandma.textDisplay));

        Play("Space");
        Assert.False(grandma.cloudObject.activeSelf);
        Assert.Equal("...Let’s go. When you reach the door, press F to move on.", dialogue.textDisplay.text);
    }

    [Fact]
    public void Tutorial_KeysOutOfReachStay_HintShowsOnce_GrandmaWaitsForTheKeys()
    {
        FinishCorridorIntro();
        DialogueManager dialogue = Find<DialogueManager>();

        // E pressed at the start position is out of the keys' reach, so they stay.
        Play("E", "wait 0.1");
        Assert.NotNull(Obj("Keys"));

        Play("hold LeftArrow 0.9", "Space", "wait 1", "Space Space");
        // A second trip onto the platform gives no hint dialogue. Walking right without the keys
        // does not open grandma's cloud.
        Play("hold RightArrow 0.5", "wait 1", "hold LeftArrow 0.5", "Space", "wait 1");
        Assert.True(Find<PlayerFakeJump>().IsActuallyOnPlatform());
        Assert.False(dialogue.dialogueBox.activeSelf);

        Play("hold RightArrow 2.5");
        Assert.False(Find<GrandmaPopup>().cloudObject.activeSelf);
    }

    [Fact]
    public void PlayerMovement_ArrowsAndWasdMoveAtSpeed_SetSpeedAndLastX_DisabledDoesNotMove()
    {
        Load("Street");
        PlayerMovement movement = Find<PlayerMovement>();
        Play("wait 0.1", "hold LeftArrow 1");
        Assert.Equal(-5f, Player.position.x, 0.05f);
        Assert.Equal(1f, movement.animator.GetFloat("Speed"));
        Assert.Equal(-1f, movement.animator.GetFloat("LastX"));

        Play("hold W 0.5", "wait 0.1");
        // Holding W for 0.5 seconds lifts the player 0.75 from y -0.675, which is 1.5 units per
        // second. Moving vertically leaves LastX at -1, and Speed drops to 0 once the key is
        // released.
        Assert.Equal(-0.675f + 0.75f, Player.position.y, 0.05f);
        Assert.Equal(0f, movement.animator.GetFloat("Speed"));
        Assert.Equal(-1f, movement.animator.GetFloat("LastX"));

        // A disabled PlayerMovement ignores input, so x stays at -5.
        movement.enabled = false;
        Play("hold D 1");
        Assert.Equal(-5f, Player.position.x, 0.05f);
    }

    [Fact]
    public void PlayerFakeJump_JumpsLandsOnThePlatformAndFallsWhenLeavingIt()
    {
        FinishCorridorIntro();
        PlayerFakeJump jump = Find<PlayerFakeJump>();
        Transform sprite = jump.spriteTransform;

        // A jump raises only the child sprite. The player's root y stays on the floor line, and
        // landing on the platform leaves the sprite 0.35 up.
        Play("hold LeftArrow 0.9", "Space", "wait 0.2");
        Assert.False(jump.isGrounded);
        Assert.True(sprite.localPosition.y > 0.35f);
        Assert.Equal(-0.781f, Player.position.y, 0.001f);

        Play("wait 1");
        Assert.True(jump.isGrounded);
        Assert.True(jump.IsActuallyOnPlatform());
        Assert.Equal(0.35f, sprite.localPosition.y, 0.001f);

        // Space Space closes the hint that opens on landing. Walking right off the platform starts
        // a fall, and the sprite ends back at local y 0.
        Play("Space Space", "hold RightArrow 0.3", "wait 0.05");
        Assert.False(jump.isGrounded);
        Play("wait 1");
        Assert.True(jump.isGrounded);
        Assert.False(jump.IsActuallyOnPlatform());
        Assert.Equal(0f, sprite.localPosition.y, 0.001f);
    }

    [Fact]
    public void PlayerFakeJump_NoJumpWhileDisabled_NoLandingOnAPlatformFromBelow()
    {
        FinishCorridorIntro();
        PlayerFakeJump jump = Find<PlayerFakeJump>();
        // A disabled jump ignores Space. With jumpSpeed set to 2, the jump falls short of the
        // platform, so the player lands back on the floor.
        jump.enabled = false;
        Play("Space", "wait 0.1");
        Assert.True(jump.isGrounded);

        jump.enabled = true;
        jump.jumpSpeed = 2f;
        Play("hold LeftArrow 0.9", "Space", "wait 1");
        Assert.True(jump.isGrounded);
        Assert.False(jump.IsActuallyOnPlatform());
    }

    [Fact]
    public void DoorExit_FInsideLocksControlFadesInAndLoadsTheLivingRoom()
    {
        FinishCorridorIntro();
        // F pressed away from the door does nothing. Inside the door area, F locks control and
        // fades the screen in, and the living room loads within 0.8 seconds.
        Play("F", "hold RightArrow 1.5", "wait 0.1");
        Assert.Equal("Corridor", Scene);

        Play("F", "wait 0.3");
        DoorExit door = Find<DoorExit>();
        Assert.False(Find<PlayerMovement>().enabled);
        Assert.True(door.fader.gameObject.activeSelf);
        Assert.InRange(door.fader.color.a, 0.3f, 0.6f);
        Play("wait 0.5");
        Assert.Equal("LivingRoom", Scene);
    }
}
