/*
 * Builds a scene from hand-made prefabs, prints what the generator made of it, then replays player
 * 1 landing on the boxes named on the command line. BuildScene hands every prefab, colour and
 * count to GamePlay and the BoxGenerator before sending Start, because Start has the generator
 * build the map from them. Parts reads the result back from the generator's hierarchy, both for
 * the printout and for the tests.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// Plays Unity's part over the stand-in: builds the scene, lets Awake and Start run, then makes the
// calls that the game's other scripts make when player 1 lands on a box.
public static class Program
{
    public static GamePlay BuildScene(int playerCount)
    {
        // AddComponent runs Awake at once, setting GamePlay.Instance before the generator exists.
        GamePlay gamePlay = new GameObject("GamePlay").AddComponent<GamePlay>();
        gamePlay.playerCount = playerCount;
        gamePlay.chongChongEatPrefab = new GameObject("ChongChongEat");
        gamePlay.bongBayEatPrefab = new GameObject("BongBayEat");
        gamePlay.trapLayer = 8;
        // Its Awake sets CameraController.Instance; the y of 0 and z of -10 stay, since
        // GoToLevelPos changes only x.
        new GameObject("Camera").AddComponent<CameraController>().transform.position = new Vector3(0, 0, -10);

        Box boxPrefab = new GameObject("Box").AddComponent<Box>();
        boxPrefab.gameObject.AddComponent<SpriteRenderer>();
        boxPrefab.text = new GameObject("Label").AddComponent<TextMesh>();
        boxPrefab.text.transform.SetParent(boxPrefab.transform);
        boxPrefab.text.gameObject.SetActive(false);

        BoxGenerator generator = new GameObject("BoxGenerator").AddComponent<BoxGenerator>();
        generator.boxPrefab = boxPrefab;
        generator.flagPrefab = new GameObject("Flag").AddComponent<Flag>();
        generator.foodPrefab = new GameObject("Food").AddComponent<Food>();
        generator.boxColors = new Color[] { new Color(1, 0, 0), new Color(1, 0.5f, 0), new Color(1, 1, 0), new Color(0, 1, 0), new Color(0, 1, 1), new Color(0, 0, 1), new Color(1, 0, 1) };
        generator.trapPrefabs = new GameObject[] { new GameObject("Trap 0"), new GameObject("Trap 1"), new GameObject("Trap 2") };
        // Only Trap 1 copies carry trapLayer; the tests expect those on a box and the rest on the
        // generator.
        generator.trapPrefabs[1].layer = gamePlay.trapLayer;
        generator.levelAmount = 10;
        // The stage 0 box stands with its bottom at the generator's position.
        Box start = UnityEngine.Object.Instantiate(boxPrefab);
        // With a maxHeight of 4, for example, the centre is at y 2 and the box spans y 0 to 4.
        start.transform.position = new Vector2(0, generator.maxHeight / 2);
        start.transform.localScale = new Vector2(generator.maxWidth, generator.maxHeight);
        generator.levelBox.Add(start);
        gamePlay.boxGenerator = generator;

        // SendMessage finds GamePlay's private Start by reflection; it must come last, after every
        // field above is set.
        gamePlay.gameObject.SendMessage("Start");
        return gamePlay;
    }

    // The T components of the generator's children and theirs: the track's boxes in order, flags,
    // pickups and traps.
    public static List<T> Parts<T>(BoxGenerator generator)
    {
        // Each child comes before its own children, and only two levels are searched; objects
        // without a T give null and are dropped.
        return generator.transform.Cast<Transform>().SelectMany(t => t.Cast<Transform>().Prepend(t)).Select(t => t.GetComponent<T>()).Where(c => c != null).ToList();
    }

    static int Main(string[] args)
    {
        // Unparsable ids become -1 so the range check below rejects them: arguments 1 4 x give ids
        // 4 and -1, hence the usage text.
        List<int> ids = args.Skip(1).Select(a => int.TryParse(a, out int id) ? id : -1).ToList();
        if (args.Length == 0 || !int.TryParse(args[0], out int players) || players < 1 || players > 2)
            return Usage();
        BoxGenerator generator = BuildScene(players).boxGenerator;
        List<Transform> parts = Parts<Transform>(generator);
        List<Box> boxes = Parts<Box>(generator);
        List<Flag> flags = Parts<Flag>(generator);
        if (ids.Any(id => id < 0 || id >= boxes.Count))
            return Usage();

        Console.WriteLine($"stage 0: box at {(Vector2)generator.levelBox[0].transform.position}");
        foreach (IGrouping<int, Box> stage in boxes.GroupBy(b => b.lvl))
        {
            Console.WriteLine($"stage {stage.Key}:");
            foreach (Box box in stage)
            {
                Console.Write($"  box {box.id} at {(Vector2)box.transform.position} size {(Vector2)box.transform.localScale}{(box.floating ? " floating" : "")}");
                Console.WriteLine(box.isCheckPoint ? $" checkpoint \"{box.text.text}\", flag {(flags.First(f => f.lvl == box.lvl).gameObject.activeSelf ? "shown" : "hidden")}" : "");
            }
        }
        foreach (Transform t in parts.Where(t => t.gameObject.name == "Food" || t.gameObject.name.EndsWith("Eat")))
            Console.WriteLine($"{t.gameObject.name} at {(Vector2)t.position}");
        foreach (Transform t in parts.Where(t => t.gameObject.name.StartsWith("Trap")))
            Console.WriteLine($"{t.gameObject.name} at {(Vector2)t.position} on {(t.parent.GetComponent<Box>() ? "box " + t.parent.GetComponent<Box>().id : "the generator")}");
        Console.WriteLine($"camera x: {CameraController.Instance.transform.position.x:F2}");

        foreach (int id in ids)
        {
            Box box = generator.GetBox(id);
            // Player 1 sets the value 2 (1 << 1) in the box's mask; the mark comes before scoring,
            // as in the tests.
            box.Standing(1);
            int points = generator.ChecPassedBoxes(box);
            generator.CheckPassedLevel(box);
            // The saved stage is read back from the PlayerPrefs file, so it also carries into the
            // next run.
            Console.WriteLine($"player 1 lands on box {id}: {points} points, saved stage {PlayerPrefs.GetInt("CurrentLevel")}, start at {generator.GetCurrentLevelPos()}");
        }
        return 0;
    }

    static int Usage()
    {
        Console.WriteLine("usage: dotnet run --project example -- PLAYERS(1 or 2) [BOX_ID...]");
        return 1;
    }
}
