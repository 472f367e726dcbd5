/*
 * Draws a balloon's string each frame and pops the balloon on contact with an enemy, telling the
 * parent Character to drop one balloon.
 */
using UnityEngine;

public class Balloon : MonoBehaviour {
    public AudioClip explodeSound;

    private LineRenderer lr;
    private SpringJoint2D sj;
    private Transform hook;

    void Start() {
        lr = GetComponent<LineRenderer>();
        sj = GetComponent<SpringJoint2D>();
        hook = transform.GetChild(0);
    }

    void Update() {
        // While the spring joint is on, the string runs from the first child hook to the parent;
        // otherwise it hangs from 0.3 to 1.5 units below the balloon.
        if (sj.enabled) {
            lr.SetPosition(0, new Vector3(hook.position.x, hook.position.y, 0.5f));
            lr.SetPosition(1, new Vector3(transform.parent.position.x, transform.parent.position.y, 0.5f));
        } else {
            lr.SetPosition(0, new Vector3(transform.position.x, transform.position.y - 0.3f, 0.5f));
            lr.SetPosition(1, new Vector3(transform.position.x, transform.position.y - 1.5f, 0.5f));
        }
    }
    
    void OnCollisionEnter2D(Collision2D collision) {
        if (collision.collider.tag == "Enemy" || collision.collider.tag == "EnemyMoving") {
            GameObject.Find("GameManager").GetComponent<GameManager>().PlaySFX ( explodeSound );

            transform.parent.GetComponent<Character>().RemoveBalloon();
            Destroy(this.gameObject);
        }
    }
}
