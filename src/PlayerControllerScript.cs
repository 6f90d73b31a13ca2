/*
 * Controls the player goose. Update reads screen-half touches or keyboard and mouse into flap,
 * dash and brake intents and derives forward and animation speed; FixedUpdate turns them into
 * Rigidbody forces. Forward speed is forwardSpeed plus a speedup that updateForwardSpeed raises by
 * 0.1 a second, minus braking and plus dash offsets. Collisions set the colliding state, cost a
 * life at most once every two seconds unless shielded, and a net can capture the goose, which
 * freezes it and schedules a level retry. Other scripts listen through three collision events; the
 * level controller handles lives, items and sound.
 */
using UnityEngine;
using System.Collections;

public class PlayerControllerScript : BaseControllerScript {

    private InGameLevelController gameController;
    
    public float thrust;
    private Rigidbody rb;
    /// <summary>
    /// Set in Update and cleared in FixedUpdate, so a flap made between physics steps waits for the
    /// next step.
    /// </summary>
    private bool pushUp = false;
    private bool dashForward = false;

    private Animator anim;
    private float animSpeed = 0.8f;
    
    private float forwardSpeed = 2f;
    public float forwardSpeedOffset = 0f;
    /// <summary>
    /// Computed in Update and read in FixedUpdate as the forward acceleration.
    /// </summary>
    private float forwardSpeedTotal = 0f;
    
    private const int MAX_HP = 3;
    public int lifeSpan = MAX_HP;

    private float lastTapTime = 0f;
    /// <summary>
    /// Zero means no bump yet, so the first obstacle hit costs a life at once.
    /// </summary>
    private float lastBumpTime = 0f;

    /// <summary>
    /// Raised with the other object's name; with no subscribers the call throws
    /// NullReferenceException, which each caller catches.
    /// </summary>
    public delegate void CollisionEvent(string otherName);
    public event CollisionEvent OnPlayerCollisionEnter;
    public event CollisionEvent OnPlayerCollisionStay;
    public event CollisionEvent OnPlayerCollisionExit;
    
    private float pushUpTimeInterval = 0;
    
    private bool isCollidingWithFloor = false;
    private bool isCollidingWithObstacles = false;
    
    private bool isGameStarted = false;
    private bool isGameOver = false;

    // Decrease speed while tapping right region in screen
    private bool decreaseSpeed = false;

    /// <summary>
    /// Grows on every physics step while braking and resets to zero once braking stops.
    /// </summary>
    private float decreaseSpeedOffset = 0;

    private float lastDashTIme = 0;
    private float dashSpeedOffset = 0;

    public AudioClip collisonSoundFx;
    public AudioClip flapSoundFx;
    
    // Actor should be considered a child actor
    public bool childActor = false;
    
    // Goose status changes while captured
    private bool isCaptured = false;
    
    public PowerUpHandler gooseShield;
    private bool isShieldActive = false;


    // Goose bump off self
    public GameObject bumpFx;
    
    // COLLIDER PUSH THE PLAYER
    private GameObject bumpPusher;
    
    // CAPTURE POSITION WHEN CAPTURED BY THE NET
    private GameObject capturePositionIndicator;
    /// <summary>
    /// Only a CaptureTrigger hit sets this, making Update pin the goose to the capture indicator.
    /// </summary>
    private bool capturedByNet = false;

    // Goose real speed calculation
    private Vector3 lastPosition;

    /// <summary>
    /// Flaps at or above this height are dropped.
    /// </summary>
    public float flyHeightLimit = 12f;

    private float lastDoubleTapTime = 0;
    private bool isDoubleTap = false;
    /// <summary>
    /// Two flaps less than this many seconds apart make a double tap.
    /// </summary>
    private float doubleTapDelay = 0.25f;

    private float stopBreakAnimStart = 0f;
    /// <summary>
    /// Seconds the "break" flag stays on after braking ends.
    /// </summary>
    private float stopBreakAnimDelay = 0.5f;

