using UnityEngine;

//is used to look a enum with display and store key-word
public class EnumFlagAttribute : PropertyAttribute {

	/// <summary>
	/// Name of the enum the attribute refers to; the parameterless constructor leaves it null.
	/// </summary>
	public string enumName;

	public EnumFlagAttribute () {

	}

	public EnumFlagAttribute(string name){
        enumName = name;
    }
}
