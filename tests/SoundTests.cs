/*
 * Exercises the audio side of the game on the shared rig. This covers the collision sound tables
 * of the AudioSystem reached through Helper, its source pool, weighted choice among clip
 * alternatives, one-shot sound objects, and a dialogue prompter that reads a script and voice
 * files from a temporary folder. Every frame is a fixed 0.02-second step, so a frame count times
 * 0.02 gives seconds. Tests that call Audio.Reset start from the default eleven collision groups
 * rather than whatever earlier tests left behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class SoundTests : RigTest
{
    /// <summary>
    /// The system is looked up through Helper on every access rather than cached in this class.
    /// </summary>
    static AudioSystem Audio { get { return Helper.COMPONENTS_AudioSystem; } }

    static GameObject Struck(string name, string material, Vector3 velocity)
    {
        // Props sit at (0, 0, 9), away from the player at the origin. Collisions are never
        // simulated: the tests send them by hand with Hit, and they rely on the material name to
        // select the matching row of the collision tables.
        GameObject go = Prop(name, new Vector3(0, 0, 9));
        go.collider.sharedMaterial = new PhysicMaterial { name = material };
        go.rigidbody.velocity = velocity;
        return go;
    }

    [Fact]
    public void AnItemCollisionPlaysEachSidesClipForTheForce()
    {
        // Reset clears anything earlier tests added, so the Wood groups start empty.
        Audio.Reset();
        AudioCollisionGroup wood = Audio.collisionGroups["Wood"];
        Audio.AddForceGroup(wood);
        // Going by the editing test below, the two added groups get force limits 1 and 2.
        Audio.AddForceGroup(wood);
        AudioClip soft = new AudioClip { length = 1 }, hard = new AudioClip { length = 1 };
        Audio.AddAudioAlternative(wood.forceGroups[0], soft);
        Audio.AddAudioAlternative(wood.forceGroups[1], hard);
        Audio.ChangeProbabilityRange(AudioSystem.AudioProbabilityRanges.allTheTime, 1);
        Audio.collisionInfo["Wood"]["Metal"].volumeRate = 0.75f;
        GameObject crate = Struck("Crate", "Wood", new Vector3(0, 0, 1));
        crate.AddComponent<Item>();
        GameObject pipe = Struck("Pipe", "Metal", Vector3.zero);
        // The relative velocity passed in is zero, so the force that counts here is the crate's
        // own speed. At speed 1 the force does not exceed the first limit of 1, so nothing plays.
        crate.SendMessage("OnCollisionEnter", Hit(crate.collider, pipe.collider, Vector3.zero));
        Assert.Empty(Playing(soft));
        crate.rigidbody.velocity = new Vector3(0, 0, 2);
        // At speed 2 the force exceeds limit 1 but not limit 2, so the soft group is chosen. Its
        // source plays at the Wood-on-Metal volume rate of 0.75, at the crate's position, and it
        // is the only pooled source playing.
        crate.SendMessage("OnCollisionEnter", Hit(crate.collider, pipe.collider, Vector3.zero));
        AudioSource played = Playing(soft).Single();
        Assert.Equal(0.75f, played.volume);
        Assert.Equal(crate.transform.position, played.transform.position);
        Assert.Equal(1, Audio.GetComponentsInChildren<AudioSource>().Count(a => a.isPlaying));
        crate.rigidbody.velocity = new Vector3(0, 0, 3);
        // At speed 3 the force exceeds limit 2, so the hard clip plays instead.
        crate.SendMessage("OnCollisionEnter", Hit(crate.collider, pipe.collider, Vector3.zero));
        Assert.Single(Playing(hard));
    }

    [Fact]
    public void AudioSystemEditingCallsKeepTheGroupsAndInfosInShape()
    {
        Audio.Reset();
        // With eleven materials, the table holds eleven groups and each info row has eleven
        // columns.
        Assert.Equal(11, Audio.collisionGroups.Count);
        Assert.Equal(11, Audio.collisionInfo["None"].Count);
        // Adding a material adds a new column to every existing row and a new row of its own, so
        // both counts become 12.
        Audio.AddCustomSoundMaterial("Velvet");
        Assert.Equal(12, Audio.collisionInfo["Wood"].Count);
        Assert.Equal(12, Audio.collisionInfo["Velvet"].Count);
        AudioCollisionGroup velvet = Audio.collisionGroups["Velvet"];
        Audio.AddForceGroup(velvet);
        Audio.AddForceGroup(velvet);
        Assert.Equal(new[] { 1f, 2f }, velvet.forceGroups.Select(g => g.forceLimit));
        AudioClip thud = new AudioClip { length = 1 }, rustle = new AudioClip { length = 1 };
        Audio.AddAudioAlternative(velvet.forceGroups[0], thud);
        Audio.AddAudioAlternative(velvet.forceGroups[0], rustle);
        // This removes the second alternative, rustle, leaving only thud in the first group.
        Audio.RemoveAudioAlternative("Velvet", velvet.forceGroups[0].soundEffects[1]);
        Audio.RemoveForceGroup("Velvet", velvet.forceGroups[1]);
        // Changing a range's weight recalculates the probabilities, and the clips left in the
        // groups stay as they are.
        Audio.ChangeProbabilityRange(AudioSystem.AudioProbabilityRanges.often, 3);
        Assert.Equal(new[] { thud }, velvet.forceGroups.SelectMany(g => g.soundEffects).Select(a => a.audioClip));

        // The physic material is named CUSTOM, and the item's custom material routes the lookup to
        // the Velvet row instead. Speed 2 exceeds limit 1, so thud plays.
        GameObject cushion = Struck("Cushion", "CUSTOM", new Vector3(0, 0, 2));
        Item item = cushion.AddComponent<Item>();
        item.useCustomMaterial = true;
        item.customMaterial = "Velvet";
        GameObject floor = Struck("Floor", "Stone", Vector3.zero);
        cushion.SendMessage("OnCollisionEnter", Hit(cushion.collider, floor.collider, Vector3.zero));
        Assert.Single(Playing(thud));

        Audio.RemoveCustomSoundMaterial("Velvet");
        // Removing the material also clears the item's custom flag and deletes both its row and
        // its column.
        Assert.False(item.useCustomMaterial || Audio.collisionGroups.ContainsKey("Velvet") || Audio.collisionInfo["Wood"].ContainsKey("Velvet"));
        // This second hit has no assertion; the test only needs it to complete without an
        // exception after Velvet is gone.
        cushion.SendMessage("OnCollisionEnter", Hit(cushion.collider, floor.collider, Vector3.zero));
        Audio.ChangePoolSize(3);
        // After resizing to 3, the pool's sources are named with indices 0 to 2, so index 3 is
        // absent.
        Assert.NotNull(GameObject.Find("AudioSystem Audio_2"));
        Assert.Null(GameObject.Find("AudioSystem Audio_3"));
        // Size 8 is restored because the AudioSystem is shared by later tests.
        Audio.ChangePoolSize(8);
    }

    [Fact]
    public void AudioSourcePoolGivesItsLastIdleSourceAndStartsOverWhenResized()
    {
        var pool = ScriptableObject.CreateInstance<AudioSourcePool>();
        Transform owner = Make("Pool").transform;
        AudioSource source;
        GameObject sourceGO;
        pool.ChangePoolSize(1, owner);
        Assert.True(pool.FindFree(out source, out sourceGO));
        source.clip = new AudioClip { length = 1 };
        source.Play();
        // With the only source in a size-1 pool busy playing, the pool reports none free.
        Assert.False(pool.FindFree(out source, out sourceGO));
        pool.ChangePoolSize(4, owner);
        for (int i = 0; i < 3; i++) pool.FindFree(out source, out sourceGO);
        // After growing to 4 and taking three sources without playing them, shrinking to 2 must
        // still yield a free source.
        pool.ChangePoolSize(2, owner);
        Assert.True(pool.FindFree(out source, out sourceGO));
    }

    [Fact]
    public void ForceGroupsPickByCumulativeWeightAndThresholdsAreStrict()
    {
        AudioForceGroup group = ScriptableObject.CreateInstance<AudioForceGroup>();
        foreach (var range in new[] { AudioSystem.AudioProbabilityRanges.often, AudioSystem.AudioProbabilityRanges.seldom })
        {
            AudioAlternative alternative = ScriptableObject.CreateInstance<AudioAlternative>();
            alternative.probabilityRange = range;
            alternative.audioClip = new AudioClip { name = range.ToString() };
            group.soundEffects.Add(alternative);
        }
        var weights = Enum.GetValues(typeof(AudioSystem.AudioProbabilityRanges)).Cast<AudioSystem.AudioProbabilityRanges>().ToDictionary(r => r, r => 1f);
        // With all weights 1 and often set to 3, the cumulative values are 3/(3+1) = 0.75 for
        // often and 1 for seldom.
        weights[AudioSystem.AudioProbabilityRanges.often] = 3;
        group.CalcProbabilities(weights);
        Assert.Equal(new[] { 0.75f, 1f }, group.soundEffects.Select(a => a.probabilityActual));
        // Over 400 draws the expected number of often picks is 300; the accepted range of 260 to
        // 340 allows for random spread.
        int often = Enumerable.Range(0, 400).Count(i => group.GetSoundEffect().name == "often");
        Assert.InRange(often, 260, 340);

        AudioCollisionGroup collisionGroup = ScriptableObject.CreateInstance<AudioCollisionGroup>();
        // A group with no force groups reports float.MaxValue as the lowest force it needs, so no
        // force can reach it.
        Assert.Equal(float.MaxValue, collisionGroup.LowestForceRequired);
        group.forceLimit = 2;
        collisionGroup.forceGroups.Add(group);
        Assert.Equal(2, collisionGroup.LowestForceRequired);
        // A force equal to the limit gets no sound; only a force strictly above it, such as 2.1,
        // does.
        Assert.Null(collisionGroup.GetSoundEffect(2));
        Assert.NotNull(collisionGroup.GetSoundEffect(2.1f));
    }

    [Fact]
    public void SFXMasterPlaysClipsAndPrefabsAndCleansUp()
    {
        var clip = new AudioClip { length = 0.1f };
        // The call sets volume to 0.5 and pitch to 2.
        SFXMaster.Create(clip, new Vector3(1, 2, 3), 0.5f, 2);
        Step();
        AudioSource played = Playing(clip).Single();
        Assert.Equal(new Vector3(1, 2, 3), played.transform.position);
        Assert.Equal(new[] { 0.5f, 2 }, new[] { played.volume, played.pitch });
        Step(6);
        // Six steps, 0.12 seconds, are longer than the 0.1-second clip, and the sound object is
        // gone by then. Unity's bool conversion is false for a destroyed object.
        Assert.False(played);

        GameObject template = Make("Knock");
        // The template is inactive, so only the copies made from it play.
        template.active = false;
        var prefab = template.AddComponent<SoundPrefab>();
        AudioClip own = new AudioClip { length = 1 }, wood = new AudioClip { length = 1 };
        prefab.audio.clip = own;
        // The material list is indexed by material. Wood finds the wood clip; Glass finds no clip
        // in the list, so the prefab's own clip plays.
        prefab.materialSounds.AddRange(new[] { null, wood });
        SFXMaster.CreateFromPrefab(prefab, new Vector3(4, 0, 0), SoundPrefab.Materials.Wood);
        SFXMaster.CreateFromPrefab(prefab, new Vector3(5, 0, 0), SoundPrefab.Materials.Glass);
        // A null prefab is expected to create nothing and not throw.
        SFXMaster.CreateFromPrefab(null, Vector3.zero, SoundPrefab.Materials.Wood);
        Step();
        Assert.Equal(new Vector3(4, 0, 0), Playing(wood).Single().transform.position);
        Assert.Equal(new Vector3(5, 0, 0), Playing(own).Single().transform.position);

        Assert.Equal(SoundPrefab.Materials.Wood, SFXMaster.MaterialPhysicsToSound(new PhysicMaterial { name = "Wood" }));
        // Only the name Wood maps to a sound material here; Metal and a null material both give
        // None.
        Assert.Equal(SoundPrefab.Materials.None, SFXMaster.MaterialPhysicsToSound(new PhysicMaterial { name = "Metal" }));
        Assert.Equal(SoundPrefab.Materials.None, SFXMaster.MaterialPhysicsToSound((PhysicMaterial)null));
        GameObject table = Make("Table");
        table.AddComponent<Rigidbody>();
        Make("Top", Vector3.zero, table.transform).AddComponent<BoxCollider>().sharedMaterial = new PhysicMaterial { name = "Wood" };
        // The material is found on a collider that belongs to a child of the rigidbody's object,
        // not on the object itself.
        Assert.Equal(SoundPrefab.Materials.Wood, table.rigidbody.FindColliderMaterial());
    }

    static void Wav(string path, int bytes)
    {
        // Writes a minimal PCM WAV file: mono, 8000 samples per second, 8 bits per sample, so 8000
        // data bytes last 1 second and 4000 last 0.5 second.
        var wav = new MemoryStream();
        var w = new BinaryWriter(wav);
        w.Write(Encoding.ASCII.GetBytes("RIFF"));
        // The RIFF size field is the file length minus 8: 36 header bytes after it plus the data.
        w.Write(36 + bytes);
        w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16);
        w.Write((short)1);
        w.Write((short)1);
        w.Write(8000);
        w.Write(8000);
        w.Write((short)1);
        w.Write((short)8);
        w.Write(Encoding.ASCII.GetBytes("data"));
        w.Write(bytes);
        w.Write(new byte[bytes]);
        File.WriteAllBytes(path, wav.ToArray());
    }

    [Fact]
    public void DialoguePrompterLoadsPlaysAndUnloads()
    {
        // A fresh folder under the temp path keeps runs from reading each other's files.
        string data = Path.Combine(Path.GetTempPath(), "dialogue-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(data, "Resources", "Voices"));
        Directory.CreateDirectory(Path.Combine(data, "Resources", "Dialogue"));
        // The test expects "#" to start a dialogue and a signed number to set the delay of the
        // line that follows. Intro's first line joins its two text rows with a newline, its second
        // line has delay -0.1, and Quiet's single line defaults to delay 0.
        File.WriteAllText(Path.Combine(data, "Resources", "Dialogue", "script.txt"),
            "#Intro\n+0.5\nHello there.\nHow are you?\n\n-0.1\nBye.\n#Quiet\nJust text.");
        Wav(Path.Combine(data, "Resources", "Voices", "Intro - 1.wav"), 8000);
        // The lower-case file name is still expected to attach to Intro's second line, so voice
        // names are matched regardless of case.
        Wav(Path.Combine(data, "Resources", "Voices", "intro - 2.wav"), 4000);
        // Load reads its Resources folders from this data path.
        Application.dataPath = data;
        var prompter = Make("Prompter").AddComponent<DialoguePrompter>();
        Step();
        prompter.Load("Dialogue/script", "Voices");
        DialoguePrompter.Dialogue intro = prompter.dialogues["Intro"], quiet = prompter.dialogues["Quiet"];
        Assert.Equal(new[] { 0.5f, -0.1f }, intro.lines.Select(l => l.delay));
        Assert.Equal("Hello there." + Environment.NewLine + "How are you?", intro.lines[0].subtitles);
        Assert.Equal(new[] { "Intro - 1", "intro - 2" }, intro.lines.Select(l => l.audioClip.name));
        Assert.Equal(0, quiet.lines.Single().delay);
        Assert.False(quiet.HasAudio);

        Assert.True(prompter.PlayDialogue("Intro", null, false));
        // While Intro is playing, asking for it again with the last argument false fails.
        Assert.False(prompter.PlayDialogue("Intro", null, false));
        GUIText slot = GameObject.Find("DialoguePrompter Sub_0").guiText;
        Assert.True(slot.enabled);
        Assert.Equal(intro.lines[0].subtitles, slot.text);
        Assert.Single(Playing(intro.lines[0].audioClip));
        Assert.True(prompter.PlayDialogue("Quiet", null, false));
        // A second dialogue playing at the same time uses the next subtitle slot.
        Assert.Equal("Just text.", GameObject.Find("DialoguePrompter Sub_1").guiText.text);
        // The first voice lasts 1 second and its line has a 0.5-second delay. At 74 steps (1.48
        // seconds) the first line is still shown; at 78 steps (1.56 seconds) Bye. has replaced it.
        Step(74);
        Assert.Equal(intro.lines[0].subtitles, slot.text);
        Step(4);
        Assert.Equal("Bye.", slot.text);
        Assert.Single(Playing(intro.lines[1].audioClip));
        // After 100 steps in total, 2 seconds, the dialogue has ended and its slot is hidden.
        Step(22);
        Assert.False(slot.enabled);
        // With the last argument true the call succeeds. StopDialogue then hides the slot and
        // silences the voice at once.
        Assert.True(prompter.PlayDialogue("Intro", null, true));
        prompter.StopDialogue();
        Assert.False(slot.enabled);
        Assert.Empty(Playing(intro.lines[0].audioClip));
        prompter.PlayDialogue("Intro", null, true);
        Assert.True(slot.enabled);
        Assert.Single(Playing(intro.lines[0].audioClip));
        prompter.StopDialogue();

        prompter.Unload("Dialogue/script", "Voices");
        // Unloading clears the dialogues, and after a step the loaded clips are destroyed, so the
        // old clip reference reads as false.
        Step();
        Assert.Empty(prompter.dialogues);
        Assert.False(intro.lines[0].audioClip);
        // When the voice folder does not exist, the text still loads but has no audio.
        prompter.Load("Dialogue/script", "Nowhere");
        Assert.False(prompter.dialogues["Intro"].HasAudio);
        prompter.UnloadAll();
        Assert.Empty(prompter.dialogues);
        Directory.Delete(data, true);
    }
}
