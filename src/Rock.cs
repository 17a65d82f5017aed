using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rock : MonoBehaviour {

    TerrainHitSoundPlayer terrainSndPlayer;
    float Timer = 0; //If collision not detected in 0.2 seconds enable the sound again
    bool BlockSoundAfterCRRunning = false;
    private void Awake()
    {
        terrainSndPlayer = GetComponent<TerrainHitSoundPlayer>();
    }

    void Update () {
        //Check if time since collision with terrain player is up
        if(Timer>0)
        {
            Timer -= Time.deltaTime;
            if(Timer<=0)
            {
                terrainSndPlayer.SetSoundState(true);
            }
        }

	}


    private void OnCollisionEnter2D(Collision2D other)
    {
        //Block the terrain hit sound for some time when started touching terrain
        if (other.gameObject.tag=="TerrainMainSection" && Timer <= 0)
        {
            // The half-second delay lets the first impact sound play before muting.
            StartCoroutine(BlockSoundAfter(0.5f));
        }
    }
    private void OnCollisionStay2D(Collision2D other)
    {
        if (other.gameObject.tag == "TerrainMainSection")
        {
            // Refreshed on every contact frame, so the sound comes back 0.2 seconds after contact
            // ends.
            Timer = 0.2f;
        }
    }
    IEnumerator BlockSoundAfter(float delay)
    {
        //Started touching terrain already. Wait for delay and block the sound again, unless the
        //contact has ended and the timer gave the sound back
        if (!BlockSoundAfterCRRunning)
        {
            BlockSoundAfterCRRunning = true;
            yield return new WaitForSeconds(delay);
            if (Timer > 0)
                terrainSndPlayer.SetSoundState(false);
            BlockSoundAfterCRRunning = false;
        }
    }

}
