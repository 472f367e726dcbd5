/*
 * Sizes the orthographic camera to the screen's aspect ratio and widens the side borders to match.
 * While the player is alive, it follows the player vertically and scrolls the background texture
 * with height. Pause, resume and quitting to the menu all work through Time.timeScale.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
    public GameObject player;
    private Character playerScript;
    public float heightModifier;

    public GameObject lBorder;
    public GameObject rBorder;

    public GameObject pauseScreen;

    private Renderer backgroundMaterial;

    void Awake() {
        // The height-to-width ratio is capped at 2.2. For example, a 16:9 portrait screen (about
        // 1.78) gives 6 - 0.42 * 2.5 ≈ 4.95, and 4 is the floor.
        float ratio = (float) Screen.height / (float) Screen.width;
        if (ratio > 2.2f) {
            ratio = 2.2f;
        }

        float cameraSize = 6f-(2.2f-ratio)*2.5f;
        if (cameraSize < 4f) {
            cameraSize = 4f;
        }
        Camera.main.orthographicSize = cameraSize;
        // Each border moves out 0.125 for every unit the camera size falls below 6; at size 4 they
        // sit at ±2.75.
        lBorder.transform.position = new Vector2(-2.5f-(6f-cameraSize)*0.125f, lBorder.transform.position.y);
        rBorder.transform.position = new Vector2(2.5f+(6f-cameraSize)*0.125f, rBorder.transform.position.y);

        playerScript = player.GetComponent<Character>();

        // The background renderer is read from the fifth child, so the child order matters.
        backgroundMaterial = transform.GetChild(4).gameObject.GetComponent<Renderer>();
    }

    void Start() {
        
    }

    void Update() {
        if (playerScript.alive) {
            transform.position = new Vector3(0f, player.transform.position.y + heightModifier, transform.position.z);
            // The texture offset starts at 0.5 and advances 1 per 300 units of height.
            backgroundMaterial.material.mainTextureOffset = new Vector2(0f, 0.5f + transform.position.y / 300f);
        }
    }

    public void PauseGame() {
        Time.timeScale = 0;
        pauseScreen.SetActive(true);
    }

    public void UnpauseGame() {
        Time.timeScale = 1;
        pauseScreen.SetActive(false);
    }

    public void QuitLevel() {
        // Time scale is restored first so the menu isn't left frozen when quitting from the pause
        // screen.
        Time.timeScale = 1;

        GameObject.Find("GameManager").GetComponent<GameManager>().canContinue = true;
        GameObject.Find("GameManager").GetComponent<GameManager>().ToMenu();
    }    
}
