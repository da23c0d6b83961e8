/*
 * Keeps a running kill score that AddKills raises by each given amount.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public int killScore;

    public void AddKills(int points) {
        killScore += points;
    }
}
