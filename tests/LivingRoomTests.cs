/*
 * Drives the living-room scenes with scripted input and checks scene state. It covers the opening
 * pan and monster reveal, the sanity bar and hearts, the bite trigger, the panic calm-down word,
 * the lava imagination world, the hug tutorial, and camera and depth scaling. Each test loads a
 * scene, then alternates Play steps (keys, holds, waits, calls) with Until polls and assertions on
 * component fields. FinishReveal is the shared preamble, ending when the player is back in control
 * at speed 0.8, and Panic builds on it by emptying sanity. The fixed waits bracket timed effects,
 * so an assertion made right after a wait depends on the durations the scene's components use.
 */
using LivingRoom;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The living room.</summary>
public class LivingRoomTests : GameTest
{
    /// <summary>
    /// Expression-bodied, so Find runs on every access instead of caching a DialogueManager from a
    /// scene that has since been reloaded.
    /// </summary>
    private static DialogueManager Home => Find<DialogueManager>();

    /// <summary>Plays the father reveal up to the sneaking part.</summary>
    private static void FinishReveal(string scene = "LivingRoom")
    {
        // The scene parameter lets the demo scene, which replays the same reveal, reuse this
        // preamble.
        Load(scene);
        Play("wait 0.1");
        // Two lines come in sequence, one before the swap to the monster and one after, and each
        // is closed with two Space presses.
        Until(() => Home.dialogueBox.activeSelf);
        Play("Space Space");
        Until(() => Home.dialogueBox.activeSelf);
        Play("Space Space");
        // Speed 0.8 marks the end of the reveal, matching the last assertion of the intro test,
        // where sneaking control returns at that speed.
        Until(() => Find<PlayerMovement>().speed == 0.8f);
    }

    /// <summary>Empties sanity and plays up to the calm-down letters.</summary>
    private static CalmDownManager Panic()
    {
        FinishReveal();
        // Draining 100 from the post-reveal sanity empties the bar, and a dialogue then opens
        // before the calm-down letters appear.
        PlayerStatsUI.Instance.DecreaseSanity(100f);
        Until(() => Home.dialogueBox.activeSelf);
        // Closing that dialogue starts the calm-down challenge, so the returned manager is already
        // active when callers get it.
        Play("Space Space");
        return Find<CalmDownManager>();
    }

    [Fact]
    public void LivingRoomIntro_PansToTheFather_RevealsTheMonster_ThenGivesSneakingControl()
    {
        Load("LivingRoom");
        LivingRoomIntro intro = Find<LivingRoomIntro>();
        Play("wait 0.1");
        // -0.686 is the camera's left limit, the value it clamps to when walking left in the
        // camera test, so the pan starts there with follow and movement both off.
        Assert.Equal(-0.686f, intro.mainCamera.transform.position.x, 0.01f);
        Assert.False(intro.followScript.enabled);
        Assert.False(intro.playerMove.enabled);

        // The camera first pans past 2.34, close to the right limit of 2.343; by the time the
        // first line is shown it has come back to the left limit.
        Until(() => intro.mainCamera.transform.position.x > 2.34f);
        Until(() => Home.dialogueBox.activeSelf);
        Assert.Equal(-0.686f, intro.mainCamera.transform.position.x, 0.01f);
        Assert.Equal("Uh-oh... this isn’t good. That’s not our dad anymore, Annelin... that’s a monster!", Home.textDisplay.text);
        // The human father is still shown during the first line; the swap to the monster happens
        // only after that line is dismissed.
        Assert.True(intro.fatherHuman.activeSelf);

        Play("Space Space");
        Until(() => Home.dialogueBox.activeSelf);
        Assert.False(intro.fatherHuman.activeSelf);
        Assert.True(intro.fatherMonster.activeSelf);
        // The second line is shown with the camera back on the monster's side, at the right limit.
        Assert.Equal(2.343f, intro.mainCamera.transform.position.x, 0.01f);

        Play("Space Space");
        // Dismissing the second line restores follow, zoom and movement together, returns the
        // camera to the left limit and sets the sneaking speed of 0.8.
        Until(() => intro.followScript.enabled);
        Assert.True(intro.playerMove.enabled);
        Assert.Equal(-0.686f, intro.mainCamera.transform.position.x, 0.01f);
        Assert.True(intro.followScript.enabled);
        Assert.True(intro.zoomScript.enabled);
        Assert.Equal(0.8f, intro.playerMove.speed);
    }

