/*
 * Moves the runner, alternating between forward and left, and handles jumps, scoring, coins and
 * death. Update first probes for ground, decides death while unlocked, adds to the score, then
 * moves the player and sways the child model. Once per death sequence, a rewarded ad can turn a
 * death into a time reversal. Otherwise DieOverTime locks the player, lets physics take over and
 * raises OnDeath. Callbacks from UIManager, TimeReversal and AdManager, wired in OnEnable, reset,
 * lock and unlock it.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    /// <summary>
    /// While locked, death isn't checked, no score accrues and Standing leaves the rigidbody alone;
    /// Play and reversal completion clear this flag.
    /// </summary>
    public bool locked = true;
    public float speed;
    public float maxJumpHeight;
    public bool dead, jumping, standing, hittingFront;
    public Vector3 initialDirection;
    public LayerMask collisionMask;
    public ParticleSystem pickupEffect, hitEffect;
    public GameObject model;
    float jumpHeight;

    Tile lastCollidedTile;

    /// <summary>
    /// direction is the current local movement, and its y carries the jump height each frame.
    /// </summary>
    Vector3 direction = Vector3.zero, initialPosition;

    [SerializeField]
    int maxLives = 100;

    int lives;


    [SerializeField]
    float maxRayLength;
    public float rollAngle;
    float rayLength;
    float scaleFactor;
    float distanceTraveled;

[SerializeField]    BoxCollider collider;

    Sway sway;

    /// <summary>
    /// Allows one ad revive per death sequence. It is set when the reward completes and cleared in
    /// DieOverTime.
    /// </summary>
    bool reversedOnce;
    /// <summary>
    /// Counts deaths across retries, so every second death shows an interstitial.
    /// </summary>
    int deathCounter;

    #region Actions
    public static event Action OnReset;
    public static event Action OnDeath;
    #endregion

    #region Player States

    bool Dead
    {
        get
        {
            return dead;
        }

        set
        {
            // Ignoring a repeated true matters because Update reassigns Dead every frame. Without
            // it, the revive panel or Die would fire on every frame the player stays dead.
            if (dead && value)
            {
                return;
            }

            dead = value;

            if (dead)
            {
                print("Checking if ad available");
                if (!reversedOnce && AdManager.Instance.RewardedAvailable && TimeReversal.Instance.ReversalPossible)
                {
                    print("Ad Available");
                    // The completion handler is one assigned delegate, and Shop assigns its own
                    // for test drives, so it is set again here before the panel can lead to an ad.
                    AdManager.Instance.RewardedVideoCompleted = OnRewardedVideoCompleted;
                    GameManager.Instance.ShowRevivePanel();
                    
                }
                else
                {
                    print("Ad available: " + AdManager.Instance.RewardedAvailable + " dying, was reversasl possible: " + TimeReversal.Instance.ReversalPossible);
                    Die();
                }
            }


        }
    }

    bool Standing
    {
        get
        {
            return standing;
        }

        set
        {
            standing = value;
            if (!locked)
            {
                // The body is kinematic while standing and physics-driven otherwise, so stepping
                // off an edge lets it fall.
                rigidBody.isKinematic = standing;
            }

        }
    }

    Vector3 ColliderBounds
    {
        get
        {
            if (!collider)
            {
                collider = GetComponent<BoxCollider>();
            }

            return collider.size;
        }
    }

    Vector3 ColliderCenter
    {
        get
        {
            if (!collider)
            {
                collider = GetComponent<BoxCollider>();
            }

            return collider.center;
        }
    }

    #endregion

    public Texture texture;
    Rigidbody rigidBody;

    void Awake()
    {
        lives = maxLives;
        rayLength = maxRayLength;
        rigidBody = GetComponent<Rigidbody>();
        sway = GetComponentInChildren<Sway>();
    }

    void Start()
    {
        scaleFactor = transform.lossyScale.x;


        initialPosition = transform.position;
    }




    void Update()
    {
        Standing = CheckIfStanding();

        if (!locked)
        {
            // The player is dead when neither jumping nor standing, or when more than half a unit
            // below the start height, unless god mode is on.
            Dead = (!jumping && !standing || transform.position.y < initialPosition.y - .5f) && !GameManager.Instance.godMode;
        }

        if (!Dead && !locked)
        {
            GetInput();
        }

        ApplyInput();

        if (!jumping && !Dead)
        {
            sway.DoTheSway();
        }

        if (Standing)
        {

            jumping = false;
        }
    }

    void GetInput()
    {

        // Only horizontal movement counts, and seconds spent moving serve as the distance.
        if (direction.x != 0 || direction.z != 0)
        {
            distanceTraveled += Time.deltaTime;

            // The score changes only when the whole part changes, so 2.3 through 2.9 all stay 2
            // and OnScoreChange fires once a second rather than every frame.
            if ((int)distanceTraveled != Stats.Instance.Score)
            {
                Stats.Instance.Score = (int)distanceTraveled;
            }
        }


    }

    void ApplyInput()
    {
        direction.y = jumpHeight;
        // Translate works in local space here, and the y part of direction pushes the player
        // upward during a jump.
        transform.Translate(direction * (speed * Time.deltaTime));

        if (jumpHeight > 0 && !Standing)
        {
            // Jump height drains at speed units per second while airborne, then clamps at zero so
            // the upward push stops.
            jumpHeight -= Time.deltaTime * speed;
        }

        if (jumpHeight < 0)
        {
            jumpHeight = 0f;
        }

        if (jumping)
        {
            // t measures how far the jump has drained: with maxJumpHeight 2 and jumpHeight 1 it is
            // 0.5, so the roll closes in on 360 as the jump ends.
            rollAngle = Mathf.Lerp(rollAngle, 360, (Math.Abs(maxJumpHeight - jumpHeight) / maxJumpHeight));
            sway.rollAngle = rollAngle;
        }
    }






    public void Move()
    {
        if (Dead && locked)
        {
            return;
        }
        direction = initialDirection;
        // Swaps the next direction so each call turns between forward and left; TurnFactor tells
        // Sway which way to face.
        initialDirection = direction == Vector3.forward ? Vector3.left : Vector3.forward;
        sway.TurnFactor = direction == Vector3.forward ? 1 : -1;
        SoundsManager.Instance.PlayOneShot(SFX_TYPE.Move);
    }

    public void Jump()
    {
        // Precedence groups this as jumping || (Dead && locked).
        if (jumping || Dead && locked)
        {
            return;
        }

        rollAngle = 0f;
        jumping = true;
        // Clearing Standing makes the body non-kinematic while unlocked, and the positive
        // jumpHeight keeps CheckIfStanding false until it drains.
        Standing = false;
        jumpHeight = maxJumpHeight;
        direction.y = jumpHeight;

        SoundsManager.Instance.PlayOneShot(SFX_TYPE.Jump);
    }

    void Play()
    {
        locked = false;
    }

    void OnRetry()
    {
        if (GameManager.Instance.testDriving)
        {
            GameManager.Instance.testDriving = false;
            // A test drive lasts one run, so a retry returns to the default character.
            Shop.Instance.SelectDefaultItem();
        }

        sway.rollAngle = 0;
        rayLength = maxRayLength;
        lives = maxLives;
        distanceTraveled = 0;
        direction = Vector3.zero;
        initialDirection = Vector3.forward;
        transform.position = initialPosition;
        GameManager.Instance.Follow = true;
        rigidBody.isKinematic = true;
        Standing = true;
        // A false value passes straight through the setter, so the new run can die again.
        Dead = false;
        jumping = false;
        hittingFront = false;
        TimeReversal.Instance.Reset();
        model.SetActive(true);
    }

    bool CheckIfStanding()
    {
        Debug.DrawLine(transform.position, transform.position + Vector3.down * rayLength);
        // Ground counts only once the jump has fully drained, so the ascent never reads as
        // standing.
        return (Physics.Raycast(transform.position, transform.up * -1, rayLength, collisionMask) && jumpHeight <= 0);
    }

    public void Die()
    {
        StartCoroutine(DieOverTime());
    }

    IEnumerator DieOverTime()
    {
        locked = true;
        // Turning off kinematic hands the body to physics so it drops, while the camera stops
        // following.
        rigidBody.isKinematic = false;
        GameManager.Instance.Follow = false;
        yield return new WaitForSeconds(.5f);

        // Coins are cleared after half a second, before OnDeath listeners run.
        Pooler.Instance.ResetItems();

        if (OnDeath != null)
        {
            OnDeath();
        }

        reversedOnce = false;

        deathCounter++;

        if (deathCounter >= 2)
        {
            deathCounter = 0;
            AdManager.Instance.ShowInterstitial();
        }
    }

    public void Zapped()
    {
        // A zero ray length can never hit ground, so on the next unlocked Update the player reads
        // as not standing and, unless jumping, dead.
        rayLength = 0;
        direction = Vector3.zero;
        model.SetActive(false);
        hitEffect.Play();
        hitEffect.transform.position = transform.position;
    }

    void OnReversalStarted()
    {
        locked = true;
        collider.enabled = false;
        rigidBody.isKinematic = true;
        direction = Vector3.zero;
        model.SetActive(true);
    }

    /// <summary>
    /// The parameter shadows the field, so movement stays stopped until Move applies the new
    /// direction; restoring rayLength undoes Zapped.
    /// </summary>
    void OnReversalCompleted(Vector3 direction)
    {
        locked = false;
        rayLength = maxRayLength;
        initialDirection = direction;
        collider.enabled = true;
    }

    void OnTriggerEnter(Collider target)
    {
        if (target.CompareTag("Coin"))
        {
            var coin = target.GetComponent<Coin>();
            Stats.Instance.Coins += 1;
            Pooler.Instance.ReturnUsedCoin(coin);
            pickupEffect.transform.position = coin.transform.position;
            pickupEffect.Play();
            SoundsManager.Instance.PlayOneShot(SFX_TYPE.Coin);
        }
    }

    void OnEnable()
    {
        UIManager.OnPlay += Play;
        UIManager.OnRetry += OnRetry;
        TimeReversal.Instance.ReversalStarted += OnReversalStarted;
        TimeReversal.Instance.ReversalCompleted += OnReversalCompleted;
        // Plain assignment replaces whatever handler AdManager held, such as Shop's.
        AdManager.Instance.RewardedVideoCompleted = OnRewardedVideoCompleted;
    }

    void OnDisable()
    {
        UIManager.OnPlay -= Play;
        UIManager.OnRetry -= OnRetry;
        TimeReversal.Instance.ReversalStarted -= OnReversalStarted;
        TimeReversal.Instance.ReversalCompleted -= OnReversalCompleted;
    }

    void OnRewardedVideoCompleted()
    {
        Time.timeScale = 1;
        // Marks the revive as used, so the next death in this sequence goes straight to Die.
        reversedOnce = true;
        TimeReversal.Instance.Play();
        
    }

    void OnRewardedVideoSkipped()
    {
          Time.timeScale = 1;
        StartCoroutine(DieOverTime());
    }

}
