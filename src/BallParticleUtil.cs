/*
 * Shifts colours lighter or darker one channel at a time, with some randomness, to make particle
 * tints that vary around a ball colour.
 */
using System;
using UnityEngine;

public class BallParticleUtil{

	private static System.Random dice = new System.Random();

	public static  Color calculateColour( bool dark, Color existingColour){
		return new Color(
			calculateColour( dark, existingColour.r),
			calculateColour( dark, existingColour.g),
			calculateColour( dark, existingColour.b)
			);
	}

	/// <summary>
	/// For example, dark 0.5 gives 0.4 and light 0.5 gives 0.6. A 0 channel becomes a random 0.1 to
	/// 0.3 when dark or 0.4 to 0.6 when light. A channel of exactly 1 drops to 0.75 in 2 of 10
	/// draws.
	/// </summary>
	public static float calculateColour( bool dark, float existingColour){
		if( existingColour == 1){
			if( dice.Next(10) > 7){
				return 0.75f;
			}
			return existingColour;
		}else if( dark && existingColour == 0){
			return dice.Next(1,4)/10.0f;
		}else if ( !dark && existingColour == 0){
			return dice.Next(4,7)/10.0f;
		}else if ( dark && existingColour < 0.1f){
			return 0.095f;
		}else if ( !dark && existingColour > 0.9f){
			return 0.95f;
		}else if ( dark){
			return existingColour-0.1f;
		}else{
			return existingColour+0.1f;
		}
	}

}
