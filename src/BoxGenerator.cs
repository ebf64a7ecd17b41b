/*
 * Builds a fixed side-scrolling course of boxes grouped into levels, then answers position and
 * progress queries about it. CreateMap runs generateMap once. That pass lays boxes left to right,
 * makes the last box of each level a checkpoint in levelBox, and places food, pickups, traps and
 * flags. Its values come from getRandom, whose output depends only on its arguments, so every run
 * gives the same layout. The level index read in Awake decides where single-player play starts and
 * which levels still get pickups, while two-player play always uses levelBox[0] with flags hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxGenerator : MonoBehaviour
{
    public Box boxPrefab;
    public Flag flagPrefab;
    public Food foodPrefab;
    public float startOffset;
    int levelCount;
    int boxesPerLevel;
    public Color[] boxColors;
    public GameObject[] trapPrefabs;
    public int id=1;
    public int generateDirection=1;
    public int levelAmount = 100;
    public float maxHeight = 5;
    public float maxWidth = 2;
    public float maxSeparate = 3;
    int currentLevel;

    [HideInInspector]
    public List<Box> levelBox = new List<Box>();
    List<Box> boxes = new List<Box>();
    List<Flag> flags = new List<Flag>();
    bool generatedMap;

    public float minHeightOffset;
    public float minWidthOffset;
    void Awake()
    {
       // Gives 0 when nothing was saved; SetCurrentLevel writes the same key.
       currentLevel = PlayerPrefs.GetInt("CurrentLevel");
    }

    public Box GetCurrentLevelBox()
    {
        return levelBox[currentLevel];
    }
    public Box GetBox(int id)
    {
        return boxes[id];
    }

    public void GoToCurrentLevelPos()
    {
        // Two-player mode ignores saved progress and frames the box at index 0.
        CameraController.Instance.GoToLevelPos(id, levelBox[GamePlay.Instance.playerCount == 1? currentLevel : 0].transform.position.x);
    }

    public void CreateMap()
    {
        // The layout is built once per instance; later calls only toggle flag visibility.
        if (!generatedMap)
        {
            generateMap();
            generatedMap = true;
        }

        if (GamePlay.Instance.playerCount == 1)
        {
            EnableFlags(true);
        }
        else if (GamePlay.Instance.playerCount == 2)
        {
            EnableFlags(false);
        }
    }

    public void SetCurrentLevel(int lvl)
    {
        PlayerPrefs.SetInt("CurrentLevel", lvl);
        currentLevel = lvl;
    }

    public void CheckPassedLevel(Box box)
    {
        if (box.isCheckPoint)
            return;

        // A box not in the list gives -1, so the loop does nothing; otherwise the nearest earlier
        // checkpoint's level is saved.
        int id = boxes.IndexOf(box);
        
        for (int i = id-1; i >= 0; i--)
        {
            if (boxes[i].isCheckPoint)
            {
                SetCurrentLevel(boxes[i].lvl);
                break;
            }
        }
    }

    public int ChecPassedBoxes(Box box)
    {
        // Walks back from the previous box, raising both sides of each box not yet standing, and
        // stops at the first standing one. For example, two fallen boxes give diff 4 and a return
        // of 5, none gives 1, and box 0 gives 0. box.id works as an index into boxes because SetID
        // receives the list index.
        int diff = 0;
        if (box.id > 0)
        {
            for (int i = box.id-1; i >= 0 ; i--)
            {
                if (!boxes[i].GetStanding() )
                {
                    boxes[i].Standing(1);
                    boxes[i].Standing(2);
                    diff+= 2;
                }
                else
                {
                    break;
                } 
            }
            return diff>0? diff+1 : 1;
        }
        return 0;
    }

    public Vector2 GetCurrentLevelPos()
    {
        if (GamePlay.Instance.playerCount == 2)
        {
            return levelBox[0].GetSafePos();
        }
        else
        {
            return levelBox[currentLevel].GetSafePos();
        }
    }

    public Vector2 GetBoxPos(int id)
    {
        return boxes[id].GetSafePos();
    }

    void EnableFlags(bool enable)
    {
        for (int i = 0; i < flags.Count; i++)
        {
            flags[i].gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Work state shared across generateMap's loops; prevBox and prevScaleX carry the last placed
    /// box into the next placement.
    /// </summary>
    Box box, prevBox;
    Flag flag;
    Food food;
    GameObject trap;
    GameObject chongChongEat;
    GameObject bongBayEat;
 
    float posx;
    float scalex;
    float scaley;
    float prevScaleX, prevScaleY;
    float separate;
    float tempSX, tempSY;
    float tempSeparate;
    int floatingBoxID;
    int trapID;
    int trapStt;
    int nextTrapValue;
    void generateMap()
    {
        scalex = maxWidth;
        scaley = maxHeight;
        prevScaleX = scalex;
        separate = 0.5f;

        posx = startOffset;
        int levelN = 0;
        int foodCount = 0;
        // Offset starts put the first pickup of one kind on the 8th box and of the other on the
        // 28th, then each every 40 boxes.
        int chongChongEatCount = 32;
        int bongBayEatCount = 12;
        int trapCount = 0;
        boxCount = 0;

        boxesPerLevel = 2;
        // getRandom(3, 0) is 0, so the first trap is due after 3 qualifying boxes.
        nextTrapValue = 3 + getRandom(3, boxCount);
        levelBox[0].SetID(0, 0, this);
        for (int i = 0; i < levelAmount; i++)
        {
            levelN++;
            // Adds one box on every third level, so the first level has 3 boxes, capped at 10.
            if (i % 3 == 0)
                if (boxesPerLevel < 10)
                {
                    boxesPerLevel++;
                }
            // Base size shrinks each level but stays at least 1.2 wide and 1 high.
            scalex -= 0.025f;
            scaley -= 0.0125f;
            scalex = Mathf.Clamp(scalex, 1.2f, maxWidth);
            scaley = Mathf.Clamp(scaley, 1, maxHeight);

            // floatingBoxID only changes from level 4, so at level 3 box 0 floats from the field's
            // initial value. trapID cycles 0 to 2 from level 7, so trapPrefabs needs at least
            // three entries.
            if(levelN>=4)
            {
                floatingBoxID = boxesPerLevel/2;
                if(levelN>=7)
                {
                    trapID = levelN % 3;
                    trapStt = getRandom(boxesPerLevel, levelN);

                }
            }
            for (int j = 0; j < boxesPerLevel; j++)
            {
                tempSeparate = separate + getRandom(separate / 2, (i + 1) * (j + 1));
                tempSX = scalex + getRandom(scalex / 2, boxCount);
                tempSY = scaley + getRandom(scaley / 2, boxCount);
                // Advances by half the previous width, the gap and half the new width, so boxes
                // never overlap; widths 2 and 2 with a 0.5 gap move posx by 2.5.
                posx += prevScaleX / 2 + tempSeparate + tempSX / 2;
                box = Instantiate(boxPrefab, transform);
                // Raising by half the height rests each box's bottom on the generator's y.
                box.transform.position = new Vector2(generateDirection * posx, transform.position.y + tempSY / 2);
                box.transform.localScale = new Vector2(tempSX , tempSY);
                boxes.Add(box);
                box.SetID(boxCount, levelN, this);
                // getRandom(7, ...) yields 0 to 6, so boxColors needs at least seven entries.
                box.GetComponent<SpriteRenderer>().color = boxColors[getRandom(7, boxCount+levelN)];
                if (levelN >= 3)
                    if (j == floatingBoxID)
                        box.SetFloat(true);

                foodCount++;
                chongChongEatCount++;
                bongBayEatCount++;
                // Food goes on every fifth box, midway between it and the previous box and 1.75
                // above. Like the other pickups, it is placed only in levels beyond the saved one.
                if(foodCount==5)
                {
                    foodCount = 0;
                    if(levelN > currentLevel)
                    {
                        food = Instantiate(foodPrefab, transform);
                        food.transform.position = (prevBox.transform.position + box.transform.position) / 2 + new Vector3(0, 1.75f);
                    }
                }

                if(chongChongEatCount == 40)
                {
                    chongChongEatCount = 0;
                    if (levelN > currentLevel)
                    {
                        chongChongEat = Instantiate(GamePlay.Instance.chongChongEatPrefab, transform);
                        chongChongEat.transform.position = box.transform.position + new Vector3(0, box.transform.localScale.y / 2 + 3);
                    }
                }

                if (bongBayEatCount == 40)
                {
                    bongBayEatCount = 0;
                    if (levelN > currentLevel)
                    {
                        bongBayEat = Instantiate(GamePlay.Instance.bongBayEatPrefab, transform);
                        bongBayEat.transform.position = box.transform.position + new Vector3(0, box.transform.localScale.y / 2 + 3);
                    }
                }

                if (levelN>=3)
                {
                    // Only boxes at least 1.4 wide count toward the next trap, and a floating box
                    // delays it by one count.
                    if (box.transform.localScale.x >= 1.4f)
                    {
                        trapCount++;
                        if (box.floating)
                            nextTrapValue++;
                        if (trapCount==nextTrapValue)
                        {
                            trapCount = 0;
                            // The next trap comes after 2 to 6 qualifying boxes.
                            nextTrapValue = 2 + getRandom(5, boxCount);
                            trap = Instantiate(trapPrefabs[trapID]);
                            // Traps on the trap layer are parented to the box so they follow it;
                            // others stay under the generator.
                            if (trap.layer == GamePlay.Instance.trapLayer)
                            {
                                trap.transform.SetParent(box.transform);
                            }
                            else
                            {
                                trap.transform.SetParent(transform);
                            }
                            // Sits on the box top, shifted left or right by a third or a quarter
                            // of the box width.
                            trap.transform.position = box.transform.position + new Vector3((getRandom(2, levelN) == 0 ? 1 : -1) * box.transform.localScale.x / (getRandom(2, boxCount) + 3), box.transform.localScale.y / 2);
                        }
                    }
                }


                

                prevBox = box;

                // The last box of each level becomes its checkpoint with a visible label and, when
                // a flag prefab is set, a flag on top.
                if (j == boxesPerLevel - 1)
                {
                    box.SetCheckPoint(levelN);
                    box.text.gameObject.SetActive(true);
                    levelBox.Add(box);
                    if(flagPrefab)
                    {
                        flag = Instantiate(flagPrefab, (Vector2)box.transform.position + new Vector2(0, box.transform.localScale.y / 2), Quaternion.identity,transform);
                        flag.SetLevel(levelN);
                        flags.Add(flag);
                    }
                    
                }
                prevScaleX = tempSX;
                prevScaleY = tempSY;
                boxCount+= 1;
            }
            separate += 0.025f;
            // Gaps widen by 0.025 per level and stay within 0.25 to maxSeparate.
            separate = Mathf.Clamp(separate, 0.25f, maxSeparate);
        }
    }

    int boxCount;
    float currentMaxWidth;
    float currentMaxSeparate;
    float getRandom(float range, int id)
    {
        // Wraps 0.234 times id into [0, range), so equal arguments always give equal values; range
        // 0.25 and id 3 give 0.702 % 0.25 = 0.202.
        return (0.234f* id ) % range;
    }
    int getRandom(int range, int id)
    {
        // For example, getRandom(7, 10) is 3.
        return id % range;
    }

    float getWidth(int id)
    {
        // The width cap falls by 0.01 per id but stays at least 0.5.
        currentMaxWidth = maxWidth - (id * 0.01f);
        if (currentMaxWidth < 0.5f)
            currentMaxWidth = 0.5f;
        return widthOffset(id) % currentMaxWidth;
    }
    float widthOffset(int id)
    {
        return ((minWidthOffset + 0.123f * id) % (minHeightOffset)) +0.5f ;
    }
    
    float getSeparate(int id)
    {
        // The cap grows by id times 0.0123 on each call until it reaches maxSeparate, and the
        // result wraps into it.
        if (currentMaxSeparate < maxSeparate)
            currentMaxSeparate += (id * 0.0123f);
        return (id * 0.123f / 0.353f) % currentMaxSeparate;
    }
     int getBoxLevelOffset(int id)
    {
        return 3 + id;
    }
}