    /// <summary>
    /// Lets the flap sound play once per wing-beat window.
    /// </summary>
    private bool playFlapFx = true;
    
    
    void Start () {

        try {
            // Without a level controller, gameController stays null; every use checks it.
            gameController = GameObject.Find ("InGameLevelController").GetComponent<InGameLevelController> ();
        } catch (System.NullReferenceException) {}
        
        rb = GetComponent<Rigidbody> ();
        
        if (!childActor) {
            anim = GetComponent<Animator> ();
        } else {
            anim = transform.GetChild (0).gameObject.GetComponent<Animator> ();
        }
        
        // updateForwardSpeed runs first after 2 s, then every second.
        InvokeRepeating ("updateForwardSpeed", 2f, 1f);
        
        if (isGameStarted) {
            OnGameStart ();
        } else {
            // While not started the body is kinematic and Update slides the goose by
            // forwardSpeedOffset instead.
            rb.isKinematic = true;
        }

        // Initial the bump pusher
        bumpPusher = GameObject.CreatePrimitive (PrimitiveType.Sphere);
        bumpPusher.name = "GooseBump";
        bumpPusher.transform.position = new Vector3 (49.04f, 50.01f, -0.12f);
        bumpPusher.transform.localScale = new Vector3 (0.38f, 0.38f, 0.38f);

        MeshRenderer mr = bumpPusher.GetComponent<MeshRenderer> ();
        mr.enabled = false;

        Rigidbody pusherBody = bumpPusher.AddComponent<Rigidbody> ();
        pusherBody.isKinematic = true;
        pusherBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

        // Marks where the goose is held after a CaptureTrigger hit.
        capturePositionIndicator = Instantiate( new GameObject());
        capturePositionIndicator.name = "CapturePositionIndicator";
        
        lastPosition = transform.position;

        // Makes a flap within 0.25 s of Start count as a double tap.
        lastDoubleTapTime = Time.time;
    }

    public GameObject GetBumpCollider () {
        return bumpPusher;
    }

    void FixedUpdate () {

        // Returning here also leaves lastPosition frozen from this point on.
        if (isGameOver || isCaptured) {
            return;
        }

        if (isGameStarted) {
            if (pushUp) {

                if ( transform.position.y < flyHeightLimit ) {
                    float finalThrust = thrust;
                    // A screen under 600 pixels in either dimension uses the weaker multipliers.
                    bool smallScreen = Screen.width < 600 || Screen.height < 600;

                    // With thrust 10 on a large screen: plain flap 11, double tap 13, braking 15,
                    // braking double tap 18.
                    if (decreaseSpeed) {
                        if (isDoubleTap) {
                            if (smallScreen) {
                                finalThrust = thrust * 1.4f;
                            } else {
                                finalThrust = thrust * 1.8f;
                            }
                            // The double tap is used up by one flap.
                            isDoubleTap = false;
                        } else {
                            if (smallScreen) {
                                finalThrust = thrust * 1.2f;
                            } else {
                                finalThrust = thrust * 1.5f;
                            }
                        }
                    } else {
                        if (isDoubleTap) {
                            if (smallScreen) {
                                finalThrust = thrust * 0.9f;
                            } else {
                                finalThrust = thrust * 1.3f;
                            }
                            isDoubleTap = false;
                        } else {
                            if (smallScreen) {
                                finalThrust = thrust * 0.8f;
                            } else {
                                finalThrust = thrust * 1.1f;
                            }
                        }
                        
                    }
                    
                    Vector3 upVelocity = transform.up * finalThrust;
                    // Adds the current upward velocity into the acceleration, so an already
                    // rising goose is pushed up harder; a falling one gets the plain flap.
                    if (rb.velocity.y > 0) {
                        upVelocity.y += rb.velocity.y;
                    }
                    rb.AddForce (upVelocity, ForceMode.Acceleration);
                }
                // Cleared even above the height limit, so a flap there is dropped, not held.
                pushUp = false;
            } else if (dashForward) {
                // Holding dash without flapping scales vertical speed by 0.7 each step: -5 becomes
                // -3.5, then -2.45.
                Vector3 vec = rb.velocity;
                vec.y *= 0.7f;
                rb.velocity = vec;
            }
            
            
            if (decreaseSpeed && !isCollidingWithObstacles) {
                Vector3 vec = rb.velocity;
                // x speed falls 5% per step (10, 9.5, 9.025) and any backward x speed is zeroed.
                float _x = vec.x - vec.x * 0.05f;
                if (_x < 0f) {
                    _x = 0f;
                } 
                rb.velocity = new Vector3 ( _x, vec.y, vec.z);
                // Adds forwardSpeed plus the speedup each step, e.g. 2.3 with a 0.3 speedup, so
                // forwardSpeedTotal reaches zero within a step or two.
                decreaseSpeedOffset += forwardSpeed + forwardSpeedOffset;
                anim.SetBool ("break", true);
                // Refreshed each braking step so the break animation holds for stopBreakAnimDelay
                // after braking ends.
                stopBreakAnimStart = Time.time;
            } else {
                decreaseSpeedOffset = 0f;
                if (Time.time - stopBreakAnimStart >= stopBreakAnimDelay) {
                    anim.SetBool ("break", false);
                }
            }
            
            
            if (forwardSpeedTotal > 0) {
                // Acceleration mode, so mass doesn't matter: a total of 5 gives 6 units/s² along
                // transform.forward.
                Vector3 vecForwardForce = transform.forward * forwardSpeedTotal * 1.2f;
                rb.AddForce (vecForwardForce, ForceMode.Acceleration);
            } else {
                // A zero total (braking or a large brake offset) discards the accumulated speedup.
                forwardSpeedOffset = 0f;
            }
        }

        lastPosition = transform.position;
    }
    
