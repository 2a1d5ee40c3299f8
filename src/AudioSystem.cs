/*
 * Maps physics collisions between sound materials to pooled audio playback. The serialized lists
 * hold every collision group, force group, alternative, collision info and probability weight
 * flat, so Unity persists them. Init runs from OnEnable, in edit mode too, rebuilds the lookup
 * dictionaries from those lists and relinks the groups by material name and force limit.
 * Collision(Collision) resolves both colliders' material names and a force; when either material's
 * lowest limit is met, the string overload plays one clip for each side from the pool. The Add and
 * Remove methods edit the lists and the dictionaries together so both stay in step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class AudioSystem : MonoBehaviour
{
    public enum AudioProbabilityRanges { allTheTime, often, sometimes, seldom, rarely, likeNever }

    [SerializeField]
    private List<AudioCollisionGroup> _audioCollisionGroups;
    [SerializeField]
    private List<AudioForceGroup> _audioForceGroups;
    [SerializeField]
    private List<AudioAlternative> _audioAlternatives;
    [SerializeField]
    private List<float> _audioProbabibilityRanges;
    [SerializeField]
    private List<AudioCollisionInfo> _audioCollisionInfos;

    [SerializeField]
    public List<string> customSoundMaterials;

    /// <summary>
    /// These runtime-only indexes are rebuilt by Init; collisionInfo[actor][actee] holds a volume
    /// split for every ordered pair of materials, including each material with itself.
    /// </summary>
    public Dictionary<string, Dictionary<string, AudioCollisionInfo>> collisionInfo;
    public Dictionary<string, AudioCollisionGroup> collisionGroups;
    public Dictionary<AudioProbabilityRanges, float> probabilityRanges;

    public int poolSize = 32;
    public AudioSourcePool audioPool;

    /// <summary>
    /// Every built-in material name except CUSTOM, plus the custom names; Union also drops
    /// duplicates, so each name appears once.
    /// </summary>
    private List<string> AllSoundMaterials {
        get {
            return Enum.GetNames(typeof (SoundPrefab.Materials))
                .Where(x => x != SoundPrefab.Materials.CUSTOM.ToString())
                .Union(customSoundMaterials)
                .ToList();
        }
    }

    public void OnEnable()
    {
        Helper.COMPONENTS_AudioSystem = this; 
        Init();
    }

    public void Init()
    {
        // The pool is created lazily, then rebuilt at poolSize on every enable, which replaces the
        // previous child audio objects.
        if (audioPool == null)
        {
            audioPool = ScriptableObject.CreateInstance<AudioSourcePool>();
        }
        audioPool.ChangePoolSize(poolSize, transform);
        Debug.Log("AudioSystem deserialization: " +
            " ProbabilityRanges=" + (_audioProbabibilityRanges != null ? _audioProbabibilityRanges.Count.ToString() : "new") +
            " CollisionGroups=" + (_audioCollisionGroups != null ? _audioCollisionGroups.Count.ToString() : "new") +
            " ForceGroups=" + (_audioForceGroups != null ? _audioForceGroups.Count.ToString() : "new") +
            " Alternatives=" + (_audioAlternatives != null ? _audioAlternatives.Count.ToString() : "new") +
            " CollisionInfos=" + (_audioCollisionInfos != null ? _audioCollisionInfos.Count.ToString() : "new") +
            " CustomMaterials=" + (customSoundMaterials != null ? customSoundMaterials.Count.ToString() : "new"));

        // A null list means nothing was serialized yet; the empty lists let the rest of Init and
        // the Add methods run.
        if (_audioProbabibilityRanges == null) _audioProbabibilityRanges = new List<float>();
        if (_audioCollisionGroups == null) _audioCollisionGroups = new List<AudioCollisionGroup>();
        if (_audioForceGroups == null) _audioForceGroups = new List<AudioForceGroup>();
        if (_audioAlternatives == null) _audioAlternatives = new List<AudioAlternative>();
        if (_audioCollisionInfos == null) _audioCollisionInfos = new List<AudioCollisionInfo>();
        if (customSoundMaterials == null) customSoundMaterials = new List<string>();

        // The expected group count is the enum names minus CUSTOM plus the custom names, so 5
        // names and 2 custom give 6 groups; the infos should number its square, 36.
        if (_audioCollisionGroups.Count != Enum.GetNames(typeof(SoundPrefab.Materials)).Length - 1 + customSoundMaterials.Count) 
            Debug.LogWarning("AudioSystem deserialization: Wrong number of CollisionGroups. Should be " + 
                             (Enum.GetNames(typeof (SoundPrefab.Materials)).Length - 1 + customSoundMaterials.Count) + 
                             " but is " + _audioCollisionGroups.Count);

        if (_audioCollisionInfos.Count != _audioCollisionGroups.Count*_audioCollisionGroups.Count)
            Debug.LogWarning("AudioSystem deserialization: Wrong number of CollisionInfos. Should be " + 
                             _audioCollisionGroups.Count * _audioCollisionGroups.Count + 
                             " but is " + _audioCollisionInfos.Count);

        probabilityRanges = new Dictionary<AudioProbabilityRanges, float>();
        collisionGroups = new Dictionary<string, AudioCollisionGroup>();
        collisionInfo = new Dictionary<string, Dictionary<string, AudioCollisionInfo>>();

        Array val = Enum.GetValues(typeof (AudioProbabilityRanges));
        // The weights list is indexed by enum ordinal, allTheTime at 0 through likeNever at 5, and
        // missing entries are padded with weight 1; ChangeProbabilityRange relies on this when it
        // writes by (int)probRange.
        for (int i = 0; i < val.Length; i++)
        {
            if (_audioProbabibilityRanges.Count <= i)
            {
                _audioProbabibilityRanges.Add(1F);
            }
            probabilityRanges.Add((AudioProbabilityRanges) val.GetValue(i), _audioProbabibilityRanges[i]);
        }

        // Runs after the dictionaries are recreated, because it adds each material to them and
        // Dictionary.Add throws on a key already present.
        SetupCollisionGroups(AllSoundMaterials);
    }

    /// <summary>
    /// Finds or creates the collision group for each material, relinks existing groups to their
    /// force groups and alternatives, and fills the full square of collision infos.
    /// </summary>
    private void SetupCollisionGroups(List<string> mats)
    {
        foreach (var mat in mats)
        {
            var acg = _audioCollisionGroups.Find(x => x.material == mat);
            if (acg == null)
            {
                Debug.Log("AudioSystem deserialization: Adding CollisionGroup for " + mat);
                acg = ScriptableObject.CreateInstance<AudioCollisionGroup>();
                acg.material = mat;
                acg.forceGroups = new List<AudioForceGroup>();
                _audioCollisionGroups.Add(acg);
            }
            else
            {
                // The link from group to force group is the material string; from force group to
                // alternatives it is the material plus an exact float match on forceLimit, so
                // editing a force group's limit without its alternatives loses them on the next
                // Init.
                var afgs = _audioForceGroups.FindAll(x => x.material == mat);
                if (afgs == null)
                {
                    Debug.Log("AudioSystem deserialization: Adding ForceGroup for " + mat);
                    afgs = new List<AudioForceGroup>();
                }
                else
                {
                    foreach (var afg in afgs)
                    {
                        var aas = _audioAlternatives.FindAll(x => x.material == mat && x.forceLimit == afg.forceLimit);
                        if (aas == null)
                        {
                            Debug.Log("AudioSystem deserialization: Adding AudioAlternative for " + mat + " and " +
                                      afg.forceLimit);
                            aas = new List<AudioAlternative>();
                            Debug.Log(
                                "AudioSystem deserialization: If you see this and the above deseralization printouts every time you start the editor something's wrong. Try opening and closing the AudioMan while in Edit mode, then save.");
                        }
                        afg.soundEffects = aas;
                    }
                }
                // The order of afgs follows _audioForceGroups, and AddForceGroup appends each new
                // group above the current maximum, which gives the ascending order
                // AudioCollisionGroup reads.
                acg.forceGroups = afgs;
            }
            collisionGroups.Add(mat, acg);
            collisionInfo.Add(mat, new Dictionary<string, AudioCollisionInfo>());
            for (int i = 0; i < mats.Count; i++)
            {
                var aci = _audioCollisionInfos.Find(x => x.actorMat == mat && x.acteeMat == mats[i]);
                // A missing pair gets a new info with the default volume split of 0.5; the
                // material names are written on every pass, so new and found entries agree.
                if (aci == null)
                {
                    aci = ScriptableObject.CreateInstance<AudioCollisionInfo>();
                    _audioCollisionInfos.Add(aci);
                }
                collisionInfo[mat].Add(mats[i], aci);
                collisionInfo[mat][mats[i]].actorMat = mat;
                collisionInfo[mat][mats[i]].acteeMat = mats[i];
            }
        }
    }

    /// <summary>
    /// Only the first contact is used. A collider without a shared physics material counts as None,
    /// and every resolved name must be a key in collisionGroups or the lookups below throw.
    /// </summary>
    public void Collision(Collision c, bool debugAudio = false)
    {
        float force = Helper.KineticForceImpact(c.contacts[0].thisCollider.rigidbody, c.contacts[0].otherCollider.rigidbody);
        string actorMatOriginal = (c.contacts[0].thisCollider.sharedMaterial != null ? c.contacts[0].thisCollider.sharedMaterial.name : Enum.GetName(typeof(SoundPrefab.Materials), SoundPrefab.Materials.None));
        string acteeMatOriginal = (c.contacts[0].otherCollider.sharedMaterial != null ? c.contacts[0].otherCollider.sharedMaterial.name : Enum.GetName(typeof(SoundPrefab.Materials), SoundPrefab.Materials.None));

        if (debugAudio)
        {
            Debug.Log("---------------------------------------------");
            Debug.Log("kin force: " + force);
            Debug.Log("friction: " + c.frictionForceSum);
            Debug.Log("impact: " + c.impactForceSum);
            Debug.Log("rel vel: " + c.relativeVelocity);
            if (c.contacts[0].thisCollider.rigidbody != null) Debug.Log("this vel: " + c.contacts[0].thisCollider.rigidbody.velocity);
            if (c.contacts[0].otherCollider.rigidbody != null) Debug.Log("other vel: " + c.contacts[0].otherCollider.rigidbody.velocity);
            Debug.Log("dot: " + Vector3.Dot(c.contacts[0].normal, c.relativeVelocity));
        }

        if (actorMatOriginal == SoundPrefab.Materials.CUSTOM.ToString())
        {
            // A collider marked CUSTOM must carry an Item component, otherwise this throws. An
            // Item without a custom material sounds as None.
            var item = c.contacts[0].thisCollider.GetComponent<Item>();
            actorMatOriginal = item.useCustomMaterial ? item.customMaterial : SoundPrefab.Materials.None.ToString();
        }

        if (acteeMatOriginal == SoundPrefab.Materials.CUSTOM.ToString())
        {
            var item = c.contacts[0].otherCollider.GetComponent<Item>();
            acteeMatOriginal = item.useCustomMaterial ? item.customMaterial : SoundPrefab.Materials.None.ToString();
        }

        if (debugAudio) Debug.Log("min force req: " + collisionGroups[actorMatOriginal].LowestForceRequired);

        // A group with no force groups reports float.MaxValue, so a pair where neither material
        // has any force groups never plays.
        if (force >= collisionGroups[actorMatOriginal].LowestForceRequired || force >= collisionGroups[acteeMatOriginal].LowestForceRequired)
        {
            Collision(actorMatOriginal, acteeMatOriginal, force, c.contacts[0].point);
        }
    }

    /// <summary>
    /// Plays two pooled sources at the same point: the actor's clip at volumeRate and the actee's
    /// at the remainder, both read from the [actor][actee] entry, so 0.7 gives 0.7 and 0.3. Either
    /// half is skipped when the pool has no free source.
    /// </summary>
    public void Collision(string actorMat, string acteeMat, float force, Vector3 position)
    {
        AudioSource actorAudio;
        GameObject audioGO;
        if (audioPool.FindFree(out actorAudio, out audioGO))
        {
            audioGO.transform.position = position;
            // The clip can be null when this material's own limits are not exceeded, for instance
            // when only the other material passed the force gate.
            actorAudio.clip = collisionGroups[actorMat].GetSoundEffect(force);
            actorAudio.volume = collisionInfo[actorMat][acteeMat].volumeRate;
            actorAudio.Play();
        }

        AudioSource acteeAudio;
        GameObject acteeGO;
        if (audioPool.FindFree(out acteeAudio, out acteeGO))
        {
            acteeGO.transform.position = position;
            acteeAudio.clip = collisionGroups[acteeMat].GetSoundEffect(force);
            acteeAudio.volume = 1F - collisionInfo[actorMat][acteeMat].volumeRate;
            acteeAudio.Play();
        }
    }

    public void ChangePoolSize(int newValue)
    {
        // The size is stored too, so the next Init rebuilds at the same size.
        poolSize = newValue;
        audioPool.ChangePoolSize(newValue, transform);
    }

    public void ChangeProbabilityRange(AudioProbabilityRanges probRange, float newValue)
    {
        // The list keeps the weight for serialization and the dictionary keeps it for lookups;
        // both must change together.
        _audioProbabibilityRanges[(int)probRange] = newValue;
        probabilityRanges[probRange] = newValue;

        // recalc probabilities
        foreach (var acgKeyValue in collisionGroups)
        {
            // Force groups without alternatives are skipped, which avoids the warning
            // CalcProbabilities logs for an empty list.
            foreach (var afg in acgKeyValue.Value.forceGroups.Where(x => x.soundEffects != null && x.soundEffects.Count > 0))
            {
                afg.CalcProbabilities(probabilityRanges);
            }
        }
    }

    public void AddForceGroup(AudioCollisionGroup acg)
    {
        _audioForceGroups.Add(ScriptableObject.CreateInstance<AudioForceGroup>());
        var afg = _audioForceGroups.Last();
        afg.material = acg.material;
        // New limits start at 1, then go one above the current maximum: limits 1 and 4 give 5,
        // which keeps the list ascending.
        afg.forceLimit = acg.forceGroups.Count == 0 ? 1F : acg.forceGroups.Max(x => x.forceLimit) + 1F;
        acg.forceGroups.Add(afg);
    }

    public void AddAudioAlternative(AudioForceGroup afg, AudioClip audioClip)
    {
        _audioAlternatives.Add(ScriptableObject.CreateInstance<AudioAlternative>());
        var aa = _audioAlternatives.Last();
        aa.audioClip = audioClip;
        // New alternatives start at the allTheTime weight and carry the group's material and
        // limit, the pair Init relinks them by; their probabilityActual stays 0 until
        // probabilities are recalculated.
        aa.probabilityRange = AudioProbabilityRanges.allTheTime;
        aa.material = afg.material;
        aa.forceLimit = afg.forceLimit;
        afg.soundEffects.Add(aa);
    }

    public void RemoveForceGroup(string mat, AudioForceGroup afg)
    {
        _audioForceGroups.Remove(afg);
        collisionGroups[mat].forceGroups.Remove(afg);
        // The force group owns its alternatives, so they are removed from the flat list and
        // destroyed with it.
        foreach (var s in afg.soundEffects)
        {
            _audioAlternatives.Remove(s);
            DestroyImmediate(s);
        }
        DestroyImmediate(afg);
    }

    public void RemoveAudioAlternative(string mat, AudioAlternative aa)
    {
        _audioAlternatives.Remove(aa);
        // Any stops at the first force group whose Remove succeeds, so the alternative leaves at
        // most one group.
        collisionGroups[mat].forceGroups.Any(x => x.soundEffects.Remove(aa));
        DestroyImmediate(aa);
    }

    public void AddCustomSoundMaterial(string name)
    {
        // Adding to customSoundMaterials first makes AllSoundMaterials include the new name in the
        // row loop below; a name already present makes collisionGroups.Add throw.
        customSoundMaterials.Add(name);

        var acg = ScriptableObject.CreateInstance<AudioCollisionGroup>();
        acg.material = name;
        acg.forceGroups = new List<AudioForceGroup>();
        _audioCollisionGroups.Add(acg);
        collisionGroups.Add(name, acg);
        AudioCollisionInfo aci;
        // Adds a column for the new name to every existing row; the new row is added only
        // afterwards, so the entry pairing the name with itself is created once, in the second
        // loop.
        foreach (var d in collisionInfo)
        {
            aci = ScriptableObject.CreateInstance<AudioCollisionInfo>();
            aci.actorMat = d.Key;
            aci.acteeMat = name;
            d.Value.Add(name, aci);
            _audioCollisionInfos.Add(aci);
        }
        collisionInfo.Add(name, new Dictionary<string, AudioCollisionInfo>());
        foreach (var m in AllSoundMaterials)
        {
            aci = ScriptableObject.CreateInstance<AudioCollisionInfo>();
            aci.actorMat = name;
            aci.acteeMat = m;
            collisionInfo[name].Add(m, aci);
            _audioCollisionInfos.Add(aci);
        }
    }

    public void RemoveCustomSoundMaterial(string name)
    {
        // Items using the removed name are switched back to no custom material before its data is
        // destroyed.
        var items = FindObjectsOfType(typeof (Item));
        foreach (Item item in items)
        {
            if (item.customMaterial == name)
            {
                item.useCustomMaterial = false;
                item.customMaterial = string.Empty;
            }
        }

        customSoundMaterials.Remove(name);
        var acg = _audioCollisionGroups.Find(x => x.material == name);
        // The group is found by name in the flat list, and its force groups and their alternatives
        // are destroyed along with it.
        foreach (var afg in acg.forceGroups)
        {
            foreach (var aa in afg.soundEffects)
            {
                _audioAlternatives.Remove(aa);
                DestroyImmediate(aa);
            }
            _audioForceGroups.Remove(afg);
            DestroyImmediate(afg);
        }
        _audioCollisionGroups.Remove(acg);
        DestroyImmediate(acg);
        collisionGroups.Remove(name);
        // The name's own row goes first, including its entry with itself; the loop after it then
        // removes the name's column from each remaining row.
        foreach (var cid in collisionInfo[name])
        {
            _audioCollisionInfos.Remove(cid.Value);
            DestroyImmediate(cid.Value);
        }
        collisionInfo.Remove(name);
        foreach (var cigm in collisionInfo)
        {
            _audioCollisionInfos.Remove(cigm.Value[name]);
            var cid = cigm.Value[name];
            cigm.Value.Remove(name);
            DestroyImmediate(cid);
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is reset in the editor. It drops every serialized list,
    /// destroys the objects of the four data types that FindObjectsOfType returns, and lets Init
    /// start again with defaults.
    /// </summary>
    public void Reset()
    {
        _audioAlternatives = null;
        _audioCollisionGroups = null;
        _audioCollisionInfos = null;
        _audioForceGroups = null;
        _audioProbabibilityRanges = null;
        collisionGroups = null;
        customSoundMaterials = null;

        foreach (var o in FindObjectsOfType(typeof(AudioAlternative)))
        {
            DestroyImmediate(o);
        }
        foreach (var o in FindObjectsOfType(typeof(AudioCollisionGroup)))
        {
            DestroyImmediate(o);
        }
        foreach (var o in FindObjectsOfType(typeof(AudioCollisionInfo)))
        {
            DestroyImmediate(o);
        }
        foreach (var o in FindObjectsOfType(typeof(AudioForceGroup)))
        {
            DestroyImmediate(o);
        }
        Init();
    }
}
