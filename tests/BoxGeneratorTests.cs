/*
 * Checks the generated track, pickups, flags, saving and scoring on the example's scene, whose
 * GamePlay.Start builds the map. Every test first writes the saved stage through StartGame, since
 * PlayerPrefs here is a file that outlives a run and placement depends on it. Results are read
 * back through Program.Parts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// One class, since GamePlay.Instance and the saved stage are shared.
public class BoxGeneratorTests
{
    static BoxGenerator StartGame(int players, int savedStage)
    {
        PlayerPrefs.SetInt("CurrentLevel", savedStage);
        return Program.BuildScene(players).boxGenerator;
    }

    /// <summary>
    /// A prefix match, so "Trap" covers objects named Trap 0, Trap 1 and Trap 2.
    /// </summary>
    static List<Transform> Named(BoxGenerator generator, string name)
    {
        return Program.Parts<Transform>(generator).Where(t => t.gameObject.name.StartsWith(name)).ToList();
    }

    [Fact]
    public void CreateMapBuildsTheStages()
    {
        BoxGenerator generator = StartGame(1, 0);
        List<Box> boxes = Program.Parts<Box>(generator);
        List<Flag> flags = Program.Parts<Flag>(generator);
        Assert.Equal(generator.levelAmount + 1, generator.levelBox.Count);
        for (int n = 1; n <= generator.levelAmount; n++)
        {
            List<Box> stage = boxes.Where(b => b.lvl == n).ToList();
            // Integer division: stages 1 to 3 have 3 boxes, 4 to 6 have 4, 7 to 9 have 5 and stage
            // 10 has 6, 42 in all.
            Assert.Equal(3 + (n - 1) / 3, stage.Count);
            Assert.Same(stage.Last(), generator.levelBox[n]);
            Assert.True(generator.levelBox[n].isCheckPoint && generator.levelBox[n].text.gameObject.activeSelf);
            Assert.Equal(n.ToString(), generator.levelBox[n].text.text);
            // Stages 1 and 2 have no floating box and each later stage exactly one, which the
            // check after the loop places first in stage 3.
            Assert.Equal(n < 3 ? 0 : 1, stage.Count(b => b.floating));
            Assert.Contains(flags, f => f.lvl == n && f.transform.position.x == stage.Last().transform.position.x);
        }
        Assert.True(boxes.First(b => b.lvl == 3).floating);
        for (int i = 0; i < boxes.Count; i++)
        {
            Assert.Equal(i, boxes[i].id);
            Assert.Same(boxes[i], generator.GetBox(i));
            Assert.Contains(boxes[i].GetComponent<SpriteRenderer>().color, generator.boxColors);
            // Each box's left edge lies right of the previous right edge: child order runs left to
            // right, with gaps.
            if (i > 0)
                Assert.True(boxes[i - 1].transform.position.x + boxes[i - 1].transform.localScale.x / 2 < boxes[i].transform.position.x - boxes[i].transform.localScale.x / 2);
        }
    }

    [Fact]
    public void PickupsOnlyBeyondTheSavedStageAndTrapsAttached()
    {
        BoxGenerator generator = StartGame(1, 0);
        Assert.Equal(8, Program.Parts<Food>(generator).Count);
        Assert.Single(Named(generator, "ChongChongEat"));
        Assert.Single(Named(generator, "BongBayEat"));
        foreach (Transform trap in Named(generator, "Trap"))
        {
            Assert.True(trap.position.x > generator.levelBox[2].transform.position.x);
            // Traps on trapLayer, which BuildScene gives only Trap 1, must sit on a box; the rest
            // hang directly from the generator.
            if (trap.gameObject.layer == GamePlay.Instance.trapLayer)
                Assert.NotNull(trap.parent.GetComponent<Box>());
            else
                Assert.Same(generator.transform, trap.parent);
        }
        Assert.Equal(2, Named(generator, "Trap").Count(t => t.gameObject.layer == GamePlay.Instance.trapLayer));

        generator = StartGame(1, 5);
        // Rebuilt from saved stage 5: the ChongChongEat vanishes while the BongBayEat stays, and
        // food moves wholly past that checkpoint.
        float lastSaved = generator.levelBox[5].transform.position.x;
        Assert.All(Program.Parts<Food>(generator), f => Assert.True(f.transform.position.x > lastSaved));
        Assert.Empty(Named(generator, "ChongChongEat"));
        Assert.Single(Named(generator, "BongBayEat"));
    }

    [Fact]
    public void FlagsFollowThePlayerCount()
    {
        BoxGenerator generator = StartGame(1, 0);
        int parts = Program.Parts<Transform>(generator).Count;
        Assert.All(Program.Parts<Flag>(generator), f => Assert.True(f.gameObject.activeSelf));
        GamePlay.Instance.playerCount = 2;
        // Rebuilding for two players hides every flag, yet the object count and levelBox size stay
        // put, so the old map is not kept alongside.
        generator.CreateMap();
        Assert.All(Program.Parts<Flag>(generator), f => Assert.False(f.gameObject.activeSelf));
        Assert.Equal(parts, Program.Parts<Transform>(generator).Count);
        Assert.Equal(generator.levelAmount + 1, generator.levelBox.Count);
    }

    [Fact]
    public void TheReachedStageIsSavedAndLoaded()
    {
        BoxGenerator generator = StartGame(1, 4);
        Assert.Same(generator.levelBox[4], generator.GetCurrentLevelBox());
        // The first box of stage 6 lies beyond checkpoint 5, and landing there raises the saved
        // stage from 4 to 5.
        generator.CheckPassedLevel(Program.Parts<Box>(generator).First(b => b.lvl == 6));
        Assert.Equal(5, PlayerPrefs.GetInt("CurrentLevel"));
        generator.CheckPassedLevel(generator.levelBox[7]);
        Assert.Equal(5, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Same(generator.levelBox[5], generator.GetCurrentLevelBox());
        generator = Program.BuildScene(1).boxGenerator;
        Assert.Same(generator.levelBox[5], generator.GetCurrentLevelBox());
    }

    [Fact]
    public void SkippedBoxesAreScoredAndMarked()
    {
        BoxGenerator generator = StartGame(1, 0);
        int Land(int id)
        {
            generator.GetBox(id).Standing(1);
            return generator.ChecPassedBoxes(generator.GetBox(id));
        }
        Assert.Equal(5, Land(2));
        Assert.Equal(7, Land(6));
        Assert.Equal(1, Land(7));
        // Only boxes 2, 6 and 7 were landed on, yet every box from 0 to 7 counts as stood on, so
        // scoring marks the boxes passed.
        Assert.All(Enumerable.Range(0, 8), i => Assert.True(generator.GetBox(i).GetStanding()));
        Assert.False(generator.GetBox(8).GetStanding());
        Assert.Equal(0, generator.ChecPassedBoxes(generator.GetBox(0)));
    }

    [Fact]
    public void PositionsAndCameraFollowTheSavedStage()
    {
        BoxGenerator generator = StartGame(1, 3);
        Transform checkpoint = generator.levelBox[3].transform;
        Assert.Equal(new Vector2(checkpoint.position.x, checkpoint.position.y + checkpoint.localScale.y / 2), generator.GetCurrentLevelPos());
        // Only x follows the checkpoint; y 0 and z -10 remain from BuildScene, since GoToLevelPos
        // keeps them.
        Assert.Equal(new Vector3(checkpoint.position.x, 0, -10), CameraController.Instance.transform.position);
        Assert.Equal(generator.GetBox(9).GetSafePos(), generator.GetBoxPos(9));

        // With two players the saved stage 3 is ignored: start and camera go to the stage 0 box.
        generator = StartGame(2, 3);
        Assert.Equal(generator.levelBox[0].GetSafePos(), generator.GetCurrentLevelPos());
        Assert.Equal(generator.levelBox[0].transform.position.x, CameraController.Instance.transform.position.x);
    }
}
