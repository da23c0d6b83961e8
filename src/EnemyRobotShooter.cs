/*
 * Drives a navmesh robot that patrols random spawn points until something enters its sphere
 * trigger, then chases and shoots its target. Start fills the waypoint list from the GameManager's
 * spawn-point children and schedules WalkingWayPoints every three seconds, so patrol and attack
 * decisions update only at that rate. FixedUpdate keeps the robot facing its target and clears the
 * attack state once on game over. The sphere collider acts as a detection trigger: it is switched
 * off while firing at close range and switched back on when chasing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class EnemyRobotShooter : MonoBehaviour
{
    [SerializeField]
    public WayPoints wayPoint;
    public GameObject bulletParticle;
    public Transform bulletSpawnPoint;
    public float bulletSpeed;
    public Transform targetOther;
    public Transform playerTarget;
    public bool isShoot, isWalker;
    [HideInInspector]
    public NavMeshAgent agent;
    [HideInInspector]
    public EnemyRobotMover eRM;
    int random;
    public bool isTarget;
    /// <summary>
    /// overOnce makes the game-over shutdown in FixedUpdate run a single time.
    /// </summary>
    bool once, overOnce = true;
    public EnemyFireGroundedRobot eFG;
    public float fireRate;
    public float fireRateSound;
    public AudioClip gunSound;

    AudioSource _audioSource;
    SphereCollider sphereColl;
    /// <summary>
    /// Allows WalkingWayPoints to re-enable the sphere trigger only once, after the game has
    /// started.
    /// </summary>
    public bool sphereOnce =  true;
    // Start is called before the first frame update
    void Start() {
        agent = GetComponent<NavMeshAgent>();
        eRM = GetComponent<EnemyRobotMover>();
        eFG = GetComponent<EnemyFireGroundedRobot>();
        _audioSource = GetComponent<AudioSource>();
        sphereColl = GetComponent<SphereCollider>();
        wayPoint.wP = new Transform[GameManager.instance.enemySpawnPoints.childCount];
        for (int i = 0; i < wayPoint.wP.Length; i++) {
            wayPoint.wP[i] = GameManager.instance.enemySpawnPoints.GetChild(i);
        }
        // First call after three seconds, then every three seconds; waypoint Start must run first
        // because it sizes wP.
        InvokeRepeating("WalkingWayPoints", 3, 3);
    }

    void FixedUpdate() {
        if (isTarget) {
            print("Target");
            transform.LookAt(playerTarget);
        }
        if (GameManager.instance.gameOver && overOnce) {
            print("Only Once");
            overOnce = false;
            eRM.animator.SetBool("Shoot", false);
            isTarget = false;
        }
    }
    public void WalkingWayPoints() {
        if (!eFG.dead) {
            if (GameManager.instance.activePlayer != null) playerTarget = GameManager.instance.activePlayer.transform.GetChild(1);
            // The sphere trigger may be off when the robot spawns; it is turned on the first time
            // the game is running.
            if (!eFG.dead && !sphereColl.enabled && GameManager.instance.gameStarted && sphereOnce) {
                sphereOnce = false;
                sphereColl.enabled = true;
            }
            if (agent) {
                if (!isTarget) {
                    eRM.animator.SetBool("Shoot", false);
                    eRM.animator.SetBool("StartWalk", false);
                    // Robots with isWalker false stand idle until OnTriggerEnter sets it.
                    if (wayPoint.wP.Length > 0 && isWalker) {
                        agent.acceleration = 8;
                        eRM.animator.SetBool("StartWalk", true);
                        agent.speed = 2.5f;
                        agent.SetDestination(wayPoint.wP[random].position);
                        // On reaching within 30 units of the current waypoint, a new index is
                        // drawn and redrawn until it differs from the previous one, unless only
                        // one waypoint exists.
                        if (Vector3.Distance(transform.position, wayPoint.wP[random].position) < 30) {
                            int prev = random;
                            random = Random.Range(0, wayPoint.wP.Length);
                            while (random == prev && wayPoint.wP.Length > 1)
                                random = Random.Range(0, wayPoint.wP.Length);
                            agent.SetDestination(wayPoint.wP[random].position);
                        } else {
                            agent.SetDestination(wayPoint.wP[random].position);
                        }
                    }
                }
                else if (isTarget) {
                    AttackPlayer();
                }
            }
        }
    }
    public void AttackPlayer() {
        if (!eRM.animator.GetBool("Electricuted")) {
            // Beyond 30 units it chases at speed 8 with the trigger on; under 30 it stops and
            // shoots; at exactly 30 neither branch runs.
            if (Vector3.Distance(transform.position, playerTarget.position) > 30) {
                GetComponent<SphereCollider>().enabled = true;
                if (agent.isOnNavMesh) {
                    agent.SetDestination(playerTarget.position);
                    agent.isStopped = false;
                }
                eRM.animator.SetBool("StartWalk", true);
                eRM.animator.SetBool("Shoot", false);
                eRM.animator.SetFloat("Move", 1);
                agent.speed = 8;
                agent.acceleration = 8;
            }
            if (Vector3.Distance(transform.position, playerTarget.position) < 30) {
                eRM.animator.SetBool("Shoot", true);
                GetComponent<SphereCollider>().enabled = false;
                if (agent.isOnNavMesh) {
                    agent.isStopped = true;
                    // High acceleration lets the agent brake quickly when resumed.
                    agent.acceleration = 80;
                }
                if (eFG.enemyHealth > 0) {
                    eRM.animator.SetBool("StartWalk", false);
                    eRM.animator.SetFloat("Move", 0);
                    eRM.animator.SetBool("Shoot", true);
                    agent.transform.LookAt(playerTarget.transform);
                }
            }
        } else {
            eRM.animator.SetBool("Shoot", false);
        }
    }
    private void OnTriggerEnter(Collider coll) {
        if (coll.tag == "Player") {
            isTarget = true;
            // Aims at child index 1 of the entering player, matching the target used elsewhere.
            playerTarget = coll.transform.GetChild(1);
            // Sets isWalker, so after losing the target this robot patrols instead of standing
            // still.
            isWalker = true;
            GetComponent<SphereCollider>().enabled = false;
        }
        else if (targetOther) {
            playerTarget = targetOther;
            isTarget = true;
        }
    }
    public void EnemyShoot() {
        // Spawns the bullet particle and plays the gunshot on every call; fireRate fields are not
        // consulted here.
        if (!eFG.dead) {
            Instantiate(bulletParticle, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
            _audioSource.PlayOneShot(gunSound);
        }
    }
    /// <summary>
    /// Serializable wrapper so the waypoint array is shown and saved in the inspector.
    /// </summary>
    [System.Serializable]
    public class WayPoints {
        public Transform[] wP;
    }
    public void DisableThings() {
        // The agent is turned off so it no longer drives the transform while the now non-kinematic
        // Rigidbody takes two impulses of 5, backward and upward.
        agent.enabled = false;
        GetComponent<Rigidbody>().isKinematic=false;
        GetComponent<Rigidbody>().AddForce(-transform.forward *5, ForceMode.Impulse);
        GetComponent<Rigidbody>().AddForce(transform.up*5, ForceMode.Impulse);
        // Applies 500 damage through the grounded-robot component.
        eFG.ReduceEnemyHealth(500);
    }
}
