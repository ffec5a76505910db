/*
 * Drives a TextMesh in one of two modes. With elipses set, it loops an "Immigrating" label with
 * one to three dots. Otherwise it shows a countdown to a fixed event time in years, months, days,
 * hours, minutes and seconds. TimeSpanToDate supplies the calendar part, and the remaining
 * TimeSpan supplies the clock part.
 */
using UnityEngine;
using System;
using System.Collections;

public class LegalTimer : MonoBehaviour
{
	TextMesh tm;
	DateTime EventTime;
	TimeSpan Duration;
    public bool elipses;

#region MonoBehaviour

	void Start ()
    {
		this.tm = GetComponent<TextMesh>();
		this.EventTime = new DateTime(2030, 6, 16);
		this.Duration = new TimeSpan(5000, 0, 0, 0);

        if(this.elipses) {
            this.StartCoroutine("Elipses");
        }
	}
	
	void FixedUpdate ()
    {
        if(!this.elipses) {
            // Once the event time has passed, the span is negative, so the clock fields turn
            // negative while TimeSpanToDate keeps counting the absolute gap.
            this.Duration = this.EventTime.Subtract(DateTime.Now);
            this.tm.text = this.MyToString(this.Duration);
        }
	}

#endregion

    IEnumerator Elipses()
    {
        float timeElapsed = 0;
        string dots = ".";

        while(true) {
            timeElapsed += Time.deltaTime;

            if(timeElapsed > 0.5f) {
                dots += ".";
                timeElapsed = 0;

                // The dots grow every 0.5 s and wrap from four back to one.
                if(dots == "....") {
                    dots = ".";
                }
            }

            this.tm.text = "Immigrating" + dots;
            yield return null;
        }
    }

	public string MyToString(TimeSpan aTime)
    {
        int years = -1;
        int months = -1;
        int days = -1;

        this.TimeSpanToDate(DateTime.Now, this.EventTime, out years, out months, out days);

        string hours = aTime.Hours.ToString();
        string minutes = aTime.Minutes.ToString();
        string seconds = aTime.Seconds.ToString();
        string returnMe = years.ToString() + " Years, " + months.ToString() + " Months, " + days.ToString () + " Days, \n" + hours.ToString() + " Hours, " + minutes.ToString() + " Minutes, " + seconds.ToString() + " Seconds";
        return returnMe;
    }

    public void TimeSpanToDate(DateTime d1, DateTime d2, out int years, out int months, out int days)
    {        
        if(d1 < d2) { // swap so that d1 is the later date
            var temp1 = d2;
            d2 = d1;
            d1 = temp1;
        }                
        // For example, a gap of 3 days and 20 hours where the later time of day is earlier counts
        // as 3 days.
        if (d1.TimeOfDay < d2.TimeOfDay) d1 = d1.AddDays(-1); // the last day is not yet whole
        
        // Only d1 can be greater than d2
                        
        months = 12 * (d1.Year - d2.Year) + (d1.Month - d2.Month);
        // Borrows a month: days run from d2's day to the end of d2's month, plus d1's day; for
        // example, the 25th of a 30-day month to the 3rd gives 5 + 3 = 8 days.
        if (d1.Day < d2.Day)
        {
            months--;
            days =  DateTime.DaysInMonth(d2.Year, d2.Month) - d2.Day + d1.Day;
        }
        else
        {
            days = d1.Day - d2.Day;
        }        
        
        years = months / 12;
        months -= years * 12;
    }
}
