using UnityEngine;

public class rotator : MonoBehaviour
{
    public float speed;
	public Vector3 direction = Vector3.zero;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Rotation per second is direction scaled by speed, so a zero direction leaves the object
        // still.
        transform.Rotate(direction * Time.deltaTime * speed);
    }
}
