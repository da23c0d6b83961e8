using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public bool gameOver, gameStarted;
    public GameObject activePlayer;
    public UIManager uiMan;
    public Transform enemySpawnPoints;
    public float playerHealth = 100;

    void Awake() {
        instance = this;
    }
    // There is no menu, so the game begins as the scene starts.
    void Start() {
        gameStarted = true;
    }
    public void ReducePlayerHealth(float damage, Transform attacker, bool isCritical) {
        playerHealth -= damage;
        if (playerHealth <= 0) {
            gameOver = true;
        }
    }
}
