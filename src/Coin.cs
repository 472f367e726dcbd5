/*
 * When a Player-tagged collider enters its trigger, the coin increments GameManager.gold, plays
 * the pickup sound, updates the gold label and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Coin : MonoBehaviour
{
    public AudioClip coinPickUpSound;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
            int newGold = ++gm.gold;
            gm.PlaySFX(coinPickUpSound);
            GameObject.Find("Canvas/SafeArea/Gold").GetComponent<Text>().text = "x " + newGold.ToString();
            Destroy(gameObject);
        }
    }
}
