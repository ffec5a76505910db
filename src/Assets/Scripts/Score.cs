/*
 * Pools instances of the bonus prefab and plays one's animation each time ShowBabyText is called,
 * together with the catch sound. Awake creates initialObjectCount instances. NextFree hands out
 * one whose animation is not playing, and adds a new instance when all are busy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Score : MonoBehaviour
{
    private List<Animation> babyTextAnimations;
    private IEnumerable<Animation> freeAnimationQuery;

    private Animation NextFree
    {
        get
        {
            // The Where query is lazy: it is built once and re-evaluated against the current list
            // at each FirstOrDefault, so instances added later are included.
            if (freeAnimationQuery == null)
                freeAnimationQuery = babyTextAnimations.Where(item => !item.isPlaying);
            Animation found = freeAnimationQuery.FirstOrDefault();
            // With every animation playing, the pool grows by one; it has no upper limit.
            if (found == null)
                found = CreateBabyText();
            return found;
        }
    }

    public GameObject bonusPlanePrefab;
    public int initialObjectCount;
    public static Score singleton;

    private void Awake()
    {
        singleton = this;
        // The count is only a capacity hint; the loop below fills the list.
        babyTextAnimations = new List<Animation>(this.initialObjectCount);
        for (int i = 0; i < this.initialObjectCount; i++)
        {
            CreateBabyText();
        }
    }

    private Animation CreateBabyText()
    {
        Animation bt = (Instantiate(bonusPlanePrefab) as GameObject).animation;
        babyTextAnimations.Add(bt);
        return bt;
    }
    
    public void ShowBabyText()
    {
        Animation bt = NextFree;
        bt.Play();
		
		AudioManager.Singleton.Play(GameController.singleton.babyCatchSound);
    }
	
}
