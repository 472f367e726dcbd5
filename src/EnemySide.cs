/*
 * On spawn, snaps the enemy's x to the camera's first child if it started left of x = 0, otherwise
 * to the second child with its x scale negated to mirror it.
 */
using UnityEngine;

public class EnemySide : MonoBehaviour
{
    private void Start()
    {
        if(transform.position.x < 0)
        {
            transform.position = new Vector3(GameObject.FindWithTag("MainCamera").transform.GetChild(0).position.x, transform.position.y, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(GameObject.FindWithTag("MainCamera").transform.GetChild(1).position.x, transform.position.y, transform.position.z);
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
    }
}
