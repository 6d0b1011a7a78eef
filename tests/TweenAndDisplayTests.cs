/*
 * Runs the tutorial hint and two tween sample scenes through simulated time and samples alpha,
 * position, rotation and scale at set moments. Waiting 1 minus Engine.FrameTime samples just
 * before the first second ends. A separate class checks DeviceDisplay's scale factor against
 * Screen.dpi.
 */
using System.Linq;
using DeviseDisplay;
using H.Games.Template.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The tweened jobs: the tutorial's fades and the two tween samples.</summary>
public class TweenTests : GameTest
{
    private static Transform Find(string name) => Object.FindObjectsOfType<Transform>().First(t => t.name == name);

    private static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.05f, $"{actual} is not {expected}");

    [Fact]
    public void TheTutorialFadesInThenLoopsOnUnscaledTimeAndFadesOutWhenTheGameStarts()
    {
        var tutorial = Object.FindObjectOfType<TutorialBehaviour>();
        var hint = tutorial.GetComponentInChildren<Text>();
        var animation = tutorial.GetComponent<Animation>();
        Assert.InRange(hint.color.a, 0.01f, 0.2f);
        // Pausing and still seeing the fade finish and the loop advance shows both run on unscaled
        // time.
        Host.Run("pause");
        Host.Wait(0.75f);
        Assert.Equal(2, hint.color.a, 3);
        Assert.True(animation.isPlaying);
        Assert.InRange(animation["TutorialLoop"].normalizedTime, 0.1f, 0.4f);
        Host.Run("resume");
        // After resuming, a tap starts the game and within 0.6 s the tutorial is deactivated with
        // alpha 0.
        Host.Run("tap");
        Host.Wait(0.6f);
        Assert.False(tutorial.gameObject.activeSelf);
        Assert.Equal(0, hint.color.a, 3);
    }

    [Fact]
    public void BasicsMovesBothCubesByTheOffsetAndBackForever()
    {
        Load(scene: "basics");
        Host.Wait(1 - Engine.FrameTime);
        Near(new Vector3(-2, 2), Find("cubeA").position);
        Near(new Vector3(0, 2), Find("cubeB").position);
        // A second later cubeA is back at the origin, and at 7.5 s cubeB sits at (1, 1), so the
        // back-and-forth keeps repeating.
        Host.Wait(1);
        Near(Vector3.zero, Find("cubeA").position);
        Host.Wait(5.5f);
        Near(new Vector3(1, 1), Find("cubeB").position);
    }

    [Fact]
    public void SequencesRisesTurnsThenFlattensWhileMovingRightAndYoyosFourTimes()
    {
        Load(scene: "sequences");
        var target = Find("target");
        Host.Wait(1 - Engine.FrameTime);
        Near(new Vector3(2, 2), target.position);
        Near(new Vector3(0, 135, 0), target.eulerAngles);
        Assert.Equal(1, target.localScale.y, 2);
        // Each yoyo leg takes a second: by 2 s the target is at (4, 2) flattened to 0.2, by 3 s
        // back at (2, 2).
        Host.Wait(1);
        Near(new Vector3(4, 2), target.position);
        Assert.Equal(0.2f, target.localScale.y, 2);
        Host.Wait(1);
        Near(new Vector3(2, 2), target.position);
        Assert.Equal(1, target.localScale.y, 2);
        Host.Wait(6);
        Near(Vector3.zero, target.position);
        Near(Vector3.zero, target.eulerAngles);
    }
}

public class DisplayTests
{
    [Fact]
    public void TheScaleFactorFollowsTheScreenDpi()
    {
        var dpi = Screen.dpi;
        // Screen.dpi is set to 320, expected to give a factor of 2, and restored in finally so
        // later tests see the old value.
        Screen.dpi = 320;
        try
        {
            Assert.Equal(2, DeviceDisplay.ScaleFactor);
        }
        finally
        {
            Screen.dpi = dpi;
        }
    }
}
