/*
 * Moves one hornet between random tiles of the active layer, infects each tile it reaches, and
 * sends it to a ring 15 units out when a player touches it. findTarget asks the Layer on the
 * object named "Layers" for a free tile, and FixedUpdate steps toward target each physics step.
 * Arriving in the moving state calls infect. Its coroutines start the infection after 3 seconds,
 * wait 1 more second, then fetch the next tile. A null tile or a rising platform sets the lost
 * state, sends the hornet outward and destroys it when it arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HornetMov : MonoBehaviour
{
    public enum states
    {
        moving,
        attacking,
        fleeing,
        infecting,
        lost
    }


    public float speed;
    private Vector3 target;
    private GameObject tileToInfect;

    private states state;

    // Start is called before the first frame update
    void Start()
    {
        // Each hornet scales the inspector speed by a random factor in [0.8, 1.5], so a speed of 4
        // gives between 3.2 and 6.
        speed *= Random.Range(0.8f,1.5f);
        state = states.moving;
        findTarget();
    }

    void FixedUpdate()
    {
        // Flee targets lie 15 units from the origin, so this fires just before arrival; the
        // distance uses x and z only, ignoring height.
        if(state == states.fleeing &&  Mathf.Sqrt(transform.position.x * transform.position.x + transform.position.z * transform.position.z) >= 14.5f)
        {
            findTarget();
        }
        
        // The state check makes this run once per rising; without it a new flee angle would be
        // drawn every step.
        if(Layer.movePlatformUp && state != states.lost)
        {
            state = states.lost;  
            flee(Random.Range(0f, Mathf.PI * 2));
        }

        transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * speed);

        Vector3 newDirection = target - transform.position;
        // A zero direction means the hornet sits exactly on target, since MoveTowards lands on it
        // without overshooting.
        if (newDirection != Vector3.zero)
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), Time.deltaTime * speed);
        else
        {
            // In the attacking, infecting and fleeing states arrival does nothing here, so infect
            // is not restarted every step while its coroutine waits.
            if(state == states.moving)
            {
                infect();
            }

            else if (state == states.lost)
            {
                Destroy(this.gameObject);
            }
        } 
    }
    #region Methods
    private void findTarget()
    {
        tileToInfect = GameObject.Find("Layers").GetComponent<Layer>().GetRandomTile();

        // GetRandomTile returns null when the layer has no free tile or the platform is rising.
        if(!tileToInfect)
        {
            state = states.lost;
            flee(Random.Range(0f, Mathf.PI * 2));
            return;
        }
        state = states.moving;
        target = tileToInfect.transform.position;
    }

    private void flee(float angle)
    {
        // Picks the point at that angle in radians on a circle of radius 15 around the origin at y
        // 0; angle 0 gives (15, 0, 0).
        angle = angle % (Mathf.PI * 2);
        float x, z;

        x = Mathf.Cos(angle) * 15;
        z = Mathf.Sin(angle) * 15;

        target = new Vector3(x,0,z);
    }

    private void infect()
    {
        StartCoroutine(Infecting(3));
        state = states.attacking;
    }
    #endregion

    #region OnTriggers
    private void OnTriggerEnter(Collider other)
    {
        // Matching a substring lets both "player1" and "player2" trigger this.
        if (other.tag.IndexOf("player") != -1)
        {
            // Only in these states does the hornet hold a tile taken from Layer's free pool, and
            // healTile puts it back for other hornets.
            if (state == states.moving || state == states.attacking)
            {
                GameObject.Find("Layers").GetComponent<Layer>().healTile(tileToInfect);
            }
            state = states.fleeing;
            // A fleeing hornet no longer infects the tile it left.
            StopAllCoroutines();
            // Atan of dz/dx gives an angle in (-π/2, π/2) along the hornet–player line. Adding π
            // when the player is on the +x side points to the opposite side. For a hornet at the
            // origin and a player at (1, 0, 1), atan(1) = π/4 becomes 5π/4 and the target is about
            // (-10.6, 0, -10.6). With dx zero the division gives an infinity and atan returns
            // ±π/2.
            float angle = Mathf.Atan((-transform.position.z + other.transform.position.z) / ((-transform.position.x + other.transform.position.x)));
            flee(transform.position.x < other.transform.position.x ? angle + Mathf.PI : angle);
        }

        else if(other.tag == "weapon")
        {
            Destroy(this.gameObject);
        }
    }

    #endregion

    #region Coroutines
    
    /// <summary>
    /// Three seconds of attacking before the infection starts; a player contact in that time sends
    /// the hornet fleeing and stops the coroutine.
    /// </summary>
    IEnumerator Infecting(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject.Find("Layers").GetComponent<Layer>().StartInfection(tileToInfect, true);
        // The one-second infecting state leaves the hornet idle at the tile, since arrival does
        // nothing in this state.
        state = states.infecting;
        StartCoroutine(Wait(1));
    }

    IEnumerator Wait(float time)
    {
        yield return new WaitForSeconds(time);
        // findTarget may still switch the state to lost if no tile is free.
        state = states.moving;
        findTarget();
    }
    #endregion
}
