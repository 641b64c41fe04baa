/*
 * Keeps a value as two copies that must agree, so a value changed in memory or in stored
 * preferences reads back as the default instead. The base class saves the value's string twice,
 * joined by a delimiter and encrypted, under a preferences key. On load it accepts the value only
 * when both halves match. AntiHackInt also holds its in-memory value as two XOR-masked copies, one
 * under a fixed mask and one under a random per-instance mask.
 */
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
		string value = simpleAES.Encrypt (this.p_value.ToString () + DELIMITER + this.p_value.ToString ());
		PlayerPrefs.SetString (this.m_key, value);
	}

	protected void LoadFromDisc (ParserDelegate parserFunc)
	{
		SimpleAES simpleAES = new SimpleAES ();
		// A missing key returns the doubled delimiter, which is treated as never saved and yields
		// default(T) with no error logged.
		string stored = PlayerPrefs.GetString (this.m_key, DELIMITER + DELIMITER);
		if (stored.Equals (DELIMITER + DELIMITER)) {
			this.p_value = default(T);
		} else {
			string decrypted = simpleAES.Decrypt (stored);
			string[] parts = decrypted == null ? new string[0] : decrypted.Split (new string[]{
				DELIMITER
			}, StringSplitOptions.RemoveEmptyEntries);
			// Split drops empty entries, so a saved 7 decrypts to the parts 7 and 7. A failed
			// decryption (null) or a mismatch falls to the default and logs an error.
			if (parts.Length >= 2 && parts [0].Equals (parts [1])) {
				this.p_value = parserFunc (parts [0]);
			} else {
				this.p_value = default(T);
				if (parts.Length < 2) {
					Debug.LogError ("CHEATER ");
				} else {
					Debug.LogError ("CHEATER " + parts [0] + "::" + parts [1]);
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
	/// <summary>
	/// Field initializers run before the base constructor, so this mask is already set when the
	/// base constructor assigns p_value through the setter.
	/// </summary>
	private int dynamicXor = new System.Random().Next();
	private const int XOR_KEY = 1532713819;
	private const string UNIQUE_DELIMITER = "384W907";

	private string m_strValue;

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
			string[] parts = this.m_strValue.Split (new string[]{
                UNIQUE_DELIMITER
			}, StringSplitOptions.RemoveEmptyEntries);
            if(parts.Length != 2)
            {
                Debug.LogWarning("returned 0,31");
                return 0;
            }
			int fixedPart = int.Parse (parts [0]);
			int dynamicPart = int.Parse (parts [1]);
            fixedPart ^= XOR_KEY;
            dynamicPart ^= dynamicXor;
			if (fixedPart == dynamicPart) {
				return fixedPart;
			}
			return 0;
		}

		set {
            int fixedXored = value ^ XOR_KEY;
            int dynamicXored = value ^ dynamicXor;
            this.m_strValue = string.Concat(fixedXored, UNIQUE_DELIMITER, dynamicXored);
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
