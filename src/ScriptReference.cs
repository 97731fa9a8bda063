/*
 * A serializable reference to a script type by name. The type is resolved with Type.GetType on
 * first access and cached once found, and the property returns null if the name does not resolve.
 */
using System;
using UnityEngine;

[Serializable]
public class ScriptReference
{
	[SerializeField]
    string monoScriptGuid;
	[SerializeField]
    protected string typeName;

	Type type;
	
    public Type Type
    {
        get {
            if (type == null) {
                type = Type.GetType(typeName);
            }

            return type;
        }
    }
}