    /// <summary>
    /// Only touches in their Began phase count, so one touch flaps once. Integer halving means a
    /// touch exactly on the midline counts for neither side.
    /// </summary>
    bool IsTouchDownLeft () {
        bool retVal = false;
        for (int i = 0; i < Input.touchCount; i ++) {
            Touch finger = Input.GetTouch (i);
            if (finger.position.x < Screen.width / 2 && finger.phase == TouchPhase.Began) {
                retVal = true;
                break;
            }
        }
        return retVal;
    }

    bool IsTouchDownRight () {
        bool retVal = false;
        for (int i = 0; i < Input.touchCount; i ++) {
            Touch finger = Input.GetTouch (i);
            if (finger.position.x > Screen.width / 2 && finger.phase == TouchPhase.Began) {
                retVal = true;
                break;
            }
        }
        return retVal;
    }
    
    /// <summary>
    /// Stationary means the finger did not move this frame; a held finger that drifts reports Moved
    /// and does not count.
    /// </summary>
    bool IsTouchStayLeft () {
        bool retVal = false;
        for (int i = 0; i < Input.touchCount; i ++) {
            Touch finger = Input.GetTouch (i);
            if (finger.position.x < Screen.width / 2 && finger.phase == TouchPhase.Stationary) {
                retVal = true;
                break;
            }
        }
        return retVal;
    }

    bool IsTouchStayRight () {
        bool retVal = false;
        for (int i = 0; i < Input.touchCount; i ++) {
            Touch finger = Input.GetTouch (i);
            if (finger.position.x > Screen.width / 2 && finger.phase == TouchPhase.Stationary) {
                retVal = true;
                break;
            }
        }
        return retVal;
    }
    
