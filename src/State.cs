/*
 * Stores one named integer state as an asset; when isBool is set, Value reads and writes are held
 * to 0 or 1, so setting 5 stores 1.
 */
using UnityEngine;

public class State : ScriptableObject {

	public int Value
	{ 
		get{ 
			if(isBool)
			{
				return (this.value != 0 ? 1 : 0);
			}
            else
            {
                return this.value;
            }
		}
		set{
			this.value =(isBool?(value!=0? 1:0):value);
		}
	}

    public bool ValueBool {

        get{ 
            // Ignores isBool; any nonzero stored value reads as true.
            return !(value == 0);
        }
        set{ 
            this.value = value ? 1 : 0;
        }
    }
	public bool isBool;
	public string title;

	[SerializeField]
	private int value;


}
