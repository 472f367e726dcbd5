/*
 * Plays enemySound once through GameManager when the object starts.
 */
using UnityEngine;

public class EnemySound : MonoBehaviour
{
    public AudioClip enemySound;

    void Start()
    {
        GameObject.Find("GameManager").GetComponent<GameManager>().PlaySFX(enemySound);
    }
}
