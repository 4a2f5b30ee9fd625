/*
 * Moves a player with four keys chosen by its tag, W/A/S/D for "player1" and the arrow keys for
 * "player2", inside a box set by width and height. Each physics step sums the pressed keys into
 * unit-axis steps and moves toward position plus that sum, turning the body to face the motion.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerMov : MonoBehaviour
{
    private enum keys
    {
        Up, 
        Down,
        Left,
        Right
    }

    public float speed;
    public float width;
    public float height;

    private Rigidbody rb;
    private Dictionary<keys, KeyCode> controller = new Dictionary<keys, KeyCode>();
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();

        // The object must carry one of these two tags, because FixedUpdate reads all four keys
        // from controller.
        if(this.tag == "player1")
        {
            controller[keys.Up] = KeyCode.W;
            controller[keys.Down] = KeyCode.S;
            controller[keys.Left] = KeyCode.A;
            controller[keys.Right] = KeyCode.D;
        }
        else if(this.tag == "player2"){
            controller[keys.Up] = KeyCode.UpArrow;
            controller[keys.Down] = KeyCode.DownArrow;
            controller[keys.Left] = KeyCode.LeftArrow;
            controller[keys.Right] = KeyCode.RightArrow;
        }
    }

    void FixedUpdate()
    {
        Vector3 position = this.transform.position;
        Vector3 velocity = new Vector3(0,0,0);

        // The bounds are asymmetric: with height 20, z moves up only while below 8.1 and down only
        // while above -11. With width 20, x moves only between -10.5 and 10. Each check uses the
        // position before the move, so the player can end up one step past a bound.
        if (Input.GetKey(controller[keys.Up]) && transform.position.z < height/2 - 1.9f)
        {
            velocity.z += 1;
        }
        if (Input.GetKey(controller[keys.Down]) && transform.position.z > - height/2 - 1)
        {
            velocity.z -= 1;
        }
        if(Input.GetKey(controller[keys.Left]) && transform.position.x > -width/2  - 0.5f)
        {
            velocity.x -= 1;
        }
        if(Input.GetKey(controller[keys.Right]) && transform.position.x < width/2)
        {
            velocity.x += 1;
        }

        // A diagonal sum such as (1, 0, 1) is 1.41 long, but MoveTowards caps the step, so
        // diagonal speed equals straight speed.
        this.transform.position = Vector3.MoveTowards(position, position + velocity, Time.deltaTime * speed);
        
        if(velocity != Vector3.zero)
        this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(velocity), Time.deltaTime * speed);
    }
}