    void Update () {
        // If captured by net, set the position to the net
        if (isCaptured && capturedByNet) {
            // The indicator is parented to the capture trigger, so the goose follows it as it
            // moves.
            transform.position = capturePositionIndicator.transform.position;
        }

        if (isGameOver || isCaptured) {
            return;
        }
        
        if (!isGameStarted) {
            Vector3 pos = transform.position;
            pos.x += forwardSpeedOffset * Time.deltaTime;
            transform.position = pos;
        } else {
            bool jumpNext = false;
            bool dashNext = false;
            // Reset each frame: braking lasts only while held.
            decreaseSpeed = false;
            // Check touch input
            if (Input.touchCount > 0) {
                
                jumpNext = IsTouchDownLeft ();
                dashNext = IsTouchStayLeft ();
                decreaseSpeed = IsTouchStayRight();

            } else { // Check keyboard or mouse inputs

                jumpNext = Input.GetButtonDown ("Jump");
                if (!jumpNext) {
                    jumpNext = Input.GetMouseButtonDown (0);
                }
                if (!dashNext) {
                    dashNext = Input.GetKey (KeyCode.LeftShift);
                }
                if (Input.GetKeyUp (KeyCode.LeftShift)) {
                    dashNext = false;
                }
                if (!decreaseSpeed) {
                    decreaseSpeed = Input.GetKey(KeyCode.LeftControl);
                }
                
            }
            
            if (jumpNext) {

                pushUp = true;
                // A flap overrides dash for this frame.
                dashNext = false;
                lastTapTime = Time.time;

                // Taps at 3.00 and 3.20 make a double tap; taps at 3.00 and 3.30 do not.
                if (Time.time - lastDoubleTapTime < doubleTapDelay) {
                    isDoubleTap = true;
                } else {
                    isDoubleTap = false;
                }
                lastDoubleTapTime = Time.time;

                DebugHelpers.Log ("Double Tap: " + isDoubleTap);
            }
            
            if (dashNext) {
                // A held dash repeats a flap at most every 0.4 s. Each repeat adds 0.5 unless
                // braking, so after 21 repeats the offset is 10.5 and dash flaps stop until
                // released.
                if ( Time.time - lastDashTIme >= 0.4f && dashSpeedOffset <= 10f ) {
                    pushUp = true;
                    lastDashTIme = Time.time;
                    lastTapTime = Time.time;
                    
                    if ( !decreaseSpeed ) {
                        dashSpeedOffset += 0.5f;
                    }
                }
            } else {
                // Released dash halves the offset each frame: 8, 4, 2, 1.
                dashSpeedOffset -= dashSpeedOffset * 0.5f;
                if ( dashSpeedOffset < 0 ) {
                    dashSpeedOffset = 0;
                }
            }
            
            dashForward = dashNext;

            // forwardSpeed 2, speedup 0.5, no braking and dash 3 give 5.5; a negative result is
            // clamped to zero.
            forwardSpeedTotal = forwardSpeed + forwardSpeedOffset - decreaseSpeedOffset + dashSpeedOffset;
            if (forwardSpeedTotal < 0) {
                forwardSpeedTotal = 0;
            }

            if (isCollidingWithFloor) {
                animSpeed = 0.8f;
            } else if (isCollidingWithObstacles) {
                animSpeed = 1.5f;
            } else {

                if (dashNext) {
                    // Dash maps an offset of 0 to 10 onto 1.5 to 2.0.
                    animSpeed = 1.5f + 0.5f * dashSpeedOffset / 10f;
                } else {
                    pushUpTimeInterval = Time.time - lastTapTime;
                    // Falls one unit per second after a flap: 0.4 s after it gives 1.1, clamped to
                    // 0.5–1.5.
                    animSpeed = 1.5f - pushUpTimeInterval / 1f;
                    animSpeed = Mathf.Clamp (animSpeed, 0.5f, 1.5f);
                }

            }
            
            if (isCollidingWithObstacles) {
                // Hits while shielded leave lastBumpTime untouched, so a life can be lost as soon
                // as the shield ends.
                if (lastBumpTime == 0 || Time.time - lastBumpTime > 2) {
                    // Lose a HP
                    if ( !isShieldActive ) {
                        if (gameController) {
                            gameController.DecLife (1);
                        }

                        lastBumpTime = Time.time;

                        // Turned off and on so the effect is re-enabled on every hit, even if
                        // still active.
                        bumpFx.SetActive (false);
                        bumpFx.SetActive (true);
                    }
                }
            }
            
            if (decreaseSpeed && !isCollidingWithObstacles) {
                animSpeed += 1;
            }
            
            anim.speed = animSpeed;
        }

        // Play the flap sound once per wing beat
        AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo (0);
        float flapTime = animInfo.normalizedTime % 1f;
        if (flapTime >= 0.6f && flapTime <= 0.7f) {
            if (playFlapFx) {
                // Louder with faster wing beats: animSpeed 1 gives 0.15, and 2 or more is capped
                // at 0.3.
                float flapVolume = 0.3f * (animSpeed / 2f);
                if (flapVolume > 0.3f) {
                    flapVolume = 0.3f;
                }
                if (gameController) {
                    gameController.PlaySoundEffects (flapSoundFx, flapVolume);
                }
                playFlapFx = false;
            }
        } else {
            playFlapFx = true;
        }
    }
    
