/*
 * Tracks one tile's decay from 0 to 100 percent, shown by shrinking and darkening its inner comb,
 * and disables the tile at 100. setInfection and kill start a chain of decay coroutines, each
 * changing percDecay by 5 and scheduling the next. While a "tool" trigger overlaps,
 * isBeingRepaired is 1 and decay falls every 0.01 s until the tile heals and rejoins Layer's pool.
 * Otherwise it is -1 and decay grows every 0.3 s. Tiles at y 0 or above are killed while
 * Layer.endGame is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tile : MonoBehaviour
{
    private bool isTileInfected;
    private bool endGame;

    public GameObject innerComb;

    private Color c;
    private float percDecay;
    /// <summary>
    /// Holds -1 or 1 and is used as a sign on each 5-point step.
    /// </summary>
    private int isBeingRepaired;

    
    // Start is called before the first frame update
    void Start()
    {
        isTileInfected = false;
        
        c = innerComb.GetComponent<Renderer>().material.color;

        percDecay = 0;
        isBeingRepaired = -1;

    }

    private void FixedUpdate()
    {

        // The local endGame flag makes kill run only once per tile.
        if(transform.position.y >= 0 && Layer.endGame && !endGame)
        {
            kill();
        }


    }

    public bool isHealed()
    {

        // Exact equality works because percDecay changes only in steps of 5 from 0 and is clamped
        // to 0 or 100.
        return percDecay == 0;
    }

    public bool isDead()
    {

        return percDecay == 100;
    }
 
    public void setInfection()
    {
        // A tile under repair cannot be reinfected.
        if(isTileInfected || isBeingRepaired == 1) { return; }
        
        isTileInfected = true;

        percDecay += 5;

        StartCoroutine(decay(0));
        
        
    }

    void kill()
    {
        endGame = true;
        isBeingRepaired = -1;
        // A tile that already decays keeps its one decay chain.
        if(isTileInfected) { return; }
        isTileInfected = true;

        percDecay += 5;
        StartCoroutine(decay(0));
    }
    IEnumerator decay(float time)
    {
        
        yield return new WaitForSeconds(time); 

        // Scale is the share left, so the inner comb shrinks from its size to nothing as the tile dies.
        innerComb.transform.localScale = Vector3.one * (100 - percDecay) * 0.01f;
        
        
        Color newC = c;
        // Red and green drop by percDecay/100, so at 50 both fall by 0.5 and blue stays.
        newC.r -= percDecay*0.01f;
        newC.g -= percDecay*0.01f;

        innerComb.GetComponent<Renderer>().material.SetColor("_Color", newC);

        if(percDecay >= 100)
        {
            percDecay = 100;

            // Deaths during endGame are not counted, so the old layer's collapse adds nothing to
            // the new layer's 70% count.
            if(!endGame)
                Layer.deathTotal++;

            this.gameObject.SetActive(false);
        }
        else if(percDecay <= 0)
        {
            percDecay = 0;
            // A healed tile goes back into the pool hornets draw from.
            GameObject.Find("Layers").GetComponent<Layer>().healTile(this.gameObject);
            isTileInfected = false;
        }

        else
        {
            // Unrepaired, a tile shown at 5 reaches 100 after 19 steps of 0.3 s, about 5.7 s.
            // Under repair it loses 5 every 0.01 s.
            percDecay -= 5*isBeingRepaired;
            StartCoroutine(decay(isBeingRepaired == 1 ? 0.01f : 0.3f));
        }
        

    }
    void OnTriggerEnter(Collider other)
    {
        // Repair cannot start on a tile that has been killed.
        if(other.gameObject.tag == "tool" && !endGame)
        {
            
            isBeingRepaired = 1;

        }

        else if (other.gameObject.tag == "queenWasp")
        {
            // A "queenWasp" infects any tile it touches.
            setInfection();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if(other.gameObject.tag == "tool")
        {
            isBeingRepaired = -1;
        }
    }
}
