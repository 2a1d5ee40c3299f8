/*
 * Keeps a list of collected items. Pressing the Pause button toggles a scrolling grid view of them
 * and turns player control off while the grid is open. AddToArchive ignores duplicates, plays a
 * sound and shows a small corner icon for two seconds through JustAdded. The layout comes from the
 * window rect made in Start and the padding, row and height fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Archive : MonoBehaviour {

    private bool isOn;

    public List<Item> archiveItems;


    public int itemsPerRow;
    public int padding;
    public int yPadding;
    public int itemHeight;
    private Rect window;
    public int outsidePadding;  

    public Texture tex;
    public AudioClip addSound;
    private bool displayNewItem;
    private Vector2 scroll;

    void Start() {
        window = new Rect(outsidePadding, outsidePadding, Screen.width - outsidePadding * 2, Screen.height - outsidePadding * 2);
    }

    

    // Update is called once per frame
    void Update() {
		if (Input.GetButtonDown("Pause")) {
			if (!isOn) {
            isOn = true;
            Helper.OBJECTS_PlayerBody.GetComponent<FPSWalker>().SetControl(false);
        }
        else {
            isOn = false;
            Helper.OBJECTS_PlayerBody.GetComponent<FPSWalker>().SetControl(true);
        }
		}
        
    }

    void OnGUI() {
        if (isOn) {
            scroll = GUI.BeginScrollView(window, scroll, new Rect(0, 0, Screen.width - 100, 8000));
            // Cell width fills the window after padding at both edges and between cells. For
            // example, a width of 600 with 3 per row and padding 10 gives (600 − 40) / 3 ≈ 186.7.
            float itemSize = (window.width - padding * (itemsPerRow + 1)) / itemsPerRow;

            // Empty boxes fill up to the next row boundary, and an exact multiple adds a whole
            // extra row. For example, 6 items with 3 per row give 9 boxes.
            for (int i = 0; i < archiveItems.Count + itemsPerRow - archiveItems.Count % itemsPerRow; i ++) {
                int x = (i % itemsPerRow) + 1;

                // x is the 1-based column, and (i − x + 1) / itemsPerRow gives the row index
                // because i − x + 1 is i rounded down to its row start.
                GUI.Box(new Rect(padding * x + itemSize * (x - 1), window.y + padding + (itemHeight + yPadding) * (i - x + 1) / itemsPerRow, itemSize, itemHeight), string.Empty);
            }

            for (int i = 0; i < archiveItems.Count; i++) {
                int x = (i % itemsPerRow) + 1; // we dont start counting at 0

                GUI.DrawTexture(new Rect(padding * x + itemSize * (x - 1), window.y + padding + (itemHeight + yPadding) * (i - x + 1) / itemsPerRow, itemSize, itemHeight), tex);
            }
            GUI.EndScrollView();
        }
        else if(displayNewItem) {
			GUI.DrawTexture(new Rect(10, Screen.height - 60, 50, 50), tex);
        }
    }

    public void AddToArchive(Item i) {
        if (!archiveItems.Contains(i)) {
            archiveItems.Add(i);
            if (addSound != null) AudioSource.PlayClipAtPoint(addSound, i.transform.position, 1F);
            // Restarting by name lets a newly added item reset the two-second icon timer.
            StopCoroutine("JustAdded");
            StartCoroutine("JustAdded", 2F);
        }
    }
    IEnumerator JustAdded(float time) {
        var startTime = Time.time;
        while(Time.time < startTime + time) {
            displayNewItem = true;
            yield return null;
        }
        displayNewItem = false;
    }

}
