// Stand-in for iTween, the tweening library in Unity's Plugins folder.
// It holds only the members the game calls, and reads only the Hash keys the game passes:
// "position"/"scale"/"amount", "x"/"y"/"z", "time", "delay", "easetype", "islocal", "ignoretimescale".
// Other keys (News passes "transition") are ignored, as iTween ignores keys it does not know.
// Missing keys: time 1, delay 0, ease easeOutQuad.
// Each tween is an iTween component on the tweened GameObject; it removes itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInOutCubic,
		easeInOutSine,
		easeOutBack,
		easeOutQuad,
		spring
	}

	private enum Kind { Move, Scale, Punch, Fade }

	private Kind kind;
	private Hashtable args;
	private float time;
	private float delay;
	private EaseType easeType;
	private bool isLocal;
	private bool ignoreTimeScale;

	private bool started;
	private float waited;
	private float elapsed;
	private float lastRealTime;
	private Vector3 from;
	private Vector3 to;
	private float fromAlpha;
	private float toAlpha;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	public static void MoveFrom(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args).StartFrom();
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Scale, args);
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Scale, args).StartFrom();
	}

	public static void PunchScale(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Punch, args);
	}

	public static void FadeTo(GameObject target, float alpha, float time)
	{
		Launch(target, Kind.Fade, Hash("alpha", alpha, "time", time));
	}

	// Ends the object's tweens where they are, without completing them.
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.transform.GetComponentsInChildren<iTween>(true)) {
			if (tween.gameObject == target) {
				tween.enabled = false;
				Destroy(tween);
			}
		}
	}

	private static iTween Launch(GameObject target, Kind kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutQuad;
		tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		tween.ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		tween.lastRealTime = Time.realtimeSinceStartup;
		return tween;
	}

	// A From tween: the given value is set at once and the tween goes back to the value the object had.
	private void StartFrom()
	{
		to = Current();
		from = Given(to);
		Set(from);
		started = true;
	}

	private void Begin()
	{
		if (kind == Kind.Fade) {
			fromAlpha = renderer.material.color.a;
			toAlpha = Convert.ToSingle(args["alpha"]);
			return;
		}
		from = Current();
		to = kind == Kind.Punch ? Given(Vector3.zero) : Given(from);
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;
		if (ignoreTimeScale) {
			deltaTime = Time.realtimeSinceStartup - lastRealTime;
		}
		lastRealTime = Time.realtimeSinceStartup;

		if (waited < delay) {
			waited += deltaTime;
			return;
		}
		if (!started) {
			Begin();
			started = true;
		}

		elapsed += deltaTime;
		float t = time > 0f ? Mathf.Clamp(elapsed / time, 0f, 1f) : 1f;
		Apply(t);
		if (t >= 1f) {
			enabled = false;
			Destroy(this);
		}
	}

	private void Apply(float t)
	{
		switch (kind) {
		case Kind.Punch:
			// A shake that dies away: three swings toward the amount, ending back at the original scale.
			float swing = (float)(Math.Sin(t * 3f * 2f * Math.PI) * (1f - t));
			transform.localScale = from + to * swing;
			break;
		case Kind.Fade:
			Material material = renderer.material;
			Color color = material.color;
			color.a = fromAlpha + (toAlpha - fromAlpha) * Ease(easeType, t);
			material.color = color;
			break;
		default:
			// Not Vector3.Lerp: easeOutBack and spring overshoot past 1.
			Set(from + (to - from) * Ease(easeType, t));
			break;
		}
	}

	// The value the caller gave: the whole vector, or some axes of it over the start value.
	private Vector3 Given(Vector3 start)
	{
		string whole = kind == Kind.Move ? "position" : kind == Kind.Scale ? "scale" : "amount";
		if (args.Contains(whole)) {
			return (Vector3)args[whole];
		}
		Vector3 v = start;
		if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	private Vector3 Current()
	{
		if (kind != Kind.Move) {
			return transform.localScale;
		}
		return isLocal ? transform.localPosition : transform.position;
	}

	private void Set(Vector3 value)
	{
		if (kind != Kind.Move) {
			transform.localScale = value;
		}
		else if (isLocal) {
			transform.localPosition = value;
		}
		else {
			transform.position = value;
		}
	}

	private static float Ease(EaseType ease, float t)
	{
		switch (ease) {
		case EaseType.easeInOutCubic:
			if (t < 0.5f) {
				return 4f * t * t * t;
			}
			float u = 2f * t - 2f;
			return 1f + u * u * u / 2f;
		case EaseType.easeInOutSine:
			return (float)(1.0 - Math.Cos(Math.PI * t)) / 2f;
		case EaseType.easeOutBack:
			const float overshoot = 1.70158f;
			float b = t - 1f;
			return 1f + (overshoot + 1f) * b * b * b + overshoot * b * b;
		case EaseType.spring:
			// Overshoots and settles: a cosine swing whose size dies away as (1 - t)^2.
			float rest = 1f - t;
			return 1f - (float)Math.Cos(3.0 * Math.PI * t) * rest * rest;
		default:
			return 1f - (1f - t) * (1f - t);
		}
	}
}
