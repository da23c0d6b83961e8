/*
 * Keeps the object's own Animator, looked up once in Awake.
 */
using UnityEngine;

public class EnemyRobotMover : MonoBehaviour
{
    public Animator animator;

    void Awake() {
        animator = GetComponent<Animator>();
    }
}
