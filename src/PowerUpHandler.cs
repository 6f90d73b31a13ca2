/*
 * Runs a timed power-up. Start hides the object and seeds the list of copies with it. Activate
 * shows every copy and starts the clock. Update fades the copies and, once activeTime has passed,
 * hides them and raises OnDeactivate. Because the handler's own object is in the list, Update only
 * runs while the copies are shown. The SHEILD type also switches the player's shield on and off
 * along with the power-up.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerUpHandler : MonoBehaviour {

    public PowerUpHandler.ItemType_E type;
    
    public float activeTime;
    List<GameObject> powerUps;
    
    float timeStart;
    bool isActivated;
    
    float blinkDelay = 1f;
    float blinkStart;
    
    public delegate void OnPowerUpEvent();
    public event OnPowerUpEvent OnActivate;
    public event OnPowerUpEvent OnDeactivate;
    
    PlayerControllerScript targetPlayer;

	// Use this for initialization
	void Start () {
        targetPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControllerScript>();

        //Init List      
        powerUps = new List<GameObject>();
        // The list is created here, so CreateInstance and Activate need Start to have run first.
        powerUps.Add(this.gameObject);
        this.gameObject.SetActive(false);

        if (type == ItemType_E.EGG_GUIDE)
        {
            // EGG_GUIDE ignores the inspector value and always lasts 120 seconds.
            activeTime = 120;   //2 minutes
        }
	}
	
	// Update is called once per frame
	void Update () {
	    if(isActivated)
        {
            float diff = Time.time - timeStart;

            if(diff >= activeTime)
            {
                ShowPowerUps(false);
                isActivated = false;

                switch(type)
                {
                    case ItemType_E.SHEILD:
                        targetPlayer.SetShieldState(false);
                        break;
                }

                // With no subscribers the event is null and invoking it throws; the empty catch
                // absorbs that.
                try
                {
                    OnDeactivate();
                }
                catch (System.NullReferenceException ex) { }

            }
            else
            {
                FadePowerUps();
            }
        }
	}
    
    public void CreateInstance(int count)
    {
        for (int index = 0; index < count; index++ )
        {
            GameObject clone = Instantiate(this.gameObject);
            // The clone's own handler stays off, so its Start does not hide it when first shown.
            clone.GetComponent<PowerUpHandler>().enabled = false;
            powerUps.Add(clone);
        }
    }

    public void ShowPowerUps(bool show)
    {
        foreach(GameObject powerUp in powerUps)
        {
            powerUp.SetActive(show);
        }
    }

    public void FadePowerUps()
    {
        foreach (GameObject powerUp in powerUps)
        {
            float diff = Time.time - timeStart;
            // alpha is the elapsed fraction, 0 at activation and 1 at expiry. Example with
            // activeTime 10 at 7 seconds: alpha is 0.7 and max is 1 − 0.7 = 0.3, which the
            // low-alpha raise lifts to 0.5. On a blink frame it becomes 0.15 + 0.2 = 0.35.
            float alpha = diff / activeTime;
            float max = 1;

            //Decreasing
            if (alpha >= 0.6)
            {
                max = max - alpha;
            }

            //Blink
            if(alpha >= 0.5)
            {
                // The halving lasts only the frame on which the delay elapses, so from the halfway
                // point the blink is a one-frame dip about once per second.
                if(blinkStart == 0 || (Time.time - blinkStart) >= blinkDelay)
                {
                    blinkStart = Time.time;
                    max = max / 2;
                }
            }
            
            //Raise alpha if below half
            if(max < 0.5f)
            {
                max += 0.2f;
            }

            //Shield
            if(type == ItemType_E.SHEILD)
            {
                powerUp.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, max);
            }

            //Guide
            else if(type == ItemType_E.EGG_GUIDE)
            {
                // The guide's sprites sit two levels down, under each child of the copy, and every
                // grandchild needs a SpriteRenderer.
                int childs = powerUp.transform.childCount;

                for(int index = 0; index < childs; index++)
                {
                    GameObject child = powerUp.transform.GetChild(index).gameObject;
                    int childChilds = child.transform.childCount;

                    for(int index2 = 0;index2 < childChilds; index2++)
                    {
                        GameObject child2 = child.transform.GetChild(index2).gameObject;
                        child2.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, max);
                    }
                }

            }
        }
    }

    public void Activate()
    {
        // A second call while active does nothing, so it neither restarts the timer nor raises
        // OnActivate again.
        if(!isActivated)
        {
            timeStart = Time.time;
            isActivated = true;

            ShowPowerUps(true);

            switch (type)
            {
                case ItemType_E.SHEILD:
                    targetPlayer.SetShieldState(true);
                    break;
                
            }

            try
            {
                OnActivate();
            }
            catch (System.NullReferenceException ex) { }

        }
    }

    public bool IsActivated()
    {
        return isActivated;
    }

    public enum ItemType_E
    {
        SHEILD,
        EGG_GUIDE
    }
}
