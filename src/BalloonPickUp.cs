/*
 * A loose balloon that pops on touching an enemy, or is taken by a touching player whose Character
 * adds a balloon.
 */
using UnityEngine;

public class BalloonPickUp : MonoBehaviour {
    public AudioClip explodeSound;

    void Start() {
        
    }

    void Update() {
        
    }

    void OnCollisionEnter2D(Collision2D collision) {
        if (collision.collider.tag == "Enemy" || collision.collider.tag == "EnemyMoving") {
            GameObject.Find("GameManager").GetComponent<GameManager>().PlaySFX ( explodeSound );
            Destroy(this.gameObject);
        } else if (collision.collider.tag == "Player") {
            // The pickup's sprite colour is passed on so the added balloon matches it.
            collision.collider.gameObject.GetComponent<Character>().AddBalloon(GetComponent<SpriteRenderer>().color);
            Destroy(this.gameObject);
        }
    }
}
