/*
 * Keeps a long value next to a hex MD5 string of that value. getValue, add and multiple compare
 * the two first, zero the value on a mismatch, and rehash after any change. Every public
 * constructor draws a random magicValue from 1213 to 46320. ToString shortens large values with a
 * suffix.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

[Serializable]
public class SecureInt {

	private int magicValue;

	private  long value;

	private  string check;

	/*
	 * This class stores a value together with a checksum so that
	 * memory edits are detected and the value is reset.
	 */


	private static System.Random random = new System.Random();
	private static MD5 md5 = MD5.Create();
	private static int minRandom = 1213;
	private static int maxRandom = 46321;

	
	public SecureInt() : this( 0 ){}
	/// <summary>
	/// Copies the other instance's checked value but draws its own magicValue.
	/// </summary>
	public SecureInt ( SecureInt value ) : this( random.Next( minRandom, maxRandom ), value.getValue() ) { }
	public SecureInt ( int value ) : this ( random.Next( minRandom, maxRandom ), value){}
	public SecureInt ( long value ) : this ( random.Next( minRandom, maxRandom ), value){}
		
	private SecureInt( int magicValue, long value ) : this ( magicValue, value, calculateCheckSum( magicValue, value ) ){ }
	private SecureInt( int magicValue, long value, string check ){
		this.magicValue = magicValue;
		this.value = value;
		this.check = check;
	}

	
	private static string calculateCheckSum( int magicValue, long value ){
		// Hashes the decimal text of value; BitConverter's dashes are removed, which leaves 32
		// uppercase hex digits.
		return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(value .ToString()))).Replace("-", String.Empty);
	}
	private bool validateCheckSum(){
		return check.Equals(calculateCheckSum(magicValue, value));
	}

	public void clear(){
		value = 0;
		check = calculateCheckSum( magicValue, value);
	}
	
	public long getValue(){
		// On a mismatch the value is reset first, so the caller receives 0.
		if(!validateCheckSum()){
			this.clear();
		}
		return value;
	}

	public int getIntValue(){
		return (int)getValue ();
	}
	
	public void add( long amount){
		if(!validateCheckSum()){
			this.clear();
		}
		value += amount;
		check = calculateCheckSum(magicValue, value );
	}

	public void add( SecureInt amount){
		add (amount.getValue ());
	}

	public void multiple( long amount){
		if(!validateCheckSum()){
			this.clear();
		}
		value *= amount;
		check = calculateCheckSum(magicValue, value );
	}
	
	public void multiple( SecureInt amount){
		multiple (amount.getValue ());
	}


	public bool isZero(){
		return value == 0;
	}

	public void addOne(){
		add(1);
	}

	public void subtractOne(){
		add(-1);
	}

	/// <summary>
	/// Values are floored, not rounded: 99999 prints unchanged, 123456 prints as 123K, 2500000 as
	/// 2M and 3000000000 as 3B.
	/// </summary>
	public override String ToString(){
		string tmp = value.ToString();
		if( value > 999999999999L){
			tmp = Math.Floor(value/(double)999999999999f).ToString()+"T";
		}else if( value > 999999999){
			tmp = Math.Floor(value/1000000000.0).ToString()+"B";
		}else if( value > 999999){
			tmp = Math.Floor(value/1000000.0).ToString()+"M";
		}else if( value > 99999){
			tmp = Math.Floor(value/1000.0).ToString()+"K";
		}
		return tmp;
	}

}
