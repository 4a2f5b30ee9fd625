/*
 * Spawns hornet waves, one 2 s after start and one 5 s after each layer change through nextLayer.
 * Each wave is a chain of throwSubWave coroutines, each placing a group of hornets at a random
 * point on a circle of radius 16 and scheduling the next group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class waveGenerator : MonoBehaviour
{

    public GameObject hornet;
    public GameObject queen;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(throwWave(2,0));
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void nextLayer(int layer)
    {
        StartCoroutine(throwWave(5, layer));
    }
    IEnumerator throwWave(float time, int wave)
    {
        yield return new WaitForSeconds(time);
        
        
        int number = 0;
        // The pre-increment maps layers 0, 1 and 2 to waves 1, 2 and 3; any other layer leaves
        // number at 0, giving a single group.
        switch (++wave)
        {
            case 1:
                number = 15;
                break;
            case 2:
                number = 20;
                break;
            case 3:
                number = 10;
                break;
        }

        StartCoroutine(throwSubWave(2,wave, number));

    }

    IEnumerator throwSubWave(float time, int wave, int step)
    {
        
        yield return new WaitForSeconds(time);
        
        float angle = Random.Range(0f, Mathf.PI * 2);
        Vector3 position = new Vector3( Mathf.Cos(angle) * 16, 0, Mathf.Sin(angle) * 16);
        // A group holds wave+1 hornets in a row 1 unit apart, so wave 1 with step 15 spawns 16
        // groups of 2.
        for (int j = 0; j < wave+1; j++)
        {
            Instantiate(hornet, position + Vector3.right * j, Quaternion.identity);
        }

        if(step != 0){
            // The delay is 2/(wave+1) × ln(3·step+1). For wave 1 that is ln 46 ≈ 3.8 s at step 15
            // and ln 4 ≈ 1.4 s at step 1, so groups come faster as the wave goes on.
            StartCoroutine(throwSubWave(2.0f/(wave+1) * Mathf.Log(3 * step + 1), wave,--step));
        }
        else{
            print("Wave finished");
        }
    }
}
