/*
 * Spawns, tracks and removes the balls on the board, and plays their destruction effects. Plain
 * balls and their destroy effects come from two pools built in Awake, while powerup and special
 * balls and their effects are instantiated from prefabs and destroyed when done. setup must run
 * before pickColour or an in-play kill, since both read the level. A ball registered through
 * addBallInPlay is tracked in ballsInPlay and, unless it is a powerup, in colourDeployed. An
 * in-play kill removes it from both, hands the remaining colours to the shooter, and may move the
 * smart wall once at most one colour is left. New colours are drawn at random from the colours
 * still on the board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class BallsManager : MonoBehaviour {

    /// <summary>
    /// Shared by every instance; it supplies the jump impulses and the random colour picks.
    /// </summary>
    static System.Random dice = new System.Random();

    /// <summary>
    /// Parent for every spawned ball and effect, and the transform handed to both pools.
    /// </summary>
    public GameObject Balls;
    
    public GameObject PrefabBall;
    public GameObject PrefabDestroyParticle;
    public GameObject PrefabBombDestroyParticle;
    public GameObject PrefabBubbleDestroyParticle;
    public GameObject PrefabEarthquakeDestroyParticle;
    public GameObject PrefabPowerupTwin;
    public GameObject PrefabPowerupBomb;
    public GameObject PrefabPowerupRainbow;
    public GameObject PrefabSpecialBubble;
    public GameObject PrefabSpecialCloud;
    public GameObject PrefabSpecialEarthquake;
    public GameObject PrefabSpecialMine;

    private Level level;
    private GameObjectPoolManager ballPoolMgr;
    private GameObjectPoolManager ballDestroyPoolMgr;
    /// <summary>
    /// setup overwrites this from the level, and only colours whose idx is below it are allowed.
    /// </summary>
    private int coloursAllow = 2; //easy by default

    private ShooterManager shooterManager;
    private SmartWallManager smartWallManager;
    private AudioManager audioMgr;

    // colours the current level allows to be picked.
    private HashSet<BallColour> levelAllowedColour = new HashSet<BallColour>();

    // KEY is the colour.  VALUE is the balls of that colour being deployed.
    private Dictionary<BallColour, List<GameObject>> colourDeployed = new Dictionary<BallColour, List<GameObject>>();

    // balls that is currently in map, this is used to sudden harken all balls.
    private List<GameObject> ballsInPlay = new List<GameObject>();

    private void Awake()
    {
        // Found among the children; every in-play kill calls it to refresh the upcoming ball.
        shooterManager = GetComponentInChildren<ShooterManager>();
        audioMgr = GetComponent<AudioManager>();

        // Plain balls are taken from this pool in createBall and handed back to it in kill.
        ballPoolMgr = gameObject.AddComponent<GameObjectPoolManager>();
        ballPoolMgr.setup(PrefabBall, Balls.transform, 0, 5.0f);

        // Destroy effects of plain balls come from this pool, and playAndKillBallDestroy returns
        // them once their effect ends.
        ballDestroyPoolMgr = gameObject.AddComponent<GameObjectPoolManager>();
        ballDestroyPoolMgr.setup(PrefabDestroyParticle, Balls.transform, 20, 1f);
    }

    /// <summary>
    /// With ColoursAllow of 3, the colours with idx 0, 1 and 2 are allowed. A second call does not
    /// clear colours added before, so the allowed set only grows.
    /// </summary>
    public void setup(Level level )
    {
        this.level = level;
        this.coloursAllow = level.ColoursAllow;

        foreach(BallColour colour in BallColour.getColourList())
        {
            if ( colour.idx < coloursAllow )
            {
                levelAllowedColour.Add(colour);
            }
        }
    }
    
    /// <summary>
    /// True once every ball added through addBallInPlay has been removed by an in-play kill.
    /// </summary>
    public bool isNoMoreBallsInPlay()
    {
        return ballsInPlay.Count == 0;
    }

    /// <summary>
    /// depth later staggers the effect delay, and the group count scales bomb and earthquake
    /// effects.
    /// </summary>
    public void kill(ConnectedBall ballToKill, int connectedBallsCount)
    {
        kill(ballToKill.GameObject, true, ballToKill.Depth, connectedBallsCount, false);
    }

    /// <summary>
    /// Used by a bomb's blast. The bomb radius arrives as depth, and killByBomb is passed on so the
    /// plain effect and its sound can differ.
    /// </summary>
    public void killByBomb(GameObject ballToKill, int depth)
    {
        kill(ballToKill, true, depth, 1, true);
    }

    public void kill(GameObject ballToKill)
    {
        kill(ballToKill, true, 0, 1, false);
    }

    /// <summary>
    /// With isInPlay false the ball gets no effect and no bookkeeping, and is only recycled or
    /// destroyed.
    /// </summary>
    public void kill(GameObject ballToKill, bool isInPlay)
    {
        kill(ballToKill, isInPlay, 0, 1, false);
    }

    /// <summary>
    /// Picks the effect that fits the ball's colour, drops the ball from ballsInPlay and
    /// colourDeployed, then recycles or destroys the object. The ball must carry a BallManager.
    /// </summary>
    public void kill(GameObject ballToKill, bool isInPlay, int depth, int connectedBallsCount, bool killByBomb)
    {
        BallManager ballManager = ballToKill.GetComponent<BallManager>();

        if (isInPlay)
        {
            if ( ballManager.getBallColour().powerup || ballManager.getBallColour().special)
            {
                // Bomb powerups and mines share the bomb effect. Any powerup or special that is
                // not a bomb, mine, earthquake or bubble falls back to the plain effect.
                if ( ballManager.getBallColour().Equals(BallColour.PowerupBomb) || ballManager.getBallColour().Equals(BallColour.SpecialMine) )
                {
                    createBombDestroyParticle(ballToKill, ballManager, depth, connectedBallsCount);
                }
                else if (ballManager.getBallColour().Equals(BallColour.SpecialEarthQuake))
                {
                    createEarthquakeDestroyParticle(ballToKill, ballManager, depth, connectedBallsCount);
                }
                else if (ballManager.getBallColour().Equals(BallColour.SpecialBubble))
                {
                    createBubbleDestroyParticle(ballToKill, ballManager, depth, killByBomb);
                }
                else
                {
                    createBallDestroyParticle(ballToKill, ballManager, depth, killByBomb);
                }

                ballsInPlay.Remove(ballToKill);
                removeColourBall(ballToKill);
                // Called after the removal, so the shooter only sees colours still on the board.
                shooterManager.checkUpComingBall(colourDeployed);
            }
            else
            {
                createBallDestroyParticle(ballToKill, ballManager, depth, killByBomb);
                ballsInPlay.Remove(ballToKill);
                removeColourBall(ballToKill);
                shooterManager.checkUpComingBall(colourDeployed);
            }
        }

        // Only plain balls go back to the pool; powerup and special balls were instantiated, so
        // they are destroyed.
        if ( ballManager.getBallColour().powerup || ballManager.getBallColour().special )
        {   
            // Hidden at once, since Destroy only takes effect at the end of the frame.
            ballToKill.SetActive(false);
            Destroy(ballToKill);
        }
        else
        {
            ballManager.reset(); // dont make physics.linearVelocity = 0, we have animation
            ballPoolMgr.returnObj(ballToKill);
            ballToKill.SetActive(false);
        }
    }

    /// <summary>
    /// Nudges balls for as long as the game is not playing. The coroutine ends by itself once
    /// isPlaying turns true.
    /// </summary>
    public void makeAllActiveBallJump()
    {
        StartCoroutine( makeAllActiveBallJumpCoroutine() );
    }

    /// <summary>
    /// Steps through ballsInPlay one index at a time. It gives each active ball an upward impulse
    /// and waits to the end of the frame after each one. The index is checked against Count on
    /// every step, so balls killed meanwhile never push it out of range.
    /// </summary>
    private IEnumerator makeAllActiveBallJumpCoroutine()
    {
        int i = 0;
        while (!GameController.controller.isPlaying())
        {
            if (i < ballsInPlay.Count)
            {
                GameObject ball = ballsInPlay[i];
                if (ball != null && ball.activeInHierarchy)
                {
                    Rigidbody ri = ball.GetComponent<Rigidbody>();
                    // Next(10, 25) excludes its upper bound, so the impulse is 10 to 24.
                    ri.AddRelativeForce(Vector3.up * dice.Next(10, 25), ForceMode.Impulse);
                    yield return new WaitForEndOfFrame();
                }
                i++;
            }
            else
            {
                // Each pass ends with a wait of a frame, so an empty list or one of inactive balls
                // does not spin inside one frame.
                i = 0;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Takes a pooled effect, puts it at the ball and passes it the ball's three colours and
    /// material. It then starts the timed play and return.
    /// </summary>
    private void createBallDestroyParticle(GameObject ballToKill, BallManager ballManager, int depth, bool killByBomb)
    {
        GameObject ballDestroy = createBallDestroy(); 
        Transform ballDestroyTrans = ballDestroy.transform;

        ballDestroyTrans.position = ballToKill.transform.position;

        ballDestroy.SetActive(true);

        Material material = ballToKill.GetComponent<Renderer>().material;
        BallMaterialManager ballMatMgr = ballToKill.GetComponent<BallMaterialManager>();

        BallDestroyParticle destroyParticle = ballDestroy.GetComponentInChildren<BallDestroyParticle>();
        destroyParticle.setup(ballMatMgr.mainBallColour, ballMatMgr.ballColour1, ballMatMgr.ballColour2, material, killByBomb); // make new material copy so not messing with the original

        StartCoroutine(playAndKillBallDestroy(ballDestroy, ballManager.getBallColour(), destroyParticle, depth, killByBomb));
    }


    /// <summary>
    /// A bubble gets its own instantiated effect, parented under Balls, which is destroyed rather
    /// than pooled when it ends.
    /// </summary>
    private void createBubbleDestroyParticle(GameObject ballToKill, BallManager ballManager, int depth, bool killByBomb)
    {
        GameObject ballDestroy = Instantiate(PrefabBubbleDestroyParticle);
        ballDestroy.transform.position = ballToKill.transform.position;

        ballDestroy.SetActive(true);
        ballDestroy.transform.SetParent(Balls.transform);

        BubbleParticle destroyParticle = ballDestroy.GetComponentInChildren<BubbleParticle>();
        destroyParticle.setup();

        StartCoroutine(playAndKillBallDestroy(ballDestroy, ballManager.getBallColour(), destroyParticle, depth, killByBomb));
    }

    /// <summary>
    /// Instantiates the blast at the ball. isBomb decides whether balls it touches are killed, for
    /// the bomb powerup, or only pushed up, for the mine.
    /// </summary>
    private void createBombDestroyParticle(GameObject ballToKill, BallManager ballManager, int depth, int connectedBallsCount)
    {
        GameObject ballDestroy = Instantiate( PrefabBombDestroyParticle );
        ballDestroy.transform.position = ballToKill.transform.position;

        ballDestroy.SetActive(true);
        ballDestroy.transform.SetParent(Balls.transform);

        BombManager bombManager = ballDestroy.GetComponent<BombManager>();
        if (ballManager.getBallColour().Equals(BallColour.PowerupBomb))
        {
            bombManager.isBomb = true;
        }
        else
        {
            bombManager.isBomb = false;
        }

        // special we have child mine, we need to propagate to all of them
        BombManager[] bombManagerArr = ballDestroy.GetComponentsInChildren<BombManager>();
        // GetComponentsInChildren includes the root, so every BombManager in the prefab gets the
        // same flag and the child colliders act like the root.
        foreach ( BombManager ba in bombManagerArr )
        {
            ba.isBomb = bombManager.isBomb;
        }


        BombParticle destroyParticle = ballDestroy.GetComponentInChildren<BombParticle>();
        destroyParticle.setup(connectedBallsCount);

        // The blast runs in BombManager's coroutine, but it is started on this manager.
        StartCoroutine(bombManager.playAndKillBombDestroy(ballDestroy, destroyParticle, depth, connectedBallsCount, audioMgr));
    }

    /// <summary>
    /// The strength and length of the quake are chosen inside EarthquakeManager from
    /// connectedBallsCount.
    /// </summary>
    private void createEarthquakeDestroyParticle(GameObject ballToKill, BallManager ballManager, int depth, int connectedBallsCount)
    {
        GameObject ballDestroy = Instantiate(PrefabEarthquakeDestroyParticle);
        ballDestroy.transform.position = ballToKill.transform.position;
        ballDestroy.transform.rotation = Quaternion.identity;

        ballDestroy.SetActive(true);
        ballDestroy.transform.SetParent(Balls.transform);

        EarthquakeManager earthquakeManager = ballDestroy.GetComponent<EarthquakeManager>();

        EarthquakeParticle destroyParticle = ballDestroy.GetComponentInChildren<EarthquakeParticle>();
        
        StartCoroutine(earthquakeManager.playAndKillEarthquakeDestroy(ballDestroy, destroyParticle, depth, connectedBallsCount, audioMgr));
    }

    /// <summary>
    /// When depth exceeds 1 the effect is delayed by depth/35 seconds, so a chain fades outward:
    /// depth 7 waits 0.2 s, while depth 0 and 1 start at once. The method then plays the effect and
    /// its sound, waits the effect's own time and stops it. Finally the object is destroyed or
    /// pooled, depending on the colour's kind.
    /// </summary>
    private IEnumerator playAndKillBallDestroy(GameObject ball, BallColour ballColour, IDestroyParticleInterface destroyParticle, int depth, bool killByBomb)
    {
        if ( depth > 1 )
        {
            yield return new WaitForSeconds( depth / 35f );
        }

        destroyParticle.play();
        audioMgr.playDestroy(ballColour, depth, killByBomb);

        yield return new WaitForSeconds(destroyParticle.getWaitTime());
        destroyParticle.stop();

        // Special and powerup effects were instantiated, so they are destroyed; plain effects
        // return to their pool.
        if (ballColour.special || ballColour.powerup)
        {
            ball.SetActive(false);
            Destroy(ball);
        }
        else
        {
            ballDestroyPoolMgr.returnObj(ball);
        }
    }

    /// <summary>
    /// Call this once per ball, since a second call adds it to the lists twice. Powerups go into
    /// ballsInPlay only, so they never count as a board colour for picking or for the smart wall.
    /// </summary>
    public void addBallInPlay(GameObject newBall)
    {
        ballsInPlay.Add(newBall);

        BallManager newBallManager = newBall.GetComponent<BallManager>();
        if ( newBallManager.getBallColour().powerup )
        {
            // dont manage colour deploy.
        }
        else if ( colourDeployed.ContainsKey( newBallManager.getBallColour() ) )
        {
            colourDeployed[newBallManager.getBallColour()].Add(newBall);
        }
        else
        {
            // The first ball of a colour creates its list, and removeColourBall deletes the key
            // again once the list is empty.
            colourDeployed.Add(newBallManager.getBallColour(), new List<GameObject>() );
            colourDeployed[ newBallManager.getBallColour()].Add(newBall);
        }
    }

    private GameObject createBallDestroy()
    {
        return ballDestroyPoolMgr.getObj();
    }

    /** Use colour to decide how complicated this ball is.
     * 
     *  If normal ball then check for pool.
     *  
     *  If powerup/ or bubble, then just create it.
     *  
     **/
    private GameObject createBall(BallColour colour)
    {
        // Stays null for any powerup or special colour not listed below.
        GameObject ball = null;

        bool isBasicBall =  (!colour.special && !colour.powerup);

        if ( isBasicBall )
        {
            // Plain balls are reused from the pool instead of being instantiated.
            return ballPoolMgr.getObj();
        }
        else if (colour.powerup)
        {
            if ( colour.Equals(BallColour.PowerupTwin) == true)
            {
                ball = Instantiate(PrefabPowerupTwin);
            }
            else if (colour.Equals(BallColour.PowerupBomb) == true)
            {
                ball = Instantiate(PrefabPowerupBomb);
            }
            else if (colour.Equals(BallColour.PowerupRainbow) == true)
            {
                ball = Instantiate(PrefabPowerupRainbow);
            }
        }
        else if ( colour.special)
        {
            if (colour.Equals(BallColour.SpecialBubble) == true)
            {
                ball = Instantiate(PrefabSpecialBubble);
            }
            else if (colour.Equals(BallColour.SpecialClouded) == true)
            {
                ball = Instantiate(PrefabSpecialCloud);
            }
            else if (colour.Equals(BallColour.SpecialMine) == true)
            {
                ball = Instantiate(PrefabSpecialMine);
            }
            else if (colour.Equals(BallColour.SpecialEarthQuake) == true)
            {
               
                ball = Instantiate(PrefabSpecialEarthquake);
            }
        }

        return ball;
    }

    /// <summary>
    /// Needs setup to have run, because pickColour reads the level.
    /// </summary>
    public GameObject create( Vector3 spawnPosition, bool canTriggerScore )
    {
        BallColour colour = pickColour();
        return create(spawnPosition, colour, null, null, canTriggerScore, false);
    }

    /// <summary>
    /// A level's balls are placed, not shot, so they cannot trigger score.
    /// </summary>
    public GameObject create( Vector3 spawnPosition, BallColour colour )
    {
        return create(spawnPosition, colour, null, null, false, false);
    }

   /// <summary>
   /// Powerups can score, and they carry two extra colours for the material manager.
   /// </summary>
   public GameObject createPowerup( Vector3 spawnPosition, BallColour powerupColour, BallColour ballColour1, BallColour ballColour2)
    {
        return create(spawnPosition, powerupColour, ballColour1, ballColour2, true, false);
    }

    /// <summary>
    /// The position is set before parenting, so spawnPosition is a world position unless
    /// isSpawnPositionLocal is set. In that case it is applied again as a local position under
    /// Balls. This method does not call addBallInPlay.
    /// </summary>
    public GameObject create( Vector3 spawnPosition, BallColour colour, BallColour ballColour1, BallColour ballColour2, bool canTriggerScore, bool isSpawnPositionLocal )
    {
        GameObject ball = createBall(colour);

        ball.transform.position = spawnPosition;
        // The ball takes this manager's rotation.
        ball.transform.rotation = transform.rotation;

        ball.SetActive(true);
        ball.transform.SetParent(Balls.transform);

        if (isSpawnPositionLocal == true)
        {
            ball.transform.localPosition = spawnPosition;
        }


        BallManager ballManager = ball.GetComponent<BallManager>();
        ballManager.canTriggerScore = canTriggerScore;

        BallMaterialManager ballmatManager = ball.GetComponent<BallMaterialManager>();

        ballmatManager.setMaterial(colour, ballColour1, ballColour2);

        return ball;
    }

    /// <summary>
    /// Removes a killed ball from its colour list and prunes every empty colour. If at most one
    /// colour then remains, on a level with more than two colours and outside demo mode, it moves
    /// the smart wall.
    /// </summary>
    void removeColourBall(GameObject ballToRemove)
    {
        BallColour colour = ballToRemove.GetComponent<BallManager>().getBallColour();
        if ( colourDeployed.ContainsKey(colour)) {
            
            if ( colourDeployed[colour].Contains(ballToRemove) )
            {
                colourDeployed[colour].Remove(ballToRemove);
            }
            else
            {
                // A ball that was never added, or was already removed, only logs a warning.
                Debug.LogWarning("[RTD] Strange thing happen.  Try to removing ball from list but it is already been removed.");
            }
        }

        // The keys are copied first, because removing from a dictionary while enumerating its Keys
        // would throw.
        List<BallColour> keyList = new List<BallColour>(colourDeployed.Keys);
        foreach ( BallColour colourKey in keyList )
        {
            if ( colourDeployed[colourKey].Count == 0 )
            {
                colourDeployed.Remove( colourKey );
            }
        }


        // when there is only one colour left, we check if we can release upgrade (smart wall)
        // <= 1 may also mean an empty colour, due to all balls touch the bottom walls.
        if (colourDeployed.Count() <= 1 && level.ColoursAllow > 2 && GameController.controller.demoMode == false )
        {
            // The wall speed is the shared last-colour speed scaled by the level's multiplier.
            // With ColoursAllow of 2 or less this never runs.
            getSmartWallManager().moveWall(SmartWallDetectionManager.lastColourWallSpeed * level.bottomWallSpeedMultiplier, true);
        }
    }
    
    /// <summary>
    /// Draws from the colours still on the board. The level's specialAllowList is excluded, and no
    /// special is rolled, since allowSpecial is false.
    /// </summary>
    public BallColour pickColour()
    {
        HashSet<BallColour> pickList = new HashSet<BallColour>(colourDeployed.Keys);
        
        // if there is no colour in the current board, then use the full list of enabled colour (so we don't have no balls spawning)
        if (pickList.Count() == 0)
        {
            pickList = new HashSet<BallColour>(levelAllowedColour);
        }
            
        return pickColour(pickList, level.specialAllowList, false);
    }

    // this is a method that would be used in level editor to construct level.
    public BallColour pickColourForLevel( List<BallColour> restrictedList)
    {
        // Starts from every allowed colour, removes restrictedList, and may roll a special.
        return pickColour(levelAllowedColour, restrictedList, true);
    }

    /// <summary>
    /// Tries, in order, a special roll, then a uniform pick from allowList minus restrictedList,
    /// then a bubble, then the first allowed colour, and finally red.
    /// </summary>
    private BallColour pickColour(HashSet<BallColour> allowList, List<BallColour> restrictedList, bool allowSpecial)
    {
        HashSet<BallColour> generatorSet = new HashSet<BallColour>(allowList);
        foreach(BallColour excludeColour in restrictedList)
        {
            generatorSet.Remove(excludeColour);
        }

        BallColour colourReturned;
        // Next(1, 101) yields 1 to 100, so a percentageChanceOfSpecialBall of 15 succeeds on 15 of
        // the 100 values. The roll also needs more than one entry in specialAllowList.
        if (allowSpecial && dice.Next(1, 101) <= level.percentageChanceOfSpecialBall && level.specialAllowList.Count > 1 )
        {
            // The five extra copies weight specialBall. With 3 allowed specials plus 5 copies, it
            // wins 5 of 8 draws, or 6 of 8 if it is already listed.
            List<BallColour> specialAllowListWithSpawnOnly = new List<BallColour>(level.specialAllowList);

            if (level.specialBall != null)
            {
                specialAllowListWithSpawnOnly.Add(level.specialBall);
                specialAllowListWithSpawnOnly.Add(level.specialBall);
                specialAllowListWithSpawnOnly.Add(level.specialBall);
                specialAllowListWithSpawnOnly.Add(level.specialBall);
                specialAllowListWithSpawnOnly.Add(level.specialBall);
            }

            colourReturned = specialAllowListWithSpawnOnly[dice.Next(specialAllowListWithSpawnOnly.Count)];
        }
        else if (generatorSet.Count > 0)
        {
            List<BallColour> pickList = new List<BallColour>(generatorSet);
            // The list is built from the same set, so Count gives a valid index range.
            colourReturned = pickList[dice.Next(generatorSet.Count)];
        }
        else if ( allowSpecial  && level.specialAllowList.Contains( BallColour.SpecialBubble) ) // fail safe when there is nothing to pick
        {
            colourReturned = BallColour.SpecialBubble;
        }
        else
        { // last resort don't want to return null.
            // Takes whichever colour the set enumerates first, and throws if setup added none.
            colourReturned = levelAllowedColour.ElementAt(0);
        }

        if ( colourReturned == null )
        {
            colourReturned = BallColour.Red; // no way this is null.
        }

      
        return colourReturned;
    }

    /// <summary>
    /// Builds " [name]=count" pairs from colourDeployed for logging.
    /// </summary>
    private string getColourDeployedDebugStr()
    {
        string str = string.Empty;
        foreach (KeyValuePair<BallColour, List<GameObject>> kv in colourDeployed)
        {
            str += " [" + kv.Key.name + "]=" + kv.Value.Count;
        }
        return str;
    }

    /// <summary>
    /// Looked up on first use and cached.
    /// </summary>
    private SmartWallManager getSmartWallManager()
    {
        if ( smartWallManager == null)
        {
            smartWallManager = GetComponentInChildren<SmartWallManager>();
        }
        return smartWallManager;
    }

}
