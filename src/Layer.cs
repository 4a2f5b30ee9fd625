/*
 * Builds stacked hex grids of tiles, tracks which tiles hornets may still target, spreads
 * infection from tile to neighbour, and raises the next layer once most of the current one has
 * died. Awake creates layerNumber grids and keeps each in two lists. allLayerList is used for
 * lookups by position. randomTileList is the free pool that GetRandomTile draws from and healTile
 * refills. The static deathTotal, endGame and movePlatformUp fields are shared with Tile and
 * HornetMov. FixedUpdate lifts the current layer's tiles to y 0 while movePlatformUp holds, and
 * tells waveGenerator, the queen and the boss at each change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Layer : MonoBehaviour
{
    #region Variables
    public float gridX = 20;
    public float gridY = 20;
    public GameObject tile;
    public GameObject queen;
    public GameObject boss;
    /// <summary>
    /// Horizontal distance between tile centres in a row; FindNeighbourPositions depends on it
    /// matching the step of 1 that Awake uses.
    /// </summary>
    private float spacing = 1;
    /// <summary>
    /// Still holds its default 0 while Awake runs, so the first layer sits at y 0; Start's reset
    /// comes after the grids are built.
    /// </summary>
    private float spaceBetweenLayers;    
    /// <summary>
    /// Budget passed to each NextInfectedTile for how many infected neighbours may start their own
    /// spread.
    /// </summary>
    private int numOfCoroutines = 1;
    public float layerNumber;

    /// <summary>
    /// Indexes both lists; 0 is the top layer, built first.
    /// </summary>
    private int currentLayer;
    public static int deathTotal;
    public static bool endGame;
    public static bool movePlatformUp;

    
    /// <summary>
    /// One list per layer of every tile, dead or alive, in build order.
    /// </summary>
    private List<List<GameObject>> allLayerList = new List<List<GameObject>>();
    /// <summary>
    /// Free tiles per layer: infected or drawn tiles are removed, and healed tiles are added back.
    /// </summary>
    private List<List<GameObject>> randomTileList = new List<List<GameObject>>();
    
    #endregion

    void Awake()
    {

        for (int l = 0; l < layerNumber; l++)
        {
            List<GameObject> localLayer = new List<GameObject>();
            List<GameObject> randomLocalLayer = new List<GameObject>();

            for (int z = 0; z < gridY; z++)
            {
                for (int x = 0; x < gridX; x++)
                {
                    Vector3 position = new Vector3(0, 0, 0);

                    // Odd rows shift right by half a tile and rows are 0.88 apart in z, giving a
                    // hex layout. With a 20×20 grid, tile (0,0) sits at (-10, y, -10) and tile
                    // (0,1) at (-9.5, y, -9.12).
                    if (z % 2 == 0)
                    {
                        position = new Vector3(x - gridX / 2, spaceBetweenLayers, z * 0.88f - gridY / 2);
                    }
                    else
                    {
                        position = new Vector3(x + 0.5f - gridX / 2, spaceBetweenLayers, z * 0.88f - gridY / 2);
                    }
                   
                    GameObject createdTile = Instantiate(tile, position, Quaternion.identity);
                    createdTile.transform.SetParent(this.transform);
                    createdTile.name = "Tile(" + x + ", " + z + ")";
                    localLayer.Add(createdTile);
                    randomLocalLayer.Add(createdTile);
                    
                }
            }
            
            // Each layer lies 5 units below the one before: y 0, -5, -10.
            spaceBetweenLayers -= 5;

            allLayerList.Add(localLayer);
            randomTileList.Add(randomLocalLayer);
        }
    }
    void Start() 
    {
        // Static fields outlive a scene reload, so they are reset here for a new game.
        movePlatformUp = false;
        endGame = false;
        deathTotal = 0;

        spaceBetweenLayers = 0;
    }

    public void FixedUpdate()
    {
        
        // Triggers when 70% of a layer's tiles are dead. With 400 tiles, 280 deaths leave 120/400
        // = 0.3f, a float like the share it is compared with. Only two layer changes happen, so
        // randomTileList needs at least three layers.
        if(((gridX*gridY - deathTotal) / (gridX * gridY)) <= 0.3f && currentLayer <= 1)
        {
            // Resetting deathTotal lets the new layer count its own deaths. endGame makes each
            // tile at y 0 or above kill itself, which collapses the old layer.
            deathTotal = 0;   
            endGame = true;
            currentLayer++;
            GameObject.Find("GameManager").GetComponent<waveGenerator>().nextLayer(currentLayer);
            movePlatformUp = true; 

            if(currentLayer == 1)
            {
                // The queen field is overwritten with the spawned instance, so layerRising at the
                // next change reaches the queen in the scene.
                queen = Instantiate(queen, new Vector3(0,-6,0),Quaternion.identity);
                
            }

            if(currentLayer == 2)
            {
                queen.GetComponent<Queen>().layerRising();
                StartCoroutine(releaseBoss(10));
            }
        }

        // Once the rising layer's first tile is within 0.5 of the top, tiles stop being killed;
        // tiles already killed keep decaying.
        if(allLayerList[currentLayer][0].transform.position.y >= -0.5)
        {
            endGame = false;
        }

        if (movePlatformUp)
        {

            // Every step after arrival starts another Wait, and the first to finish clears
            // movePlatformUp 2 seconds after arrival.
            if(allLayerList[currentLayer][0].transform.position.y >= 0) 
            {
                StartCoroutine(Wait(2));
            } 
            // The new layer's pool still holds every tile here, because GetRandomTile and
            // StartInfection do nothing while movePlatformUp is set.
            foreach(GameObject tile in randomTileList[currentLayer])
            {
                // Layer 1 rises 1 unit per second from -5 and layer 2 rises 2 per second from -10,
                // so each climb takes 5 seconds.
                if(currentLayer == 1)
                {
                    tile.transform.position = Vector3.MoveTowards(tile.transform.position, new Vector3(tile.transform.position.x,0,tile.transform.position.z), Time.deltaTime * 1f);

                }

                else
                {
                    tile.transform.position = Vector3.MoveTowards(tile.transform.position, new Vector3(tile.transform.position.x,0,tile.transform.position.z), Time.deltaTime * 2f);
                }
 
            }

            
        }
    }

    IEnumerator Wait(float time)
    {
        yield return new WaitForSeconds(time); 
        movePlatformUp = false;
    }
    public void StartInfection(GameObject infectedTile, bool initiater)
    {
        // No spread starts while a layer is rising.
        if(!movePlatformUp)
        {
            // The int overload yields 1 or 2, so neighbours are infected 1 or 2 seconds apart.
            StartCoroutine(NextInfectedTile(Random.Range(1, 3),infectedTile,numOfCoroutines)); 
        }
        
    }


    private IEnumerator Test(float waitTime)
    {
        while (true)
        {
            yield return new WaitForSeconds(waitTime);
            StartInfection(GetRandomTile(), false);
        }

    }

    private IEnumerator NextInfectedTile(float waitTime, GameObject infectedTile, int numOfCoroutines)
    {

        // Neighbours are looked up on the current layer only, by matching x and z within 1e-5, so
        // spacing and 0.88 must match the layout in Awake.
        List<Vector3> neighbourTilesPositions = FindNeighbourPositions(infectedTile);
        // setInfection does nothing to a tile that is already infected or under repair.
        infectedTile.GetComponent<Tile>().setInfection();

        int numOfActiveTiles = 0;
        List<GameObject> neighbourTiles = new List<GameObject>();
        foreach (Vector3 tilePosition in neighbourTilesPositions)
        {
            GameObject tile = findTile(tilePosition);
            // findTile returns null past the grid edge, so an edge tile has fewer than six
            // neighbours.
            if (tile)
            {
                neighbourTiles.Add(tile);
                numOfActiveTiles++;
             }
            
        }


        List<int> infectedTilesList = determineOrderOfInfectedTiles(numOfActiveTiles);

        

        for (int i = 0; i < infectedTilesList.Count; ++i)
        {   
            yield return new WaitForSeconds(waitTime);

            // Spreading stops once the source tile has healed back to 0 or died.
            if (infectedTile.GetComponent<Tile>().isHealed() || infectedTile.GetComponent<Tile>().isDead()) { break; }
            // With the budget of 1, the first neighbour leaves it at 0 and starts its own spread.
            // The later neighbours drive it negative and do not.
            --numOfCoroutines;
            neighbourTiles[infectedTilesList[i]].GetComponent<Tile>().setInfection();
            // Takes the neighbour out of the hornets' pool; Tile puts it back when it heals.
            randomTileList[currentLayer].Remove(neighbourTiles[infectedTilesList[i]]);
            if (numOfCoroutines >= 0)
            {
                StartInfection(neighbourTiles[infectedTilesList[i]], false);
            }
        }
    }

    /// <summary>
    /// Returns a random permutation of 0..numOfTiles-1, for example [2, 0, 1] for 3, or an empty
    /// list for 0.
    /// </summary>
    public List<int> determineOrderOfInfectedTiles(int numOfTiles)
    {
        List<int> tileNumber = new List<int>();
        List<int> orderInfected = new List<int>();
        int random;

        for (int i = 0; i < numOfTiles; ++i)
        {
            tileNumber.Add(i);
        }
        for (int i = 0; i < numOfTiles; ++i)
        {
            random = tileNumber[Random.Range(0, tileNumber.Count)];
            orderInfected.Add(random);
            tileNumber.Remove(random);
        }
        return orderInfected;
    }

    public GameObject findTile(Vector3 tilePosition)
    {
        foreach (GameObject tile in allLayerList[currentLayer])
        {
            // Compared as the engine compares vectors, since the offsets and the layout round apart.
            if (new Vector3(tile.transform.position.x, 0, tile.transform.position.z) == new Vector3(tilePosition.x, 0, tilePosition.z))
            {
                return tile;
            }
        }
        return null;

    }

    /// <summary>
    /// Six hex neighbours in order: left, lower-left, lower-right, right, upper-right, upper-left.
    /// The diagonal ones are half a spacing sideways and 0.88 spacing apart in z.
    /// </summary>
    public List<Vector3> FindNeighbourPositions(GameObject tile)
    {
        List<Vector3> neighbourTilesPositions = new List<Vector3>();

        neighbourTilesPositions.Add(new Vector3(tile.transform.position.x - spacing, tile.transform.position.y, tile.transform.position.z));
        neighbourTilesPositions.Add(new Vector3(tile.transform.position.x - spacing / 2, tile.transform.position.y, tile.transform.position.z - spacing * 0.88f));
        neighbourTilesPositions.Add(new Vector3(tile.transform.position.x + spacing / 2, tile.transform.position.y, tile.transform.position.z - spacing * 0.88f));
        neighbourTilesPositions.Add(new Vector3(tile.transform.position.x + spacing, tile.transform.position.y, tile.transform.position.z));
        neighbourTilesPositions.Add(new Vector3(tile.transform.position.x + spacing / 2, tile.transform.position.y, tile.transform.position.z + spacing * 0.88f));
        neighbourTilesPositions.Add(new Vector3(tile.transform.position.x - spacing / 2, tile.transform.position.y, tile.transform.position.z + spacing * 0.88f));

        return neighbourTilesPositions;
    }
    public GameObject GetRandomTile()
    {
        // HornetMov treats this null as having nowhere to go.
        if(randomTileList[currentLayer].Count == 0 || movePlatformUp){
            return null;
        }
        // The int overload of Random.Range excludes its upper bound, so any entry can be picked.
        int random = Random.Range(0, randomTileList[currentLayer].Count);
        
        GameObject chosenTile = randomTileList[currentLayer][random];
        
        if (random < randomTileList[currentLayer].Count)
        {
            // Removing the pick stops two hornets drawing the same tile; List.Remove drops only
            // the first occurrence.
            randomTileList[currentLayer].Remove(randomTileList[currentLayer][random]);

            return chosenTile;
        }
        return null;
    }

    public void healTile(GameObject tile)
    {
        // Called by a hornet that leaves its tile and by a tile healing to 0; it appends without
        // checking for an existing entry.
        randomTileList[currentLayer].Add(tile);
    }

    private IEnumerator releaseBoss(float time)
    {   
        yield return new WaitForSeconds(time); 
        // The boss appears 10 seconds after the second layer change.
        Instantiate(boss, new Vector3(0,2,-9),Quaternion.identity);
    }
    
}
