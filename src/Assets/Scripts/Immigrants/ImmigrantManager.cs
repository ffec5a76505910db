/*
 * Keeps the scene's list of immigrants and the smaller list of those caught in the cargo, and
 * raises events when a catch is added or a caught immigrant dies. RegisterImmigrant fills the full
 * list. ImmigrantCaught and ImmigrantDied move immigrants into and out of the caught list, and
 * RemoveImmigrant takes them out of both lists without raising anything. CaughtImmigrantCount
 * reads the caught list, which holds no duplicates, so each immigrant counts once. It also plays a
 * random scream for an immigrant.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImmigrantManager : MonoBehaviour
{
    public delegate void ImmigrantCaughtHandler(Immigrant immigrant, bool alreadyCaught);
    public delegate void ImmigrantDiedHandler(Immigrant immigrant);

    public event ImmigrantCaughtHandler ImmigrantCaughtEvent;
    public event ImmigrantDiedHandler CaughtImmigrantDiedEvent;

    public AudioClip[] screamClips;
    public AudioClip[] babyScreamClips;
    public AnimalSounds animalSounds;

    [HideInInspector]
    public float lastCollisionAudioTime;

    private List<Immigrant> allImmigrants = new List<Immigrant>();
    private List<Immigrant> caughtImmigrants = new List<Immigrant>();

    static ImmigrantManager singleton;

    // Immigrants register in their Awake, which may run before this one's
    public static ImmigrantManager Singleton
    {
        get
        {
            if (singleton == null)
            {
                singleton = FindObjectOfType(typeof(ImmigrantManager)) as ImmigrantManager;
            }
            return singleton;
        }
    }

    public List<Immigrant> AllImmigrants
    {
        get { return allImmigrants; }
    }

    public List<Immigrant> CaughtImmigrantsList
    {
        get { return caughtImmigrants; }
    }

    public int CaughtImmigrantCount
    {
        get { return caughtImmigrants.Count; }
    }

    void Awake()
    {
        singleton = this;
    }

    void OnDestroy()
    {
        // Clears the static only when it points at this instance, so destroying a second manager
        // doesn't wipe out the live one.
        if (singleton == this)
        {
            singleton = null;
        }
    }

    public void RegisterImmigrant(Immigrant immigrant)
    {
        // Registering the same immigrant twice does nothing.
        if (!allImmigrants.Contains(immigrant))
        {
            allImmigrants.Add(immigrant);
        }
    }

    // alreadyCaught: the immigrant is put back in the cargo (level editor reset), not a new catch
    public void ImmigrantCaught(Immigrant immigrant, bool alreadyCaught)
    {
        if (caughtImmigrants.Contains(immigrant))
        {
            return; // back in the cargo after a bounce: still counted
        }
        caughtImmigrants.Add(immigrant);

        if (ImmigrantCaughtEvent != null)
        {
            ImmigrantCaughtEvent(immigrant, alreadyCaught);
        }
    }

    public void ImmigrantDied(Immigrant immigrant)
    {
        // Remove returns false for an immigrant that wasn't in the caught list, so deaths of
        // uncaught immigrants raise no event.
        if (!caughtImmigrants.Remove(immigrant))
        {
            return;
        }

        if (CaughtImmigrantDiedEvent != null)
        {
            CaughtImmigrantDiedEvent(immigrant);
        }
    }

    public void RemoveImmigrant(Immigrant immigrant)
    {
        allImmigrants.Remove(immigrant);
        caughtImmigrants.Remove(immigrant);
    }

    public void PlayRandomScreamClip(Immigrant immigrant)
    {
        bool baby = immigrant is Baby;
        AudioClip[] clips;
        // The baby or adult choice is made first; the snuggle flag then decides between the animal
        // sound set and this manager's own arrays.
        if (Options.SnuggleEnabled)
        {
            clips = baby ? animalSounds.babyScreamClipsSnuggle : animalSounds.screamClipsSnuggle;
        }
        else
        {
            clips = baby ? babyScreamClips : screamClips;
        }
        // The int overload of Random.Range leaves out its upper bound, so with 4 clips the index
        // is 0 to 3. The chosen array must hold at least one clip.
        AudioManager.Singleton.Play(clips[Random.Range(0, clips.Length)]);
    }
}
