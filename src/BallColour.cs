/*
 * A fixed set of ball kinds, each a BallColour with a numeric index, a name and powerup and
 * special flags, built once in the static constructor and reached through the public static
 * fields. The static constructor also files every kind except PlaceHolder into a lookup by index,
 * a lookup by name and one of three category lists: plain colours, powerups or specials. get(int),
 * get(string) and getColourList only read this prebuilt state. The constructors are private, so no
 * code outside the class can add kinds, and each kind exists as exactly one object.
 */
using System;
using System.Collections.Generic;

public class BallColour
{
  public static BallColour Red;
  public static BallColour Blue;
  public static BallColour Green;
  public static BallColour Yellow;
  public static BallColour Purple;
  public static BallColour Orange;
  public static BallColour White;
	
  public static BallColour PowerupTwin;
  public static BallColour PowerupBomb;
  public static BallColour PowerupRainbow;
	
  public static BallColour SpecialBubble;
  public static BallColour SpecialClouded;
  public static BallColour SpecialEarthQuake;
  public static BallColour SpecialMine;
	
  public static BallColour PlaceHolder;
	
  /// <summary>
  /// Both maps are filled with Dictionary.Add in the static constructor, which throws on a repeated
  /// key, so each idx and each name must stay unique across all kinds.
  /// </summary>
  private static Dictionary<int, BallColour> mapByIdx = new Dictionary<int, BallColour>();
  private static Dictionary<string, BallColour> mapByName = new Dictionary<string, BallColour>();
  /// <summary>
  /// colourList holds the seven plain colours in the order Red, Blue, Green, Yellow, Purple,
  /// Orange, White; powerupList and specialList hold the flagged kinds in declaration order.
  /// </summary>
  private static List<BallColour> colourList = new List<BallColour>();
  private static List<BallColour> powerupList = new List<BallColour>();
  private static List<BallColour> specialList = new List<BallColour>();

  /// <summary>
  /// Plain kinds, with both flags false.
  /// </summary>
  private BallColour(int idx, string name)
  {
    this.idx = idx;
    this.name = name;
    this.powerup = false;
    this.special = false;
  }

  private BallColour(int idx, string name, bool powerup, bool special)
  {
    this.idx = idx;
    this.name = name;
    this.powerup = powerup;
    this.special = special;
  }

