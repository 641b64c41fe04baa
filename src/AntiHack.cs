using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;


public abstract class AntiHackBase<T>
{
	public delegate T ParserDelegate(string val);

	protected void SaveToDisc ()
	{
		SimpleAES simpleAES = new SimpleAES ();
		string value = simpleAES.Encrypt (this.p_value.ToString () + "|::AAA::|" + this.p_value.ToString ());
		PlayerPrefs.SetString (this.m_key, value);
	}

	protected void LoadFromDisc (AntiHackBase<T>.ParserDelegate ParserFunc)
	{
		SimpleAES simpleAES = new SimpleAES ();
		string @string = PlayerPrefs.GetString (this.m_key, "|::AAA::||::AAA::|");
		if (@string.Equals ("|::AAA::||::AAA::|")) {
			this.p_value = default(T);
		} else {
			string input = simpleAES.Decrypt (@string);
			string[] array = input == null ? new string[0] : input.Split (new string[]{
				"|::AAA::|"
			}, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length >= 2 && array [0].Equals (array [1])) {
				this.p_value = ParserFunc (array [0]);
			} else {
				this.p_value = default(T);
				if (array.Length < 2) {
					Debug.LogError ("CHEATER ");
				} else {
					Debug.LogError ("CHEATER " + array [0] + "::" + array [1]);
				}
			}
		}
	}

	public AntiHackBase ()
	{
		this.p_value = default(T);
	}

	public AntiHackBase (string key) : this ()
	{
		this.m_key = key;
	}

	private const string DELIMITER = "|::AAA::|";

	private string m_key;

#region Accessors

	public abstract T p_value { get; set; }

#endregion

#region Abstract methods

	public abstract void SaveToPrefs ();
	public abstract void LoadFromPrefs ();

#endregion
}

public class AntiHackInt : AntiHackBase<int>
{
	private int dynamicXor = new System.Random().Next();
	private const int XOR_KEY = 1532713819;
	private const string UNIQUE_DELIMITER = "384W907";

	private string m_strValue;

	private static AntiHackBase<int>.ParserDelegate gf;

	public AntiHackInt ()
	{
	}

	public AntiHackInt (string key) : base (key)
	{
	}

	public override int p_value {
		get {
            if (this.m_strValue == null) {
                Debug.LogWarning("returned 0,1");
				return 0;
            }
			string[] array = this.m_strValue.Split (new string[]{
                UNIQUE_DELIMITER
			}, StringSplitOptions.RemoveEmptyEntries);
            if(array.Length != 2)
            {
                Debug.LogWarning("returned 0,31");
                return 0;
            }
			int num = int.Parse (array [0]);
			int num2 = int.Parse (array [1]);
            num ^= XOR_KEY;
            num2 ^= dynamicXor;
			if (num == num2) {
				return num;
			}
			return 0;
		}

		set {
            int num = value ^ XOR_KEY;
            int num2 = value ^ dynamicXor;
            this.m_strValue = string.Concat(num, UNIQUE_DELIMITER, num2);
		}
	}

	public override void SaveToPrefs ()
	{
		this.SaveToDisc ();
	}

	public override void LoadFromPrefs ()
	{
        this.LoadFromDisc(int.Parse);
	}
}
