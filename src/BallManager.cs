/*
 * Runs one ball in a colour-matching game. Trigger contacts use colour rules to decide which
 * touching balls count as chain partners, and physical collisions make the ball stick or slow
 * down. A coroutine started on enable polls the chain at a fixed interval. Each poll walks the
 * contact lists of neighbouring balls recursively and drops powerup and bomb-type members that
 * lack enough regular support. After repeated sightings it kills the chain through the parent
 * BallsManager and scores it through the parent ScoreManager. Colours come from the sibling
 * BallMaterialManager, so they must be set before contacts are judged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BallManager : MonoBehaviour
{
    private Renderer MyRenderer;
    /// <summary>
    /// Balls this one accepts as chain partners. onBallEnter fills it under colour rules and
    /// onBallExit empties it. Entries can later be destroyed or inactive, and
    /// FindConnectedBallsNotInList prunes those.
    /// </summary>
    private List<GameObject> BallsInContact = new List<GameObject>();
    private BallsManager ballsManager;
    private PhysicMaterial StickyMaterial;
    private PhysicMaterial BallMaterial;
    private Rigidbody MyRigidbody;

    private ChargingParticle chargingParticleMgr;
    private GrowingParticle growingParticleMgr;
    private TrailingParticle trailingParticleMgr;
    private BallMaterialManager ballMaterialMgr;
    private AudioManager audioMgr;
    /// <summary>
    /// Counts consecutive polls that found a chain of three or more; reset and any poll without
    /// such a chain set it back to 0.
    /// </summary>
    private int detectionRetry;
    /// <summary>
    /// Gates the periodic chain check, and is also read by bubble and clouded balls to decide
    /// whether a touching ball sets them off.
    /// </summary>
    public bool canTriggerScore;

    public bool hasCollidedWithOtherBall { get; set; }
    public bool hasCollidedWithBottomWall { get; private set; }
    public bool isUpcomingBall { get; set; }

    /// <summary>
    /// With the target frame rate of 30, 30/10 is 3, so the check runs every third of a second.
    /// </summary>
    private static WaitForSeconds checkCollisionWait = new WaitForSeconds(1f / (GameController.targetFrameRate / 10));
    private void Awake()
    {
        MyRenderer = GetComponent<Renderer>();
        StickyMaterial = Resources.Load("Materials/Sticky", typeof(PhysicMaterial)) as PhysicMaterial;
        BallMaterial = Resources.Load("Materials/Ball", typeof(PhysicMaterial)) as PhysicMaterial;
        MyRigidbody = GetComponent<Rigidbody>();

        chargingParticleMgr = GetComponentInChildren<ChargingParticle>();
        growingParticleMgr = GetComponentInChildren<GrowingParticle>();
        trailingParticleMgr = GetComponentInChildren<TrailingParticle>();
        ballMaterialMgr = GetComponent<BallMaterialManager>();

        hasCollidedWithOtherBall = false;
        hasCollidedWithBottomWall = false;
    }

    private void OnEnable()
    {
        // Deactivating the GameObject stops its coroutines, so each activation starts exactly one
        // new polling loop.
        StartCoroutine(checkConnectedBallCoroutine());
    }

    public void reset()
    {
        // A new list drops every stale contact, and clearing canTriggerScore keeps the poll from
        // scoring until the flag is set again.
        BallsInContact = new List<GameObject>();
        hasCollidedWithOtherBall = false;
        hasCollidedWithBottomWall = false;
        canTriggerScore = false;
        isUpcomingBall = false;
        detectionRetry = 0;

        transform.rotation = Quaternion.identity;
        MyRigidbody.velocity = Vector3.zero;
        MyRigidbody.angularVelocity = Vector3.zero;

        chargingParticleMgr.stop();
        growingParticleMgr.stop();
        trailingParticleMgr.stop();

        // Restores the ball's regular physic material, undoing the sticky one that
        // OnCollisionEnter may have applied.
        GetComponent<Collider>().material = BallMaterial;
    }

    private void Update()
    {
    }

    public void charge(bool toCharge, bool overrideSwitch)
    {
        // Reading Renderer.material gives this renderer its own instance, and the particle systems
        // take their look from it.
        Material myMaterial = MyRenderer.material;

        if (toCharge)
        {
            // The charging particle plays only on levels with more than three colours; the glow
            // and the growing particle play on every level.
            if (GameController.controller.getLevel().ColoursAllow > 3)
            {
                chargingParticleMgr.setup(myMaterial);
                chargingParticleMgr.play();
            }
            ballMaterialMgr.glow(true);
            growingParticleMgr.setup(myMaterial);
            growingParticleMgr.play();
        }
        else
        {
            chargingParticleMgr.stop();
            // Switching off always stops the charging particle, but the growing particle and the
            // glow stop only when overrideSwitch is true.
            if (overrideSwitch)
            {
                growingParticleMgr.stop();
                ballMaterialMgr.glow(false);
            }
        }
    }

    public void playTrailingParticle()
    {
        Material myMaterial = MyRenderer.material;
        trailingParticleMgr.setup(ballMaterialMgr.mainBallColour, ballMaterialMgr.ballColour1, ballMaterialMgr.ballColour2, myMaterial);
        trailingParticleMgr.play();
    }

    /// <summary>
    /// Scores only when this ball may trigger scoring, still has chain partners and the game is
    /// running. A chain of three or more must be seen on three ticks in a row before it clears, so
    /// balls that merely brush past do not score. A tick without such a chain starts the count over.
    /// </summary>
    private void checkConnectedBall()
    {
        if (gameObject.activeInHierarchy && canTriggerScore && BallsInContact.Count > 0 && GameController.controller.isPlaying())
        {
            List<ConnectedBall> connectedBallList = FindConnectedBalls();

            if (connectedBallList.Count >= 3)
            {
                // With the count starting at 0, polls one to three raise it to 3. The fourth
                // consecutive poll that still sees the chain clears it.
                if (detectionRetry >= 3)
                {
                    foreach (ConnectedBall ball in connectedBallList)
                    {
                        // Each member is killed with the chain size passed along, then the whole
                        // list is scored once.
                        getBallsManager().kill(ball, connectedBallList.Count);
                    }

                    GetComponentInParent<ScoreManager>().Score(connectedBallList);
                }
                else
                {
                    detectionRetry++;
                }
            }
            else
            {
                detectionRetry = 0;
            }
        }
    }

    private IEnumerator checkConnectedBallCoroutine()
    {
        while (true)
        {
            checkConnectedBall();
            yield return checkCollisionWait;
        }
    }

    private IEnumerator checkOutOfBoundBallCoroutine()
    {
        bool done = false;
        while (!done)
        {
            if (gameObject.activeInHierarchy)
            {
                Vector3 pos = gameObject.transform.position;
                if (pos.x < -20 || pos.x > 20 || pos.y < -10 || pos.y > 15 || pos.z < -20 || pos.z > 20 )
                {
                    getBallsManager().kill(gameObject, true);
                    done = true;
                    yield return new WaitForSeconds(3);
                }
            }
            else
            {
                yield return new WaitForSeconds(3);
            }
        }
    }

 

    /// <summary>
    /// Finds the parent BallsManager on first use and caches it.
    /// </summary>
    private BallsManager getBallsManager()
    {
        if (ballsManager == null)
        {
            ballsManager = GetComponentInParent<BallsManager>();
        }

        return ballsManager;
    }

    private AudioManager getAudioManager()
    {
        if (audioMgr == null)
        {
            // The AudioManager is looked up on the same GameObject as the cached BallsManager.
            audioMgr = getBallsManager().gameObject.GetComponent<AudioManager>();
        }

        return audioMgr;
    }

    /// <summary>
    /// Builds the chain for this ball: first a recursive walk of contact lists, then colour rules
    /// that remove members. The colour map collects only other balls, grouped by colour, so rules
    /// that count regular balls add this ball separately.
    /// </summary>
    private List<ConnectedBall> FindConnectedBalls()
    {
        List<GameObject> exclusion = new List<GameObject>() { gameObject };
        Dictionary<BallColour, List<ConnectedBall>> ballColourCountMap = new Dictionary<BallColour, List<ConnectedBall>>();
        List<ConnectedBall> connectedBallList = FindConnectedBallsNotInList(exclusion, ballColourCountMap, 2);

        // This ball goes first with depth 0 and is never added to the colour map.
        ConnectedBall myConnectedBall = new ConnectedBall(0, gameObject);
        connectedBallList.Insert(0, myConnectedBall);

        if (myConnectedBall.ballColour.powerup)
        {
            if (myConnectedBall.ballColour.Equals(BallColour.PowerupTwin) || myConnectedBall.ballColour.Equals(BallColour.PowerupRainbow))
            {
                foreach (KeyValuePair<BallColour, List<ConnectedBall>> entry in ballColourCountMap)
                {
                    // A twin or rainbow ball drops any regular colour seen only once. Example:
                    // rainbow touching two red and one blue gives four members, the blue is
                    // removed, and three remain.
                    if (entry.Value.Count == 1 && !entry.Key.special && !entry.Key.powerup)
                    {
                        connectedBallList.Remove(entry.Value[0]);
                    }
                }
            }
        }
        else
        {
            if (ballColourCountMap.ContainsKey(BallColour.PowerupBomb) || ballColourCountMap.ContainsKey(BallColour.SpecialMine) || ballColourCountMap.ContainsKey(BallColour.SpecialEarthQuake) )
            {
                if (connectedBallList.Count >= 3)
                {
                    // Starts at 1 to count this ball, which is regular in this branch but absent
                    // from the map.
                    int regularConnectedBalls = 1;

                    foreach (KeyValuePair<BallColour, List<ConnectedBall>> entry in ballColourCountMap)
                    {
                        // The && groups first, so this matches regular colours or the twin or
                        // rainbow powerups.
                        if (!entry.Key.special && !entry.Key.powerup || entry.Key.Equals(BallColour.PowerupTwin) || entry.Key.Equals(BallColour.PowerupRainbow))
                        {
                            regularConnectedBalls += entry.Value.Count;
                        }
                    }

                    // If fewer than three regular balls support the chain, every bomb, mine and
                    // earthquake is removed. Example: red, red and a bomb give three members but
                    // only two regular ones, so the bomb goes and two remain, which will not
                    // score.
                    if (regularConnectedBalls < 3)
                    {
                        if (ballColourCountMap.ContainsKey(BallColour.PowerupBomb))
                        {
                            foreach (ConnectedBall bomb in ballColourCountMap[BallColour.PowerupBomb])
                            {
                                connectedBallList.Remove(bomb);
                            }
                        }

                        if (ballColourCountMap.ContainsKey(BallColour.SpecialMine))
                        {
                            foreach (ConnectedBall bomb in ballColourCountMap[BallColour.SpecialMine])
                            {
                                connectedBallList.Remove(bomb);
                            }
                        }

                        if (ballColourCountMap.ContainsKey(BallColour.SpecialEarthQuake))
                        {
                            foreach (ConnectedBall bomb in ballColourCountMap[BallColour.SpecialEarthQuake])
                            {
                                connectedBallList.Remove(bomb);
                            }
                        }
                    }
                }
            }
        }

        return connectedBallList;
    }

    /// <summary>
    /// Depth-first walk that shares the exclusion list and colour map across all recursive calls,
    /// so each ball is visited at most once. Each level tags the balls it finds with the depth
    /// passed in.
    /// </summary>
    private List<ConnectedBall> FindConnectedBallsNotInList(List<GameObject> exclusion, Dictionary<BallColour, List<ConnectedBall>> ballColourCountMap, int depth)
    {
        List<ConnectedBall> connectedBallList = new List<ConnectedBall>();
        List<GameObject> removalList = new List<GameObject>();

        foreach (GameObject ball in BallsInContact)
        {
            // Unity overloads equality so destroyed objects compare equal to null. Such entries
            // and inactive balls are set aside rather than followed.
            if (ball == null || ball.Equals(null) || !ball.activeInHierarchy)
            {
                removalList.Add(ball);
            }
            else if (!exclusion.Contains(ball))
            {
                ConnectedBall connectedBall = new ConnectedBall(depth, ball);
                connectedBallList.Add(connectedBall);

                if (ballColourCountMap.ContainsKey(connectedBall.ballColour))
                {
                    ballColourCountMap[connectedBall.ballColour].Add(connectedBall);
                }
                else
                {
                    ballColourCountMap.Add(connectedBall.ballColour, new List<ConnectedBall>());
                    ballColourCountMap[connectedBall.ballColour].Add(connectedBall);
                }

                // Excluding the ball before recursing stops cycles, such as A listing B while B
                // lists A.
                exclusion.Add(ball);

                // The neighbour walks its own contact list, which may differ from this one because
                // each ball applies its own acceptance rules.
                List<ConnectedBall> neighbouringConnectedBallList = ball.GetComponent<BallManager>().FindConnectedBallsNotInList(exclusion, ballColourCountMap, depth + 1);
                connectedBallList.AddRange(neighbouringConnectedBallList);

                foreach (ConnectedBall nBall in neighbouringConnectedBallList)
                {
                    exclusion.Add(nBall.GameObject);
                }
            }
        }

        // Removal happens after the loop because BallsInContact cannot be changed while it is
        // being enumerated.
        foreach (GameObject invalidBall in removalList)
        {
            BallsInContact.Remove(invalidBall);
        }

        return connectedBallList;
    }

    /// <summary>
    /// Handles physical contact between balls during play and marks both balls as having touched
    /// another ball.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        GameObject otherGo = collision.gameObject;

        if (otherGo.CompareTag("Ball") && GameController.controller.isPlaying())
        {
            hasCollidedWithOtherBall = true;

            BallManager otherBallMgr = otherGo.GetComponent<BallManager>();
            otherBallMgr.hasCollidedWithOtherBall = true;

            // If a bubble or clouded ball is involved, the motion of both balls is left untouched;
            // only the sound below still plays.
            if (getBallColour().Equals(BallColour.SpecialBubble) || otherBallMgr.getBallColour().Equals(BallColour.SpecialBubble))
            {

            }
            else if (getBallColour().Equals(BallColour.SpecialClouded) || otherBallMgr.getBallColour().Equals(BallColour.SpecialClouded))
            {

            }
            else if (getBallColour().special || getBallColour().powerup || otherBallMgr.getBallColour().special || otherBallMgr.getBallColour().powerup || getBallColour().Equals(otherBallMgr.getBallColour()))
            {
                // A special or powerup on either side, or a matching colour, stops the ball dead
                // and gives it the sticky material so it stays put.
                MyRigidbody.velocity = Vector3.zero;
                MyRigidbody.angularVelocity = Vector3.zero;
                transform.rotation = Quaternion.identity;

                GetComponent<Collider>().material = StickyMaterial;

            }
            else
            {
                // Mismatched regular colours keep a tenth of their motion; a velocity of (0,-5,0)
                // becomes (0,-0.5,0).
                MyRigidbody.velocity = MyRigidbody.velocity * 0.1f;
                MyRigidbody.angularVelocity = MyRigidbody.angularVelocity * 0.1f;
            }

            if (!GameController.controller.demoMode)
            {
                // The sound is chosen by this ball's colour and scaled by impact speed, and is
                // skipped in demo mode.
                getAudioManager().playCollision(getBallColour(), collision.relativeVelocity.magnitude);
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        onBallEnter(other.gameObject);
    }

    private void OnTriggerExit(Collider other)
    {
        onBallExit(other.gameObject);
    }

    /// <summary>
    /// Decides which touching balls become chain partners. The checks for Ball, BottomWall and
    /// Ground are separate ifs, so each tag is tested on its own.
    /// </summary>
    private void onBallEnter(GameObject other)
    {
        if (other.CompareTag("Ball"))
        {
            hasCollidedWithOtherBall = true;

            BallManager otherBallMgr = other.GetComponent<BallManager>();
            otherBallMgr.hasCollidedWithOtherBall = true;

            trailingParticleMgr.stop();

            if (getBallColour().powerup)
            {
                if (getBallColour().Equals(BallColour.PowerupTwin))
                {
                    // A twin accepts balls matching either of its two component colours, or a
                    // bomb.
                    if (ballMaterialMgr.ballColour1.Equals(otherBallMgr.getBallColour()) || ballMaterialMgr.ballColour2.Equals(otherBallMgr.getBallColour()) || otherBallMgr.getBallColour().Equals(BallColour.PowerupBomb))
                    {
                        addToBallsInContactList(other);
                    }
                }
                else if (getBallColour().Equals(BallColour.PowerupRainbow))
                {
                    // A rainbow accepts anything except another twin or rainbow.
                    if (!otherBallMgr.getBallColour().Equals(BallColour.PowerupTwin) && !otherBallMgr.getBallColour().Equals(BallColour.PowerupRainbow))
                    {
                        addToBallsInContactList(other);
                    }
                }
                else if (getBallColour().Equals(BallColour.PowerupBomb))
                {
                    // Bombs and mines link only to each other.
                    if (otherBallMgr.getBallColour().Equals(BallColour.PowerupBomb) || otherBallMgr.getBallColour().Equals(BallColour.SpecialMine))
                    {
                        addToBallsInContactList(other);
                    }
                }
            }
            else if (getBallColour().special)
            {
                // A bubble dies as soon as a scoring-enabled ball touches it.
                if (getBallColour().Equals(BallColour.SpecialBubble) && otherBallMgr.canTriggerScore)
                {
                    getBallsManager().kill(gameObject, true);
                }
                else if (getBallColour().Equals(BallColour.SpecialClouded) && otherBallMgr.canTriggerScore)
                {
                    // A clouded ball spawns a regular ball at its own position and puts it into
                    // play. It then stores the new ball's colour as its secondary colour before
                    // killing itself.
                    GameObject regBall = getBallsManager().create(gameObject.transform.position, false);
                    getBallsManager().addBallInPlay(regBall);
                    ballMaterialMgr.setMaterial(getBallColour(), regBall.GetComponent<BallManager>().getBallColour(), null);
                    getBallsManager().kill(gameObject, true);
                }
                else if (getBallColour().Equals(BallColour.SpecialMine))
                {
                    if (otherBallMgr.getBallColour().Equals(BallColour.SpecialMine) || otherBallMgr.getBallColour().Equals(BallColour.PowerupBomb))
                    {
                        addToBallsInContactList(other);
                    }
                }
                else if (getBallColour().Equals(BallColour.SpecialEarthQuake))
                {
                    
                }
            }
            else if (getBallColour().Equals(otherBallMgr.getBallColour()))
            {
                // A regular ball links to the same colour, or to a bomb, mine or earthquake.
                addToBallsInContactList(other);
            }
            else if (otherBallMgr.getBallColour().Equals(BallColour.PowerupBomb) || otherBallMgr.getBallColour().Equals(BallColour.SpecialMine) || otherBallMgr.getBallColour().Equals(BallColour.SpecialEarthQuake) )
            {
                addToBallsInContactList(other);
            }
        }

        if (other.CompareTag("BottomWall"))
        {
            hasCollidedWithBottomWall = true;
            trailingParticleMgr.stop();
        }

        if (other.CompareTag("Ground"))
        {
            // Touching the ground kills the ball through the default kill overload.
            getBallsManager().kill(gameObject);
        }

    }

    private void addToBallsInContactList(GameObject objToAdd)
    {
        // Repeated enters from the same ball add no duplicates.
        if (!BallsInContact.Contains(objToAdd))
        {
            BallsInContact.Add(objToAdd);
        }
    }

    private void onBallExit(GameObject other)
    {
        if (other.CompareTag("Ball") && BallsInContact.Contains(other))
        {
            BallsInContact.Remove(other);
        }
    }

    /// <summary>
    /// Returns only direct partners, not the recursive chain.
    /// </summary>
    public int getNumberOfConnectedBall()
    {
        return BallsInContact.Count;
    }

    public BallColour getBallColour()
    {
        // The colour is whatever the sibling BallMaterialManager last received in setMaterial.
        return ballMaterialMgr.mainBallColour;
    }
}