    /// <summary>
    /// Waits in real time, so the retry comes after the delay even if Time.timeScale is changed.
    /// </summary>
    public IEnumerator ShowLevelRetry ( float delay ) {
        float start = Time.realtimeSinceStartup;
        while ((Time.realtimeSinceStartup - start) < delay) {
            yield return null;
        }
        if (gameController) {
            gameController.TriggerLevelRetry ();
        }
    }
    
    public void StateAsCaptured ( ) {
        // Captured once: a second net or trigger hit starts no second retry.
        if (isCaptured)
            return;
        isCaptured = true;
        // A kinematic body stops physics, and the isCaptured checks stop input and forces.
        rb.isKinematic = true;
        anim.SetBool ("collide", true);
        StartCoroutine ( ShowLevelRetry ( 1f ) );
    }
    

    void OnMouseDown () {
        // Only flags a flap; FixedUpdate applies it once the game has started.
        pushUp = true;
    }
    
    void OnCollisionEnter ( Collision col ) {

        DebugHelpers.Log ("Collide With: " + col.gameObject.name);
        
        if (col.gameObject.name == "GooseBump") {
            return;
        }
        
        anim.SetBool ("collide", true);
        
        isCollidingWithObstacles = true;

        // Any collision discards the accumulated speedup.
        forwardSpeedOffset = 0f;
        PlaySoundEffects (collisonSoundFx);
        
        
        if (col.transform.parent) {
            string parentName = col.transform.parent.gameObject.name;
            
            // A collider whose parent is named NetGun captures the goose only within 2 units of
            // that parent; the goose is then parented to the net.
            if (parentName == "NetGun") {
                
                float netDistance = Vector3.Distance (transform.position, col.transform.parent.position);
                DebugHelpers.Log ("Net Distance: " + netDistance);
                if (netDistance < 2f) {
                    
                    transform.parent = col.transform.parent;
                    
                    StateAsCaptured ();
                }
            }
        }
        
        if (col.gameObject.name == "CaptureTrigger") {
            // Update position of capturePositionIndicator
            capturePositionIndicator.transform.position = col.contacts[0].point;
            capturePositionIndicator.transform.parent = col.transform;
            
            capturedByNet = true;
            
            StateAsCaptured ();
        }
        
        try {
            // Also swallows NullReferenceExceptions thrown inside handlers.
            OnPlayerCollisionEnter ( col.gameObject.name );
        } catch (System.NullReferenceException) {}

    }

    void OnCollisionStay (Collision col) {

        if (col.gameObject.name == "GooseBump") {
            return;
        }
        
        anim.SetBool ("collide", true);
        isCollidingWithObstacles = true ;
        
        forwardSpeedOffset = 0f;

        if (col.transform.parent) {
            // Check the gun net's collider
            string parentName = col.transform.parent.gameObject.name;
            // The isCaptured check stops a held goose from being reparented on every step.
            if (parentName == "NetGun" && !isCaptured) {
                float netDistance = Vector3.Distance (transform.position, col.transform.parent.position);
                DebugHelpers.Log ("Net Distance: " + netDistance);
                if (netDistance < 2f) {
                    
                    transform.parent = col.transform.parent;
                    StateAsCaptured ();
                }
            }
        }
        
        try {
            OnPlayerCollisionStay ( col.gameObject.name );
        } catch (System.NullReferenceException) {}
    }

