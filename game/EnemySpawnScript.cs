/*
 * Turns clicks on the four roads into cart launches and keeps each road's loading bar filling
 * between runs. Each left click plays the tap sound and raycasts from the main camera; a hit on a
 * road launches its cart when the bar is full and the cart is not already launched, and otherwise
 * shows that road's loader hint for 5 s. Every frame each flagged bar grows at a rate read once
 * from the trainUpgrade preference, and goes back to empty when its cart's TrainMovement reports
 * checkTargetReached. The power-up buttons each spend a PlayerPrefs charge and refresh the
 * counters; fire arms the next road taps to light cart fires, and a queue puts each one out 7 s
 * after it was lit. HelpScript reads the static reference and the fireTrue, checkTut and checkSlow
 * flags to drive the level 2 tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Handles road taps that launch carts, refills the four loading bars and applies the fire,
/// freeze and bomb power-ups. Trains, fill bars and loader hands 1 to 4 pair with the roads RoadH1, RoadH2,
/// RoadV1 and RoadV2 in that order.
/// </summary>
public class EnemySpawnScript : MonoBehaviour
{

    public GameObject train1;
    public GameObject train2;
    public GameObject train3;
    public GameObject train4;
    public GameObject bomb_trans;
    public GameObject fire_trans;
    public GameObject freeze_trans;
    public GameObject fillBar1;
    public GameObject fillBar2;
    public GameObject fillBar3;
    public GameObject fillBar4;
    public float radius;

    RaycastHit hit;
    Vector3 cur_position;
    /// <summary>
    /// Gate the per-frame filling of each bar; they are set true in Start and again each time the
    /// matching cart reports reaching its target.
    /// </summary>
    public bool checkFillbar1, checkFillbar2, checkFillbar3, checkFillbar4;
    /// <summary>
    /// Set by Fire and cleared by the first FireFalse call; while it is set, every road tap lights
    /// that road's cart fire.
    /// </summary>
    public bool fireTrue;
    /// <summary>
    /// Set by the first road tap that lights a fire; HelpScript reads it to move from the fire step
    /// to the bomb hint.
    /// </summary>
    public bool checkTut;
    /// <summary>
    /// Amount each bar fills per second, so 0.2 takes 5 s to go from empty to full and 1 takes 1 s.
    /// </summary>
    float towerUpgradeSpeed;
    /// <summary>
    /// Set in Start; HelpScript reaches this instance through it.
    /// </summary>
    public static EnemySpawnScript enemySpawnScriptRef;
    public bool checkSlow;

    /// <summary>
    /// Each train's child named "Fire"; Start needs every train to have one, since Find returns
    /// null otherwise and the SetActive calls after it throw.
    /// </summary>
    Transform fireObj1, fireObj2, fireObj3, fireObj4;
    /// <summary>
    /// Fires in the order they were lit; FireFalse takes from the front, so the 7 s timers put out
    /// the fires in that same order.
    /// </summary>
    System.Collections.Generic.Queue<Transform> litFires = new System.Collections.Generic.Queue<Transform>();

    public GameObject loaderHand1, loaderHand2, loaderHand3, loaderHand4, loaderText;
    public Text bombCountText, freezeCountText, fireCountText;
    AudioSource source;
    public AudioClip tapSound;

    void Start()
    {
        source = GetComponent<AudioSource>();    
        // Bars start filling at once, so a cart can first launch after one full fill time.
        enemySpawnScriptRef = this;
        UnlockPowerups();
        LoaderFalse();
        fireObj1 = train1.transform.Find("Fire");
        fireObj2 = train2.transform.Find("Fire");
        fireObj3 = train3.transform.Find("Fire");
        fireObj4 = train4.transform.Find("Fire");

        fireObj1.gameObject.SetActive(false);
        fireObj2.gameObject.SetActive(false);
        fireObj3.gameObject.SetActive(false);
        fireObj4.gameObject.SetActive(false);

        checkFillbar1 = true;
        checkFillbar2 = true;
        checkFillbar3 = true;
        checkFillbar4 = true;

        // The speed is read only here, so a trainUpgrade change during a level takes effect at the
        // next scene load.
        trainLoadSpeed();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // The tap sound plays on every click, including clicks that hit no road.
            source.PlayOneShot(tapSound, 1f);

            if (Physics.Raycast(ray, out hit))
            {
                // Roads are matched by object name only, so renaming a road in the scene
                // disconnects it from its cart.
                if (hit.transform.name == "RoadH1")
                {
                    // The fillAmount setter clamps to 0..1, so the bar reaches exactly 1 and this
                    // test can pass; checkTrainPos being already set stops a second launch of the
                    // same cart.
                    if (fillBar1.GetComponent<Image>().fillAmount == 1 && !train1.GetComponent<TrainMovement>().checkTrainPos)
                    {
                        train1.GetComponent<TrainMovement>().checkTrainPos = true;
                        LoaderFalse();
                    }
                    else if (fillBar1.GetComponent<Image>().fillAmount < 1)
                    {
                        loaderText.SetActive(true);
                        loaderHand1.SetActive(true);
                        // Each hint schedules its own hide, and a new Invoke does not cancel an
                        // earlier one, so an older pending call can hide a newer hint before its 5
                        // s are up.
                        Invoke("LoaderFalse", 5f);
                    }
                    // The fire step runs whether or not the tap launched a cart, and one armed
                    // fire can light several roads until the first 7 s timer clears fireTrue.
                    if (fireTrue == true)
                    {
                        checkTut = true;
                        fireObj1.gameObject.SetActive(true);
                        // Every Enqueue here is paired with exactly one FireFalse Invoke, which
                        // keeps the queue non-empty whenever FireFalse runs.
                        litFires.Enqueue(fireObj1);
                        // A music value of 0 is also the case in which GameManager turns its sound
                        // object on.
                        if (PlayerPrefs.GetInt("music") == 0)
                        {
                           fireObj1.gameObject.GetComponent<AudioSource>().enabled = true;
                        }
                        Invoke("FireFalse", 7f);
                      
                    }
                    else
                    {
                        // Once fireTrue is cleared, a tap on this road switches its fire off at
                        // once, even if that fire's own 7 s timer is still pending.
                        fireObj1.gameObject.SetActive(false);
                    }
                }
                else if (hit.transform.name == "RoadH2")
                {
                    if (fillBar2.GetComponent<Image>().fillAmount == 1 && !train2.GetComponent<TrainMovement>().checkTrainPos)
                    {
                        train2.GetComponent<TrainMovement>().checkTrainPos = true;
                        LoaderFalse();
                    }
                    else if (fillBar2.GetComponent<Image>().fillAmount < 1)
                    {
                        loaderText.SetActive(true);
                        loaderHand2.SetActive(true);
                        Invoke("LoaderFalse", 5f);
                    }
                    if (fireTrue == true)
                    {
                        checkTut = true;
                        fireObj2.gameObject.SetActive(true);
                        litFires.Enqueue(fireObj2);
                        if (PlayerPrefs.GetInt("music") == 0)
                        {
                            fireObj2.gameObject.GetComponent<AudioSource>().enabled = true;
                        }
                        Invoke("FireFalse", 7f);
                    }
                    else
                    {
                        fireObj2.gameObject.SetActive(false);
                    }
                }
                else if (hit.transform.name == "RoadV1")
                {
                    if (fillBar3.GetComponent<Image>().fillAmount == 1 && !train3.GetComponent<TrainMovement>().checkTrainPos)
                    {
                        train3.GetComponent<TrainMovement>().checkTrainPos = true;
                        LoaderFalse();
                    }
                    else if (fillBar3.GetComponent<Image>().fillAmount < 1)
                    {
                        loaderText.SetActive(true);
                        loaderHand3.SetActive(true);
                        Invoke("LoaderFalse", 5f);
                    }
                    if (fireTrue == true)
                    {
                        checkTut = true;
                        fireObj3.gameObject.SetActive(true);
                        litFires.Enqueue(fireObj3);
                        if (PlayerPrefs.GetInt("music") == 0)
                        {
                            fireObj3.gameObject.GetComponent<AudioSource>().enabled = true;
                        }
                        Invoke("FireFalse", 7f);
                    }
                    else
                    {
                        fireObj3.gameObject.SetActive(false);
                    }
                }
                else if (hit.transform.name == "RoadV2")
                {
                    if (fillBar4.GetComponent<Image>().fillAmount == 1 && !train4.GetComponent<TrainMovement>().checkTrainPos)
                    {
                        train4.GetComponent<TrainMovement>().checkTrainPos = true;
                        LoaderFalse();
                    }
                    else if (fillBar4.GetComponent<Image>().fillAmount < 1)
                    {
                        loaderText.SetActive(true);
                        loaderHand4.SetActive(true);
                        Invoke("LoaderFalse", 5f);
                    }
                    if (fireTrue == true)
                    {
                        checkTut = true;
                        fireObj4.gameObject.SetActive(true);
                        litFires.Enqueue(fireObj4);
                        if (PlayerPrefs.GetInt("music") == 0)
                        {
                            fireObj4.gameObject.GetComponent<AudioSource>().enabled = true;
                        }
                        Invoke("FireFalse", 7f);
                    }
                    else
                    {
                        fireObj4.gameObject.SetActive(false);
                    }
                }
            }
        }

        if (checkFillbar1 == true)
        {
            // Growth is scaled by frame time; at 0.2 per second and 60 frames per second, each
            // frame adds about 0.0033.
            fillBar1.GetComponent<Image>().fillAmount += towerUpgradeSpeed * Time.deltaTime;
            // While the bar is at or below 0.99, the parent's "scale" tween is restarted on every
            // frame; above that it is left to play out.
            if (fillBar1.GetComponent<Image>().fillAmount <= 0.99)
            {
                fillBar1.transform.parent.GetComponent<DOTweenAnimation>().DORestartById("scale");
            }
        }
        if (checkFillbar2 == true)
        {
            fillBar2.GetComponent<Image>().fillAmount += towerUpgradeSpeed * Time.deltaTime;
            if (fillBar2.GetComponent<Image>().fillAmount <= 0.99)
            {
                fillBar2.transform.parent.GetComponent<DOTweenAnimation>().DORestartById("scale");
            }
        }
        if (checkFillbar3 == true)
        {
            fillBar3.GetComponent<Image>().fillAmount += towerUpgradeSpeed * Time.deltaTime;
            if (fillBar3.GetComponent<Image>().fillAmount <= 0.99)
            {
                fillBar3.transform.parent.GetComponent<DOTweenAnimation>().DORestartById("scale");
            }
        }
        if (checkFillbar4 == true)
        {
            fillBar4.GetComponent<Image>().fillAmount += towerUpgradeSpeed * Time.deltaTime;
            if (fillBar4.GetComponent<Image>().fillAmount <= 0.99)
            {
                fillBar4.transform.parent.GetComponent<DOTweenAnimation>().DORestartById("scale");
            }
        }
        // Each arrival is handled once because the flag is reset here; the bar empties and filling
        // resumes in the same frame as the reset.
        if (train1.GetComponent<TrainMovement>().checkTargetReached == true)
        {
            fillBar1.GetComponent<Image>().fillAmount = 0f;
            train1.GetComponent<TrainMovement>().checkTargetReached = false;
            checkFillbar1 = true;
        }
        if (train2.GetComponent<TrainMovement>().checkTargetReached == true)
        {
            fillBar2.GetComponent<Image>().fillAmount = 0f;
            train2.GetComponent<TrainMovement>().checkTargetReached = false;
            checkFillbar2 = true;
        }
        if (train3.GetComponent<TrainMovement>().checkTargetReached == true)
        {
            fillBar3.GetComponent<Image>().fillAmount = 0f;
            train3.GetComponent<TrainMovement>().checkTargetReached = false;
            checkFillbar3 = true;
        }
        if (train4.GetComponent<TrainMovement>().checkTargetReached == true)
        {
            fillBar4.GetComponent<Image>().fillAmount = 0f;
            train4.GetComponent<TrainMovement>().checkTargetReached = false;
            checkFillbar4 = true;
        }
    }
    void trainLoadSpeed()
    {
        // Upgrade levels 0 to 3 give 0.2 to 0.8 in steps of 0.2, and levels 4 and 5 both give 1;
        // any other stored value leaves the speed at its default of 0.
        if (PlayerPrefs.GetInt("trainUpgrade") == 0)
        {
            towerUpgradeSpeed = 0.2f;
        }
        else if (PlayerPrefs.GetInt("trainUpgrade") == 1)
        {
            towerUpgradeSpeed = 0.4f;
        }
        else if (PlayerPrefs.GetInt("trainUpgrade") == 2)
        {
            towerUpgradeSpeed = 0.6f;
        }
        else if (PlayerPrefs.GetInt("trainUpgrade") == 3)
        {
            towerUpgradeSpeed = 0.8f;
        }
        else if (PlayerPrefs.GetInt("trainUpgrade") == 4 || PlayerPrefs.GetInt("trainUpgrade") == 5)
        {
            towerUpgradeSpeed = 1f;
        }
    }
    /// <summary>
    /// Spends one fire charge and refreshes the counters; nothing burns until the next road tap,
    /// which reads fireTrue.
    /// </summary>
    public void Fire()
    {
        if (PlayerPrefs.GetInt("fire") > 0)
        {
            PlayerPrefs.SetInt("fire", PlayerPrefs.GetInt("fire") - 1);
            UnlockPowerups();
            fireTrue = true;
        }
    }
    /// <summary>
    /// Switches off only the fire lit longest ago on each call, so each one burns its 7 s.
    /// </summary>
    void FireFalse()
    {
        // Clearing fireTrue ends the armed state even though fires lit later still have their own
        // pending calls.
        fireTrue = false;
        Transform oldest = litFires.Dequeue();
        if (oldest == fireObj1)
        {
            fireObj1.gameObject.SetActive(false);
            if (PlayerPrefs.GetInt("music") == 0)
            {
                fireObj1.gameObject.GetComponent<AudioSource>().enabled = false;
            }
        }
        else if (oldest == fireObj2)
        {
            fireObj2.gameObject.SetActive(false);
            if (PlayerPrefs.GetInt("music") == 0)
            {
                fireObj2.gameObject.GetComponent<AudioSource>().enabled = false;
            }
        }
        else if (oldest == fireObj3)
        {
            fireObj3.gameObject.SetActive(false);
            if (PlayerPrefs.GetInt("music") == 0)
            {
                fireObj3.gameObject.GetComponent<AudioSource>().enabled = false;
            }
        }
        else if (oldest == fireObj4)
        {
            fireObj4.gameObject.SetActive(false);
            if (PlayerPrefs.GetInt("music") == 0)
            {
                fireObj4.gameObject.GetComponent<AudioSource>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Spends one freeze charge when any are left and sets checkSlow, which HelpScript and the
    /// enemies read, until SlowMotionFalse clears it 5 s later. On level 2 the call also advances
    /// the power-up tutorial.
    /// </summary>
    public void SlowMotionTrue()
    {
        if (PlayerPrefs.GetInt("freeze") > 0)
        {
            PlayerPrefs.SetInt("freeze", PlayerPrefs.GetInt("freeze") - 1);
            if (PlayerPrefs.GetInt("levelNo") == 2)
            {
                HelpScript.helpScript_ref.ShowPowerUp();
            }
            UnlockPowerups();
            checkSlow = true;
            Invoke("SlowMotionFalse", 5f);
        }
    }

    /// <summary>
    /// Runs 5 s after SlowMotionTrue and ends the freeze.
    /// </summary>
    void SlowMotionFalse()
    {
        checkSlow = false;
    }

    /// <summary>
    /// Spends one bomb charge when any are left and kills every enemy on the field as a cart does.
    /// It is also the bomb step of the level 2 tutorial.
    /// </summary>
    public void Bomb()
    {
        if (PlayerPrefs.GetInt("bomb") > 0)
        {
            PlayerPrefs.SetInt("bomb", PlayerPrefs.GetInt("bomb") - 1);
            UnlockPowerups();
            foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("enemy"))
            {
                enemy.GetComponent<EnemyMovementScript>().Kill();
            }
            GameManager.gameManager_ref.bomb.Play();
            HelpScript.helpScript_ref.checkPowerUp = true;
        }
    }

    /// <summary>
    /// Each *_trans object is shown while its count is 0 and hidden once the count is above 0, and
    /// the three texts show the stored counts; the spend methods call this after every spend so the
    /// display matches PlayerPrefs.
    /// </summary>
    public void UnlockPowerups()
    {
        if (PlayerPrefs.GetInt("fire")>0)
        {
            fire_trans.SetActive(false);
        }
        else
        {
            fire_trans.SetActive(true);
        }
        if (PlayerPrefs.GetInt("freeze") > 0)
        {
            freeze_trans.SetActive(false);
        }
        else
        {
            freeze_trans.SetActive(true);
        }
        if (PlayerPrefs.GetInt("bomb") > 0)
        {
            bomb_trans.SetActive(false);
        }
        else
        {
            bomb_trans.SetActive(true);
        }
        bombCountText.text = PlayerPrefs.GetInt("bomb").ToString();
        freezeCountText.text = PlayerPrefs.GetInt("freeze").ToString();
        fireCountText.text = PlayerPrefs.GetInt("fire").ToString();

    }
    /// <summary>
    /// Hides the hint text and all four hands together, whichever road triggered the hint.
    /// </summary>
    void LoaderFalse()
    {
        loaderText.SetActive(false);
        loaderHand1.SetActive(false);
        loaderHand2.SetActive(false);
        loaderHand3.SetActive(false);
        loaderHand4.SetActive(false);
    }
}
