/*
 * Records which stage number a flag stands for.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
    public int lvl;

    public void SetLevel(int lvl)
    {
        this.lvl = lvl;
    }
}
