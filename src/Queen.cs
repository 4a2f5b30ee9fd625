/*
 * Moves the queen between five fixed points at height y, drawing a random one each time she
 * arrives. Unless she is tagged "queenWasp", she falls when no tile trigger touches her in a
 * physics step, and touching lava loads the "Losing" scene. Layer spawns her at y -6 on the first
 * layer change. It later calls layerRising, which lifts her path to y 2 and triples her speed for
 * 4 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Queen : MonoBehaviour
{
    public float speed;
    private List<Vector3> path;
    private Vector3 target;
    private bool isFalling;
    private float y;
    private float speedModifier;
    // Start is called before the first frame update
    void Start()
    {
        speedModifier = 1;
        y = -6;
        path = new List<Vector3>();

        // Both branches add the same five points; only y differs, -6 here and 1.1 for a
        // "queenWasp".
        if (this.tag != "queenWasp") 
        {
            path.Add(new Vector3(6.6f, 0, 3.3f));
            path.Add(new Vector3(6.6f, 0, -2.5f));
            path.Add(new Vector3(-7, 0, 3.3f));
            path.Add(new Vector3(-7, 0, -2.5f));
            path.Add(new Vector3(0, 0, 0));
        }
        else{
            y = 1.1f;
            path.Add(new Vector3(6.6f, 0, 3.3f));
            path.Add(new Vector3(6.6f, 0, -2.5f));
            path.Add(new Vector3(-7, 0, 3.3f));
            path.Add(new Vector3(-7, 0, -2.5f));
            path.Add(new Vector3(0, 0, 0));
        }
        
        // The path points have y 0, so adding up times y sets the target's height.
        target = path[Random.Range(0, path.Count)] + Vector3.up * y;
        isFalling = false;
        
    }

    public void layerRising()
    {
        // Each target drawn from now on is at y 2.
        y = 2;
        speedModifier = 3;

        target = path[Random.Range(0, path.Count)] + Vector3.up * y;
        StartCoroutine(Wait(4));
    }

    // Called at the physics rate, like the trigger stay that clears isFalling.
    void FixedUpdate()
    {

        // isFalling is set every physics step the queen moves and is cleared only while she touches
        // a tile. With no tile under her, she drops 5 units per second toward the lava.
        if(this.tag != "queenWasp" && isFalling)
        {
            // Falling changes only the position; target is kept, so she resumes her route once a
            // tile holds her again.
            transform.position = Vector3.MoveTowards(transform.position, transform.position + Vector3.down * 5, Time.deltaTime * 5);
        }

        else
        {
            transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * speed * speedModifier);
            Vector3 newDirection = target - transform.position;
            if (newDirection != Vector3.zero)
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), Time.deltaTime * speed);
            else
                target = path[Random.Range(0, path.Count)] + Vector3.up * y;
                
            // Unity runs trigger callbacks after the physics step that follows FixedUpdate, so a
            // tile contact clears this before the next check.
            isFalling = true;
        }

    }


    void OnTriggerStay(Collider other)
    {
        // The tile's collider must carry the tag "tile" to hold the queen up.
        if (this.tag != "queenWasp" && other.tag == "tile")
        {
            isFalling = false;
        }
        
    }
    void OnTriggerEnter(Collider other)
    {
        if (this.tag != "queenWasp" && other.tag == "lava")
        {
            print("END");
            // Touching lava ends the game in the "Losing" scene.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Losing");
        }

    }


    
    IEnumerator Wait(float time)
    {
        yield return new WaitForSeconds(time);
        // Normal speed returns 4 seconds after layerRising.
        speedModifier = 1;

    }
}
