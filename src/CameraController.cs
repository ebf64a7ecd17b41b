/*
 * Registers itself as the shared camera on Awake and moves sideways, keeping its height and depth.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController Instance;

    void Awake()
    {
        Instance = this;
    }

    public void GoToLevelPos(int id, float x)
    {
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }
}
