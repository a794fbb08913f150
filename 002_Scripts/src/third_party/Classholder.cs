/*
 * Holds one named int, float or string value and writes it to PlayerPrefs through save_to_prefs.
 * Each node stores an encoded name and a plain name; only the plain variable_name is used as the
 * PlayerPrefs key, and the encoded name is only returned by its getter.
 */
using UnityEngine;

namespace SaveSystemClassDef
{
	public abstract class FileSaveNodeBase
	{
		protected string encoded_variable_name = string.Empty;
		protected string variable_name = string.Empty;
		
		public string get_variable_name()
		{
			return variable_name;
		}
		
		public string get_encoded_variable_name()
		{
			return encoded_variable_name;
		}
		
		/// <summary>
		/// Each subclass writes its value with the PlayerPrefs setter that matches its type, so a
		/// caller can save a mixed list of nodes without knowing their types.
		/// </summary>
		public abstract void save_to_prefs();
	}
	
	public class FileSaveNodeInt : FileSaveNodeBase
	{
		private int value_to_save;
		
		public FileSaveNodeInt(string encoded_save_string, string save_string, int val)
		{
			encoded_variable_name = encoded_save_string;
			variable_name = save_string;
			value_to_save = val;
		}
		
		/// <summary>
		/// Sets the value in PlayerPrefs and does not call Save, so when it reaches disk is left to
		/// PlayerPrefs.
		/// </summary>
		public override void save_to_prefs()
		{
			PlayerPrefs.SetInt(variable_name, value_to_save);
		}
		
		public int get_value()
		{
			return value_to_save;
		}
	}
	
	public class FileSaveNodeFloat : FileSaveNodeBase
	{
		private float value_to_save;
		
		public FileSaveNodeFloat(string encoded_save_string, string save_string, float val)
		{
			encoded_variable_name = encoded_save_string;
			variable_name = save_string;
			value_to_save = val;
		}
		
		public override void save_to_prefs()
		{
			PlayerPrefs.SetFloat(variable_name, value_to_save);
		}
		
		public float get_value()
		{
			return value_to_save;
		}
	}
	
	
	public class FileSaveNodeString : FileSaveNodeBase
	{
		private string value_to_save = string.Empty;
		
		public FileSaveNodeString(string encoded_save_string, string save_string, string val)
		{
			encoded_variable_name = encoded_save_string;
			variable_name = save_string;
			value_to_save = val;
		}
		
		public override void save_to_prefs()
		{
			PlayerPrefs.SetString(variable_name, value_to_save);
		}
		
		public string get_value()
		{
			return value_to_save;
		}
		
	}
	
}
