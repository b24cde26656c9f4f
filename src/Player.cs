/*
 * Controls a rolling, resizable ball. Each frame, Update reads the scale axis, resizes the body,
 * derives the Rigidbody mass from the new width and refreshes the ring indicator. Each physics
 * step, FixedUpdate applies mass-scaled gravity, drive and brake torque, a speed cap and
 * wall-climbing forces. Contact points gathered by the collision callbacks are tested in the
 * following FixedUpdate, and if they hem the ball in, growth is blocked for 0.2 s. Pause, death
 * and first-move flags are shared by both loops, and Die hands off to a coroutine that scatters
 * child bodies and reloads the level after deathRestartTimeout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


[RequireComponent(typeof(Rigidbody))]
public class Player : MonoBehaviour
{
    private bool debugPlayer = false;

    /// <summary>
    /// When true, Start clears every Rigidbody constraint.
    /// </summary>
    private bool releaseFreezeRotation = false;

    // touch count
    private float last_stuck = 0;
    /// <summary>
    /// Growth is allowed only 0.2 s after the last stuck detection: stuck at t = 5.0 blocks growing
    /// until just after t = 5.2.
    /// </summary>
    private bool CanGrow
    {
        get
        {
            return Time.time - last_stuck > 0.2f;
        }
    }

    // input
    private iO.InputManager input;
    /// <summary>
    /// Base drive strength, scaled by mass^forceExponent when applied.
    /// </summary>
    private float torque = 10f;
    private float torqueInput;
    private float brakeInput;
    private float scaleInput;
    public float MaxVelocity
    {
        get
        {
            return maxVelocity;
        }
    }
    private float scaleSpeed = 4f;
    /// <summary>
    /// Used twice: it multiplies drive torque that opposes the current spin, and it scales brake
    /// torque.
    /// </summary>
    private float reverseMultiplier = 4f;

    public GameObject deathParticle;
    public GameObject directionTrail;
    public GameObject shapeTrail;
    /// <summary>
    /// Seconds Dying waits before reloading the level.
    /// </summary>
    public const float deathRestartTimeout = 2f;

    // scale ranges
    private float MinScale = 0.5f;
    /// <summary>
    /// Bounds for localScale.x and z. Scale maps this range onto 0..1, so a width of 2.75 gives
    /// 0.5.
    /// </summary>
    private float MaxScale = 5f;
    // mass/force/gravity curve
    private float massExponent = 1.5f;
    /// <summary>
    /// Mass is width^1.5, torque grows with mass^1.8 and gravity with mass^1.6 times gravityScalar.
    /// At width 2, mass is about 2.83, so gravity is about 46.6 N, or 16.5 m/s², against 8.8 m/s²
    /// at width 1: bigger balls fall faster.
    /// </summary>
    private float forceExponent = 1.8f;
    private float gravityExponent = 1.6f;
    private float gravityScalar = .9f;

    // max velocities
    private float maxVelocity = 60f;
    private float maxAngularVelocity = 35f;
    /// <summary>
    /// AngularVelocity normalizes against 30 while the Rigidbody cap is 35, so the blend value
    /// saturates at 1 from 30 rad/s upward.
    /// </summary>
    private float maxAngularVelocityCapped = 30f;// used for blend weights and stuff

    [HideInInspector]
    public bool noInput = true;

    // player state
    [HideInInspector]
    public bool dying = false;
    [HideInInspector]
    public bool ended = false;

    // ring transforms
    public Transform innerRing;
    public Transform middleRing;
    public Transform outerRing;
    public AnimationCurve innerRingSize;
    public AnimationCurve middleRingSize;
    private Quaternion outerRingTargetRotation;


    /// <summary>
    /// Ceiling enforced by LimitGrowth. Start resets it to MaxScale, so a limit set before Start is
    /// overwritten.
    /// </summary>
    private float tmpScaleLimit;




    private Vector3 resumeVelocity;
    private Vector3 resumeAngularVelocity;

    // gettin stuck stuff
    private List<Vector2> contactPoints = new List<Vector2>();
    /// <summary>
    /// While true, FixedUpdate skips forces and stuck tests and Update skips resizing; CheckPauze
    /// keeps it in step with the pause menu.
    /// </summary>
    [HideInInspector]
    public bool pauze;
    /// <summary>
    /// Set by the first nonzero torque, brake or scale input, from either FixedUpdate or Size, so
    /// LevelTimer starts only once.
    /// </summary>
    [HideInInspector]
    public bool firstMoveDone = false;

    /// <summary>
    /// Chooses which Player getter PlayerBlend feeds into its material.
    /// </summary>
    public enum PlayerProperty
    {
        TorqueInput,
        BrakeInput,
        ScaleInput,
        Scale,
        Velocity,
        AngularVelocity
    }

    private enum GrowState
    {
        none,
        growing,
        shrinking
    }
    /// <summary>
    /// The previous state lets CountButtonPushesForAchievements count only transitions into growing
    /// or shrinking.
    /// </summary>
    private GrowState previousGrowState;
    private GrowState currentGrowState;




    // cached variables
    private Rigidbody body3d;
    [HideInInspector]
    public GameObject pauzeMenu;

    public GameObject stars;

    /// <summary>
    /// Turned off once both counters reach 1000, after which no counting or achievement calls
    /// happen.
    /// </summary>
    private bool countersActive = true;

    [HideInInspector]
    public List<GameObject> destroyObjects;

    /// <summary>
    /// Stored in PlayerPrefs so it accumulates across levels and sessions; an unset key reads as 0.
    /// </summary>
    public int GrowCounter
    {
        get
        {
            return PlayerPrefs.GetInt("growCounter");
        }
        set
        {
            PlayerPrefs.SetInt("growCounter", value);
        }
    }
    public int ShrinkCounter
    {
        get
        {
            return PlayerPrefs.GetInt("shrinkCounter");
        }
        set
        {
            PlayerPrefs.SetInt("shrinkCounter", value);
        }
    }

    void MyCustomOnDrawGizmoz()
    {
        Debug.DrawRay(transform.position, body3d.velocity * 2, Color.yellow, 0, false);
        Debug.DrawRay(transform.position, body3d.angularVelocity * 2, Color.red, 0, false);
        Debug.DrawRay(transform.position, body3d.inertiaTensor * 2, Color.cyan, 0, false);
    }

    /// <summary>
    /// Adds the collision event relay, caches the pause menu, and flattens the body to a height of
    /// 0.5 with depth equal to width.
    /// </summary>
    void Awake()
    {

        this.gameObject.AddComponent<PlayerCollisionHandler>();

        pauzeMenu = GameObject.FindGameObjectWithTag("pauzeMenu");
        pauze = false;

        transform.localScale = new Vector3(transform.localScale.x, 0.5f, transform.localScale.x);
        destroyObjects = new List<GameObject>();
        // Unparented deathTrail objects are scheduled for destruction 5 s after the scene starts.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("deathTrail"))
        {
            if (go.transform.parent == null)
            {
                Destroy(go, 5);
            }
        }
    }

    /// <summary>
    /// Sets up materials, input and physics. body3d is assigned here, before the first Update or
    /// FixedUpdate uses it.
    /// </summary>
    void Start()
    {
        if (AchievementManager.completedGame)
        {
            AchievementManager ac = AchievementManager.GetInstance();
            innerRing.GetComponent<MeshRenderer>().material = ac.goldRingInner;
            middleRing.GetComponent<MeshRenderer>().material = ac.goldRingMiddle;
            outerRing.GetComponent<MeshRenderer>().material = ac.goldRingOuter;
            // Relies on the trail's ParticleSystemRenderer being the fifth child in hierarchy
            // order.
            transform.GetChild(4).GetComponent<ParticleSystemRenderer>().material = ac.goldTrail;
        }
        body3d = GetComponent<Rigidbody>();
        input = iO.InputManager.Instance;
        deathParticle.SetActive(false);
        outerRingTargetRotation = outerRing.rotation;
        RemoveTempScaleLimit();

        body3d.maxAngularVelocity = maxAngularVelocity;
        
        // Copies the physic material from a scene object named PlayerMaterial, which must exist
        // with a MeshCollider.
        GetComponent<CapsuleCollider>().material = GameObject.Find("PlayerMaterial").GetComponent<MeshCollider>().material;
        if (releaseFreezeRotation)
        {
            body3d.constraints = 0;
        }

        body3d.interpolation = RigidbodyInterpolation.None;
        // Continuous dynamic detection keeps the ball from tunnelling through thin geometry at up
        // to 60 m/s.
        body3d.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }

    /// <summary>
    /// Sets pauze from the application pause state; while the pause menu exists, the next
    /// CheckPauze makes pauze match the menu's visibility instead.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            pauze = true;
        }
        else
        {
            pauze = false;
        }
    }

    /// <summary>
    /// Re-enabling through UnPauze re-reads the menu state after OnDisable has cleared pauze.
    /// </summary>
    void OnEnable()
    {
        CheckPauze();
    }

    void OnDisable()
    {
        pauze = false;

    }

    private enum ColliderState
    {
        Grounded,
        Climbing,
        Falling,
    }

    /// <summary>
    /// Keeps its value between steps when neither ground nor climbing conditions hold, so a Falling
    /// or Climbing state persists until a ray test changes it.
    /// </summary>
    private ColliderState colliderState;
    private bool isRidingOnUnicycle = false;


    /// <summary>
    /// Decides grounded, climbing or falling from three short rays. It applies a boost when
    /// climbing begins and upward lift while the ball grows against a wall.
    /// </summary>
    private void VeryHackyFixResetVelocityStates()
    {
        // localScale.x is the ball's diameter, so half of it reaches the underside.
        float playerRadius = transform.localScale.x / 2;
        bool groundedRef = Physics.Raycast(transform.position, Vector3.down, playerRadius);
        // The side rays reach 0.1 beyond the surface, so a wall just short of touching still
        // counts.
        bool isTouchingWall = Physics.Raycast(transform.position, Vector3.left, playerRadius + 0.1f) || Physics.Raycast(transform.position, Vector3.right, playerRadius + 0.1f);
        bool wasClimbing = colliderState == ColliderState.Climbing;
        if (groundedRef)
        {
            // overrules touching wall
            colliderState = ColliderState.Grounded;
        }
        else if (isTouchingWall && Growing())
        {
            colliderState = ColliderState.Climbing;
        }

        if (colliderState == ColliderState.Climbing)
        {
            if (Growing() && !isRidingOnUnicycle)
            {
                // wasClimbing was read before the state update, so the impulse fires only on the
                // step Climbing begins. It is limited to once per 0.125 s by deltaLastClingeBoost.
                if (!wasClimbing && deltaLastClingeBoost > 1 / maxBoostPerSeconds)
                {
                    deltaLastClingeBoost = 0;
                    body3d.AddForce(Vector3.up * body3d.mass * 3, ForceMode.Impulse);
                }
                // Lift grows with spin: 21 rad/s gives 10 m/s² upward.
                body3d.AddForce(Vector3.up * body3d.angularVelocity.magnitude / 2.1f, ForceMode.Acceleration);
            }
            if (!isTouchingWall)
            {
                if (!groundedRef)
                {
                    colliderState = ColliderState.Falling;
                    // Leaving the wall in mid-air applies the angular velocity vector as a force
                    // and then stops the spin.
                    body3d.AddForce(body3d.angularVelocity);
                    body3d.angularVelocity = Vector3.zero;
                }
                else
                {
                    colliderState = ColliderState.Grounded;
                }
            }
            else if (!Growing())
            {
                colliderState = ColliderState.Falling;
                body3d.angularVelocity = Vector3.zero;
            }
            else
            {
                body3d.AddForce(Vector3.zero, ForceMode.VelocityChange);
            }
        }


    }


    private bool noSlipDown = false;
    private float noGsdistance = 0;

    /// <summary>
    /// Starts at 100 so the first climb boost is never held back.
    /// </summary>
    private float deltaLastClingeBoost = 100;

    /// <summary>
    /// 8 boosts per second means at least 1/8 = 0.125 s between boosts.
    /// </summary>
    private float maxBoostPerSeconds = 8;

    /// <summary>
    /// Physics step. Collision callbacks run after it, so contactPoints holds the previous step's
    /// contacts when tested here.
    /// </summary>
    void FixedUpdate()
    {
        deltaLastClingeBoost += Time.deltaTime;
        // Runs even while dying or paused, before that check.
        VeryHackyFixResetVelocityStates();
        if (!dying && !pauze)
        {
            outerRing.rotation = outerRingTargetRotation;

            // Replaces uniform gravity with one growing faster than mass; see the exponents above
            // for a worked value.
            body3d.AddForce(0, -9.81f * Mathf.Pow(body3d.mass, gravityExponent) * gravityScalar, 0);

            torqueInput = input.GetTorqueAxis();
            brakeInput = input.GetBrakeAxis();
            

                // start timer if firstmove is done
            if (firstMoveDone == false && (torqueInput > 0 || torqueInput < 0 || brakeInput > 0 || brakeInput < 0))
            {
                // The same flag is set in Size, so whichever input comes first starts the timer
                // exactly once.
                firstMoveDone = true;
                LevelTimer.Instance.StartTimer();
            }

            if (body3d)
            {
                float reverse_torque_c;
                // When the spin and the input have the same sign, the resulting torque (negated
                // input) opposes the spin, so reversing is 4 times stronger. With z spin 5 and
                // input +1, the torque is -10 × mass^1.8 × 4.
                if ((body3d.angularVelocity.z < 0 && torqueInput < 0) || (body3d.angularVelocity.z > 0 && torqueInput > 0))
                {
                    reverse_torque_c = reverseMultiplier;
                } else
                {
                    reverse_torque_c = 1;
                }
                body3d.AddTorque(0, 0, -torqueInput * torque * Mathf.Pow(body3d.mass, forceExponent) * reverse_torque_c, ForceMode.Force);
                // The sign is chosen to oppose the current z spin for positive brake input; at
                // exactly zero spin the torque is negative.
                float brake_sign = body3d.angularVelocity.z < 0 ? brakeInput : -brakeInput;
                body3d.AddTorque(0, 0, brake_sign * Mathf.Pow(body3d.mass, forceExponent) * reverseMultiplier);
            }

            // limit velocity
            if (body3d.velocity.sqrMagnitude > maxVelocity * maxVelocity)
            {
                body3d.velocity = body3d.velocity.normalized * maxVelocity;
            }

            // Three or more distinct contacts use the triangle test and exactly two use the
            // opposite-points test; zero or one contact never counts as stuck.
            bool isStuck = false;

            if (contactPoints.Count > 2)
            {
                isStuck = CircumcircleStuckDetection(contactPoints);
            } else if (contactPoints.Count == 2)
            {
                isStuck = OppositeStuckDetection(contactPoints);
            }

            if (isStuck)
            {
                // Refreshing this timestamp keeps CanGrow false for another 0.2 s.
                last_stuck = Time.time;
            }
            // The list is cleared only on this branch, so contacts from paused or dying steps pile
            // up until play resumes.
            contactPoints.Clear();
        }
    }

    /// <summary>
    /// Resizing runs before LimitGrowth so the temporary cap trims that frame's growth, and the
    /// ring indicator then reflects the trimmed scale.
    /// </summary>
    void Update()
    {
        CheckPauze();
        if (pauze == false && dying == false)
        {
            Size();
            LimitGrowth();
            UpdateSize();
        }
    }

    /// <summary>
    /// With a menu present, pauze ends up true exactly when the menu is active in the hierarchy.
    /// </summary>
    void CheckPauze()
    {
        if (pauzeMenu != null)
        {
            if (pauze)
            {
                if (pauzeMenu.activeInHierarchy)
                {
                    pauze = true;
                    OnApplicationPause(true);
                }
                else
                {
                    pauze = false;
                }
            }
            else
            {
                if (pauzeMenu.activeInHierarchy)
                {
                    pauze = true;
                }
            }
        }
        else
        {
            // Without a cached menu, it looks the menu up by tag again and leaves pauze unchanged
            // this frame.
            pauzeMenu = GameObject.FindGameObjectWithTag("pauzeMenu");
            return;
        }
    }

    /// <summary>
    /// Reads and clamps the scale axis, then updates width, depth and mass together. It also
    /// records the grow state and counts achievement presses.
    /// </summary>
    void Size()
    {
        scaleInput = input.GetScaleAxis();

        // clamp
        if (scaleInput >= 1)
        {
            scaleInput = 1;
        }
        else if (scaleInput <= -1)
        {
            scaleInput = -1;
        }

        // start timer if firstmove is done
        if (firstMoveDone == false && (scaleInput > 0 || scaleInput < 0))
        {
            firstMoveDone = true;
            LevelTimer.Instance.StartTimer();
        }

        if (!CanGrow)
        {
            // While recently stuck, only shrinking input remains.
            scaleInput = Mathf.Clamp(scaleInput, -1, 0);
        }

        Vector3 newScale = transform.localScale;

        // Full input at 60 fps changes the width by 4/60 ≈ 0.067 per frame; going from 0.5 to 5
        // takes 4.5 / 4 = 1.125 s.
        newScale.x = Mathf.Clamp(newScale.x + scaleSpeed * scaleInput * Time.deltaTime, MinScale, MaxScale);
        newScale.z = newScale.x;

        // Mass is computed from the width before LimitGrowth runs later in Update.
        body3d.mass = Mathf.Pow(newScale.x, massExponent);

        transform.localScale = newScale;
        GrowStateChecker();

        CountButtonPushesForAchievements();
    }

    /// <summary>
    /// Growing needs positive input and Scale below 1; shrinking needs negative input and Scale
    /// above 0. At either bound the state is none even while the key is held.
    /// </summary>
    void GrowStateChecker()
    {
        previousGrowState = currentGrowState;
        if (scaleInput > 0 && Scale < 1f)
        {
            currentGrowState = GrowState.growing;
        }
        else if (scaleInput < 0 && Scale > 0)
        {
            currentGrowState = GrowState.shrinking;
        }
        else
        {
            currentGrowState = GrowState.none;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        HandleCollision(collision);
        if (debugPlayer)
        {
        }
    }

    void OnCollisionStay(Collision collision)
    {
        HandleCollision(collision);
    }

    /// <summary>
    /// Called for both enter and stay, so a resting contact adds points every physics step. Points
    /// from all colliders touched in a step are merged into contactPoints.
    /// </summary>
    void HandleCollision(Collision collision)
    {

        

        // The last collision handled in a step decides the flag, and the flag is set even for
        // dontgetstuck objects.
        if (collision.collider.tag == "rollerObject")
        {
            isRidingOnUnicycle = true;
        }
        else
        {
            isRidingOnUnicycle = false;
        }

        // Objects with this tag never contribute to stuck detection.
        if (collision.collider.tag == "dontgetstuck")
        {
            return;
        }


        // Within one collision, a point is dropped when Util.Approximately reports it near a point
        // already kept, with tolerance 2e-1. Points from different collisions are not compared.
        List<Vector2> uniquePoints = new List<Vector2>();
        ContactPoint[] cpoints = collision.contacts;
        for (int i = 0; i < cpoints.Length; i++)
        {
            bool isDuplicate = false;
            // Converting to Vector2 drops z, so the tests work in the plane of motion.
            Vector2 newContactPoint = cpoints[i].point;

            for (int j = 0; j < uniquePoints.Count; j++)
            {
                Vector2 oldCP = uniquePoints[j];
                isDuplicate |= Util.Approximately(newContactPoint, oldCP, 2e-1f);
            }

            if(!isDuplicate)
            {
                uniquePoints.Add(newContactPoint);
            }
        }

        // add new contact points(has all contact point in a frame)
        contactPoints.AddRange(uniquePoints);
    }

    /// <summary>
    /// Points on the ball's surface lie on one circle. A triangle of such points is non-obtuse
    /// exactly when the circle's centre lies inside or on it, which means contacts press from all
    /// sides.
    /// </summary>
    bool CircumcircleStuckDetection(IList<Vector2> contactPoints)
    {
        if (contactPoints.Count > 2)
        {
            // first vector with which you get the angle
            Vector2 axis = transform.position;
            for (int i = 0; i < contactPoints.Count; i++)
            {
                Vector2 tempv = contactPoints[i] - axis;
                tempv.Normalize();

            }

            // Fans triangles out from the first point, (P0, Pi, Pi+1); the first non-obtuse one
            // reports stuck.
            Vector2 A = contactPoints[0];
            for (int i = 1; i < contactPoints.Count - 1; i++)
            {
                Vector2 B = contactPoints[i];
                Vector2 C = contactPoints[i + 1];
                if (!IsTriangleObtuse(A, B, C))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Two contacts count as stuck when they sit on nearly opposite sides of the centre, like a
    /// ball wedged between two walls.
    /// </summary>
    bool OppositeStuckDetection(IList<Vector2> contactPoints)
    {
        Vector2 axis = transform.position;
        Vector2 A = contactPoints[0] - axis;
        Vector2 B = contactPoints[1] - axis;

        A.Normalize();
        B.Normalize();

        float angle = Vector2.Dot(A, B);
        // A dot product below -0.95 means the two directions are more than about 162° apart.
        return angle < -0.95f;
    }

    /// <summary>
    /// A negative dot product of the two edges at a vertex means that angle exceeds 90°; a right
    /// angle counts as not obtuse.
    /// </summary>
    bool IsTriangleObtuse(Vector2 a, Vector2 b, Vector2 c)
    {
        return Vector2.Dot(b - a, c - a) < 0 ||
            Vector2.Dot(a - b, c - b) < 0 ||
            Vector2.Dot(a - c, b - c) < 0;
    }

    // getters for scaling
    public bool Growing()
    {
        return currentGrowState == GrowState.growing;
    }

    public bool Shrinking()
    {
        return currentGrowState == GrowState.shrinking;
    }

    public bool Resizing()
    {
        if (currentGrowState == GrowState.none)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Disabling the component stops Update and FixedUpdate, and OnDisable clears pauze.
    /// </summary>
    public void Pauze()
    {
        this.enabled = false;

    }

    public void UnPauze()
    {
        this.enabled = true;
    }

    // getters for blending
    public float TorqueInput
    {
        get
        {
            return torqueInput;
        }
    }

    public float BrakeInput
    {
        get
        {
            return brakeInput;
        }
    }

    public float ScaleInput
    {
        get
        {
            return scaleInput;
        }
    }

    public float Scale
    {
        get
        {
            return Mathf.InverseLerp(MinScale, MaxScale, transform.localScale.x);
        }
    }

    // gives back the localscale, used for rolling sound
    public float ScaleForSound
    {
        get
        {
            return transform.localScale.x;
        }
    }

    /// <summary>
    /// Normalized speed: 30 m/s gives 0.5 of the 60 cap.
    /// </summary>
    public float Velocity
    {
        get
        {
            if (body3d)
            {
                return Mathf.InverseLerp(0f, maxVelocity, body3d.velocity.magnitude);
            }
            return 0;
        }
    }

    /// <summary>
    /// Normalized z spin, clamped at 1 from 30 rad/s, since InverseLerp clamps.
    /// </summary>
    public float AngularVelocity
    {
        get
        {
            if (body3d)
            {
                return Mathf.InverseLerp(0f, maxAngularVelocityCapped, Mathf.Abs(body3d.angularVelocity.z));
            }
            return 0;
        }
    }

    public bool Died
    {
        get
        {
            return dying;
        }
    }

    /// <summary>
    /// The dying flag guards against repeat calls. Camera follow stops before FixedUpdate and
    /// Update skip their work.
    /// </summary>
    public void Die()
    {
        if (!dying)
        {
            Camera.main.GetComponent<FollowCam>().enabled = false;
            dying = true;
            StartCoroutine(Dying());
        }
    }

    private IEnumerator Dying()
    {
        // Turns on Unity gravity because FixedUpdate no longer applies the custom gravity once
        // dying is set.
        body3d.useGravity = true;
        GetComponent<Collider>().enabled = false;

        directionTrail.transform.parent = null;
        destroyObjects.Add(directionTrail);
        Rigidbody directionTrailRigidbody = directionTrail.GetComponent<Rigidbody>();
        directionTrailRigidbody.isKinematic = false;
        directionTrailRigidbody.velocity = body3d.velocity;

        shapeTrail.SetActive(true);
        ParticleSystem.EmissionModule shapeTrailEmission = shapeTrail.GetComponent<ParticleSystem>().emission;
        shapeTrailEmission.enabled = true;
        // Emission follows speed over size: at 30 m/s with localScale (2, 0.5, 2), magnitude ≈
        // 2.87, about 104 particles per second.
        shapeTrailEmission.rateOverTime = 10 * body3d.velocity.magnitude / (Mathf.Clamp(transform.localScale.magnitude, 1, 4));

        // throw out arms and stuff
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();

        // Each child body takes the ball's mass, drag and velocity so the pieces fly on from the
        // impact.
        foreach (Rigidbody r in bodies)
        {
            r.isKinematic = false;
            r.useGravity = true;

            r.mass = body3d.mass;
            r.drag = body3d.drag;
            r.angularDrag = body3d.angularDrag;

            r.velocity = new Vector3(body3d.velocity.x, body3d.velocity.y, body3d.velocity.z);
            Vector3 v = r.velocity;
            // Random.Range with ints gives a whole-degree turn about z from -45 up to 44.
            v = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-45, 45)) * v;
            r.velocity = v;

            if (r.transform.name == "Spinner")
            {
                r.gameObject.GetComponent<MeshRenderer>().enabled = false;
            }

            // Adds speed in proportion to size: a scale magnitude of 2.87 multiplies velocity by
            // about 1.041.
            r.velocity += r.velocity * transform.localScale.magnitude / 70f;
            // Re-parenting to the hierarchy root detaches each piece from the ball.
            r.transform.parent = r.transform.root;
        }

        // set particles going
        deathParticle.SetActive(true);

        ParticleEmitter deathParticleEmitter = deathParticle.GetComponent<ParticleEmitter>();
        // Legacy emitter size and spread grow with the ball's scale magnitude.
        deathParticleEmitter.maxSize = transform.localScale.magnitude / 5;
        deathParticleEmitter.rndVelocity = new Vector3(20 * (transform.localScale.magnitude / 2), 20 * (transform.localScale.magnitude / 2), 10 * (transform.localScale.magnitude / 2));

        if (SFXManager.Instance != null)
        {
            SFXManager.Instance.PlayOneTime("Dying");
        }
        // wait for restart
        yield return new WaitForSeconds(deathRestartTimeout);

        // Without a LevelManager, it reloads the active scene by build index; otherwise it asks
        // the manager to reload its current level.
        LevelManager mgr = LevelManager.Instance;
        if (mgr == null)
        {
            // DestroyedParticles returns true on every path, so the reload follows.
            bool allclean = DestroyedParticles();
            if (allclean)
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
        }
        else
        {
            mgr.LoadLevel(mgr.CurrentLevel);
        }
    }

    /// <summary>
    /// Adds every deathTrail-tagged object to destroyObjects and schedules each for destruction
    /// after 10 s.
    /// </summary>
    private bool DestroyedParticles()
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("deathTrail"))
        {
            destroyObjects.Add(go);
        }

        foreach (GameObject go in destroyObjects)
        {
            Destroy(go, 10f);
        }
        return true;
    }

    /// <summary>
    /// Updates the size of the size indicator.
    /// </summary>
    private void UpdateSize()
    {
        // Both ring sizes are read from curves at the normalized Scale, so 0 is smallest and 1 is
        // largest.
        float s = Scale;
        innerRing.transform.localScale = Vector3.one * innerRingSize.Evaluate(s);
        middleRing.transform.localScale = Vector3.one * middleRingSize.Evaluate(s);
    }

    /// <summary>
    /// Translates the player from start to end position.
    /// This is the correct way to do this
    /// </summary>
    /// <param name="oldPosition"></param>
    /// <param name="newPosition"></param>
    /// <param name="maintainVelocity">Maintains current velocity</param>
    public void Teleport(Vector3 oldPosition, Vector3 newPosition, bool maintainVelocity = true)
    {
        // Moves the player and shifts the main camera by the same offset so the view keeps its
        // framing.
        PlayerBounceThingy bouncyThingy = GetComponentInChildren<PlayerBounceThingy>();
        Camera cam = Camera.main;

        // Vector2 drops z, so the camera moves only in x and y.
        Vector2 deltaPos = newPosition - oldPosition;

        transform.position = newPosition;
        cam.transform.Translate(deltaPos);
        if (!maintainVelocity)
        {
            // Velocity is written only on non-kinematic bodies.
            if (!body3d.isKinematic)
            {
                body3d.velocity = Vector3.zero;
            }
            if (bouncyThingy != null)
            {
                bouncyThingy.transform.localPosition = Vector3.zero;
            }
        }
        if (bouncyThingy != null)
        {
            // Restarting the bounce child resets its tracked position to where it is now;
            // otherwise its spring would pull it across the whole jump.
            bouncyThingy.Start();
        }
    }

    /// <summary>
    /// Caps the width until RemoveTempScaleLimit restores MaxScale.
    /// </summary>
    public void SetTempScaleLimit(float scale)
    {
        tmpScaleLimit = scale;
    }

    public void RemoveTempScaleLimit()
    {
        tmpScaleLimit = MaxScale;
    }

    /// <summary>
    /// Snaps width and depth down to the temporary cap when they exceed it; it never enlarges the
    /// ball.
    /// </summary>
    private void LimitGrowth()
    {
        Vector3 scale = transform.localScale;
        if (scale.x > tmpScaleLimit)
        {
            scale.x = scale.z = tmpScaleLimit;
            transform.localScale = scale;
        }
    }

    /// <summary>
    /// Counts only transitions into a state: holding grow for 30 frames adds one to GrowCounter.
    /// </summary>
    private void CountButtonPushesForAchievements()
    {
        if (countersActive)
        {
            if (currentGrowState == GrowState.growing && currentGrowState != previousGrowState)
            {
                GrowCounter++;
                AchievementManager.GetInstance().OnPlayerGrow(GrowCounter);
            }
            if (currentGrowState == GrowState.shrinking && currentGrowState != previousGrowState)
            {
                ShrinkCounter++;
                AchievementManager.GetInstance().OnPlayerShrink(ShrinkCounter);

            }

            // Once both totals reach 1000, counting stops for the rest of this component's life.
            if (ShrinkCounter >= 1000 && GrowCounter >= 1000)
            {
                countersActive = false;
            }

        }
    }
}
