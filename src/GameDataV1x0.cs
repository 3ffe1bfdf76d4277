/*
 * Holds a serializable snapshot of the player's progress: coin balance, furthest level, per-level
 * high scores and stars, purchased powerup counts, pace and played time. The constructor turns
 * each incoming dictionary into a list of small pair objects (LevelScore or StringSecureIntPair).
 * GameDataBinder limits which types a stream may name when such a snapshot is read back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class GameDataV1x0
{
	/// <summary>
	/// The constructor stamps this into version, so a loaded object records which layout it was
	/// written with.
	/// </summary>
	public static int GAME_DATA_VERSION = 1;
	
	public int version
  {
     get;
     private set;
  }

  public SecureInt maxPlayedLevel
  {
     get;
     private set;
  }
  
  public SecureInt coins
  {
     get;
     private set;
  }
  
  public List<LevelScore> levelHighScores
  {
     get;
     private set;
  }
  
  public List<LevelScore> levelStars
  {
     get;
     private set;
  }

  public float pace
  {
     get;
     private set;
  }

  public int playedDuration
  {
     get;
     private set;
  }
  
  public List<StringSecureIntPair> purchasedPowerupBalls
  {
     get;
     private set;
  }

  /// <summary>
  /// All three dictionaries must be non-null, since each is walked with foreach. List entries
  /// follow each dictionary's enumeration order, and the SecureInt values stored are the references
  /// that were passed in.
  /// </summary>
  public GameDataV1x0(SecureInt maxPlayedLevel, SecureInt coins, Dictionary<int, SecureInt> levelHighScores, Dictionary<int, SecureInt> levelStars, Dictionary<string, SecureInt> purchasedPowerupBalls, float pace, int playedDuration)
  {
  	this.version = GAME_DATA_VERSION;
  	this.maxPlayedLevel = maxPlayedLevel;
  	this.coins = coins;
  	this.levelHighScores = new List<LevelScore>();
  	this.levelStars = new List<LevelScore>();
  	this.purchasedPowerupBalls = new List<StringSecureIntPair>();
	this.pace = pace;
	this.playedDuration = playedDuration;
    	
  	foreach (KeyValuePair<int, SecureInt> entry in levelHighScores)
  	{
  		this.levelHighScores.Add(new LevelScore(entry.Key, entry.Value));
    }
    
  	foreach (KeyValuePair<int, SecureInt> entry in levelStars)
  	{
  		this.levelStars.Add(new LevelScore(entry.Key, entry.Value));
    }
    
  	foreach (KeyValuePair<string, SecureInt> entry in purchasedPowerupBalls)
  	{
  		this.purchasedPowerupBalls.Add(new StringSecureIntPair(entry.Key, entry.Value));
    }
  }
}

[Serializable]
public class LevelScore
{
  public int level
  {
     get;
     private set;
  }
  
  public SecureInt score
  {
     get;
     private set;
  }

  public LevelScore(int level, SecureInt score)
  {
    this.level = level;
    this.score = score;
  }
}

[Serializable]
public class StringSecureIntPair
{
  public string key
  {
     get;
     private set;
  }
  
  public SecureInt value
  {
     get;
     private set;
  }

  public StringSecureIntPair(string key, SecureInt value)
  {
    this.key = key;
    this.value = value;
  }
}

/// <summary>
/// Lets a saved game's stream make only the save's own types, so altered bytes cannot create other
/// objects.
/// </summary>
public class GameDataBinder : SerializationBinder
{
  static List<Type> allowedTypes = new List<Type>() { typeof(int), typeof(GameDataV1x0), typeof(SecureInt), typeof(LevelScore), typeof(StringSecureIntPair), typeof(List<LevelScore>), typeof(List<StringSecureIntPair>) };

  public override Type BindToType(string assemblyName, string typeName)
  {
    // Type.GetType returns null when the name can't be resolved; null is not in the list, so
    // unknown names also end in the exception below.
    Type type = Type.GetType(typeName + ", " + assemblyName);
    if (!allowedTypes.Contains(type))
    {
      throw new SerializationException("Unexpected type in saved game: " + typeName);
    }
    return type;
  }
}