    [Fact]
    public void LivingRoomController_SameReveal_ThenOneBiteLoadsTheEndOfTheDemo()
    {
        Load("LivingRoomDemo");
        LivingRoomController controller = Find<LivingRoomController>();
        // The early StartBiteSequence call, made while the intro is still running, must have no
        // effect: the Bite trigger stays unset.
        Play("wait 0.1", "call LivingRoomController StartBiteSequence");
        Assert.False(controller.monsterAnimator.GetBool("Bite"));
        Until(() => Home.dialogueBox.activeSelf);
        Assert.Equal(-0.686f, controller.mainCamera.transform.position.x, 0.01f);
        Play("Space Space");
        Until(() => Home.dialogueBox.activeSelf);
        Assert.True(controller.fatherMonster.activeSelf);
        Play("Space Space");
        Until(() => controller.playerMove.speed == 0.8f);
        Assert.True(controller.playerMove.enabled);

        // Once control is back, a single call sets the Bite trigger, starts the sound and disables
        // movement.
        Play("call LivingRoomController StartBiteSequence");
        Assert.True(controller.monsterAnimator.GetBool("Bite"));
        Assert.True(controller.audioSource.isPlaying);
        Assert.False(controller.playerMove.enabled);
        // The trigger is reset by hand so that the next assertion can show a second call does not
        // set it again.
        controller.monsterAnimator.ResetTrigger("Bite");
        Play("call LivingRoomController StartBiteSequence");
        Assert.False(controller.monsterAnimator.GetBool("Bite"));
        // The end scene loads between 2.4 and 2.6 seconds after the bite.
        Play("wait 2.4");
        Assert.Equal("LivingRoomDemo", Scene);
        Play("wait 0.2");
        Assert.Equal("EndOfTheDemo", Scene);
    }

    [Fact]
    public void PlayerStatsUI_DrainsTheBar_LoseLifeFlashesTheHeart_EmptySanityStartsTheBite()
    {
        FinishReveal();
        PlayerStatsUI stats = PlayerStatsUI.Instance;
        float before = stats.currentSanity;
        // Two seconds of play drain about 1 point, roughly 0.5 sanity per second, and the fill
        // amount tracks sanity divided by 100.
        Play("wait 2");
        Assert.Equal(before - 1f, stats.currentSanity, 0.05f);
        Assert.Equal(stats.currentSanity / 100f, stats.sanityFillImage.fillAmount, 0.0001f);

        // Losing a life from 3 leaves 2, puts the damaged sprite on heart index 2 and refills
        // sanity to 100.
        stats.LoseLife();
        Assert.Equal(2, stats.currentHealth);
        Assert.Same(stats.ui2Damaged, stats.heartImages[2].sprite);
        Assert.Equal(100f, stats.currentSanity);
        // The heart is hidden within 0.1 s and shown again by 2.2 s, so it blinks while the flash
        // runs.
        Play("wait 0.1");
        Assert.False(stats.heartImages[2].enabled);
        Play("wait 2.1");
        Assert.True(stats.heartImages[2].enabled);

        // Overdrawing by 150 leaves the fill at 0 rather than below it. An empty bar then fades to
        // black and puts the player at (-1.5, -0.6), the same point the panic test respawns at.
        stats.DecreaseSanity(150f);
        Assert.Equal(0f, stats.sanityFillImage.fillAmount);
        Until(() => Find<LivingRoomIntro>().fadeCanvasGroup.alpha >= 1f);
        Play("wait 0.1");
        Assert.Equal(new Vector2(-1.5f, -0.6f), (Vector2)Player.position);
    }

