/*
 * Destroys any object tagged Enemy, EnemyMoving, Collectible, BackItem or Balloon that enters its
 * trigger; all other tags are left alone.
 */
using UnityEngine;

public class Deleter : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Enemy" || collision.tag == "Collectible" || collision.tag == "BackItem" || collision.tag == "Balloon" || collision.tag == "EnemyMoving")
        {
            Destroy(collision.gameObject);
        }
    }
}
