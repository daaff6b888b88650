using UnityEngine;

public class PlayerSpawnPosition : MonoBehaviour {

    public GameObject player;

    public bool isRunOneTime = true;

    // Use this for initialization
    void Start()
    {


        
    }

    // Update is called once per frame
    void Update()
    {
        // Runs on the first Update, after every object's Start. The scene needs objects tagged
        // Player and SpawnPosition, or this throws.
        if(isRunOneTime)
        {
            player = GameObject.FindGameObjectWithTag("Player");
            player.transform.position = GameObject.FindGameObjectWithTag("SpawnPosition").transform.position;
            isRunOneTime = false;
        }
    }
}