    [Fact]
    public void PlayerStatsUI_NoDrainInTheTutorial_LossDuringTheFlashIgnored_LastLifeReloadsTheScene()
    {
        FinishReveal();
        PlayerStatsUI stats = PlayerStatsUI.Instance;
        // With isTutorial set, neither the timed drain nor a direct DecreaseSanity call changes
        // the value.
        stats.isTutorial = true;
        float before = stats.currentSanity;
        stats.DecreaseSanity(10f);
        Play("wait 1");
        Assert.Equal(before, stats.currentSanity);

        // The second LoseLife lands inside the flash started by the first, so only one life is
        // lost.
        stats.LoseLife();
        stats.LoseLife();
        Assert.Equal(2, stats.currentHealth);
        // After each 2.1 s wait the flash is over, so the next loss counts: 2 to 1, then 1 to 0.
        Play("wait 2.1");
        stats.LoseLife();
        Play("wait 2.1");
        stats.LoseLife();
        Assert.Equal(0, stats.currentHealth);
        Play("wait 0.1");
        // At zero health the same scene reloads, with a new PlayerStatsUI instance back at 3
        // health.
        Assert.Equal("LivingRoom", Scene);
        Assert.NotSame(stats, PlayerStatsUI.Instance);
        Assert.Equal(3, PlayerStatsUI.Instance.currentHealth);
    }

    [Fact]
    public void PlayerDamageEffect_FlashesAtHalfAlphaForTheDuration_IgnoringHitsMeanwhile()
    {
        FinishReveal();
        PlayerDamageEffect effect = PlayerDamageEffect.Instance;
        SpriteRenderer sprite = effect.GetComponent<SpriteRenderer>();

        // A hit sets invincibility and half alpha at once, and the alpha is back to full within
        // 0.2 s.
        effect.TakeDamageEffect();
        Assert.True(effect.IsInvincible);
        Assert.Equal(0.5f, sprite.color.a);
        Play("wait 0.2");
        Assert.Equal(1f, sprite.color.a);

        // The second hit comes 1.1 s after the first. Invincibility is already off at 1.8 s, only
        // 0.7 s later, so that second hit did not start a fresh effect.
        Play("wait 0.9");
        effect.TakeDamageEffect();
        Play("wait 0.7");
        Assert.False(effect.IsInvincible);
        Assert.Equal(1f, sprite.color.a);
    }

    [Fact]
    public void BiteTrigger_AGroundedPlayerInsideLoses30Sanity_WithTheBiteAndTheFlash()
    {
        FinishReveal();
        PlayerStatsUI stats = PlayerStatsUI.Instance;
        // 3.5 s of walking right stops just short of the monster, and the next half second walks
        // into the bite zone.
        Play("hold RightArrow 3.5");
        float before = stats.currentSanity;
        Play("hold RightArrow 0.5");

        // The loss is measured over that last half second only, so the slow drain stays inside the
        // 0.5 tolerance.
        Assert.Equal(before - 30f, stats.currentSanity, 0.5f);
        Assert.True(Find<LivingRoomIntro>().monsterAnimator.GetBool("Bite"));
        Assert.True(Find<LivingRoomIntro>().sfxSource.isPlaying);
        Assert.True(PlayerDamageEffect.Instance.IsInvincible);
        // The logged message is matched exactly, so changing its text breaks this assertion.
        Assert.Contains("Контакт с монстром на полу! Минус 30 рассудка.", logs);
    }

    [Fact]
    public void BiteTrigger_NoBiteInTheSafeZone_InTheAir_OnAPlatform_OrWhileInvincible()
    {
        FinishReveal();
        PlayerStatsUI stats = PlayerStatsUI.Instance;
        BiteTrigger bite = Find<BiteTrigger>();
        Transform door = bite.safeZonePoint;
        // Moving the safe-zone point onto the monster puts the whole approach inside the safe
        // zone, so only the slow drain applies, less than 3 over 5 s.
        bite.safeZonePoint = Find<MonsterAI>().transform;
        float start = stats.currentSanity;
        Play("hold RightArrow 4", "wait 1");
        Assert.True(stats.currentSanity > start - 3f);

        Play("hold LeftArrow 0.5");
        // With the door point restored, a table placed at x 2 is jumped onto with Space, and
        // standing on it counts as a platform, so there is no bite.
        bite.safeZonePoint = door;
        Obj("Table").transform.position = new Vector3(2f, -0.6f, 0f);
        Play("Space", "hold RightArrow 0.5", "wait 2");
        Assert.True(Find<PlayerFakeJump>().IsActuallyOnPlatform());
        Assert.True(stats.currentSanity > start - 5f);

        // Walking on off the table inside the zone costs one bite of 30 plus a few points of
        // drain, which is why the lower bound is 37.
        Play("hold RightArrow 0.6", "wait 1");
        Assert.InRange(stats.currentSanity, start - 37f, start - 30f);
    }