    void OnCollisionExit ( Collision col ) {
        
        if (col.gameObject.name == "GooseBump") {
            return;
        }
        
        anim.SetBool ("collide", false);
        // One contact ending clears the state; OnCollisionStay sets it again on the next physics
        // step if another contact remains.
        isCollidingWithObstacles = false;

        try {
            OnPlayerCollisionExit ( col.gameObject.name );
        } catch (System.NullReferenceException) {}
    }

    
    void OnTriggerEnter ( Collider other ) {

        // Callback
        try {
            // Triggers reuse the enter event, so listeners receive trigger names such as
            // StandAimTrigger too.
            OnPlayerCollisionEnter ( other.gameObject.name );
        } catch (System.NullReferenceException) {}

        if (other.gameObject.name.Equals ("FinishLine")) {
            DebugHelpers.Log (other.gameObject.name);
            if (gameController) {
                gameController.TriggerLevelComplete ();
            }
        }
    }
    
    
    public void OnGameStart ( ) {
        // Repeated start calls leave the speedup unchanged.
        if (isGameStarted)
            return;

        rb.isKinematic = false;
        isGameStarted = true;

        forwardSpeedOffset = 0f;
    }
    
    public void OnGameOver ( ) {
        isGameStarted = false;
        // Update and FixedUpdate return early from now on.
        isGameOver = true;
    }
    
    
    void updateForwardSpeed ( ) {
        
        if (!isGameStarted)
            return;
        
        // Braking keeps the speedup as is, a collision zeroes it, and clear flight adds 0.1: ten
        // clean seconds give 1.0.
        if (decreaseSpeed) {
        } else if (isCollidingWithObstacles) {
            forwardSpeedOffset = 0f;
        } else {
            forwardSpeedOffset += 0.1f;
        }
    }

    public void SetGameStatus ( InGameLevelController.StatusType_T status ) {
        switch (status) {
        case InGameLevelController.StatusType_T.START:
            OnGameStart ();
            break;
        case InGameLevelController.StatusType_T.PAUSE:
            // Pause needs nothing here.
            break;
        case InGameLevelController.StatusType_T.GAMEOVER:
            OnGameOver ();
            break;
        }
    }
    
    public void AddItemToCollections ( CollectibleItemScript item ) {
        if (!gameController)
            return;
        // Other item types are ignored.
        if (item.type == CollectibleItemScript.ItemType_E.COIN) {
            gameController.AddCoins (item.value);
        } else if (item.type == CollectibleItemScript.ItemType_E.GEM) {
            gameController.AddGems (item.value);
        } else if (item.type == CollectibleItemScript.ItemType_E.EGG) {
            gameController.AddEggs (item.value);
        }
    }
        
    public void PlaySoundEffects (AudioClip clip, float volume) {
        if (gameController) {
            gameController.PlaySoundEffects (clip, volume);
        }
    }

    public void PlaySoundEffects (AudioClip clip) {
        if (gameController) {
            gameController.PlaySoundEffects (clip);
        }
    }
    
    public void PlayHalkSoundFx () {
        if (gameController) {
            gameController.PlayHalkSoundFx ();
        }
    }

    public void PlayBearSoundFx () {
        if (gameController) {
            gameController.PlayBearSoundFx ();
        }
    }

    public void PlayMonkeySoundFx () {
        if (gameController) {
            gameController.PlayMonkeySoundFx ();
        }
    }


    public void SetShieldState ( bool active ) {
        isShieldActive = active;
    }
    
    public void ActivateSheild ( ) {
        if (gooseShield) {
            gooseShield.Activate ();
        }
    }

    // Calculate goose real speed
    public float GetRealSpeed ( ) {
        // Only x counts, so climbing or falling adds no speed; moving 0.1 with a deltaTime of 0.02
        // gives 5, and zero deltaTime gives 0.
        Vector3 curPosNoHeight = new Vector3 (transform.position.x, 0, 0);
        Vector3 lastPosNoHeight = new Vector3 (lastPosition.x, 0, 0);

        float speed = 0f;
        if (Time.deltaTime > 0) {
            speed = (curPosNoHeight - lastPosNoHeight).magnitude / Time.deltaTime;
        }

        return speed;
    }

    public bool IsCaptured ( ) {
        return isCaptured;
    }

}
