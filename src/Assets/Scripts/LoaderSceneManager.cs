/*
 * Counts launches in PlayerPrefs when the scene wakes, plays the attached audio after 0.6 s, stops
 * the particle emitter at 1.5 s, then loads MainMenu one second later; a mouse click loads it at
 * any earlier moment.
 */
using UnityEngine;

public class LoaderSceneManager : MonoBehaviour
{
    const int limitedNumLaunches = 25;
    public ParticleEmitter emitter;
    private int numTimesLaunched;

    public event System.Action LoadingMainMenuEvent;

    void Awake()
    {
        // The stored count plus one is saved back at once, so each wake of this scene adds one
        // launch.
        numTimesLaunched = PlayerPrefs.GetInt("numTimesLaunched", 0) + 1;
        PlayerPrefs.SetInt("numTimesLaunched", numTimesLaunched);
    }

    System.Collections.IEnumerator Start()
    {
        StartCoroutine(LatePop());
        yield return new WaitForSeconds(1.5f);
        emitter.emit = false;
        yield return new WaitForSeconds(1f);
        LoadMainMenu();
    }

    System.Collections.IEnumerator LatePop()
    {
        yield return new WaitForSeconds(0.6f);
        audio.Play();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            LoadMainMenu();
        }
    }

    void LoadMainMenu()
    {
        if (LoadingMainMenuEvent != null)
            LoadingMainMenuEvent();
        Application.LoadLevel("MainMenu");
    }
}
