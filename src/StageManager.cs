using UnityEngine;

//STAGE MANAGER - will manage level creation and difficulty 
public class StageManager : MonoBehaviour {

	private Level level; 

	//------METHODS------
	void Awake()
	{
		// Always builds level 1 on Awake, and getLevel returns that same object.
		level = LevelManager.calculateLevel (1);
	}

	void Update()
	{
	}

	public Level getLevel(){ return this.level; }
}
