/*
 * Runs one level's play loop from a single per-frame Update. Other components set the
 * playerInUpdraft and reportedTerrainCollision flags, and Update turns them into lift, descent or
 * game over. It then steers the player rigidbody, spawns and routes enemies, resolves mouse shots,
 * spins the fan, moves the height gauge and advances the clock. Speed, vertical speed and yaw rate
 * each have a requested value set first and a current value that steps toward it, so motion ramps
 * instead of jumping. Once gameOverFlag is set, Update stops the enemies and starts a coroutine
 * that returns to the title scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameState : MonoBehaviour
{
    public Transform playerTransform;
    public Rigidbody playerRigidBody;
    public Transform playerShell;
    /// <summary>
    /// A fixed step applied once per frame, not scaled by deltaTime. With 0.1 and a maximum of 5,
    /// current speed needs about 50 frames of held input to reach full speed.
    /// </summary>
    public float playerSpeedAcceleration = 0.1f;
    public float playerMaxSpeed = 5.0f;
    /// <summary>
    /// Follows requestedPlayerSpeed by one acceleration step per frame. Both values stay within 0
    /// to playerMaxSpeed.
    /// </summary>
    public float currPlayerSpeed;
    public float requestedPlayerSpeed;

    public Transform playerFanAnchor;

    public RotateYAxis playerRotateYAxisComponent;
    /// <summary>
    /// Moves toward requestedYawRatePerSec by yawRateAcceleration per second. For example, going
    /// from 180 to 720 at 45 takes 12 seconds.
    /// </summary>
    private float currentYawRatePerSec;
    /// <summary>
    /// Overwritten every frame with upDraftYawRate or downDraftYawRate, so this initial value only
    /// lasts until the first Update.
    /// </summary>
    private float requestedYawRatePerSec = 360.0f;
    public float yawRateAcceleration = 45.0f;
    private float maxYawRatePerSec = 1040.0f;
    public float playerShellRotateRate = 1.0f;
    /// <summary>
    /// Axis values whose magnitude is below this count as no input.
    /// </summary>
    public float moveDeadZone = 0.2f;
    /// <summary>
    /// Records whether each axis was outside the dead zone last frame. Speed only builds once input
    /// has been held for two frames in a row.
    /// </summary>
    private bool prevHorzMove;
    private bool prevVertMove;

    /// <summary>
    /// A per-frame step of current vertical speed toward the requested value, bounded to
    /// ±maxVerticalPlayerSpeed.
    /// </summary>
    public float verticalPlayerSpeedAcceleration = 25.0f;
    public float currentVerticalPlayerSpeed;
    public float requestedVerticalPlayerSpeed;
    private float maxVerticalPlayerSpeed = 2500.0f;
    public float playerUpdraftSpeedPerSec = 250.0f;
    public float playerDescentSpeedPerSec = 50.0f;
    public bool playerInUpdraft;
    /// <summary>
    /// Yaw rates in degrees per second: 720 in an updraft and 180 otherwise.
    /// </summary>
    public float upDraftYawRate = 2.0f * 360.0f;
    public float downDraftYawRate = 0.5f * 360.0f;

    /// <summary>
    /// The height at which the gauge reads full; heights from 0 to 25 map linearly onto the gauge.
    /// </summary>
    private float maxPlayerHeight = 25.0f;
    public Transform healthBarBug;
    /// <summary>
    /// The distance the bug drops below its starting y when the player is at height 0 or lower.
    /// </summary>
    private float yHealthBarBugDims = 115.0f;
    private float yHealthBarBugDim;
    private float yHealthBarBugOrigPosition;

    public GameObject clickTargetSymbol;
    public GameObject gameOverText;

    /// <summary>
    /// Set by the player's collision handler and consumed on the next Update, which turns it into
    /// game over.
    /// </summary>
    public bool reportedTerrainCollision;
    public ContactPoint reportedTerrainCollisionContactPoint;

    public float enemySpawnTimeInterval = 5.0f;
    /// <summary>
    /// Accumulates deltaTime, and each full interval in it yields one spawn.
    /// </summary>
    public float enemySpawnTimeCounter;

    public int maxEnemyAlive = 16;
    /// <summary>
    /// Holds the live enemy GameObjects. Entries are only removed when an enemy is shot.
    /// </summary>
    public ArrayList listOfSpawnedEnemies = new ArrayList();
    private GameObject[] listOfEnemySpawns;
    private GameObject[] listOfEnemyNavPoints;
    /// <summary>
    /// Incremented per spawn so that a raycast hit can be matched to its entry in
    /// listOfSpawnedEnemies.
    /// </summary>
    private int nextEnemyID;

    public GameObject explosionParticlSystem;
    public GameObject largeExplosionParticlSystem;

    public GameObject[] enemySpawnables;

    /// <summary>
    /// Seeds Random in Start so that the spawn point, enemy type and nav point draws follow the
    /// same sequence each run.
    /// </summary>
    public int randomSeed = 1337;

    public float fireIntervalSecs = 1.0f;
    public float enemyMovementSpeed = 1.5f;
    /// <summary>
    /// Added after every spawn, so later enemies are faster while earlier ones keep their speed:
    /// 1.5, 1.6, 1.7 and so on.
    /// </summary>
    public float enemyMovementSpeedIncrement = 0.1f;

    public GameObject timeText;
    public float ingameTime;
    public float hiscoreIngameTime;

    public bool gameOverFlag;
    /// <summary>
    /// Makes sure the game-over sound, enemy stop and coroutine start run only once.
    /// </summary>
    public bool waitingForEndOfGame;

    private float taskTextDisplayTime;
    public GameObject taskText;

    public AudioClip fireSfx;
    public AudioClip hitTargetSfx;
    public AudioClip hitTerrainSfx;
    public AudioClip explosionSfx;
    public AudioClip gameOverSfx;
    public AudioClip moveSfx;
    public AudioClip updraftSfx;
    public AudioClip toCrystalsSfx;

    /// <summary>
    /// Seconds elapsed since the last shot, not a timestamp. It starts at 0, so the first shot is
    /// possible after fireIntervalSecs.
    /// </summary>
    public float lastFireTimeSecs;

    void Awake()
    {
        // GetFloat returns 0 when the key is missing, so the first run starts with a best time of
        // 0.
        hiscoreIngameTime = PlayerPrefs.GetFloat("hiscoreIngameTime");
    }

    void OnDestroy()
    {
        // Runs when the scene unloads, and stores the time only if it beats the stored best.
        if (this.ingameTime > this.hiscoreIngameTime)
        {
            PlayerPrefs.SetFloat("hiscoreIngameTime", this.ingameTime);
        }
    }

    // Use this for initialization
    void Start()
    {
        Random.seed = randomSeed;

        // The bug's starting y marks the full reading; HandleHealthBarBug only subtracts from it.
        this.yHealthBarBugOrigPosition = healthBarBug.transform.position.y;
        // Spawn and nav point lists are gathered once. HandleEnemySpawning indexes into them, so
        // each tag needs at least one object in the scene.
        this.listOfEnemySpawns = GameObject.FindGameObjectsWithTag("EnemySpawnPoint");
        this.listOfEnemyNavPoints = GameObject.FindGameObjectsWithTag("EnemyNavPoint");

        this.taskText.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (gameOverFlag)
        {
            // After the first game-over frame, Update only returns while the coroutine waits to
            // leave the scene.
            if (!this.waitingForEndOfGame)
            {
                gameObject.GetComponent<AudioSource>().PlayOneShot(this.gameOverSfx, 1.0f);
                HandleAllEnemyStopping();
                StartCoroutine("HandleGameOverDisplay");
                this.waitingForEndOfGame = true;
            }

            return;
        }

        if (reportedTerrainCollision)
        {
            // A crash stops enemies and shows a large explosion. Setting gameOverFlag lets the
            // branch above play the game-over sound on the next frame.
            HandleAllEnemyStopping();
            Instantiate(largeExplosionParticlSystem, reportedTerrainCollisionContactPoint.point, Quaternion.identity);
            gameObject.GetComponent<AudioSource>().PlayOneShot(this.explosionSfx, 1.0f);
            gameOverFlag = true;
            reportedTerrainCollision = false;
            return;
        }

        // The vertical request is rebuilt from zero every frame, so it holds only this frame's
        // value: +250 in an updraft and −50 otherwise.
        ResetRequestedPlayerVerticalSpeed();

        if (playerInUpdraft)
        {
            requestedYawRatePerSec = upDraftYawRate;
            AddRequestedPlayerVerticalSpeed(playerUpdraftSpeedPerSec);
            // Replayed every frame while the player is inside an updraft.
            gameObject.GetComponent<AudioSource>().PlayOneShot(this.updraftSfx, 0.1f);
        }
        else
        {
            requestedYawRatePerSec = downDraftYawRate;
            AddRequestedPlayerVerticalSpeed(-playerDescentSpeedPerSec);
        }

        // Enemy movement runs before spawning, so a newly spawned enemy is first checked on the
        // following frame.
        HandleEnemyMoving();
        HandleEnemySpawning();
        HandleMouseTargetting();
        HandlePlayerInput();
        HandlePlayerFanRotation();
        HandleHealthBarBug();

        HandleIngameTime();

        if (this.taskText.activeSelf)
        {
            // The task text stays visible for 10 seconds of play and is then hidden for good.
            this.taskTextDisplayTime += Time.deltaTime;
            if (this.taskTextDisplayTime >= 10.0f)
            {
                this.taskText.SetActive(false);
            }
        }
    }

    void HandleIngameTime()
    {
        // The time is shown before this frame's delta is added. For example, 3725.4 seconds gives
        // 1, 2 and 5, which displays as 1:02:05.
        int hours = (int)(this.ingameTime / 3600.0f);
        int minutes = (int)((this.ingameTime / 60) % 60);
        int seconds = (int)(this.ingameTime % 60);
        string timeString = string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds);
        this.timeText.GetComponent<Text>().text = timeString;

        this.ingameTime += Time.deltaTime;
    }

    IEnumerator HandleGameOverDisplay()
    {
        this.gameOverText.SetActive(true);
        // The game-over text shows for 5 seconds, and then the title scene loads, which triggers
        // OnDestroy and the high-score save.
        yield return new WaitForSeconds(5.0f);
        Application.LoadLevel("Titlescreen");
    }

    void HandleEnemySpawning()
    {
        // While the cap is reached the counter does not advance, so spawning resumes from where it
        // stopped.
        if (this.listOfSpawnedEnemies.Count >= this.maxEnemyAlive)
        {
            return;
        }

        this.enemySpawnTimeCounter += Time.deltaTime;

        // The loop catches up when one frame spans several intervals. For example, a counter of
        // 5.3 with an interval of 5 spawns once and carries 0.3 forward.
        while(this.enemySpawnTimeCounter > this.enemySpawnTimeInterval)
        {
            int spawnIndex = Random.Range(0, this.listOfEnemySpawns.Length);
            Transform t = this.listOfEnemySpawns[spawnIndex].transform;
            // Raised 0.01 above the spawn marker.
            Vector3 p = new Vector3(t.position.x, t.position.y + 0.01f, t.position.z);
            
            int enemyIndex = Random.Range(0, this.enemySpawnables.Length);
            GameObject newEnemy = Instantiate(this.enemySpawnables[enemyIndex], p, t.rotation) as GameObject;
            newEnemy.GetComponent<HandleEnemy>().enemyID = this.nextEnemyID++;

            int navIndex = Random.Range(0, this.listOfEnemyNavPoints.Length);
            // Enemies go to a nav point first; HandleEnemyMoving later sends them on to
            // CrystalsBunch.
            newEnemy.GetComponent<NavMeshAgent>().destination = this.listOfEnemyNavPoints[navIndex].transform.position;
            newEnemy.GetComponent<NavMeshAgent>().speed = this.enemyMovementSpeed;

            this.listOfSpawnedEnemies.Add(newEnemy);
            this.enemySpawnTimeCounter -= this.enemySpawnTimeInterval;

            this.enemyMovementSpeed += this.enemyMovementSpeedIncrement;
        }
    }

    void HandleEnemyMoving()
    {
        for(int i = 0; i < this.listOfSpawnedEnemies.Count; i++)
        {
            GameObject go = this.listOfSpawnedEnemies[i] as GameObject;
            NavMeshAgent nma = go.GetComponent<NavMeshAgent>();

            // hasPath keeps a freshly spawned agent, whose path is not yet computed, from counting
            // as arrived.
            if(nma.hasPath && nma.remainingDistance <= 1.0f)
            {
                // Each enemy has a two-leg route. Reaching the nav point redirects it to
                // CrystalsBunch, and reaching the crystals ends the game.
                if(go.GetComponent<HandleEnemy>().movingToNavPoint)
                {
                    go.GetComponent<HandleEnemy>().movingToNavPoint = false;
                    go.GetComponent<NavMeshAgent>().destination = GameObject.Find("CrystalsBunch").transform.position;
                    this.gameObject.GetComponent<AudioSource>().PlayOneShot(toCrystalsSfx, 0.2f);
                }
                else
                {
                    this.gameOverFlag = true;
                }
            }
        }
    }

    void HandleAllEnemyStopping()
    {
        for (int i = 0; i < this.listOfSpawnedEnemies.Count; i++)
        {
            GameObject go = this.listOfSpawnedEnemies[i] as GameObject;
            NavMeshAgent nma = go.GetComponent<NavMeshAgent>();
            // Stops the agents but leaves them in the list.
            nma.Stop();
        }
    }

    void HandlePlayerInput()
    {
        bool tryingToMove = false;

        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");

        // calc requested speed
        if(prevHorzMove || prevVertMove)
        {
            if (h <= -this.moveDeadZone || h >= this.moveDeadZone ||
                v <= -this.moveDeadZone || v >= this.moveDeadZone)
            {
                tryingToMove = true;
                gameObject.GetComponent<AudioSource>().PlayOneShot(moveSfx, 0.02f);

                requestedPlayerSpeed += this.playerSpeedAcceleration;
                if (requestedPlayerSpeed > playerMaxSpeed)
                {
                    requestedPlayerSpeed = playerMaxSpeed;
                }
            }
            else
            {
                requestedPlayerSpeed -= this.playerSpeedAcceleration;
                if (requestedPlayerSpeed < 0.0f)
                {
                    requestedPlayerSpeed = 0.0f;
                }
            }
        }
        else
        {
            requestedPlayerSpeed -= this.playerSpeedAcceleration;
            if (requestedPlayerSpeed < 0.0f)
            {
                requestedPlayerSpeed = 0.0f;
            }
        }

        // transform to current speed
        if (requestedPlayerSpeed > currPlayerSpeed)
        {
            // Current speed steps once toward requested, clamped to the same 0 to playerMaxSpeed
            // range.
            currPlayerSpeed += this.playerSpeedAcceleration;
            if (currPlayerSpeed > playerMaxSpeed)
            {
                currPlayerSpeed = playerMaxSpeed;
            }
        }
        else if (requestedPlayerSpeed < currPlayerSpeed)
        {
            currPlayerSpeed -= this.playerSpeedAcceleration;
            if (currPlayerSpeed < 0.0f)
            {
                currPlayerSpeed = 0.0f;
            }
        }

        // vertical speed stuff
        if (requestedVerticalPlayerSpeed > currentVerticalPlayerSpeed)
        {
            // Vertical speed steps 25 per frame. For example, going from −50 to +250 on entering
            // an updraft takes 12 frames.
            currentVerticalPlayerSpeed += verticalPlayerSpeedAcceleration;
            if (currentVerticalPlayerSpeed > maxVerticalPlayerSpeed)
            {
                currentVerticalPlayerSpeed = maxVerticalPlayerSpeed;
            }
        }
        else if(requestedVerticalPlayerSpeed < currentVerticalPlayerSpeed)
        {
            currentVerticalPlayerSpeed -= verticalPlayerSpeedAcceleration;
            if (currentVerticalPlayerSpeed < -maxVerticalPlayerSpeed)
            {
                currentVerticalPlayerSpeed = -maxVerticalPlayerSpeed;
            }
        }

        // Axis values scale the current speed, and the result is applied as a force each frame
        // rather than setting velocity directly.
        Vector3 xVelocity = Vector3.right * (h * currPlayerSpeed);
        Vector3 zVelocity = Vector3.forward * (v * currPlayerSpeed);
        Vector3 newVelocity = xVelocity + zVelocity;
        playerRigidBody.AddForce(newVelocity * Time.deltaTime);
        playerRigidBody.AddForce(Vector3.up * (this.currentVerticalPlayerSpeed * Time.deltaTime));

        if (tryingToMove)
        {
            float maxDelta = 15.0f;
            // A 15-radian limit exceeds a half turn, so the shell faces the input direction at
            // once.
            Vector3 shellVelocity = Vector3.RotateTowards(playerTransform.forward, newVelocity, maxDelta, 0.0f);
            playerShell.rotation = Quaternion.LookRotation(shellVelocity);
        }

        // The flags are updated after use, so the next frame compares against this frame's input.
        if (h <= -moveDeadZone || h >= moveDeadZone)
        {
            prevHorzMove = true;
        }
        else
        {
            prevHorzMove = false;
        }
        if (v <= -moveDeadZone || v >= moveDeadZone)
        {
            prevVertMove = true;
        }
        else
        {
            prevVertMove = false;
        }
    }

    void HandlePlayerFanRotation()
    {
        // Clamps the request to between 0 and 1040 degrees per second.
        if (requestedYawRatePerSec < 0.0f)
        {
            requestedYawRatePerSec = 0.0f;
        }
        else if (requestedYawRatePerSec > maxYawRatePerSec)
        {
            requestedYawRatePerSec = maxYawRatePerSec;
        }

        // The current rate never snaps to the target, so it settles within one step of it.
        if (currentYawRatePerSec < requestedYawRatePerSec)
        {
            currentYawRatePerSec += yawRateAcceleration * Time.deltaTime;
        }
        else if (currentYawRatePerSec > requestedYawRatePerSec)
        {
            currentYawRatePerSec -= yawRateAcceleration * Time.deltaTime;
        }

        // RotateYAxis applies this rate per second to the fan.
        playerRotateYAxisComponent.yRatePerSec = currentYawRatePerSec;
    }

    void HandleHealthBarBug()
    {
        // For example, a height of 12.5 gives a ratio of 0.5, placing the bug 57.5 below its
        // start. At height 0 or lower it sits 115 below, and at 25 or above it sits at its start.
        float playerHeightRatio = playerTransform.position.y / this.maxPlayerHeight;

        if(playerHeightRatio < 0.0f)
        {
            playerHeightRatio = 0.0f;
        }
        else if (playerHeightRatio > 1.0f)
        {
            playerHeightRatio = 1.0f;
        }

        Vector3 bugPos = healthBarBug.transform.position;
        bugPos.y = yHealthBarBugOrigPosition - ((1.0f-playerHeightRatio) * this.yHealthBarBugDims);

        healthBarBug.transform.position = bugPos;
    }

    void HandleMouseTargetting()
    {
        // The cooldown accumulates every frame, and clicks are ignored until fireIntervalSecs has
        // passed.
        this.lastFireTimeSecs += Time.deltaTime;

        if (this.lastFireTimeSecs < this.fireIntervalSecs)
        {
            return;
        }

        if (Input.GetButtonDown("Fire1"))
        {
            // Any shot, hit or miss, restarts the cooldown.
            this.lastFireTimeSecs = 0.0f;
            gameObject.GetComponent<AudioSource>().PlayOneShot(this.fireSfx, 1.0f);

            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));
            if (Physics.Raycast(ray, out hit))
            {
                // A hit is identified by its tag, then matched to a list entry by comparing
                // enemyID values.
                if(hit.transform.gameObject.tag == "EnemyTypeA")
                {
                    for (int i = 0; i < this.listOfSpawnedEnemies.Count; i++)
                    {
                        GameObject go = this.listOfSpawnedEnemies[i] as GameObject;
                        if (hit.transform.gameObject.GetComponent<HandleEnemy>().enemyID == go.GetComponent<HandleEnemy>().enemyID)
                        {
                            this.listOfSpawnedEnemies.RemoveAt(i);
                            Destroy(go);

                            // now do particles/sfx
                            Instantiate(largeExplosionParticlSystem, hit.point, Quaternion.identity);
                            gameObject.GetComponent<AudioSource>().PlayOneShot(this.explosionSfx, 1.0f);
                        }
                    }
                }
                else
                {
                    // Any other surface gets the small explosion at half volume.
                    Instantiate(explosionParticlSystem, hit.point, Quaternion.identity);
                    gameObject.GetComponent<AudioSource>().PlayOneShot(this.explosionSfx, 0.5f);
                }
            }
        }        
    }

    /// <summary>
    /// Called at the start of every Update before the updraft or descent contribution is added.
    /// </summary>
    public void ResetRequestedPlayerVerticalSpeed()
    {
        requestedVerticalPlayerSpeed = 0.0f;
    }

    /// <summary>
    /// Replaces the request, clamped to ±maxVerticalPlayerSpeed.
    /// </summary>
    public void SetRequestedPlayerVerticalSpeed(float value)
    {
        requestedVerticalPlayerSpeed = value;

        if(requestedVerticalPlayerSpeed < -maxVerticalPlayerSpeed)
        {
            requestedVerticalPlayerSpeed = -maxVerticalPlayerSpeed;
        }
        else if(requestedVerticalPlayerSpeed > maxVerticalPlayerSpeed)
        {
            requestedVerticalPlayerSpeed = maxVerticalPlayerSpeed;
        }
    }

    /// <summary>
    /// Adds to the request with the same clamp. Several calls in one frame sum their values.
    /// </summary>
    public void AddRequestedPlayerVerticalSpeed(float value)
    {
        requestedVerticalPlayerSpeed += value;

        if (requestedVerticalPlayerSpeed < -maxVerticalPlayerSpeed)
        {
            requestedVerticalPlayerSpeed = -maxVerticalPlayerSpeed;
        }
        else if (requestedVerticalPlayerSpeed > maxVerticalPlayerSpeed)
        {
            requestedVerticalPlayerSpeed = maxVerticalPlayerSpeed;
        }
    }
}
