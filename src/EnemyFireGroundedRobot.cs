/*
 * Tracks a grounded robot enemy's health, shows it on a slider and hands control to its
 * EnemyRobotShooter when hit. Components are cached in OnEnable, and Start then sets the slider to
 * the starting health. Lethal damage stops the AI, awards points, hides the enemy and swaps in a
 * short-lived ragdoll.
 */
using UnityEngine;
using UnityEngine.UI;



public class EnemyFireGroundedRobot : MonoBehaviour
{

    /// <summary>
    /// Health value shown on the slider; any hit that brings it to 0 or below kills the enemy.
    /// </summary>
    public float enemyHealth;
    Animator anim;
    public GameObject mainCanvas;
    public Slider healthSlider;
    public GameObject blast;
    AudioSource audioSource;

    public bool dead;

    public int destroyPoints;

    Rigidbody rb;
    public bool lockToY = true;



    bool triggerAnime = true;

    EnemyRobotShooter eRS;

    public Transform ragdollDummy;
    public SkinnedMeshRenderer[] meshToDisable;

    private void OnEnable()
    {

        eRS = GetComponent<EnemyRobotShooter>();

        audioSource = GetComponent<AudioSource>();

        rb = GetComponent<Rigidbody>();
    }


    void Start()
    {       
        anim = GetComponent<Animator>();
        healthSlider.value = enemyHealth;    
    }

    public void ReduceEnemyHealth(float damage)
    {
        // The dead flag makes later hits do nothing, so the death steps run only once.
        if (dead == false)
        {
            enemyHealth -= damage;

            healthSlider.value = enemyHealth;

            // The first hit alerts the shooter and starts its waypoint walking; later hits skip
            // this.
            if (eRS.isTarget == false)
            {
                eRS.isTarget = true;
                eRS.WalkingWayPoints();
            }


            if (enemyHealth <= 0)
            {
                dead = true;
                mainCanvas.SetActive(false);         //Turn Off Canvas

                transform.parent = null;

                GetComponent<bl_MiniMapItem>().DestroyItem(true);

                // Give Enemy Death Anime
                eRS.eRM.animator.SetBool("Shoot", false);
                eRS.eRM.animator.SetTrigger("Dead");
                eRS.eRM.enabled = false;
                eRS.agent.enabled = false;
                this.enabled = false;

                // Adds this enemy's destroyPoints to the kill tally.
                GameManager.instance.uiMan.AddKills(destroyPoints);

                gameObject.SetActive(false);

                // The ragdoll copy takes the enemy's pose and is destroyed after 2.7 seconds.
                Transform ragdoll = Instantiate(ragdollDummy,transform.position,transform.rotation);
                Destroy(ragdoll.gameObject, 2.7f);

                GetComponent<bl_MiniMapItem>().HideItem();

                mainCanvas.SetActive(false);

                if (anim != null)
                {
                    Invoke("DisableComplete", 3);
                }
            }
        }
    }

    void DisableComplete()
    {
        Destroy(this.gameObject);
    }

    void Disable()
    {
        // Turns off collisions first, then removes the object one second later.
        GetComponent<SphereCollider>().enabled = false;
        Destroy(this.gameObject, 1);
    }
}