    [Fact]
    public void Panic_RespawnsInThePanicPose_TypingTheWordCalmsHerDown()
    {
        CalmDownManager calm = Panic();
        // After the empty-bar fade the player is back at (-1.5, -0.6) in the panic pose.
        Assert.Equal(new Vector2(-1.5f, -0.6f), (Vector2)Player.position);
        Assert.True(Find<PlayerMovement>().animator.GetBool("isPanicking"));
        Assert.True(calm.isActive);
        // The word has four letters, laid out symmetrically: the first is at x -112.76 and the
        // last at x 112.76, both at y 41.04.
        Assert.Equal(4, calm.container.childCount);
        Transform first = calm.container.GetChild(0);
        Assert.Equal("S", first.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(-112.76f, first.localPosition.x, 0.01f);
        Assert.Equal(41.04f, first.localPosition.y, 0.01f);
        Assert.Equal(112.76f, calm.container.GetChild(3).localPosition.x, 0.01f);

        Play("S");
        // A correct letter turns green, shown as colour (0.3, 1, 0.3).
        Assert.Equal(new Color(0.3f, 1f, 0.3f), first.GetComponent<TextMeshProUGUI>().color);
        // Sanity is set to 40 before the word is finished, so reading 100 afterwards proves that
        // completion refills it.
        PlayerStatsUI.Instance.currentSanity = 40f;
        Play("A F E", "wait 0.1");
        Assert.False(calm.isActive);
        Assert.Equal(0, calm.container.childCount);
        // Completion clears the letters, ends the panic pose and refills sanity to 100.
        Assert.Equal(100f, PlayerStatsUI.Instance.currentSanity, 0.1f);
        Assert.False(Find<PlayerMovement>().animator.GetBool("isPanicking"));

        // A follow-up dialogue opens, and after its three lines are closed, movement is enabled
        // again.
        Until(() => Home.dialogueBox.activeSelf);
        Assert.Equal("We need to get past that monster somehow... oh, I’ve got it!", Home.textDisplay.text);
        Play("Space Space", "Space Space", "Space Space");
        Assert.True(Find<PlayerMovement>().enabled);
    }

    [Fact]
    public void CalmDown_WrongLettersIgnored_TimeOutLosesALifeAndTheStoryGoesOn()
    {
        CalmDownManager calm = Panic();
        TextMeshProUGUI first = calm.container.GetChild(0).GetComponent<TextMeshProUGUI>();
        // A letter typed out of order and a letter outside the word are both ignored: the first
        // letter stays white and the challenge stays active.
        Play("A X", "wait 0.1");
        Assert.Equal(Color.white, first.color);
        Assert.True(calm.isActive);

        // Leaving the word unfinished for 5 s times it out, costs one life and still leads to the
        // same follow-up line as success.
        Play("wait 5");
        Assert.False(calm.isActive);
        Assert.Equal(2, PlayerStatsUI.Instance.currentHealth);
        Until(() => Home.dialogueBox.activeSelf);
        Assert.Equal("We need to get past that monster somehow... oh, I’ve got it!", Home.textDisplay.text);
    }

    [Fact]
    public void LavaWorld_IOnTheCabinet_ShowsLavaAndTheLine_TheMonsterChases_LavaTakesALife()
    {
        FinishReveal();
        ImaginationManager imagination = ImaginationManager.Instance;
        Play("I", "hold RightArrow 1.8", "wait 0.1");
        Assert.False(imagination.lavaObject.activeSelf);

        Play("Space", "wait 1", "I");
        Assert.True(imagination.lavaObject.activeSelf);
        Assert.False(Find<PlayerMovement>().enabled);
        Until(() => Home.dialogueBox.activeSelf);
        Assert.Equal("Whoa... the floor turned into lava! Careful - don’t fall, you’ll get hurt!", Home.textDisplay.text);

        MonsterAI monster = imagination.monster.GetComponent<MonsterAI>();
        float monsterX = monster.transform.position.x;
        // The monster holds still while that line is shown. Once the line is closed it chases at
        // smoothSpeed 7 and ends within 0.2 units to the player's right.
        Play("wait 1");
        Assert.Equal(monsterX, monster.transform.position.x);
        Play("Space Space", "wait 0.5");
        Assert.Equal(7f, monster.smoothSpeed);
        Assert.InRange(monster.transform.position.x, Player.position.x, Player.position.x + 0.2f);
        Assert.Equal(3, PlayerStatsUI.Instance.currentHealth);

        // Dropping down off the cabinet with DownArrow into the lava costs one life.
        Play("hold DownArrow 0.5", "wait 0.5");
        Assert.Equal(2, PlayerStatsUI.Instance.currentHealth);

        // TriggerMonsterWarning can also be called directly, and it shows the warning line.
        imagination.TriggerMonsterWarning();
        Assert.Equal("Wait for the right moment, then jump onto the table - don’t let the monster catch you. It’s faster now!", Home.textDisplay.text);
    }

    [Fact]
    public void LavaWorld_ASecondIIgnored()
    {
        FinishReveal();
        Play("hold RightArrow 1.8", "Space", "wait 1", "I");
        Until(() => Home.dialogueBox.activeSelf);
        Play("Space Space", "wait 0.5", "I", "wait 1");
        Assert.False(Home.dialogueBox.activeSelf);
        Assert.True(Find<PlayerMovement>().enabled);
    }

    [Fact]
    public void WorldTransitionManager_SwapsTheWorldsBehindTheFullFlash_AndTellsTheMonster()
    {
        FinishReveal("LivingRoomDemo");
        WorldTransitionManager worlds = Find<WorldTransitionManager>();
        Transform monster = Find<MonsterAI>().transform;
        // Forcing an exit while already in the normal world leaves that world active and the flash
        // clear.
        Play("call WorldTransition ForceExitLava", "wait 1");
        Assert.True(worlds.normalWorld.activeSelf);
        Assert.Equal(0f, worlds.flashCanvasGroup.alpha);

        Play("I", "wait 0.2");
        Assert.InRange(worlds.flashCanvasGroup.alpha, 0.5f, 0.99f);
        Assert.True(worlds.normalWorld.activeSelf);
        // 0.2 s later the flash is full and the worlds have swapped behind it, with the monster
        // now left of x 2.343.
        Play("I", "wait 0.2");
        Assert.False(worlds.normalWorld.activeSelf);
        Assert.True(worlds.imaginationWorld.activeSelf);
        Assert.Equal(1f, worlds.flashCanvasGroup.alpha);
        Assert.True(monster.position.x < 2.343f);

        Until(() => worlds.flashCanvasGroup.alpha == 0f);
        // After the flash clears, the forced exit swaps back, and the monster then stays where it
        // is.
        Play("wait 0.1", "call WorldTransition ForceExitLava");
        Until(() => worlds.normalWorld.activeSelf);
        float x = monster.position.x;
        Play("wait 1");
        Assert.Equal(x, monster.position.x);
        Assert.False(worlds.imaginationWorld.activeSelf);
    }

    [Fact]
    public void HugTutorial_HoldingXRefillsSanity_ThenTheDoorPromptAndFLoadsTheStreet()
    {
        FinishReveal();
        HugTutorialManager hug = HugTutorialManager.Instance;
        // Starting the tutorial sets sanity to 30 and opens the first line; F does nothing yet, so
        // the final fade stays clear.
        Play("call HugTutorial StartHugTutorial");
        Assert.Equal(30f, PlayerStatsUI.Instance.currentSanity);
        Assert.Equal("You did great! But I see that you're very upset and nervous.", Home.textDisplay.text);
        Play("F", "wait 0.5");
        Assert.Equal(0f, hug.finalFadeScreen.alpha);

        // Holding X after the three lines starts the hug pose with movement off. Sanity rises from
        // 30 to about 55 in 1 s, about 25 per second.
        Play("Space Space", "Space Space", "Space Space", "hold X 1");
        Assert.True(Find<PlayerMovement>().animator.GetBool("isHugging"));
        Assert.False(Find<PlayerMovement>().enabled);
        Assert.Equal(55f, PlayerStatsUI.Instance.currentSanity, 0.5f);

        // Three more seconds would pass 100, but the value stops at exactly 100, and the hug then
        // ends with the thank-you line.
        Play("hold X 3");
        Assert.Equal(100f, PlayerStatsUI.Instance.currentSanity);
        Until(() => Home.dialogueBox.activeSelf);
        Assert.False(Find<PlayerMovement>().animator.GetBool("isHugging"));
        Assert.Equal("I feel much better now! Thank you for the hug.", Home.textDisplay.text);
        Play("Space Space", "Space Space");
        Assert.True(hug.doorPrompt.activeSelf);

        // F at the door prompt disables movement and starts the final fade, part way through at 1
        // s; Street loads within 2.2 s.
        Play("F", "wait 1");
        Assert.False(Find<PlayerMovement>().enabled);
        Assert.InRange(hug.finalFadeScreen.alpha, 0.5f, 0.9f);
        Play("wait 1.2");
        Assert.Equal("Street", Scene);
    }

    [Fact]
    public void HugTutorial_AnUnknownNextSceneOnlyLogsAndStaysBlack()
    {
        FinishReveal();
        HugTutorialManager hug = HugTutorialManager.Instance;
        // With an unknown scene name, the fade still reaches full black, the scene stays loaded
        // and the log names the missing scene.
        hug.nextSceneName = "Nowhere";
        hug.StartHugTutorial();
        Play("Space Space", "Space Space", "Space Space", "hold X 3.5");
        Until(() => Home.dialogueBox.activeSelf);
        Play("Space Space", "Space Space", "F", "wait 3");
        Assert.Equal("LivingRoom", Scene);
        Assert.Equal(1f, hug.finalFadeScreen.alpha);
        Assert.Contains("HugTutorialManager: сцена не найдена или не включена в Build Settings: Nowhere", logs);
    }

    [Fact]
    public void Camera_FollowsXWithinLimits_ZoomsBelowTheBaseline_SpriteScalesWithDepthKeepingItsFacing()
    {
        FinishReveal();
        Camera camera = Camera.main;
        Transform sprite = Find<DepthScaling>().playerSpriteTransform;
        // Walking left pins the camera at the left limit, x -0.686 and y 0.157, where the sprite's
        // x scale is 3.561541.
        Play("hold LeftArrow 1");
        Assert.Equal(-0.686f, camera.transform.position.x, 0.001f);
        Assert.Equal(0.157f, camera.transform.position.y, 0.001f);
        Assert.Equal(3.561541f, sprite.localScale.x, 0.001f);

        // The x scale is flipped by hand to show that depth scaling keeps the sign, and so the
        // facing, while it changes the size.
        sprite.localScale = new Vector3(-sprite.localScale.x, sprite.localScale.y, 1f);
        // Moving below the baseline zooms in to size 1.2 and scales the sprite by 1.04, with the
        // sign kept.
        Play("hold DownArrow 0.5", "wait 2");
        Assert.Equal(1.2f, camera.orthographicSize, 0.01f);
        Assert.Equal(-3.561541f * 1.04f, sprite.localScale.x, 0.001f);
        Assert.Equal(6.677889f * 1.04f, sprite.localScale.y, 0.001f);

        // Moving back up gives size 1.38662 and a y scale of 0.98 times the base.
        Play("hold UpArrow 1", "wait 2");
        Assert.Equal(1.38662f, camera.orthographicSize, 0.01f);
        Assert.Equal(6.677889f * 0.98f, sprite.localScale.y, 0.001f);

        // Six seconds of walking right reach the right limit, 2.343.
        Play("hold RightArrow 6");
        Assert.Equal(2.343f, camera.transform.position.x, 0.001f);
    }
}
