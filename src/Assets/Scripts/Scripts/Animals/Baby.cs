/*
 * Baby is an Immigrant that slows time and pulls the camera aside while it falls near the cargo
 * trigger. Start picks one of two looks, starts the drum loop and launches ProcessBabyCatch. That
 * coroutine runs each frame and calls ZoomAndSlowTime while the baby is close. When it stops, it
 * calls RestoreTimeAndZoom. The drum AudioSource is static, so every Baby shares it. Whichever
 * baby restores time first stops the loop and clears it.
 */
using UnityEngine;
using System.Collections;


public class Baby : Immigrant {
	
	
	
	Transform cargoTrigger;
	bool isSlowmo=false;
	bool exitSlowmo=false;
	
	TruckCamera truckCam;
	Vector3 initialOffset;	
	
	/// <summary>
	/// This is static, so one looping drum source serves all babies at once. Null means the next
	/// Baby to start must create a new one.
	/// </summary>
	static AudioSource babyCatchAudioSource;
	
    public Material[] snuggleMats;
    public Material[] babyMats;
    public int babyStyle;
    
	IEnumerator Start() {
        PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
        if(Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
        }
        // The int overload excludes the upper bound, so this gives only 0 or 1. snuggleMats and
        // babyMats therefore need at least two entries each.
        babyStyle = Random.Range(0,2);
        GetComponentInChildren<SnuggleChanges>().snuggleMaterial[0].mat = snuggleMats[babyStyle];
        ChooseBabyMat();
		isInCargo = false;
		GameController.singleton.GameEndEvent += EndGameHandler;
		cargoTrigger = GameObject.Find ("/Car/cargoTrigger").transform;
		
		truckCam = Camera.main.GetComponent<TruckCamera>();
		initialOffset = truckCam.offset;
		
		// If no shared source exists, one is created. If a stopped one exists, it is reused. If
		// one is already playing for another baby, it is left alone.
		if (!babyCatchAudioSource)
		{
			babyCatchAudioSource = AudioManager.Singleton.Play(GameController.singleton.drumAnticipation, true, 0.2f, 1.0f);
			StartCoroutine(GameController.singleton.RaiseVolume(babyCatchAudioSource, (0.3f)));
		}
		else if (!babyCatchAudioSource.isPlaying)
		{
			babyCatchAudioSource.volume = 0.2f;
			babyCatchAudioSource.clip = GameController.singleton.drumAnticipation;
			babyCatchAudioSource.loop = true;
			babyCatchAudioSource.Play();
			StartCoroutine(GameController.singleton.RaiseVolume(babyCatchAudioSource, (0.3f)));
		}
		
		StartCoroutine(ProcessBabyCatch());

        // Collisions are off for the first 0.5 s after spawning. WaitForSeconds uses scaled time,
        // so at the 0.4 slow-motion floor this lasts about 1.25 real seconds.
        gameObject.layer = Layers.noCollisionLayer;
        yield return new WaitForSeconds(0.5f);
        gameObject.layer = Layers.immigrantLayer;
	}
    
    protected override void HandleLevelEditorModeChanged(bool editModeEntered)
    {
        if (editModeEntered)
        {
            // Time scale and camera offset are restored before the object is destroyed. Otherwise
            // the editor would stay in slow motion.
            if (isSlowmo) RestoreTimeAndZoom();
            ImmigrantManager.Singleton.ImmigrantDied(this);
            ImmigrantManager.Singleton.RemoveImmigrant(this);
            if (babyCatchAudioSource != null)
            {
                babyCatchAudioSource.Stop();
                babyCatchAudioSource.loop = false;
                babyCatchAudioSource = null;
            }
            Destroy(gameObject);
        }
    }
    private void SnuggleSwitchHandler()
    {
        ChooseBabyMat();
    }
    private void ChooseBabyMat()
    {
        if (Options.SnuggleEnabled)
        {
            transform.GetChild(0).renderer.material = snuggleMats[babyStyle];
        }
        else
        {
            transform.GetChild(0).renderer.material = babyMats[babyStyle];
        }
    }
    void OnDestroy()
    {
        // The singletons may already be gone during scene teardown, so each one is null-checked
        // before unsubscribing.
        if (GameController.singleton != null)
        {
            GameController.singleton.GameEndEvent -= EndGameHandler;
        }
        if (PersistentGameController.singleton != null)
        {
            PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
        }
        if (Utilities.IsLevelEditor)
        {
            if (LevelEditor.singleton != null)
            {
                LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
            }
        }
    }
	
	void OnCollisionEnter (Collision aCollision)
	{
		HandleCollision(aCollision);	
		
		if (aCollision.gameObject.layer == Layers.carLayer)
		{
			// The flag is only read by ProcessBabyCatch on its next frame. That loop then ends and
			// restores time.
			exitSlowmo = true;
		}
	}
	
	void EndGameHandler()
	{
		exitSlowmo = true;
	}
	
	
	IEnumerator ProcessBabyCatch(){
		float timeSlowMo = 0f;
		while (true) {
			if(exitSlowmo)
			{
				break;
			}
			
			// While game events are off, the coroutine waits here and timeSlowMo does not advance.
			while(!GameController.singleton.gameEventsEnabled)
			{
				yield return null;
			}
			float distSqr = Utilities.Vector3SqrDistance (t.position, cargoTrigger.position);
			
			// Time.deltaTime is scaled, so the 4-second cap is counted in game time from the start
			// of the coroutine. Slowing time makes it last longer in real time.
			timeSlowMo += Time.deltaTime;
			if(timeSlowMo > 4) { // hard limit
				break;
			}
			
			if(!alive) {
				break;
			}
			
			// Slow motion starts inside 9 units (81 squared) but only ends beyond 9.5 (90.25).
			// This gap keeps it from flickering at the boundary.
			if(isSlowmo && distSqr > (9.5f*9.5f)){ // verify we're still in range
				break;
			}

			if (ImmigrantManager.Singleton.CaughtImmigrantsList.Contains(this))
			{
				break;
			}
			else
			{
				if (distSqr < (9f*9f))
				{
					// Slowing happens only while the vertical velocity is under 0.1, which means
					// falling or near the top of the arc.
					if(rb.velocity.y < 0.1f) {
						ZoomAndSlowTime();
					}
				}
			}
			
			yield return null;
		}
		
		// This runs on every exit path, even if slow motion never started, so the time scale and
		// offset are always reset.
		RestoreTimeAndZoom();
	}
	
	void ZoomAndSlowTime()
	{
		isSlowmo = true;
		Vector3 newOffset = truckCam.offset;
		// Each call moves the offset 10% of the way toward 40. Starting from 0, it goes 4, then
		// 7.6, and so on.
		newOffset.x = Mathf.Lerp(newOffset.x,40f,0.1f);
		truckCam.offset = newOffset;
		// Each frame removes one deltaTime from the scale, for example 1 to 0.98 at 0.02 s. The
		// check below floors it at 0.4.
		TimeScaler.ChangeTimeScale(Time.timeScale-Time.deltaTime);
		
		if (Time.timeScale < 0.4f)
		{
			Time.timeScale = 0.4f;
		}
	}
	
	void RestoreTimeAndZoom()
	{
		isSlowmo = false;
		if (babyCatchAudioSource != null)
		{
			babyCatchAudioSource.Stop();
			babyCatchAudioSource.loop = false;
			babyCatchAudioSource = null;
		}
		// Drag is raised to 0.25 after the catch phase.
		rb.drag = 0.25f;
		
		TimeScaler.ChangeTimeScale(1);
		
		truckCam.offset = initialOffset;
	}
}
