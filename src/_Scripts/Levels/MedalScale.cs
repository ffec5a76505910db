/*
 * On each Space press, shows the next medal plane. It flies in from a large scale, punches, then
 * slides into a slot in a row; this stops after the last plane.
 */
using UnityEngine;

public class MedalScale : MonoBehaviour
{
	public GameObject[] medalPlanes;
	int i;

	//Do not call this unless you're ready for it to be clicked alone!
	void PresentMedal(GameObject medal)
	{
		medal.renderer.enabled = true;
		iTween.MoveFrom(medal, iTween.Hash("position", new Vector3(-7f,7f,0f), "time", 1f));
		iTween.ScaleFrom(medal, iTween.Hash("scale", new Vector3(32,32,32), "time", 1, "easetype", iTween.EaseType.easeOutQuad));
		iTween.PunchScale(medal, iTween.Hash("amount", new Vector3(15,15,15), "delay", 0.75f,"time", 1));
		// The slot x is -4 + i × 1.7, so the first three medals settle at -4, -2.3 and -0.6. i is
		// incremented only after this call.
		iTween.MoveTo(medal, iTween.Hash("position", new Vector3(-4f + i*1.7f,-5f,0f), "time", 1.5f, "delay",1.8f));
		iTween.ScaleTo(medal, iTween.Hash("scale", new Vector3(5,5,5), "time", 1.5f, "delay",1.8f));
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space) && i < medalPlanes.Length)
		{
			PresentMedal(medalPlanes[i]);
			i++;
		}
	}
}
