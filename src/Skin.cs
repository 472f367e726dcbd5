/*
 * Component giving a game object a numeric skin id and lock flag.
 */
using UnityEngine;

public class Skin : MonoBehaviour
{
    public int id;
    public bool locked;
}
