/*
 * Spawns a diving enemy from a random side. A danger sign appears near the camera's edge and
 * follows the camera vertically, holding the bird beside and above it, until dangerTimer falls to
 * 0.5; the bird then flies diagonally down across the screen. The sign is destroyed 0.3 seconds
 * before the starting dangerTimer elapses, and the bird after ten seconds.
 */
using UnityEngine;

public class Bird : MonoBehaviour {
    private int direction;
    public float speed;

    public GameObject dangerSign;
    private GameObject sign;

    public float dangerTimer = 2f;
    private GameObject mainCamera;

    private float spawnYoffset;

    public AudioClip spawnSound;
    private bool soundPlayed;

    public AudioClip dangerSound;

    void Start() {
        mainCamera = GameObject.FindWithTag("MainCamera");
        GameObject.Find("GameManager").GetComponent<GameManager>().PlaySFX ( dangerSound );

        // About even odds per side: direction 1 starts at x = -7 and flies right, while -1 starts
        // at x = 7 with a mirrored sprite.
        if (Random.Range(0, 100) < 50) {
            direction = 1;
            transform.position = new Vector2(-7f, transform.position.y);
            transform.localScale = new Vector3(1f, 1f, 1f);
            transform.localRotation = Quaternion.Euler(0f, 0f, -45f);
        } else {
            direction = -1;
            transform.position = new Vector2(7f, transform.position.y);
            transform.localScale = new Vector3(-1f, 1f, 1f);
            transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
        }

        spawnYoffset = Random.Range(0f, 3f);

        if (direction == -1) {
            // A bird flying left gets its sign at camera child 1, shifted 0.1 left; one flying
            // right uses child 0 shifted 0.1 right, with the sign flipped.
            sign = Instantiate(dangerSign, new Vector3(mainCamera.transform.GetChild(1).position.x - 0.1f, mainCamera.transform.position.y + spawnYoffset, 0f), Quaternion.identity);
            Destroy(sign, dangerTimer - 0.3f);
        } else {
            sign = Instantiate(dangerSign, new Vector3(mainCamera.transform.GetChild(0).position.x + 0.1f, mainCamera.transform.position.y + spawnYoffset, 0f), Quaternion.identity);
            sign.GetComponent<SpriteRenderer>().flipX = true;
            Destroy(sign, dangerTimer - 0.3f);
        }

        Destroy(this.gameObject, 10f);
    }

    void LateUpdate() {
        // With the default 2-second timer, the bird waits 1.5 seconds pinned 2 units behind the
        // sign on its starting side and 2.5 units higher.
        if (dangerTimer > 0.5f) {
            dangerTimer -= Time.deltaTime;
            sign.transform.position = new Vector2(sign.transform.position.x, mainCamera.transform.position.y + spawnYoffset);
            transform.position = new Vector2(sign.transform.position.x - 2f * direction, sign.transform.position.y + 2.5f);
        } else {
            if (!soundPlayed) {
                GameObject.Find("GameManager").GetComponent<GameManager>().PlaySFX ( spawnSound );
                soundPlayed = true;
            }

            // Equal horizontal and vertical speeds give a 45-degree dive, matching the rotation
            // set in Start.
            transform.position = new Vector2(transform.position.x + speed * Time.deltaTime * direction, transform.position.y - speed * Time.deltaTime);
        }
    }
}
