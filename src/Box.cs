using UnityEngine;

public class Box : MonoBehaviour
{
    public int id;
    public int lvl;
    public bool isCheckPoint;
    public bool floating;
    public TextMesh text;
    BoxGenerator generator;
    // One bit for each player who has stood on the box.
    int standing;

    public void SetID(int id, int lvl, BoxGenerator generator)
    {
        this.id = id;
        this.lvl = lvl;
        this.generator = generator;
    }

    public void SetCheckPoint(int lvl)
    {
        isCheckPoint = true;
        this.lvl = lvl;
        text.text = lvl.ToString();
    }

    public void SetFloat(bool floating)
    {
        this.floating = floating;
    }

    public void Standing(int player)
    {
        standing |= 1 << player;
    }

    public bool GetStanding()
    {
        return standing != 0;
    }

    // The middle of the box's top face, where a player stands.
    public Vector2 GetSafePos()
    {
        return new Vector2(transform.position.x, transform.position.y + transform.localScale.y / 2);
    }
}
