/*
 * Plays the menu launch scene. Throw pushes the car and passenger rigidbodies, plays a passenger
 * sound and a truck-jump sound, raises the flag, then ramps time down to a pause. The passenger
 * clip set follows the Snuggle option: Start picks it and the Snuggle event handler swaps it.
 * RemoveObjects destroys the car, passengers and flag and sets objectsRemoved, after which Throw
 * and RemoveObjects return at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuCarLauncher : MonoBehaviour
{
    public Rigidbody car;
    public float carForce;
    public Rigidbody[] immigrants;
    public float immigrantForce;
    public GameObject flag;
    private AudioClip[] passengerClips;
    public AudioClip truckJumpSound;
    private Vector3 flagEndPos;
    public Camera cam;
    public ParticleEmitter exhaustEmitter;
    public AudioClips immigrantAudioClips;
    public AudioClips animalAudioClips;    
    private bool objectsRemoved;
    public static MenuCarLauncher singleton;    
#region MonoBehaviour

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        this.flagEndPos = this.flag.transform.position;
        // The flag's target is 14 units above its start; Throw moves it there.
        this.flagEndPos.y += 14;

        this.passengerClips = (Options.SnuggleEnabled) ? this.animalAudioClips.clips : this.immigrantAudioClips.clips;
        PersistentGameController.Singleton.SnuggleEvent += this.SnuggleEventHandler;
    }

    void OnDestroy()
    {
        // Clears the static reference only if it still points here, so another launcher's
        // registration is kept.
        if(MenuCarLauncher.singleton == this) {
            MenuCarLauncher.singleton = null;
        }

        if(PersistentGameController.singleton != null) {
            PersistentGameController.singleton.SnuggleEvent -= this.SnuggleEventHandler;
        }
    }

    void SnuggleEventHandler()
    {
        this.passengerClips = (Options.SnuggleEnabled) ? this.animalAudioClips.clips : this.immigrantAudioClips.clips;
    }

#endregion

    public IEnumerator Throw()
    {
        if(this.objectsRemoved) {
            yield break;
        }

        this.cam.enabled = true;
        this.exhaustEmitter.enabled = true;

        // Outside GameLevel the push is along +x at a fixed world point; in GameLevel it is along
        // -z, with an upward part in both cases.
        if(Application.loadedLevelName != "GameLevel") {
            car.AddForceAtPosition(new Vector3(carForce, carForce * 1.2f, 0), new Vector3(50, 0, -10) + new Vector3(Random.Range(-2f, 1f), 0, 0));
        }
        else {
            car.AddForceAtPosition(new Vector3(0, carForce * 1.2f, -carForce), car.transform.position + new Vector3(0, 20, 50));
        }

        foreach(Rigidbody immigrant in this.immigrants) {
            if(Application.loadedLevelName != "GameLevel") {
                immigrant.AddForceAtPosition(new Vector3(immigrantForce, immigrantForce * 1.2f, 0), immigrant.position + new Vector3(Random.Range(-1f, 1f), 0, 0));
            }
            else {
                immigrant.AddForceAtPosition(new Vector3(0, immigrantForce * 1.2f, -immigrantForce), immigrant.position + new Vector3(Random.Range(-1f, 1f), 0, 0));
            }
        }

        // Two draws from a Sequence sized to the clip count give the indices of the two passenger
        // sounds.
        Sequence soundSequence = new Sequence(this.passengerClips.Length);
        int sound1 = soundSequence.GetNext();
        int sound2 = soundSequence.GetNext();

        AudioManager.Singleton.Play(this.passengerClips[sound1]);
        AudioManager.Singleton.Play(this.truckJumpSound);

        yield return new WaitForSeconds(0.7f);
        iTween.MoveTo(this.flag, this.flagEndPos, 0.6f);
        AudioManager.Singleton.Play(this.passengerClips[sound2]);

        yield return StartCoroutine(SlowTime());
    }

    private IEnumerator SlowTime()
    {
        while(Time.timeScale > 0.02f) {
            // fixedDeltaTime works out to 0.025 × timeScale, so physics steps stay equal in real
            // time; for example, a timeScale of 0.5 gives 0.0125.
            Time.fixedDeltaTime = Mathf.Approximately(0,Time.timeScale) ? 0 : 0.025f/(1f / Time.timeScale);
            // Because deltaTime shrinks along with timeScale, the slowdown eases out until
            // timeScale reaches 0.02, and then TimeScaler.Pause is called.
            Time.timeScale -= 4 * Time.deltaTime;
            yield return null;
        }

        TimeScaler.Pause();
    }

    public void RemoveObjects()
    {
        if(this.objectsRemoved) {
            return;
        }

        Destroy(this.car.gameObject);

        foreach(Rigidbody immigrant in this.immigrants) {
            Destroy(immigrant.gameObject);
        }

        Destroy(this.flag);
        this.objectsRemoved = true;
    }
}
