/*
 * Stores a note, a read flag, a vertical-slice flag and a timestamp taken when the component is
 * constructed.
 */
using UnityEngine;
using System;


public class Comment : MonoBehaviour {
	
	[HideInInspector]
	public bool isRead;
	public bool commentForVerticalSlice;
    [HideInInspector]
    public DateTime updatedDate = DateTime.Now;
    public String comment = String.Empty;

}
