/*
 * Runs a stationary enemy that, each frame, turns toward the active player once the player is
 * inside a squared-distance radius and fires on a timer. Each shot spawns a bullet object, and a
 * separate raycast decides whether the player takes damage. The Shoot animation is started once
 * per entry into range and re-armed when the player leaves or the game ends. ReduceEnemy is the
 * damage entry point: on reaching zero health it runs a one-time death sequence that adds kill
 * points, hides meshes and UI, and spawns short-lived ragdoll and blast objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyFireGrounded1 : MonoBehaviour
{
    public GameObject bullet;
    public Transform bulletSpawnLocation;
    public float fireRate;
    public float fireRateSound;
    public AudioClip gunSound;
    /// <summary>
    /// Inverted in Start, so by default the shot raycast hits every layer except layer 9.
    /// </summary>
    public int layerMask =1 << 9;
    /// <summary>
    /// Compared against sqrMagnitude, so this is a squared distance: 400 means a radius of 20
    /// units.
    /// </summary>
    public float maxRange;
    public float damageValue;
    public Transform target;
    public float enemyHealth;

    public GameObject mainCanvas;
    public Slider Slider;
    public GameObject blast;
    [Range(1f, 5f)]
    public float reloadingTime = 2f;
    [Range(1f, 5f)]
    public float hideTime = 2f;
    [Range(1f, 5f)]
    public float walkTime = 2f;
    public int animLength;

    public int killPoint;
    public Transform detectionPt;
    public LayerMask l_M;
    public bool reLoad, hide, walk;
    bool startFire;
    private float nextFireTime;
    private float nextFireTimeSound;
    private AudioSource audioSource;
    Animator anime;
    Vector3 playerPos;
    bool isInRange;
    bool dead;
    RaycastHit hit;
    int randomAnim;
    RaycastHit hit_Detection;
    public Transform ragdollDummy;
    public Transform myParent;
    public SkinnedMeshRenderer[] meshToDisable;
    /// <summary>
    /// Lets StartAnimation run once per approach; StopAnimation sets it back to true.
    /// </summary>
    bool triggerAnime = true;
    bool raycasting = true, hitting_Objects = false;
    void Start() {

        myParent = transform.parent;
        audioSource = GetComponent<AudioSource>();
        anime = GetComponent<Animator>();
        layerMask = ~layerMask;
    }
    // Update is called once per frame
    void Update() {
        if (GameManager.instance.gameOver) {
            StopAnimation();
        } else {
            if (!dead) {
                if (GameManager.instance.activePlayer != null) {
                    // If no active player exists, target keeps whatever it held before.
                    target = GameManager.instance.activePlayer.transform.GetChild(1);
                }
                playerPos = target.position - transform.position;
                if (playerPos.sqrMagnitude < maxRange) {
                    isInRange = true;
                } else {
                    isInRange = false;
                }
                if (!isInRange) {
                    StopAnimation();
                }
                if (isInRange && !dead) {
                    transform.LookAt(target);

                    if (startFire) {
                        // Clears pitch and roll so shots always travel level, whatever the body's
                        // LookAt tilt.
                        bulletSpawnLocation.eulerAngles = new Vector3(0, bulletSpawnLocation.eulerAngles.y, 0);
                        if (Time.time > nextFireTime + fireRate) {
                            // Stamping the current time and then adding fireRate sets the
                            // threshold to shot time plus two fireRates; with fireRate 0.5 and a
                            // shot at t=10, the next shot needs Time.time above 11.
                            nextFireTime = Time.time;
                            Instantiate(bullet, bulletSpawnLocation.position, bulletSpawnLocation.rotation);
                            // Damage comes from this instant, unlimited-range ray, not from the
                            // spawned bullet object.
                            if (Physics.Raycast(bulletSpawnLocation.position, bulletSpawnLocation.forward, out hit, Mathf.Infinity, layerMask)) {
                                if (hit.transform.CompareTag("Player")) {
                                    GameManager.instance.ReducePlayerHealth(damageValue, transform, false);
                                }
                            }
                            nextFireTime += fireRate;
                        }
                        // Gunfire sound runs on its own timer, with the same doubling, so it can
                        // differ from the shot rate.
                        if (Time.time > nextFireTimeSound + fireRateSound) {
                            nextFireTimeSound = Time.time;

                            if (audioSource) {
                                audioSource.PlayOneShot(gunSound);
                            }
                            nextFireTimeSound += fireRateSound;
                        }
                    }


                    //Animations
                    if (triggerAnime) {
                        triggerAnime = false;
                        StartAnimation();
                    }
                }
            }
        }
    }
    public void ReduceEnemy(float damage) {
        enemyHealth -= damage;
        Slider.value = enemyHealth;
        // The dead check means a second lethal hit cannot repeat kills, effects or scoring.
        if (enemyHealth <= 0 && !dead) {
            dead = true;
            //check if anime
            if (anime) {
                anime.SetTrigger("Dead");
                // The object is destroyed after six seconds only when an Animator exists;
                // otherwise it stays in the scene.
                Invoke("DisableComplete", 6);
            }

            if (GetComponent<CapsuleCollider>()) {
                GetComponent<CapsuleCollider>().enabled = false;
            }


            GameManager.instance.uiMan.AddKills(killPoint);
            if (meshToDisable.Length > 0) {
                for (int i = 0; i < meshToDisable.Length; i++) {
                    meshToDisable[i].enabled = false;
                }
            }

            Transform ragdoll = Instantiate(ragdollDummy, transform.position, transform.rotation);
            // Ragdoll is removed after five seconds, the blast after one.
            Destroy(ragdoll.gameObject, 5);
            GetComponent<bl_MiniMapItem>().HideItem();
            mainCanvas.SetActive(false);
            if (blast) {
                GameObject blastInstance = Instantiate(blast, transform.position, transform.rotation);
                Destroy(blastInstance, 1);
            }
        }
    }

    void DisableComplete() {
        Destroy(gameObject);
    }
    void StartAnimation() {
        startFire = true;
        if (anime) {
            anime.SetBool("Shoot", true);
            if (reLoad || hide || walk)
                randomAnim = Random.Range(0, animLength);
        }
    }
    
    void StopAnimation() {
        startFire = false;
        if (anime) {
            anime.SetBool("Shoot", false);
        }
        triggerAnime = true;
    }

    void StopAnimation1() {
        startFire = false;
        if (anime) {
            anime.SetBool("Look", true);
        }
        // TriggerAnim is invoked by name, so renaming it silently stops the re-arm after two
        // seconds.
        Invoke("TriggerAnim", 2);
    }
    void TriggerAnim() {
        triggerAnime = true;
    }
    public void EnemyShoot() {
    }
}
