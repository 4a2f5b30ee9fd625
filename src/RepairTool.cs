using UnityEngine;

/// <summary>
/// Carries no logic. Repair comes from the tag "tool", which Tile checks.
/// </summary>
public class RepairTool : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
