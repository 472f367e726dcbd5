/*
 * Drifts a background item sideways at a random signed speed, pinned at depth z = 6.
 */
using UnityEngine;

public class BackItem : MonoBehaviour {
    public float speed = 0.2f;

    void Start() {
        speed = Random.Range(-speed, speed);
    }

    void LateUpdate() {
        transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, transform.position.y, 6f);
    }
}
