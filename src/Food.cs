/*
 * Has no members; the component alone marks an object as food.
 */
using UnityEngine;

public class Food : MonoBehaviour
{
}
