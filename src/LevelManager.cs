using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour {

	public Text LevelNumberText;
	public GameObject smartWall;
	public GameObject tutorial;

	private Level level;

	private BallsManager ballsManager;
	private SmartWallManager smartWallManager;
	private static Level LevelOne = new Level (1, 1, 2, 5, 30, 0, 0, 5, 300, 1f, 0, "Skybox2", 0);
	private static System.Random dice = new System.Random();
	private static Vector3 defaultStart = new Vector3 (-3.22f, -0.787f, 3.48f);

	void Awake(){
		ballsManager = gameObject.GetComponent<BallsManager> ();
		smartWallManager = smartWall.GetComponent<SmartWallManager> ();
	}

	public void setup(Level level){
		this.level = level;
		// setup stuff.
		ballsManager.setup (level);
		smartWall.GetComponentInChildren<SmartWallDetectionManager> ().setup ();
		gameObject.GetComponentInChildren<ShooterManager> ().setup (level);
		gameObject.GetComponentInChildren<SkyboxManager> ().setup (level);
		gameObject.GetComponentInChildren<SkyboxCamera> ().setup (level);
		gameObject.GetComponent<CoinManager> ().setup ();
	}

	// for easier calculation of starting position...
	private Vector3 start = new Vector3(defaultStart.x, defaultStart.y, defaultStart.z);
	private static int bonusStepPercentageIncrement = 2;

	public void createLevel() {
		LevelNumberText.text = level.LevelNumber.ToString ();

		start = new Vector3(defaultStart.x, defaultStart.y, defaultStart.z);
		GameController.controller.startGame ();
		// Step 1 - Determine what colors tags to be generated.
		Cell [][][] generatedBallContainer = generateBalls ();
		// Step 2 - Setup position of smart wall depending on how many initial layers to display.
		if (generatedBallContainer[0].Length > level.initialLayersToDisplay) {
			// Each hidden row moves the origin down by .135 and back by .501, the same steps
			// calculateSpawnPosition uses for a row, so the extra rows start behind the wall. For
			// example, 7 rows with 5 shown gives diff 2, moving y by -0.27 and z by +1.002.
			int diff = generatedBallContainer [0].Length - level.initialLayersToDisplay;
			start = new Vector3 (start.x, start.y - (diff * .135f), start.z + (diff * .501f));
			smartWallManager.moveWall (start);
		}
		instantiateBalls (generatedBallContainer);
		tutorial.GetComponent<TutorialManager> ().checkAndShowTutorial ();
		GetComponent<AudioManager> ().loadMusic (level.bgm);
	}

	private void instantiateBalls(Cell [][][] container) {
		// Step 3 - create the balls.
		for (int zValue = 0; zValue < container.Length; zValue++) {
			for (int yValue = 0; yValue < container[zValue].Length; yValue++) {
				for (int xValue = 0; xValue < container[zValue][yValue].Length; xValue++) {
					// PlaceHolder cells keep their place in the grid for cluster bookkeeping, but
					// no ball is spawned for them.
					if (container[zValue][yValue][xValue].generatedBall != null && !container[zValue][yValue][xValue].generatedBall.Colour.Equals (BallColour.PlaceHolder)) {
						GameObject newBall = ballsManager.create (calculateSpawnPosition (xValue, yValue, zValue, container), container[zValue][yValue][xValue].generatedBall.Colour);
						ballsManager.addBallInPlay (newBall);
					}
				}
			}
		}
	}

	private Vector3 calculateSpawnPosition(int x, int y, int z, Cell [][][] container){
		float posX = start.x + (x * .599f);
		// Odd rows are shifted half a ball sideways, and the parity flips on each layer, so a
		// layer rests in the gaps of the one below.
		if ((z % 2 == 0 && y % 2 != 0) || (z % 2 != 0 && y % 2 == 0)) {
			posX = posX + .299f;
		}
		float posY = start.y + (y * .135f) + (z * .299f);
		float posZ = start.z - y * .501f;
		Vector3 pos = new Vector3 (posX, posY, posZ);
		return pos;
	}

	private Cell [][][] generateBalls(){
		Cell [][][] container = initialiseGeneratedBallsContainer ();
		// iterate through the array
		for (int i = 0; i < container.Length; i++) {
			generateBallsForLayer (container [i], 0, 0, i);
		}

		return container;
	}

	/// <summary>
	/// Fills a layer by a random flood from (0,0): each cell takes a colour that would not push any
	/// neighbouring same-colour cluster past MaxBallsInCluster, and then the unfilled neighbours
	/// are visited in random order.
	/// </summary>
	private void generateBallsForLayer(Cell [][] container, int x, int y, int z) {
		List<Cell> neighbours = buildNeighbourList (container, x, y);
		List<BallColour> restricted = workoutRestrictedColour (neighbours);
		
		BallColour pickedColour = null;
		// Layers below StepsAllow are always filled; the one extra bonus layer gives each cell a
		// bonusStepPercentage chance of a real ball, and otherwise a PlaceHolder.
		if (z < level.StepsAllow) {
			pickedColour = ballsManager.pickColourForLevel(restricted);
		} else if (level.bonusStepPercentage > dice.Next(100)) {
			pickedColour = ballsManager.pickColourForLevel (restricted);
		} else {
			pickedColour = BallColour.PlaceHolder;
		}

		// This must run before the cell is assigned, so the new ball is not counted among its own
		// neighbours.
		ClusterCount cluster = updateNeighboursClusterCount (neighbours, pickedColour);
	
		GeneratedBall newGeneratedBall = new GeneratedBall (pickedColour, cluster);
		
		// assign colour
		container [y] [x].generatedBall = newGeneratedBall;

		shuffle (neighbours);
		// recursive check neighbours
		foreach (Cell neighbour in neighbours) {
			if (container [neighbour.y] [neighbour.x].generatedBall == null) {
				generateBallsForLayer (container, neighbour.x, neighbour.y, z);
			}
		}
	}

	static void shuffle(List<Cell> list) {

		int n = list.Count;
		// Fisher-Yates shuffle: Random.Next(n + 1) returns 0 to n, so every remaining position,
		// including n itself, can be chosen.
		while (n > 1) {
			// Test say list has 10 items the last item is 9 but random function will return
			// value from 0 to 10. Hence to ensure n does not exceed 9, make n-- first. Also, j has to be +1
			// inclusive to make sure things are shuffled profoundly.
			n--;
			int j = dice.Next(n + 1);
			Cell val = list [j];
			list [j] = list [n];
			list [n] = val;
		}
	}

	/**
	 * By right, there should be only i master. Other Cluster would be pointing to the master. If at the end the master is still null
	 * create a new ClusterCount instance as master for consistency 
	 */
	private ClusterCount updateNeighboursClusterCount(List<Cell> neighbours, BallColour pickedColour){
		// Clusters are merged union-find style: the first matching neighbour's cluster becomes the
		// master and absorbs the new ball, and other matching clusters point at it and add their
		// counts. If nothing matches, a fresh cluster with count 1 is returned.
		ClusterCount clusterToDisplaceTemporarily = null;
		// if picked colour match any neighbours, use neighbours cluster + 1
		foreach (Cell neighbour in neighbours) {
			if (neighbour.generatedBall != null && 
				neighbour.generatedBall.Colour.Equals(pickedColour) && 
				!neighbour.generatedBall.Colour.Equals(BallColour.PlaceHolder)) {
				if (clusterToDisplaceTemporarily == null) {
					clusterToDisplaceTemporarily = neighbour.generatedBall.Cluster;
					clusterToDisplaceTemporarily.increment ();
				} else {
					// else, sum the total and update the count on the master cluster, with the
					// neighbour's count read before the merge makes it the master's own
					int neighbourCount = neighbour.generatedBall.Cluster.getCount();
					if (neighbour.generatedBall.Cluster.assignMaster (clusterToDisplaceTemporarily)) {
						clusterToDisplaceTemporarily.increment (neighbourCount);
					}
				}
			}
		}

		// if it still have no cluster at the end. Create a new one.
		if (clusterToDisplaceTemporarily == null) {
			clusterToDisplaceTemporarily = new ClusterCount ();
		}

		return clusterToDisplaceTemporarily;
	}
	
	private List<BallColour> workoutRestrictedColour(List<Cell> neighbours){
		List<BallColour> restricted = new List<BallColour> ();
		Dictionary<BallColour, int> countColour = new Dictionary<BallColour, int> ();
		List<ClusterCount> processedClusterList = new List<ClusterCount>();

		foreach (Cell neighbour in neighbours) {
			// Neighbours that share a root cluster are counted once, so a cluster touching the
			// cell from two sides is not summed twice.
			if (neighbour.generatedBall != null && !isClusterAlreadyProcessed(processedClusterList,neighbour.generatedBall.Cluster)) {
				int count = 0;
				if (countColour.TryGetValue (neighbour.generatedBall.Colour, out count)) {
					countColour[neighbour.generatedBall.Colour]= count + neighbour.generatedBall.Cluster.getCount();
				} else {
					countColour.Add (neighbour.generatedBall.Colour, neighbour.generatedBall.Cluster.getCount());
				}
				processedClusterList.Add (neighbour.generatedBall.Cluster);
			}
		}

		foreach (KeyValuePair<BallColour, int> item in countColour) {
			// Adding this ball joins every same-colour neighbouring cluster, so a colour is
			// blocked when their total plus one would go over the limit. With a limit of 5,
			// neighbouring clusters of 2 and 3 in red block red.
			if (item.Value + 1 > level.MaxBallsInCluster) {
				restricted.Add (item.Key);
			}
		}
		return restricted;
	}

	private bool isClusterAlreadyProcessed(List<ClusterCount> processedClusterList, ClusterCount clusterToCheck){
		ClusterCount clusterToCheckTrueInstance = clusterToCheck.getTrueClusterCountInstance();
		foreach(ClusterCount cluster in processedClusterList){
			if (cluster.getTrueClusterCountInstance().Equals(clusterToCheckTrueInstance)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The rows form a hex grid where even rows hold one more cell than odd rows. An even row
	/// reaches the odd row at x-1 and x, and an odd row reaches the even row at x and x+1, which
	/// always exists because the even row is longer.
	/// </summary>
	private List<Cell> buildNeighbourList(Cell [][] container, int x, int y){
		List<Cell> neighbours = new List<Cell> ();

		if (y > 0) {
			if (y % 2 == 0) {
				if (x > 0) {
					neighbours.Add (container [y-1][x-1]);
				}

				if (x < container [y].Length - 1) {
					neighbours.Add (container [y - 1][x]);
				}
			} else {
				neighbours.Add (container [y - 1][x]);
				neighbours.Add (container [y - 1][x + 1]);
			}
		}

		if (x > 0) {
			neighbours.Add (container [y][x - 1]);
		}

		if (x < container [y].Length - 1) {
			neighbours.Add (container [y][x + 1]);
		}

		if (y < container.Length - 1) {
			if (y % 2 == 0) {
				if (x > 0) {
					neighbours.Add (container [y + 1][x - 1]);
				}

				if (x < container [y].Length - 1) {
					neighbours.Add (container [y + 1][x]);
				}
			} else {
				neighbours.Add (container [y + 1][x]);
				neighbours.Add (container [y + 1][x + 1]);
			}
		}
		
		return neighbours;
	}

	private Cell [][][] initialiseGeneratedBallsContainer(){
		// One extra layer is made when bonus steps are possible, and it is filled only partly.
		int numberOfLayersGenerated = level.StepsAllow;
		if (level.bonusStepPercentage > 0) {
			numberOfLayersGenerated = numberOfLayersGenerated + 1;
		}

		Cell [][][] container = new Cell [numberOfLayersGenerated][][];
		for (int zIndex = 0; zIndex < container.Length; zIndex++) {
			// setup layer
			container [zIndex] = new Cell[level.LayersAllow - zIndex][];
			for (int yIndex = 0; yIndex < container [zIndex].Length; yIndex++) {
				// setup row
				if (yIndex % 2 == 0) {
					container [zIndex] [yIndex] = new Cell[10 - zIndex];	
				} else {
					container [zIndex] [yIndex] = new Cell[9 - zIndex];
				}
				// setup columns
				for (int xIndex = 0; xIndex < container [zIndex][yIndex].Length; xIndex++) {
					container [zIndex][yIndex][xIndex] = new Cell(xIndex,yIndex);
				}
			}
		}

		return container;
	}

	/// <summary>
	/// Each level is built from the previous one, so reaching level N walks the whole chain from
	/// LevelOne, using the cache where it can.
	/// </summary>
	public static Level calculateLevel(int levelNumber) {
		Level level = LevelOne;
		while (level.LevelNumber < levelNumber) {
			level = calculateNextLevel (level);
		}
		return level;
	}

	public static Level calculateNextLevel(Level currentLevel){
		return upOneLevelV2(currentLevel);
	}

	private static Level upOneLevelV2(Level currentLevel) {
		int levelNumber = currentLevel.LevelNumber + 1;
		int stepsAllow = currentLevel.StepsAllow;
		int coloursAllow = currentLevel.ColoursAllow;
		int layersAllow = currentLevel.LayersAllow;
		int maxBallsInCluster = currentLevel.MaxBallsInCluster;
		int bonusStepPercentage = currentLevel.bonusStepPercentage;
		int bonusLineTimer = currentLevel.bonusLineTimer;
		int initialLayersToDisplay = currentLevel.initialLayersToDisplay;
		int bottomWallActivationDelay = currentLevel.bottomWallActivationDelay;
		float bottomWallSpeedMultiplier = currentLevel.bottomWallSpeedMultiplier;
		int newBonusStepPercentage = 0;
		int percentageChanceOfSpecialBall = currentLevel.percentageChanceOfSpecialBall;
		string skyboxName = currentLevel.skyboxName;
		BallColour powerupBall = null;
		BallColour specialBall = null;
		List<BallColour> powerupAllowList = new List<BallColour> (currentLevel.powerupAllowList);
		List<BallColour> specialAllowList = new List<BallColour> (currentLevel.specialAllowList);
		int bgm = currentLevel.bgm;

		Level newLevel = GameController.controller.getLevelFromCache (levelNumber);
		// If it is not in cache, calculate the next level...
		if (newLevel == null) {
			// START OF DETERMINISTIC LOGIC
			if (layersAllow < 5 + (coloursAllow*2)) {
				// logic to look at number of steps used...
				if (coloursAllow <= 3) {
					maxBallsInCluster = decreaseMaxBallsInCluster(maxBallsInCluster, coloursAllow);
					// With integer division the rows grow by floor(layers/colours); for example 5
					// rows with 2 colours gives 7.
					layersAllow = layersAllow + layersAllow/coloursAllow;
				} else {
					// When the cluster limit stayed the same as last level, the last step raised
					// rows or bonus steps, so the limit is the next thing to lower.
					if (currentLevel.MaxBallsInCluster == currentLevel.lastLevel.MaxBallsInCluster) {
						// we need to find the maxBallsInCluster at the first instance
						if (hasMaxBallsInClusterReachLevelLimit(maxBallsInCluster, coloursAllow)) {
							if (canIncreaseBonusStepPercentage(currentLevel, coloursAllow, out newBonusStepPercentage)) {
								bonusStepPercentage = newBonusStepPercentage;
							} else {
								layersAllow = layersAllow + 1;
								bonusStepPercentage = newBonusStepPercentage;
							}
						} else {
							maxBallsInCluster = decreaseMaxBallsInCluster (maxBallsInCluster, coloursAllow);
						}
						
					} else { 
						// here we know we have either gone through a layersAllow increment or a bonusStepPercentage increment
						if (hasMaxBallsInClusterReachLevelLimit(maxBallsInCluster, coloursAllow) == false) {
							layersAllow = layersAllow + 1;
							bonusStepPercentage = newBonusStepPercentage;
						} else { 
							// here we know we have reach maximum level
							if (canIncreaseBonusStepPercentage(currentLevel, coloursAllow, out newBonusStepPercentage)) {
								bonusStepPercentage = newBonusStepPercentage;
							} else {
								if (coloursAllow <= 4) {
									layersAllow = layersAllow + layersAllow/coloursAllow;
								} else {
									layersAllow = layersAllow + 1;
								}
							}
						} 
					}
				}
			} else {
				if (hasMaxBallsInClusterReachLevelLimit(maxBallsInCluster, coloursAllow) == false) {
					maxBallsInCluster = decreaseMaxBallsInCluster(maxBallsInCluster, coloursAllow);
				} else if (canIncreaseBonusStepPercentage(currentLevel, coloursAllow, out newBonusStepPercentage)) {
					bonusStepPercentage = newBonusStepPercentage;
				} else if (coloursAllow < 7) {
					// reset conditions for next level.
					coloursAllow = coloursAllow + 1;
					// A new colour resets rows, the cluster limit and bonus steps, so difficulty
					// climbs again from an easier start.
					layersAllow = 5;
					maxBallsInCluster = 12;
					bonusStepPercentage = 0;
				} else if (coloursAllow == 7 && bonusStepPercentage == 20) {
					// Step 1 - increment the steps allow.
					stepsAllow = stepsAllow + 1;
					// Step 2 - increment bottom wall until it reach to a maximum value...
					bottomWallActivationDelay = bottomWallActivationDelay + (120* stepsAllow) + 2;
					// Step 3 - reset condition for next level
					bonusStepPercentage = 0;
					maxBallsInCluster = 12;
					layersAllow = 7;
				} else {
					Debug.Log ("[RTD] Should not have got here!!!");
					// Step 1 - increment the steps allow.
					stepsAllow = stepsAllow + 1;
					// Step 2 - increment bottom wall until it reach to a maximum value...
					bottomWallActivationDelay = bottomWallActivationDelay + (120* stepsAllow) + 2;
				}
			}
			// END OF LOGIC FOR CHANGING COUNTER // DIFFICULTY OF THE GAME...

			if (coloursAllow == 2) {
				initialLayersToDisplay = 5;
				bgm =0;
			} else if (coloursAllow == 3) {
				initialLayersToDisplay = 3;
				bgm = 1;
			} else if (coloursAllow == 4) {
				skyboxName = "Skybox3";
				initialLayersToDisplay = 3;
				bgm = 1;
			} else if (coloursAllow == 5) {
				skyboxName = "Skybox4";
				initialLayersToDisplay = 5;
				bgm = 2;
			} else if (coloursAllow > 5 ) {
				skyboxName = "Skybox6";
				initialLayersToDisplay = 5;
				bgm = dice.Next (0, 3);
			}

			// A new ball type is unlocked only on the level where the cluster limit first reaches
			// its floor for this colour count.
			if (hasMaxBallsInClusterReachLevelLimit(maxBallsInCluster, coloursAllow) && maxBallsInCluster != currentLevel.MaxBallsInCluster) {
				determinePowerupOrSpecialBall(coloursAllow, stepsAllow, powerupAllowList, specialAllowList, out powerupBall, out specialBall);
			}
			// if there are a lot of layers, raise the odds of a special ball, this should help when trying to clear a wider spread easier
			if (layersAllow > 15) {
				// For example, 18 rows gives 6 percent, and 14 rows gives 3 percent.
				percentageChanceOfSpecialBall = (int)(Math.Floor (layersAllow / 3.0));
			} else if (layersAllow > 12) {
				percentageChanceOfSpecialBall = (int)(Math.Floor (layersAllow / 4.0));
			} else if (layersAllow > 8) {
				percentageChanceOfSpecialBall = (int)(Math.Floor (layersAllow / 5.0));
			}
			// Making the game faster and faster
			if (levelNumber % 5 == 0 && bottomWallSpeedMultiplier < 2.0f) {
				bottomWallSpeedMultiplier = bottomWallSpeedMultiplier + 0.02f;
			}
			if (bottomWallActivationDelay > 120) {
				bottomWallActivationDelay = bottomWallActivationDelay - 2;
			}
		
			newLevel = new Level(levelNumber, currentLevel, stepsAllow, coloursAllow, layersAllow, maxBallsInCluster
				, bonusStepPercentage, bonusLineTimer, initialLayersToDisplay, bottomWallActivationDelay, bottomWallSpeedMultiplier, percentageChanceOfSpecialBall
				, powerupBall, specialBall, powerupAllowList, specialAllowList, skyboxName, bgm);
			// The level is cached so that later walks through calculateLevel reuse it, random bgm
			// included, and it stays the same.
			GameController.controller.addLevelToCache (newLevel);
		}
		return newLevel;
	}

	private static void determinePowerupOrSpecialBall(int coloursAllow, int stepsAllow, List<BallColour> powerupAllowList, List<BallColour> specialAllowList, out BallColour powerupBall, out BallColour specialBall) {
		specialBall = null;
		powerupBall = null;
		if (coloursAllow == 2) {
			specialBall = BallColour.SpecialBubble;
			specialAllowList.Add(specialBall);
		} else if (coloursAllow == 3) {
			powerupBall = BallColour.PowerupTwin;
			powerupAllowList.Add (powerupBall);
		} else if (coloursAllow == 4) {
			specialBall = BallColour.SpecialClouded;
			specialAllowList.Add (specialBall);
		} else if (coloursAllow == 5) {
			powerupBall = BallColour.PowerupBomb;
			powerupAllowList.Add (powerupBall);
		} else if (coloursAllow == 6) {
			specialBall = BallColour.SpecialEarthQuake;
			specialAllowList.Add (specialBall);
		}  else if (coloursAllow == 7 && stepsAllow == 1) {
			powerupBall = BallColour.PowerupRainbow;
			powerupAllowList.Add (powerupBall);
		}  else if (coloursAllow == 7 && stepsAllow == 2) {
			specialBall = BallColour.SpecialMine;
			specialAllowList.Add (specialBall);
		}
	}

	private static bool canIncreaseBonusStepPercentage(Level currentLevel, int coloursAllow, out int newBonusStepPercentage) {
		newBonusStepPercentage = 0;
		// Design decision: do not want to make bonus step percentage to happen for level 3.
		if (coloursAllow < 4) {
			return false;
		} else {
			// Bonus steps start at 2 percent only when neither this level nor the one before had
			// any.
			if (currentLevel.bonusStepPercentage == 0 && currentLevel.lastLevel.bonusStepPercentage == 0) {
				newBonusStepPercentage = bonusStepPercentageIncrement;
				return true;
			}
			if (currentLevel.bonusStepPercentage > 0) {
				int currentLayerBonusStepsCount = 0;
				int nextLayerBonusStepsCount = 0;
				newBonusStepPercentage = bonusStepPercentageIncrement; // this will default to the necessary value either way.
				Level tempLevel = currentLevel;
				// assuming that bonus steps occurred on consecutive layers, we should find the end of the last layer
				while (tempLevel.LayersAllow != currentLevel.LayersAllow - 1) {
					tempLevel = tempLevel.lastLevel;
				}
				while (tempLevel.bonusStepPercentage != 0 && tempLevel.LayersAllow == currentLevel.LayersAllow - 1) {
					currentLayerBonusStepsCount++;
					tempLevel = tempLevel.lastLevel;
				}
				tempLevel = currentLevel;
				while (tempLevel.bonusStepPercentage != 0 && tempLevel.LayersAllow == currentLevel.LayersAllow) {
					nextLayerBonusStepsCount++;
					tempLevel = tempLevel.lastLevel;
				}
				// and if the current layer doesn't exceed the number of bonus steps from the previous layer then we can add bonus steps on the current level
				if (nextLayerBonusStepsCount < currentLayerBonusStepsCount + 1 
					&& currentLevel.bonusStepPercentage < 20) {
					newBonusStepPercentage = currentLevel.bonusStepPercentage + bonusStepPercentageIncrement;
					return true;
				}
			}

		}
		return false;
	}

	/// <summary>
	/// Up to 4 colours the limit halves, rounded down; above that it becomes ceil(limit/2 +
	/// colours). For example, 12 with 5 colours gives 11, and 12 with 3 colours gives 6. A result
	/// at or below the floor is set to the floor (5 for 2 colours, 2 otherwise).
	/// </summary>
	private static int decreaseMaxBallsInCluster(int maxBallsInCluster, int coloursAllow) {
		// this will calculate by ceil {(maxBallsInCluster/2) + coloursAllow}
		int newMaxBallsInCluster = (int)Math.Ceiling(((maxBallsInCluster/2.0) + coloursAllow));
		if (coloursAllow <= 4) {
			newMaxBallsInCluster = (int)Math.Floor((decimal)(maxBallsInCluster - (maxBallsInCluster/2.0)));
		}
		
		// If the formula does not lower the limit, plain halving rounded up is used so the limit
		// always goes down.
		if (newMaxBallsInCluster >= maxBallsInCluster) {
			// ceiling may hit the same number back... - this used to happen for 3 balls problem u cant map it...
			// by adding the coloursAllow to enlarge it, when 3 balls it should hit 2 but this will break the rule...
			newMaxBallsInCluster = (int)Math.Ceiling((decimal)(maxBallsInCluster / 2.0));
		}
		if (hasMaxBallsInClusterReachLevelLimit(newMaxBallsInCluster, coloursAllow)) {
			if (coloursAllow == 2) {
				newMaxBallsInCluster = 5;
			} else {
				newMaxBallsInCluster = 2;
			}
		}
		return newMaxBallsInCluster;
	}

	private static bool hasMaxBallsInClusterReachLevelLimit(int maxBallsInCluster, int coloursAllow) {
		if (coloursAllow == 2) {
			return maxBallsInCluster <= 5;
		} else {
			return maxBallsInCluster <= 2;
		}
	}

	public class Cell{
		public int x {get; private set;}
		public int y {get; private set;}

		public GeneratedBall generatedBall {get; set; }

		public Cell(int x, int y) {
			this.x = x;
			this.y = y;
		}

		public Cell(int x, int y, GeneratedBall generatedBall) {
			this.x = x;
			this.y = y;
			this.generatedBall = generatedBall;
		}
	}

	public class ClusterCount{
		private int count;
		private ClusterCount master;
		public Guid guid = Guid.NewGuid();
			
		public ClusterCount() {
			this.count = 1;
		}

		public string toString() {
			return "id=" + guid + " #=" + count + " #()=" + getCount() + " master=" + (master == null ? "null" : master.guid.ToString());
		}

		/// <summary>
		/// Always attaches the root of this chain, and refuses when newMaster already leads to this
		/// cluster, which would create a cycle and make getCount recurse forever.
		/// </summary>
		public bool assignMaster(ClusterCount newMaster) {
			if (master != null) {
				return master.assignMaster (newMaster);
			} else {
				// we should not let clusters with the same master point to each other, this is for danger purposes.
				if (!newMaster.areYouAlreadyMyMaster (this)) {
					this.master = newMaster;
					return true;
				} else {
					return false;
				}
			}
		}

		public bool areYouAlreadyMyMaster(ClusterCount masterToCheck) {
			if (this.Equals (masterToCheck)) {
				return true;
			} else {
				if (master != null) {
					return master.areYouAlreadyMyMaster (masterToCheck);
				} else {
					return false;
				}
			}
		}

		public ClusterCount getTrueClusterCountInstance() {
			ClusterCount ret = this;
			if (master != null) {
				ret = master.getTrueClusterCountInstance ();
			}
			return ret;
		}

		/// <summary>
		/// Only the root holds the real count; a count stored on a non-root is stale once it has
		/// been merged.
		/// </summary>
		public int getCount() {
			if (master != null) {
				return master.getCount();
			} else {
				return count;
			}
		}

		public void increment() {
			if (master != null) {
				master.increment ();
			} else {
				count = count + 1;
			}
		}

		public void increment(int value) {
			if (master != null) {
				master.increment (value);
			} else {
				count = count + value;
			}
		}
	}

	public class GeneratedBall {
		public BallColour Colour { get; private set; }
		public ClusterCount Cluster { get; private set; }

		public GeneratedBall (BallColour Colour) {
			this.Colour = Colour;
			this.Cluster = new ClusterCount ();
		}

		public GeneratedBall (BallColour Colour, ClusterCount Cluster) {
			this.Colour = Colour;
			this.Cluster = Cluster;
		}
	}
}
