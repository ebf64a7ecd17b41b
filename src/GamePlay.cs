/*
 * Shares scene settings through a static instance set on Awake; Start has the generator build the
 * map, then go to the current stage.
 */
using UnityEngine;

public class GamePlay : MonoBehaviour
{
    public static GamePlay Instance;
    public int playerCount = 1;
    public GameObject chongChongEatPrefab;
    public GameObject bongBayEatPrefab;
    public int trapLayer;
    public BoxGenerator boxGenerator;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        boxGenerator.CreateMap();
        boxGenerator.GoToCurrentLevelPos();
    }
}
