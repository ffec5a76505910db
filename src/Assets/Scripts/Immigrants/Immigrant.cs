/*
 * Controls one immigrant's life. It registers with ImmigrantManager on Awake. It dies if it falls
 * below GameController's deathHeight or stays still too long, checked on a 0.1-second timer in
 * Update. Outside cargo, it also dies on touching ground, obstacle or TNT layers or a dead
 * immigrant. Each death reports to ImmigrantManager and may play a scream. ToggleInCargoPhysics
 * switches between a pressed-down, spring-driven joint in cargo and an undriven joint outside, and
 * entering the level editor's edit mode restores the starting pose.
 */
using UnityEngine;

public class Immigrant : MonoBehaviour
{
    public int audioIdx;
    private Vector3 startingPosition;
    private Quaternion startingRotation;
    protected Transform t;
    protected Rigidbody rb;
    private float timeAliveAndNotMoving = 0;

    /// <summary>
    /// The checks in Update run at most once per updateTime seconds.
    /// </summary>
    private float updateTime = 0.1f;
    private float lastUpdateTime = 0;
    private float timeGap;

    public bool alive = true;
    public bool isInCargo = true;
    /// <summary>
    /// Stays at MaxValue until the immigrant first leaves cargo, which makes the elapsed time
    /// hugely negative so the 3.5-second achievement check cannot pass before then.
    /// </summary>
    [HideInInspector]public float timeLeftCargo = float.MaxValue;

    static float downwardStayForce = 8.0F;
    static float activeSpringForce = 0.4F;
    static float activeSpringDampening = 0.1F;

    void Awake()
    {
        // Registering in Awake requires ImmigrantManager.Singleton to exist already when this
        // object wakes.
        ImmigrantManager.Singleton.RegisterImmigrant(this);
        t = transform;
        rb = rigidbody;
        // The starting pose is recorded so edit mode can restore it.
        startingPosition = t.position;
        startingRotation = t.rotation;
    }

    void Start()
    {
        if (Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
        }
    }

    protected virtual void HandleLevelEditorModeChanged(bool editModeEntered)
    {
        if (editModeEntered)
        {
            t.position = startingPosition;
            t.rotation = startingRotation;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            alive = true;
            // Kinematic while editing so physics cannot move it; leaving edit mode restores
            // physics and wakes the body.
            rb.isKinematic = true;
        }
        else
        {
            rb.isKinematic = false;
            rb.WakeUp();
        }
    }

    void OnDestroy()
    {
        if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
        {
            LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
        }
    }

    // this is the most frequently-run method I could find. if it's preferred, change where it's being called
    void Update()
    {
        if (GameController.singleton.gameEventsEnabled == false) return;
        float timeSinceLastUpdate = Time.time - lastUpdateTime;
        if (timeSinceLastUpdate < updateTime) return;
        // Carrying over the overshoot keeps the average tick rate at updateTime. Example: a check
        // 0.13 s after the last one sets lastUpdateTime to now minus 0.03, so the next check is
        // due 0.07 s later.
        lastUpdateTime = Time.time - (timeSinceLastUpdate - updateTime);

        // death checks
        if (alive)
        {
            if (t.position.y < GameController.singleton.deathHeight)
                Die();
        }

        // stuck checks
        if (alive)
        {
            // Still time accumulates one tick at a time, and it kills once it exceeds three ticks
            // (about 0.3 s); any movement resets it.
            if (Mathf.Approximately(rb.velocity.sqrMagnitude, 0f))
            {
                timeAliveAndNotMoving += updateTime;
                if (timeAliveAndNotMoving > 3.0F * updateTime)
                    Die();
            }
            else
            {
                timeAliveAndNotMoving = 0;
            }
        }
    }

    void OnCollisionEnter(Collision aCollision)
    {
        HandleCollision(aCollision);
    }

    protected void HandleCollision(Collision aCollision)
    {
        if (!alive) return;
        if (GameController.singleton.gameEventsEnabled == false) return;

        // Outside cargo, any hit on these layers is fatal; inside cargo, such hits are ignored.
        if (aCollision.gameObject.layer == Layers.groundLayer || aCollision.gameObject.layer == Layers.obstacleLayer || aCollision.gameObject.layer == Layers.TNTLayer)
        {
            if (alive && !isInCargo)
                Die();
        }
        else if (aCollision.gameObject.layer == Layers.immigrantLayer)
        {
            Immigrant aImmigrant = aCollision.gameObject.GetComponent<Immigrant>();
            // A living immigrant outside cargo dies on touching a dead one, so one death can lead
            // to others in contact.
            if (!aImmigrant.alive && alive && !isInCargo)
                Die();
        }
    }

    /// <summary>
    /// Handling stay as well as enter means an ongoing contact kills once isInCargo turns false.
    /// </summary>
    void OnCollisionStay(Collision aCollision)
    {
        HandleCollision(aCollision);
    }

    void Die()
    {
        if (alive) /// We can't die if if we're already dead so lets not
        {
            // timeGap stays 0 except on iPhone, where it is 0.3, so screams are spaced only there.
            // The gap is measured from the last death of any immigrant.
            if (Utilities.platform == Platform.iPhone)
            {
                timeGap = 0.3f;
            }

            if (Time.time - ImmigrantManager.Singleton.lastCollisionAudioTime > timeGap)
            {
                ImmigrantManager.Singleton.PlayRandomScreamClip(this);
            }
            alive = false;
            // JointDrive is a struct, so it is copied, changed and written back; mode None stops
            // the joint driving rotation.
            JointDrive drive = GetComponent<ConfigurableJoint>().angularXDrive;
            drive.mode = JointDriveMode.None;
            GetComponent<ConfigurableJoint>().angularXDrive = drive;

            ImmigrantManager.Singleton.ImmigrantDied(this);
            ImmigrantManager.Singleton.lastCollisionAudioTime = Time.time;
        }
        else Debug.Log("Die called when immigrant was already dead - " + Time.time);

    }

    public void ToggleInCargoPhysics(bool inCargo)
    {
        isInCargo = inCargo;
        ConstantForce forceScript = GetComponent<ConstantForce>();
        ConfigurableJoint joint = GetComponent<ConfigurableJoint>();

        if (inCargo)
        {
            // In cargo, a constant downward force presses the body down and a position spring
            // drives its angle toward the joint target.
            forceScript.force = new Vector3(0, -downwardStayForce, 0);
            JointDrive drive = joint.angularXDrive;
            drive.mode = JointDriveMode.Position;
            drive.positionSpring = activeSpringForce;
            drive.positionDamper = activeSpringDampening;
            joint.angularXDrive = drive;

            // Returning to cargo more than 3.5 s after leaving earns highFlier. Example: leaving
            // at 10 s and returning at 14 s gives 4 s.
            float time = Time.time - timeLeftCargo;
            if (time > 3.5F)
                Achievement.singleton.EarnAchievement(AchievementTypes.highFlier, 1);
        }
        else
        {
            forceScript.force = Vector3.zero;
            JointDrive drive = joint.angularXDrive;
            drive.mode = JointDriveMode.None;
            joint.angularXDrive = drive;
            // This timestamp is read on the next return to cargo.
            timeLeftCargo = Time.time;
        }
    }
}
