/*
 * Plays scripted dialogues loaded from text resources, showing them as subtitles on a pool of
 * GUIText slots and as voice clips through an AudioSourcePool. Load parses a text asset into named
 * Dialogue objects made of timed Lines and matches each line to a clip by name. PlayDialogue then
 * runs a coroutine that steps through the lines, shows each subtitle, plays its clip at the
 * speaker's position and waits for the clip length plus the line delay. Init must run before
 * playback, because it builds the subtitle slots and the audio pool that the coroutine and
 * StopDialogue use. Because of ExecuteInEditMode, Awake and Init also run in the editor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

[ExecuteInEditMode]
[RequireComponent(typeof(GUIText))]
public class DialoguePrompter : MonoBehaviour 
{
	/// <summary>
	/// Loaded dialogues keyed by name. This stays null until Load or UnloadAll creates it, and
	/// PlayDialogue assumes it already exists.
	/// </summary>
	public Dictionary<string, Dialogue> dialogues;

	public class Dialogue 
	{
		public string name;
		public List<Line> lines;
		public AudioSource audioSource;
		public Vector3? speakerPosition;
		public GameObject speakerGameObject;
		public bool isPlaying;
		public bool hasPlayed;
		/// <summary>
		/// Index of the line NextLine returns next; PlayDialogue resets it to 0 before each run.
		/// </summary>
		public int currentLineIndex;

		public Dialogue(string name, List<Line> lines) 
		{
			this.name = name;
			this.lines = lines;
			this.currentLineIndex = 0;
		}

		public bool HasAudio {
			get {
				return lines.Any(x => x.audioClip != null);	
			}
		}

		public Vector3 Position 
		{
			get 
			{
				// Uses an explicit position first, then the speaker object's position, and
				// otherwise the main camera, so a voice with neither plays at the camera.
				return speakerPosition != null ? (Vector3)speakerPosition : speakerGameObject != null ? speakerGameObject.transform.position : Camera.main.transform.position;
			}
		}

		public Line NextLine() 
		{
			// Returns the current line and then advances. Callers check currentLineIndex against
			// lines.Count first, because an index past the end throws.
			return lines[currentLineIndex++];
		}
	}

	public class Line {
		/// <summary>
		/// Seconds to wait after the line, or after its clip when it has one; a "-" entry in Load
		/// makes it negative.
		/// </summary>
		public float delay;
		public string subtitles;
		public string speaker;
		public AudioClip audioClip;

		public Line(float delay, string subtitles, AudioClip audioClip=null, string speaker="") {
			this.delay = delay;
			this.subtitles = subtitles;
			this.audioClip = audioClip;
			this.speaker = speaker;
		}

		public Line(float delay) {
			this.delay = delay;
		}
	}

	private GameObject[] subGOs;
	private GUIText[] subTexts;
	[HideInInspector]
	public AudioSourcePool audioPool;

	public bool displaySubtitles = true;
	public int maxConcurrentDialogues = 4;
	public Vector3 multipleDialogueOffset = new Vector3(0, 0.09f, 0);
	public int multipleDialogueFontDiff = 2;

	public void Awake() 
	{
		Init();
		audioPool.ChangePoolSize(maxConcurrentDialogues, transform);
	}
	  	
	public void Init() 
	{
		if(audioPool == null) 
		{
			audioPool = (AudioSourcePool)ScriptableObject.CreateInstance(typeof(AudioSourcePool));
		}

		GUIText mainText = GetComponent<GUIText>();
		subGOs = new GameObject[maxConcurrentDialogues];
		subTexts = new GUIText[maxConcurrentDialogues]; 

		GameObject subGO;

		// Existing slot objects are reused by name, so repeated Init calls in edit mode don't
		// create duplicates. Each slot copies the style of this object's GUIText. With the default
		// offset, slot 2 moves by (0, 0.18, 0) and its font is 4 points smaller.
		for(byte i = 0; i < maxConcurrentDialogues; i++) 
		{
			subGO = GameObject.Find("DialoguePrompter Sub_" + i);

			if(subGO != null) 
			{
				subGOs[i] = subGO;
			} 
			else 
			{
				subGOs[i] = new GameObject("DialoguePrompter Sub_" + i);			
			}

			subGOs[i].transform.parent = transform;
			subGOs[i].transform.position = transform.position;
			  
			subTexts[i] = subGOs[i].GetComponent<GUIText>();
	  
			if(subTexts[i] == null) 
			{
				subTexts[i] = subGOs[i].AddComponent<GUIText>();
			}

			subTexts[i].alignment = mainText.alignment;
			subTexts[i].anchor = mainText.anchor;
			subTexts[i].font = mainText.font;
			subTexts[i].fontSize = mainText.fontSize;
			subTexts[i].fontStyle = mainText.fontStyle;
			subTexts[i].lineSpacing = mainText.lineSpacing;
			subTexts[i].pixelOffset = mainText.pixelOffset;
			subTexts[i].tabSize = mainText.tabSize;	

			subTexts[i].transform.Translate(multipleDialogueOffset * i);	
			subTexts[i].fontSize -= multipleDialogueFontDiff * i;
		
			subTexts[i].enabled = false;
		}

		// Destroys slots left over from a larger maxConcurrentDialogues, stopping at the first
		// index that has no object.
		int k = maxConcurrentDialogues;

		while((subGO = GameObject.Find("DialoguePrompter Sub_" + k)) != null) 
		{
			DestroyImmediate(subGO);

			k++;
		}
	}

	public bool PlayDialogue(string name, Vector3? worldCoords, bool evenIfPlayed) 
	{
		if(dialogues.ContainsKey(name)) 
		{ 
			Dialogue dialogue = dialogues[name];
			// A dialogue that has already played is skipped unless evenIfPlayed is set. A true
			// result means only that a coroutine was started.
			if(!evenIfPlayed && dialogue.hasPlayed) return false;

			StartCoroutine(PlayDialogue(dialogue, worldCoords));

			return true;
		}

		return false;
	}

	IEnumerator PlayDialogue(Dialogue dialogue, Vector3? worldCoords)
	{
		// A dialogue that is already in progress is not restarted; the new coroutine simply ends.
		if(!dialogue.isPlaying) 
		{
			dialogue.isPlaying = true;
			dialogue.hasPlayed = true;
			dialogue.currentLineIndex = 0;

			GUIText sub = null;
			GameObject subGO = null;

			// Subtitles are shown when enabled or when the dialogue has no audio, so a silent
			// dialogue always gets text.
			if(displaySubtitles || !dialogue.HasAudio) 
			{
				int subIndex = 0;

				// Takes the first disabled slot. When all slots are busy it warns and ends on the
				// last slot, which then shares its text with the dialogue already shown there.
				while(true) 
				{
					sub = subTexts[subIndex];
					subGO = subGOs[subIndex];

					subIndex++;

					if(!sub.enabled) break;

					if(subIndex >= maxConcurrentDialogues) 
					{
						Debug.LogWarning("Couldn't play any more concurrent dialogues.");
						break;
					}
				}

				sub.enabled = true;
			}
				
			AudioSource source = null;
			GameObject sourceGO = null; 

			if(dialogue.HasAudio) 
			{
				// One pooled source plays every clip of this dialogue in turn.
				audioPool.FindFree(out source, out sourceGO);
			}

			while(dialogue.currentLineIndex < dialogue.lines.Count) 
			{
				Line line = dialogue.NextLine();

				if(displaySubtitles || !dialogue.HasAudio) 
				{ 
					sub.text = line.subtitles;
				}

				if(line.audioClip != null) 
				{ 
					
					sourceGO.transform.position = dialogue.Position;

					source.clip = line.audioClip;
					source.Play();

					// Waits for the clip to finish plus the delay; a 2.5 s clip with delay 0.5
					// moves on after 3 s.
					yield return new WaitForSeconds(line.audioClip.length + line.delay);
				} 
				else 
				{
					yield return new WaitForSeconds(line.delay);
				}
			}

			if(displaySubtitles || !dialogue.HasAudio) { 
				sub.enabled = false;
			}
			
			dialogue.isPlaying = false;
		} 
	}

	public void StopDialogue() 
	{
		// Stops every dialogue coroutine on this component, so the text slots and play flags those
		// coroutines would have reset are cleared here by hand.
		StopAllCoroutines();
		foreach(GUIText sub in subTexts) sub.enabled = false;
		if(dialogues != null) foreach(Dialogue dialogue in dialogues.Values) dialogue.isPlaying = false;
		audioPool.StopAll();
	}

	public void UnloadAll() 
	{
		if(dialogues != null) 
		{
			dialogues.Clear();
		} 
		else 
		{ 
			dialogues = new Dictionary<string, Dialogue>();
		}
	}

	public void Unload(string textPath, string audioPath) 
	{ 
		// Only "#" headings are read, and each one removes the dialogue stored under that exact
		// heading text.
		TextAsset asset = (TextAsset)Resources.Load(textPath, typeof(TextAsset));

		string[] lines = asset.text.Split('\n');

		for(int i = 0; i < lines.Length; i++) 
		{
			if(lines[i].StartsWith("#")) 
			{
				dialogues.Remove(lines[i].TrimStart('#'));
			}
		}

		// Destroys loaded AudioClip objects whose names match a clip under audioPath.
		Object[] files = Resources.LoadAll(audioPath, typeof(AudioClip));

		Object[] sounds = GameObject.FindObjectsOfType(typeof(AudioClip));

		for(int i = 0; i < files.Length; i++) {
			string fileName = files[i].name;
			Object clip = sounds.FirstOrDefault(x => x.name == fileName);

			if(clip != null) 
			{
				GameObject.Destroy(clip);
			}
		}
	}

	/// <summary>
	/// Format: "#name" starts a dialogue. "+x" or "-x" starts a line with delay x or -x. Other text
	/// appends to the current line's subtitles. A blank line, a heading or the end closes the line.
	/// Text before any +/- starts a line with delay 0.
	/// </summary>
	public void  Load(string textPath, string audioPath) 
	{		
		if(dialogues == null) 
		{ 
			dialogues = new Dictionary<string, Dialogue>();
		}

		Dialogue dialogue = null;
		Line line = null;
		List<Line> lines = null;
		// Applies to the current dialogue only and decides in AddLine whether each of its lines
		// must get a clip.
		bool diaHasAudio = false;

		TextAsset asset = (TextAsset)Resources.Load(textPath, typeof(TextAsset));
		string[] tLines = asset.text.Split('\n');
		Object[] voices = Resources.LoadAll(audioPath, typeof(AudioClip));

		for(int i = 0; i < tLines.Length; i++) 
		{
			if(tLines[i].StartsWith("#")) 
			{
				if(dialogue != null) 
				{
					// A heading closes the pending line. A later dialogue with the same name
					// replaces the earlier one.
					if(line != null) AddLine(diaHasAudio, lines, line, dialogue, voices);
					line = null;
					dialogues[dialogue.name] = dialogue;
				}

				dialogue = new Dialogue(tLines[i].TrimStart('#'), lines = new List<Line>());

				var trimmedDiaName = dialogue.name.ToLower().Trim();

				// The dialogue counts as having audio when any clip's name, up to its first '-',
				// matches the dialogue name, ignoring case and surrounding spaces; "Intro - 3"
				// matches "#intro".
				diaHasAudio = voices.Any(
					x => x.name.Split('-')[0].ToLower().Trim() == trimmedDiaName
				);
			} 
			else if(tLines[i].StartsWith("+")) 
			{
				if(line != null) AddLine(diaHasAudio, lines, line, dialogue, voices);

				line = new Line(
					float.Parse(tLines[i].TrimStart('+'), System.Globalization.CultureInfo.InvariantCulture)
				);
			} 
			else if(tLines[i].StartsWith("-")) 
			{
				if(line != null) AddLine(diaHasAudio, lines, line, dialogue, voices);

				line = new Line(
					-float.Parse(tLines[i].TrimStart('-'), System.Globalization.CultureInfo.InvariantCulture)
				);
			} 
			else if(tLines[i].Trim().Length > 0) 
			{ 
				// Text with no pending line starts a new line with delay 0, and later text lines
				// are appended to it separated by newlines.
				if(line != null) 
				{
					if(line.subtitles != null) 
					{
						line.subtitles = line.subtitles + System.Environment.NewLine + tLines[i];
					}
					else 
					{
						line.subtitles = tLines[i];
					}
				}
				else 
				{
					line = new Line(
						0,
						tLines[i],
						speaker: string.Empty	
					);
				}
			} 
			else if(line != null) 
			{
				AddLine(diaHasAudio, lines, line, dialogue, voices);
				line = null;
			}
		}

		// The last dialogue is stored here because no later heading closes it.
		if(dialogue != null) 
		{
			if(line != null) AddLine(diaHasAudio, lines, line, dialogue, voices);
			dialogues[dialogue.name] = dialogue;
		}
	}

	void AddLine(bool diaHasAudio, List<Line> lines, Line line, Dialogue dia, Object[] voices) 
	{
		if(diaHasAudio) 
		{
			// Clip names follow "name - n", where n is the 1-based line number, so the third line
			// of "#Intro" looks for "intro - 3". First throws when no clip matches, so every line
			// of a dialogue with audio needs its own clip.
			string dn = (dia.name.ToLower().Trim() + " - " + (lines.Count + 1)).Trim();

			line.audioClip = voices.First
			(
				x => x.name.Trim().ToLower() == dn
			) as AudioClip;
		}

		lines.Add(line);
	}
}
