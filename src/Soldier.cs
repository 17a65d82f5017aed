/*
 * Shows exactly one of two child shields, normal or golden; while the golden one is on, a
 * Player-tagged collider entering the trigger receives it through its Hero component and this
 * soldier reverts to the normal shield.
 */
using UnityEngine;

public class Soldier : MonoBehaviour
{
    public bool IsGoldenShieldOn = false;

    void Awake()
    {
        transform.Find("NShield").gameObject.SetActive(true);
        transform.Find("GShield").gameObject.SetActive(false);
    }

    public void SetGoldenShield(bool isOn)
    {
        transform.Find("NShield").gameObject.SetActive(!isOn);
        transform.Find("GShield").gameObject.SetActive(isOn);
        IsGoldenShieldOn = isOn;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        //Activate golden shield
        if(IsGoldenShieldOn && collider.tag == "Player")
        {
            collider.GetComponent<Hero>().ActivateGoldenShield();
            // Switching off here stops later contacts from handing over the shield again.
            SetGoldenShield(false);
        }
    }
}