  /// <summary>
  /// Runs once, before the class is first used. Every instance is created before any is registered,
  /// so the maps never hold a null. Indexes are grouped by tens: 0 to 6 are plain colours, 10 to 12
  /// are powerups and 20 to 23 are specials.
  /// </summary>
  static BallColour()
  {
    BallColour.Red = new BallColour(0, "Red");
    BallColour.Blue = new BallColour(1, "Blue");
    BallColour.Green = new BallColour(2, "Green");
    BallColour.Yellow = new BallColour(3, "Yellow");
    BallColour.Purple = new BallColour(4, "Purple");
    BallColour.Orange = new BallColour(5, "Orange");
    BallColour.White = new BallColour(6, "White");
	
   	BallColour.PowerupTwin = new BallColour(10, "Twin", true, false);
   	BallColour.PowerupBomb = new BallColour(11, "Bomb", true, false);
   	BallColour.PowerupRainbow = new BallColour(12, "Rainbow", true, false);
	
   	BallColour.SpecialBubble = new BallColour(20, "Bubble", false, true);
   	BallColour.SpecialClouded = new BallColour(21, "Clouded", false, true);
   	BallColour.SpecialEarthQuake = new BallColour(22, "EarthQuake", false, true);
   	BallColour.SpecialMine = new BallColour(23, "Mine", false, true);
   	
  	// PlaceHolder (999) is never registered, so get(999) and get("PlaceHolder") both return null;
  	// it can be reached only through this field.
  	BallColour.PlaceHolder = new BallColour(999, "PlaceHolder");

    BallColour.mapByIdx.Add(BallColour.Red.idx, BallColour.Red);
    BallColour.mapByName.Add(BallColour.Red.name, BallColour.Red);
    BallColour.colourList.Add(BallColour.Red);

    BallColour.mapByIdx.Add(BallColour.Blue.idx, BallColour.Blue);
    BallColour.mapByName.Add(BallColour.Blue.name, BallColour.Blue);
    BallColour.colourList.Add(BallColour.Blue);

    BallColour.mapByIdx.Add(BallColour.Green.idx, BallColour.Green);
    BallColour.mapByName.Add(BallColour.Green.name, BallColour.Green);
    BallColour.colourList.Add(BallColour.Green);

    BallColour.mapByIdx.Add(BallColour.Yellow.idx, BallColour.Yellow);
    BallColour.mapByName.Add(BallColour.Yellow.name, BallColour.Yellow);
    BallColour.colourList.Add(BallColour.Yellow);

    BallColour.mapByIdx.Add(BallColour.Purple.idx, BallColour.Purple);
    BallColour.mapByName.Add(BallColour.Purple.name, BallColour.Purple);
    BallColour.colourList.Add(BallColour.Purple);

    BallColour.mapByIdx.Add(BallColour.Orange.idx, BallColour.Orange);
    BallColour.mapByName.Add(BallColour.Orange.name, BallColour.Orange);
    BallColour.colourList.Add(BallColour.Orange);

    BallColour.mapByIdx.Add(BallColour.White.idx, BallColour.White);
    BallColour.mapByName.Add(BallColour.White.name, BallColour.White);
    BallColour.colourList.Add(BallColour.White);
	
    BallColour.mapByIdx.Add(BallColour.PowerupTwin.idx, BallColour.PowerupTwin);
    BallColour.mapByName.Add(BallColour.PowerupTwin.name, BallColour.PowerupTwin);
    BallColour.powerupList.Add(BallColour.PowerupTwin);

    BallColour.mapByIdx.Add(BallColour.PowerupBomb.idx, BallColour.PowerupBomb);
    BallColour.mapByName.Add(BallColour.PowerupBomb.name, BallColour.PowerupBomb);
    BallColour.powerupList.Add(BallColour.PowerupBomb);

    BallColour.mapByIdx.Add(BallColour.PowerupRainbow.idx, BallColour.PowerupRainbow);
    BallColour.mapByName.Add(BallColour.PowerupRainbow.name, BallColour.PowerupRainbow);
    BallColour.powerupList.Add(BallColour.PowerupRainbow);

    BallColour.mapByIdx.Add(BallColour.SpecialBubble.idx, BallColour.SpecialBubble);
    BallColour.mapByName.Add(BallColour.SpecialBubble.name, BallColour.SpecialBubble);
    BallColour.specialList.Add(BallColour.SpecialBubble);
    
    BallColour.mapByIdx.Add(BallColour.SpecialClouded.idx, BallColour.SpecialClouded);
    BallColour.mapByName.Add(BallColour.SpecialClouded.name, BallColour.SpecialClouded);
    BallColour.specialList.Add(BallColour.SpecialClouded);
    
    BallColour.mapByIdx.Add(BallColour.SpecialEarthQuake.idx, BallColour.SpecialEarthQuake);
    BallColour.mapByName.Add(BallColour.SpecialEarthQuake.name, BallColour.SpecialEarthQuake);
    BallColour.specialList.Add(BallColour.SpecialEarthQuake);
    
    BallColour.mapByIdx.Add(BallColour.SpecialMine.idx, BallColour.SpecialMine);
    BallColour.mapByName.Add(BallColour.SpecialMine.name, BallColour.SpecialMine);
    BallColour.specialList.Add(BallColour.SpecialMine);
  }
	
  public int idx
  {
     get;
     private set;
  }

  public string name
  {
     get;
     private set;
  }

  public bool powerup
  {
     get;
     private set;
  }

  public bool special
  {
     get;
     private set;
  }

  /// <summary>
  /// Returns null for any index that is not registered, because TryGetValue leaves value at its
  /// default; for example, get(7) and get(999) both give null.
  /// </summary>
  public static BallColour get(int idx)
  {
    BallColour value;

    BallColour.mapByIdx.TryGetValue(idx, out value);

    return value;
  }

  /// <summary>
  /// Uses the same null-on-miss rule with an exact, case-sensitive name: get("Red") finds Red, but
  /// get("red") gives null. A null name makes the dictionary throw ArgumentNullException.
  /// </summary>
  public static BallColour get(string name)
  {
    BallColour value;

    BallColour.mapByName.TryGetValue(name, out value);

    return value;
  }

  /// <summary>
  /// Hands out the shared list itself, not a copy, so anything a caller adds or removes changes it
  /// for every later caller.
  /// </summary>
  public static List<BallColour> getColourList()
  {
    return BallColour.colourList;
  }

  /// <summary>
  /// Two kinds are equal when their names match, and because names are unique this agrees with
  /// comparing references. This is an overload, not an override of object.Equals, so == and
  /// collection lookups still compare references. other must be non-null.
  /// </summary>
  public bool Equals(BallColour other)
  {
    return this.name.Equals(other.name);
  }
}
